// Stand-in for the match-3 engine library's project-wide events (library not available).
using UnityEngine.Events;
using Yurowm.GameCore;

public static class Project
{
    /// <summary>A content is about to be destroyed (its context tells why).</summary>
    public static UnityEvent<ISlotContent> onSlotContentPrepareToDestroy = new UnityEvent<ISlotContent>();
    /// <summary>The board of a new session is built (slots and the level's own contents).</summary>
    public static UnityEvent onLevelCreate = new UnityEvent();
    /// <summary>The board is filled and the session starts playing.</summary>
    public static UnityEvent onLevelStart = new UnityEvent();
}
