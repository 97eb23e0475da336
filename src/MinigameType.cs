/// <summary>
/// The kind of match-3 run: a main-line level, one of the hard levels the model lists, or an
/// event's level.
/// </summary>
public enum MinigameType
{
    Normal,
    Hard,
    Event
}
