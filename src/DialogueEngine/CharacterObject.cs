/*
 * An action that asks the dialogue canvas to attach a named object to a character at a position,
 * with a movement, and then hands the finish callback to the base Perform.
 */
using UnityEngine;

namespace DialogueEngine
{
    public class CharacterObject : Action
    {
        public Movement action;
        public string who;
        public string name;
        public Vector2 position;

        public override void Perform(System.Action<int> onFinish)
        {
            dialog.GetCanv().AttachObjectToChar(who, name, position, action);
            base.Perform(onFinish);
        }
    }
}
