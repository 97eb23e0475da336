/*
 * References for the lives pop-up: the request and cancel buttons, and two alternative displays,
 * an infinity timer and a plain count, of which GetMoreLivesState shows one.
 */
using Common.Managers.States.UI;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class GetMoreLivesConnector : UIConnector
{
    public Button requestButton, cancelButton;
    public GameObject inifnity;
    public GameObject count;
    public TextMeshProUGUI infinityTimer;
    public TextMeshProUGUI countText;
}
