/*
 * Spawns a prefab as a child of this object and drives its Animator from game events. Match events
 * fire a random standard trigger, while bomb, combo and booster-finish events fire a random combo
 * trigger. The moves stream switches a "timeout" bool when few moves remain. The subscriptions are
 * tied to the spawned instance through AddTo, so InitBarkness expects Start to have created it
 * first.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Yurowm.GameCore;
using Random = UnityEngine.Random;

public class BarkTwain : MonoBehaviour
{
    public GameObject barkTwainPrefab;
    private GameObject barkInstance;
    public List<string> standardTriggers = new List<string> { "action1", "action2" };
    public List<string> comboTriggers = new List<string> { "combo1", "combo2" };

    
    Animator _animator;
    /// <summary>
    /// Looks up the Animator lazily and caches it. It stays null until the instance exists, and
    /// callers use ?. so events arriving earlier are dropped.
    /// </summary>
    Animator animator {
        get {
            if (_animator == null && barkInstance != null)
                _animator = barkInstance.GetComponent<Animator>();
            return _animator;
 
        }
    }


    void Start() {
        CreateBarkness();
    }

    private void CreateBarkness() {
        barkInstance = Instantiate(barkTwainPrefab);
        // Parent first, then reset local values, so the instance sits at this object's origin with
        // unit scale whatever the world transform is.
        barkInstance.transform.SetParent(transform);
        barkInstance.transform.localScale = Vector3.one;
        barkInstance.transform.localPosition = Vector3.zero;
        barkInstance.transform.localRotation = Quaternion.identity;
    }

    private void ClearBarkness() {
        DestroyUtil.DestroyIfNotNull(barkInstance);
    }

    public void InitBarkness(MatchThreeSwapRule rule) {


        //Set Event handlers
        rule.onMatchEvent.Subscribe(b => RandomStandardAnimation()).AddTo(barkInstance);
        rule.onBombEvent.Subscribe(b => RandomBombAnimation()).AddTo(barkInstance);
        MonoBehaviourAssistant<BoosterAssistant>.main.onBoosterFinish.Subscribe(b => RandomComboAnimation()).AddTo(barkInstance);

        rule.onComboEvent.Subscribe(b => RandomComboAnimation()).AddTo(barkInstance);

        // Example: with design.movesCount 20 the threshold is 4, so 3 moves left sets timeout on,
        // and 4 or more sets it off.
        SessionInfo.current.movesEvent.Subscribe(i => LowMovesMode(i < SessionInfo.current.design.movesCount * 0.2f)).AddTo(barkInstance);
    }

    void RandomStandardAnimation() {
        animator?.SetTrigger(standardTriggers.GetRandomItem());
    }

    void RandomBombAnimation() {
        animator?.SetTrigger(comboTriggers.GetRandomItem());
    }

    void RandomComboAnimation() {
        animator?.SetTrigger(comboTriggers.GetRandomItem());
    }

    void LowMovesMode(bool enable) {
        animator?.SetBool("timeout", enable);
    }
}
