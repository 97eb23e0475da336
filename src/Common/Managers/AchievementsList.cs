/*
 * ScriptableObject asset, created from the editor asset menu, that holds the list of available
 * achievements.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common.Managers
{
    [CreateAssetMenu(fileName = "AchievementsList", menuName = "ScriptableObjects/Achievements/AchievementsList", order = 2)]
    public class AchievementsList : ScriptableObject
    {
        public List<Achievement> availableAchievements;
    }
}
