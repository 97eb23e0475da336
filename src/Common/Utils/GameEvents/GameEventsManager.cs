/*
 * Static broadcast hub: code subscribes to listeners and Propagate synchronously calls every
 * subscriber.
 */
namespace Common.Utils.GameEvents
{
    public static class GameEventsManager
    {
        public delegate void OnGameEvent(GameEvent ev);
        public static event OnGameEvent listeners;

        public static void Propagate(GameEvent ev)
        {
            // The null check makes Propagate do nothing when nothing has subscribed.
            listeners?.Invoke(ev);
        }
    }
}
