using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using Common.Managers.States.UI;
using States;
using System.Linq;

namespace States
{
    /// <summary>
    /// Unity Connector Class for passive booster, rewards and passive booster content
    /// </summary>
    public class PassiveBoostersPopupConnector : UIConnector
    {
        public TextMeshProUGUI headerText;
        public TextMeshProUGUI buttonText;
        public TextMeshProUGUI hardText;
        public Button mainButton;
        public Button cancelButton;
        public GameObject indicatorPrefab;
        public GameObject indicator;

        /// <summary>
        /// GameObject for hard level additions
        /// </summary>
        public GameObject hard;

        /// <summary>
        /// Instance of liveoprepresentation displayed in passivebosterpopup
        /// </summary>
        public LiveOpRepresentation liveOpRepresentation;
        /// <summary>
        /// instance of passivebossterscontent which is where all the boosters are organised
        /// </summary>
        public PassiveBoostersContent passiveBoostersContent;
        /// <summary>
        /// Background image for all boosters which is changed whether it is a hard level or not
        /// </summary>
        public Image headerBackground;

        /// <summary>
        /// hard level header background sprite
        /// </summary>
        public Sprite hardLevelHeaderBackground;

        /// <summary>
        /// Array of GameObjects for enabling and disabling to control scene
        /// </summary>
        public GameObject[] hardObjects;

        public void Init(PassiveBoostersPopup.PassiveBoostersPopupParam param) {
            Init(param.level, param.onCancel, param.minigameType);
            // Only the first active live op whose type is not in blacklistedLiveOps is shown. With
            // none left, the representation is hidden.
            var liveOp = Manager.Get<LiveOpsManager>().GetActiveLiveOps().FirstOrDefault(op => {
                return !blacklistedLiveOps.Contains(op.type);
            });

            if (liveOp != null) {
                var tm = Manager.Get<TranslationsManager>();
                liveOpRepresentation.Init(liveOp,
                    tm.GetText(liveOp.nameKey, "EVENT"),
                    tm.GetText(liveOp.shortDescriptionKey, "Complete the goal to earn rewards"),
                    Manager.Get<StateMachineManager>().PopState);
            } else liveOpRepresentation.gameObject.SetActive(false);
        }
        /// <summary>
        /// init of the level header, with the additions for hard levels
        /// </summary>
        /// <param name="level">level number to say which level it is</param>
        /// <param name="onCancel">callback on cancel which just goes to the back state</param>
        /// <param name="minigameType">type of level, Hard enables the hard level additions</param>
        public void Init(int level, System.Action onCancel, MinigameType minigameType) {
            // The hard look is reset on every Init so the popup starts as a normal level.
            hard.SetActive(false);
            // {0} takes the level number, so 12 gives "LEVEL 12".
            headerText.text = string.Format(Manager.Get<TranslationsManager>().GetText("minigame.level", "LEVEL {0}"), level);
            buttonText.text = Manager.Get<TranslationsManager>().GetText("minigame.level.play", "PLAY");
            // The cancel button is optional. With a null onCancel it stays hidden.
            if (cancelButton != null) {
                cancelButton.AddClickListener(onCancel);
                cancelButton.gameObject.SetActive(onCancel != null);
            }

            bool isHard =  minigameType == MinigameType.Hard;
            if (isHard) SetAsHard();

            // hardObjects are shown only for Hard levels and hidden for every other type.
            foreach(var go in hardObjects)
                go.SetActive(isHard);
        }

        void SetAsHard() {
            hard.SetActive(true);
            headerBackground.sprite = hardLevelHeaderBackground;
            hardText.text = Manager.Get<TranslationsManager>().GetText("hard.text", "HARD!");
            // A new indicator is instantiated under indicator each time this runs.
            Instantiate(indicatorPrefab, indicator.transform);
        }


        /// <summary>
        /// liveop types which should not be shown
        /// </summary>
        string[] blacklistedLiveOps = { "FurniturePlaced" };
    }
}
