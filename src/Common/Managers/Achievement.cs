using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// An achievement asset, listed in AchievementsList; no achievement is set up in this game.
    /// </summary>
    public class Achievement : ScriptableObject
    {
    }
}
