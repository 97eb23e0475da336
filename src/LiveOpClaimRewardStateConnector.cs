/*
 * References filled by LiveOpClaimRewardState: the container for reward icons, three translated
 * labels and the claim button.
 */
using Common.Managers.States.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LiveOpClaimRewardStateConnector : UIConnector
{
    public GameObject rewards;
    public TextMeshProUGUI textName, textEventReward, textReward;
    public Button claim;
}
