/*
 * Two buttons on the connector drive a session. One builds a session from a fixed entry of the
 * main LevelAssistant's designs and runs its rule. The other quits the current session through the
 * main SessionAssistant.
 */
using System;
using Common.Managers;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

namespace States
{
    public class Summary : HomeDesignState<SummaryConnector>
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            connector.Init(StartMinigame, EndMinigame);
        }
		
        public void StartMinigame()
        {
            var level = GameObject.FindObjectOfType<LevelAssistant>();
            // The new session becomes SessionInfo.current before its rule runs, so code reached
            // from Run sees it as current.
            SessionInfo.current = new SessionInfo(MonoBehaviourAssistant<LevelAssistant>.main.designs[6]);
            SessionInfo.current.rule.Run();
        }
        
        public void EndMinigame()
        {
            MonoBehaviourAssistant<SessionAssistant>.main.Quit();
        }

    }
	
	
	
	public class SummaryConnector : Common.Managers.States.UI.UIConnector
    {
        public UnityEngine.UI.Button minigameBtn;
        public UnityEngine.UI.Button quitMinigameBtn;

        public void Init(System.Action minigameAction, System.Action quitMinigame)
        {
	        minigameBtn.AddClickListener(() => minigameAction());
            quitMinigameBtn.AddClickListener(() => quitMinigame());
        }
    }
}
