/*
 * Sets the text at Start to the translated connection-error message for the shop from
 * TranslationsManager.
 */
using Common.Managers;
using TMPro;
using UnityEngine;

public class NoConnectionContent : MonoBehaviour
{
    public TextMeshProUGUI text;

    private void Start()
    {
        text.SetText(Manager.Get<TranslationsManager>().GetText("connection.error.shop", "Something went wrong! Check your connection and restart the game."));
    }
}
