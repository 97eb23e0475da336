/*
 * Asks the dialogue canvas to spawn a named object at a position with a movement, then passes the
 * finish callback on to the base Perform.
 */
using UnityEngine;

namespace DialogueEngine
{
    public class Object : Action
    {
        public Movement action;
        public Vector2 spawnPosition;
        public string name;

        public override void Perform(System.Action<int> onFinish)
        {
            dialog.GetCanv().SpawnObject(name, spawnPosition, action);
            base.Perform(onFinish);
        }
    }
}
