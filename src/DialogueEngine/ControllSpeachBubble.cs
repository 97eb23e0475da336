/*
 * An action that hides the speech bubble when move is Hide and shows it for any other movement
 * value. It then passes the finish callback to the base Perform.
 */
namespace DialogueEngine
{
    public class ControllSpeachBubble : Action
    {
        public Movement move;

        public override void Perform(System.Action<int> onFinish)
        {
            if (move == Movement.Hide)
            {
                dialog.GetCanv().speechBubble.Hide();
            }
            else
            {
                dialog.GetCanv().speechBubble.Show();
            }
            base.Perform(onFinish);
        }
    }
}
