/*
 * Sets the text at Start to the translated not-enough-diamonds message from TranslationsManager.
 */
using Common.Managers;
using TMPro;
using UnityEngine;

public class NoDiamondsContent : MonoBehaviour
{
    public TextMeshProUGUI text;

    private void Start()
    {
        text.SetText(Manager.Get<TranslationsManager>().GetText("no.diamonds.content", "You don't have enought diamonds!"));
    }
}
