/*
 * Holds the won-run window's UI parts, which MinigameWin fills in: the labels, the coin and
 * diamond groups with their amounts, the hard-level sign, the clapper, and the continue button.
 */
using Common.Managers.States.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    public class MinigameWinConnector : UIConnector
    {
        public TextMeshProUGUI headerText;
        public TextMeshProUGUI continueText;
        public GameObject softReward;
        public TextMeshProUGUI softRewardText;
        public GameObject hardReward;
        public TextMeshProUGUI hardRewardText;
        public GameObject hardLevel;
        public GameObject clapper;
        public Button continueButton;
    }
}
