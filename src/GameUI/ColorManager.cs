using System;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// The game's named palette ("hard", "red", "font_white", "minigameNormal"...), set in the
    /// Inspector as name and colour pairs.
    /// </summary>
    public class ColorManager : Manager
    {
        [Serializable]
        public class NamedColor
        {
            public string name;
            public Color color = Color.white;
        }

        public List<NamedColor> colors = new List<NamedColor>();

        private Dictionary<string, Color> name2Color;

        /// <summary>
        /// The palette by name, built from colors on first use; a later entry with the same name wins.
        /// </summary>
        public Dictionary<string, Color> _name2Color
        {
            get
            {
                if (name2Color == null)
                {
                    name2Color = new Dictionary<string, Color>();
                    foreach (NamedColor namedColor in colors)
                    {
                        name2Color[namedColor.name] = namedColor.color;
                    }
                }
                return name2Color;
            }
        }

        public override void Init()
        {
        }

        /// <summary>
        /// A name that is not in the palette gives white, with a warning.
        /// </summary>
        public Color GetColorForName(string colorName)
        {
            Color color;
            if (_name2Color.TryGetValue(colorName, out color))
            {
                return color;
            }
            Debug.LogWarningFormat("No colour named {0}", colorName);
            return Color.white;
        }
    }
}
