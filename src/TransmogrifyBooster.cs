/*
 * Turns up to GetCount interactive slots into bombs. Each pick sends a collection effect carrying
 * a weighted-random bomb type to the slot, and on arrival the slot's content is replaced with that
 * bomb. Simple chips are used first, then blocks. The coroutine then waits for the particles,
 * advances matchDate and clears the booster mode.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

class TransmogrifyBooster : IMultipleUseBooster {
    public GameObject showParticles;

    [ContentSelector]
    public CollectionEffect nodeEffect;
    [ContentSelector(typeof(IBomb))]
    public List<IChip> bombTypes;
    public List<float> bombWeight;

    GameObject showParticlesInst;

    void CreateParticles(Slot target)
    {
        showParticlesInst = Instantiate(showParticles, target.transform.position, Quaternion.identity);
        UtilScript.EndEmitAndDestroy(showParticlesInst, 2, 0);
    }
    
    public override IEnumerator Run()
    {
        var targets = Slot.GetInteractiveSlots();
        targets = targets.Where(x => x.GetCurrentContent() is SimpleChip).ToList();

        for (int i = 0; i < GetCount(); i++)
        {
            if (targets.Count < 1) targets = Slot.GetInteractiveSlots().Where(x => x.GetCurrentContent() is IBlock).ToList();
            // With neither left, the rest of the count has nothing to turn.
            if (targets.Count < 1) break;

            // Taking the slot out of the list keeps it from being picked twice from the same list.
            var targetSlot = targets.GetAndRemoveRandomItem();
            CreateParticles(targetSlot);

            var collect = Content.Emit(nodeEffect);
            collect.transform.position = targetSlot.transform.position;
            collect.SetTarget(targetSlot.transform);
            // bombWeight is indexed alongside bombTypes, so the two lists must match in length and
            // order.
            var bomb = bombTypes[RandomWeights.GetWeightedRandom(bombWeight)];
            SessionInfo.current.AddPossibleLiveOps("Create" + bomb.StatName);

            collect.SetItem(bomb, targetSlot.color);

            collect.onReach = () => {
                targetSlot.GetCurrentContent().DestroyHard();
                MonoBehaviourAssistant<FieldAssistant>.main.Add(bomb, targetSlot);
            };

            collect.Play();

            yield return new WaitForSeconds(0.1f);
        }

        // Only the last particle instance is held in showParticlesInst, so this waits on that one
        // alone.
        while (showParticlesInst != null)
        {
            yield return new WaitForSeconds(1);
        }

        SessionInfo.current.rule.matchDate++;

        MonoBehaviourAssistant<BoosterAssistant>.main.boosterMode = null;
    }
}
