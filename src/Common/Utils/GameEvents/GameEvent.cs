/*
 * Empty base type for events sent through GameEventsManager; it carries no data.
 */
namespace Common.Utils.GameEvents
{
    public class GameEvent
    {
    }
}
