using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Managers
{
    /// <summary>
    /// Shows the text for key (defaultText when there is none) on this object's Text or TMP text,
    /// and shows it again whenever the language's texts change.
    /// </summary>
    public class TranslateText : MonoBehaviour
    {
        public string key;
        public string defaultText;

        void Start()
        {
            Refresh();
        }

        public void SetKey(string key, string defaultText)
        {
            this.key = key;
            this.defaultText = defaultText;
            Refresh();
        }

        public void Refresh()
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            string text = Manager.Get<TranslationsManager>().GetText(key, defaultText);
            var uiText = GetComponent<Text>();
            if (uiText != null)
            {
                uiText.text = text;
            }
            var tmpText = GetComponent<TMP_Text>();
            if (tmpText != null)
            {
                tmpText.text = text;
            }
        }
    }
}
