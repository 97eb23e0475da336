using System;
using Common.Managers;
using Common.Managers.States;
using UnityEngine;

namespace States
{
    public class MinigameWinParameter : StartParameter
    {
        public MinigameModel.LevelReward levelReward;
        /// <summary>
        /// Called with true once the window has closed.
        /// </summary>
        public Action<bool> onExit;
        public MinigameType minigameType;
        public bool isClapperAwarded;
    }

    /// <summary>
    /// The won-run window over the minigame: the level's coin and diamond reward, the hard-level
    /// sign, and the clapper when the run earned one. Continue plays the connector's "Hide"; when
    /// its animator enters "Hidden" the window pops itself and calls onExit(true).
    /// </summary>
    public class MinigameWin : HomeDesignState<MinigameWinConnector>
    {
        private MinigameWinParameter parameter;

        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            parameter = startParameter as MinigameWinParameter;
            connector.gameObject.AddStateMachineObserableEnter(state => AnimatorBehavior(state.StateInfo));

            TranslationsManager translations = Manager.Get<TranslationsManager>();
            connector.headerText.text = translations.GetText("minigame.win.header", "Level complete!");
            connector.continueText.text = translations.GetText("minigame.win.continue", "Continue");
            connector.softRewardText.text = parameter.levelReward.soft.ToString();
            connector.hardRewardText.text = parameter.levelReward.hard.ToString();
            // A reward of nothing is not shown.
            connector.softReward.SetActive(parameter.levelReward.soft > 0);
            connector.hardReward.SetActive(parameter.levelReward.hard > 0);
            connector.hardLevel.SetActive(parameter.minigameType == MinigameType.Hard);
            connector.clapper.SetActive(parameter.isClapperAwarded);

            connector.continueButton.AddClickListener(() =>
            {
                connector.continueButton.interactable = false;
                connector.GetComponent<Animator>().SetTrigger("Hide");
            }, true);
        }

        private void AnimatorBehavior(AnimatorStateInfo info)
        {
            if (info.IsName("Hidden"))
            {
                Manager.Get<StateMachineManager>().PopState();
                parameter.onExit?.Invoke(true);
            }
        }
    }
}
