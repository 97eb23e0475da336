using Common.Managers;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
    /// <summary>
    /// names holds the name choices from GetNames, and the save callback receives the name, the
    /// avatar index and the price to pay once the server has saved them.
    /// </summary>
    public class EditProfileParameter : SocialPopupParameter
    {
        public PlayerData playerData;
        public Sprite[] accountSprites;
        public Action<string, int, int> onSaveButtonClicked;
        public string[] names;
    }
}
