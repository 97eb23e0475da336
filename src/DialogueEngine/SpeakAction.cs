/*
 * Shows a character speaking a line. Perform brings the character on at its side, moves it to the
 * front, and fills the speech bubble with the translated name and line, passing the raw name and
 * line as the second argument. Perform does not advance the dialogue; it only stores the callback,
 * and OnClick later hands that callback to the base Perform.
 */
namespace DialogueEngine
{
    public class SpeakAction : Action
    {
        public string who = "Alice";
        public string say = "Hello there!";
        public string pose = "happy";
        public bool darkHeader;
        public Side side;
        System.Action<int> onFinish;

        public override void Perform(System.Action<int> onFinish)
        {
            // The translation key is the dialogue name and the node index; for example, node 3 of
            // a dialogue named intro gives intro.3.
            string key = string.Format("{0}.{1}", dialog.DialogName(), dialog.CurrentNodeIndex());
            dialog.ActivateCharacter(who, pose, side);
            dialog.GetCanv().SetCharFront(side);
            Common.Managers.TranslationsManager manager = Common.Managers.Manager.Get<Common.Managers.TranslationsManager>();
            // The name is translated under the key character.<who>, and the line under the
            // per-node key built above.
            dialog.GetCanv().speechBubble.ShowText(manager.GetText(string.Format("character.{0}", who), who), side, manager.GetText(key, say), darkHeader);
            this.onFinish = onFinish;
        }

        public override string GetCharacterNeeded()
        {
            return who;
        }

        /// <summary>
        /// A click advances the dialogue through the stored callback from Perform.
        /// </summary>
        public override void OnClick()
        {
            base.OnClick();

            base.Perform(onFinish);
        }

        public override string[] ExportData()
        {
            return new string[] { say };
        }
    }
}
