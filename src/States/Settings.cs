/*
 * Two buttons on the connector drive a session. One builds a session from a fixed entry of the
 * main LevelAssistant's designs and runs its rule. The other quits through the main
 * SessionAssistant.
 */
using UnityEngine;
using Yurowm.GameCore;

namespace States
{
    public class Settings : HomeDesignState<SettingsConnector>
    {
        public override void StartState(Common.Managers.States.StartParameter startParameter)
        {
            base.StartState(startParameter);
            
            connector.Init(StartMinigame, EndMinigame);
        }

        public void StartMinigame()
        {
            var level = GameObject.FindObjectOfType<LevelAssistant>();
            
            // Assigning SessionInfo.current before Run makes the new session the current one when
            // its rule starts.
            SessionInfo.current = new SessionInfo(MonoBehaviourAssistant<LevelAssistant>.main.designs[6]);
            SessionInfo.current.rule.Run();
        }
        
        public void EndMinigame()
        {
            MonoBehaviourAssistant<SessionAssistant>.main.Quit();
        }

    }

    public class SettingsConnector : Common.Managers.States.UI.UIConnector
    {
        public UnityEngine.UI.Button minigameBtn;
        public UnityEngine.UI.Button quitMinigameBtn;

        public void Init(System.Action minigameAction, System.Action quitMinigame)
        {
	        minigameBtn.onClick.AddListener(() => minigameAction());
            quitMinigameBtn.onClick.AddListener(() => quitMinigame());
        }
    }
}
