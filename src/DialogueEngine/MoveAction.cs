/*
 * Shows the named character in a pose on a side when move is Show, and otherwise clears that side;
 * it then hands the finish callback to the base Perform. GetCharacterNeeded reports who, so the
 * keeper can gather the characters to prepare.
 */
namespace DialogueEngine
{
    public class MoveAction : Action
    {
        public string who = "Alice";
        public Movement move;
        public string pose;
        public Side side;

        public override string GetCharacterNeeded()
        {
            return who;
        }

        public override void Perform(System.Action<int> onFinish)
        {
            if (move == Movement.Show)
            {
                dialog.ActivateCharacter(who, pose, side);
            }
            else
            {
                dialog.DeactivateCharacter(side);
            }
            base.Perform(onFinish);
        }
    }
}
