// Stand-in for the match-3 engine library's NodeEffect (library not available): flies from an emitter
// to a slot, then calls onReach (not drawn).
using UnityEngine;
using Yurowm.GameCore;

public class NodeEffect : IEffect
{
    public void SetTarget(Transform target)
    {
        targetTransform = target;
    }
}
