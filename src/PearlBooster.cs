/*
 * A single-use booster, limited to chain and click rules, that adds eight Pearl chips through a
 * ChipsProvider on the BoosterAssistant's coroutine runner and afterwards registers the provider
 * as a session reaction.
 */
using UnityEngine;
using System.Collections;
using Yurowm.GameCore;
using System.Collections.Generic;

class PearlBooster : ISingleUseBooster, ILevelRuleExclusive {
    public bool IsCompatibleWith(LevelRule rule) {
        return rule is MatchChainRule || rule is MatchClickRule;
    }

    public override IEnumerator Run() {
        var provider = new ChipsProvider(5, new IntRange(2, 3), Content.GetPrefab<Pearl>());
        yield return MonoBehaviourAssistant<BoosterAssistant>.main.StartCoroutine(provider.AddChips(8));

        SessionInfo.current.AddReaction(provider);
    }
}
