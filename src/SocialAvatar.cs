using SocialEngine;
using UnityEngine;
using UnityEngine.UI;

public class SocialAvatar : MonoBehaviour
{
    public Image selection;
    public Image icon;
    public Button button;

    public void Init(int index, Sprite icon, System.Action<int> onSelectedIndex)
    {
        this.icon.sprite = icon;

        selection.enabled = false;
        // Each avatar captures its own index. Every Init call adds another listener, so calling
        // Init twice fires the callback twice.
        button.AddClickListener(() => { onSelectedIndex(index); });
    }

    public void Select(bool select)
    {
        selection.enabled = select;
        // Unselected avatars are dimmed to 25% alpha rather than hidden.
        icon.color = icon.color.WithAlpha(select ? 1 : 0.25f);
    }
}
