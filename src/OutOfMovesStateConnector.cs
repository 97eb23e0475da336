/*
 * Holds the out-of-moves popup's UI references and wires them. The texts come from the given
 * strings and the main button gets the action. The cancel button, if assigned, gets onCancel and
 * is shown only when onCancel is non-null.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class OutOfMovesStateConnector : UIConnector
{
    //components
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI buttonText;
    public TextMeshProUGUI movesText;
    public Button mainButton;
    public Button cancelButton;
    public GoalContent goalContent;
    public GameObject pluses;
    public void Init(GenericPopup.GenericPopupParam param)
    {
        // Unpacks a GenericPopupParam into the four-argument overload.
        Init(param.headerText, param.buttonText, param.action, param.onCancel);
    }
    public void Init(string headerText, string buttonText, Action action, Action onCancel)
    {
        this.headerText.text = headerText;
        this.buttonText.text = buttonText;
        mainButton.AddClickListener(action);
        if (cancelButton != null) {
            cancelButton.AddClickListener(onCancel);
            cancelButton.gameObject.SetActive(onCancel != null);
        }
    }
}
