/*
 * Scene references that DontGiveUpState fills: containers for live-op counts and plus markers, the
 * texts, the main and cancel buttons, and the three purchase options it shows or hides.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Common.Managers.States.UI;

public class DontGiveUpStateConnector : UIConnector
{
    public GameObject liveOps, pluses;
    public LiveOpCount liveOpCountPrefab;
    public TextMeshProUGUI text, headerText, buttonText;
    public TextMeshProUGUI movesText;
    public Button mainButton, cancelButton;
    public GameObject addMoves, addRocket, addLightning;
}
