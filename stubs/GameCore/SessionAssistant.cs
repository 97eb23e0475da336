// Stand-in for the match-3 engine library's SessionAssistant (library not available): starts a session
// of a level design (SessionInfo.current, the board, the rule's play, the level's tutorial dialogue when
// it has one) and quits it (the board goes; SessionInfo.current stays readable).
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore
{
    public class SessionAssistant : MonoBehaviourAssistant<SessionAssistant>
    {
        public void StartSession(LevelDesign design)
        {
            Quit();
            if (SessionInfo.current != null) SessionInfo.current.Clear();
            ISlotContent.destroyingCount = 0;
            IEffect.playing = 0;
            Ice.crushed = false;
            Slot.interactive = null;
            if (LevelDesign.selected == null) LevelDesign.selected = design;

            var session = new SessionInfo(design);
            SessionInfo.current = session;
            FieldAssistant.main.BuildField(design);
            Project.onLevelCreate.Invoke();
            FieldAssistant.main.FillChips(design);
            Project.onLevelStart.Invoke();
            if (SessionInfo.current == session) session.rule.Run();
            if (SessionInfo.current == session) GameLink.StartLevelDialogue(design.name);
        }

        /// <summary>Stops the rule and removes the board.</summary>
        public void Quit()
        {
            var session = SessionInfo.current;
            if (session != null && session.rule != null)
            {
                session.rule.Stop();
                Destroy(session.rule.gameObject);
            }
            foreach (Slot slot in Slot.all.Values.ToList())
            {
                if (slot == null) continue;
                foreach (ISlotContent content in slot.GetComponentsInChildren<ISlotContent>(true))
                    content.Kill();
                Destroy(slot.gameObject);
            }
            Slot.all.Clear();
            Slot.allActive.Clear();
            ControlAssistant.main.ChangeMode(ControlAssistant.ControlMode.Regular);
        }
    }
}
