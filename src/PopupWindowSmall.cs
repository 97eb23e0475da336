/*
 * Fills a small popup with header and button texts, adds the action as a click listener, and moves
 * the given content under contentParent.
 */
using UnityEngine.UI;
using System;
using UnityEngine;

public class PopupWindowSmall: MonoBehaviour
{
    public MultipleText headerText;
    public MultipleText buttonText;
    public Button mainButton;
    public GameObject contentParent;

    public void Init(string headerText, string buttonText, GameObject content, Action action)
    {
        this.headerText.text = headerText;
        this.buttonText.text = buttonText;
        mainButton.AddClickListener(action);
        // SetParent with one argument keeps the content's world position.
        content.transform.SetParent(contentParent.transform);
    }
}
