/*
 * One selectable emblem tile: its button reports the tile's index to the callback, and the select
 * image and the icon alpha show whether it is chosen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
    public class SocialEmblem : MonoBehaviour
	{
        public Image select;
        public Image icon;
        public Button button;
        public void Init(bool enabled, int index, Sprite icon, Action<int> onSelectedEmblem)
		{
            this.icon.sprite = icon;
            this.select.enabled = enabled;
            button.AddClickListener(() => { onSelectedEmblem(index); });
            // Init always sets alpha 0.5, while Select uses 1 for the chosen tile and 0.25 for the
            // others.
            this.icon.color = this.icon.color.WithAlpha(0.5f);
        }

        public void Select(bool enabled)
        {
            this.select.enabled = enabled;
            this.icon.color = this.icon.color.WithAlpha(enabled ? 1f : 0.25f);
        }
    }
}
