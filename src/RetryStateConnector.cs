/*
 * References the retry popup's texts, its cancel and play buttons, the panel that receives goal
 * counters, and the bubble RetryState toggles.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RetryStateConnector : UIConnector
{
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI buttonText;
    public TextMeshProUGUI goalsText;
    public Button cancelButton;
    public Button playButton;
    public Transform panel;
    public GameObject bubble;
}
