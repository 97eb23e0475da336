using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The developer panel: its buttons, in order, run the actions given to Init; buttons without an
/// action are hidden.
/// </summary>
public class DevButtons : MonoBehaviour
{
    public Button[] buttons = new Button[0];

    public void Init(Action[] actions)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            bool hasAction = i < actions.Length;
            buttons[i].gameObject.SetActive(hasAction);
            if (hasAction)
            {
                buttons[i].AddClickListener(actions[i], true);
            }
        }
    }
}
