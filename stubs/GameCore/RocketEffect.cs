// Stand-in for the match-3 engine library's RocketEffect (library not available): flies to a point,
// then calls onReach (not drawn).
using UnityEngine;

namespace Yurowm.GameCore
{
    public class RocketEffect : IEffect
    {
        public void SetTarget(Vector3 target)
        {
            targetPosition = target;
        }
    }
}
