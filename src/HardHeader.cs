/*
 * Sets the header text at Start to the translated hard-level label from TranslationsManager.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class HardHeader : MonoBehaviour
{
    public Image indiactorImage;
    public MultipleText text;

    private void Start()
    {
        text.SetText(Manager.Get<TranslationsManager>().GetText("hard.level.header", "HARD   LEVEL"));
    }
}
