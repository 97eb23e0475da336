/*
 * Waits delay seconds (0.5 by default) on a UniRx timer and then finishes with choice 0.
 * DialogueKeeper.SetNext maps choice 0 to the node's first outgoing edge.
 */
using UniRx;

namespace DialogueEngine
{
    public class DelayAction : Action
    {
        public float delay = 0.5f;

        public override void Perform(System.Action<int> onFinish)
        {
            Observable.Timer(System.TimeSpan.FromSeconds(delay)).Subscribe((l) => {
                onFinish(0);
            });
        }
    }
}
