/*
 * One selectable language entry: Init fills its label and flag and wires the click handler, and
 * SetActive recolors it and, when selected, makes its language current.
 */
using Common.Managers;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguageRepresentation : MonoBehaviour
{
    public TextMeshProUGUI text;
    public Image flag;
    public Image background;
    public Color selected;
    public Color deselected;
    private SystemLanguage systemLanguage;

    public void Init(SystemLanguage systemLanguage, Sprite sprite, Action onClick)
    {
        this.systemLanguage = systemLanguage;

        // The lowercased enum name builds the key, e.g. SystemLanguage.English gives
        // settings.language.english.
        var languageName = systemLanguage.ToString().ToLower();
        this.text.text = Manager.Get<TranslationsManager>().GetText("settings.language." + languageName, "");
        this.flag.sprite = sprite;

        GetComponent<Button>().AddClickListener(onClick, true);
    }

    /// <summary>
    /// Recolors only; it does not toggle the GameObject's active state.
    /// </summary>
    public void SetActive(bool enabled)
    {
        background.color = enabled ? selected : deselected;
        if (enabled)
        {
            Manager.Get<TranslationsManager>().UpdateCurrentLanguage(systemLanguage);
        }
    }
}
