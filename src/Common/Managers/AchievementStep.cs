/*
 * Serializable data for one achievement step, holding its unlock count, its reward and amount, and
 * runtime unlock and claim state hidden from the inspector.
 */
using System;
using Common.Gameplay;
using UnityEngine;

namespace Common.Managers
{
    [Serializable]
    public class AchievementStep
    {
        public double countToUnlock;
        public Reward reward;
        public int rewardAmount;
        public Action claimAction;
        
        [HideInInspector]
        public Achievement achievement;
        [HideInInspector]
        public bool isUnlocked;
        [HideInInspector]
        public bool isClaimed;
    }
}
