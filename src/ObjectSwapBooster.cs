/*
 * A two-target booster that swaps the chips of two slots with an animated flight, a pair of trails
 * and a cat effect. Run starts TeleportChip on the booster's stored slots (cfw and slotTarget) and
 * passes a callback that advances the rule's matchDate and switches the rule to Gravity.
 * TeleportChip swaps the slot references straight away, then animates both chips across. When the
 * longer flight ends it restores the chips' depth and gravity, invokes the callback, clears the
 * booster mode and lets the coroutine finish.
 */
using UnityEngine;
using System.Collections;
using Yurowm.GameCore;
using UniRx;

class ObjectSwapBooster : ITwoTargetsBooster {

    public GameObject moveTrail;
    public GameObject magicCat;
    public float duration;
    private IChip sourceChip;
    private IChip targetChip;

    void AddTrails(GameObject a, GameObject b) {
        // The trail is created far off screen, then parented to the chip and zeroed locally, so it
        // starts exactly on the chip instead of where it was spawned.
        var trailInstance1 = Instantiate(moveTrail, new Vector3(-600000,0,0), Quaternion.identity, a.transform);
        trailInstance1.transform.localScale = Vector3.one;
        trailInstance1.transform.localPosition = Vector3.zero;
        UtilScript.EndEmitAndDestroy(trailInstance1, 3, 8.5f);

        var trailInstance2 = Instantiate(moveTrail, new Vector3(-600000, 0, 0), Quaternion.identity, b.transform);
        trailInstance2.transform.localScale = Vector3.one;
        trailInstance2.transform.localPosition = Vector3.zero;
        UtilScript.EndEmitAndDestroy(trailInstance2, 3, 8.5f);
    }

    public override IEnumerator Run() {
        yield return StartCoroutine(TeleportChip(cfw, slotTarget, () =>{
            SessionInfo.current.rule.matchDate++;
            SessionInfo.current.rule.SetMode(PlayingMode.Gravity, false);
        }));
    }

    IEnumerator TeleportChip(Slot source, Slot target, System.Action onFinish) {
        // If either chip is already being destroyed, nothing is swapped and the booster mode is
        // cleared, so the booster is abandoned.
        if ((source.chip is IDestroyable && (source.chip as IDestroyable).destroying) 
            || (target.chip is IDestroyable && (target.chip as IDestroyable).destroying)) {
            BoosterAssistant.main.boosterMode = null;
            yield break;
        }

        var catInstance = Instantiate(magicCat);
        // Viewport point (1, 0) is the bottom-right corner of the camera view, so the cat enters
        // from that corner.
        var startCatPos = GameCamera.camera.ViewportToWorldPoint(new Vector3(1f, 0, 0));
        catInstance.transform.position = startCatPos;

        //So we begin
        targetChip = target.chip;
        sourceChip = source.chip;

        // Both flight positions sit one unit closer to the camera in z, so the moving chips draw
        // in front of the board.
        var targetPos = target.transform.position.Add(z: -1);
        var sourcePos = source.transform.position.Add(z: -1);

        // The logical swap happens before any animation: each slot already holds the other chip
        // and each chip points back at its new slot.
        target.chip = sourceChip;
        sourceChip.slot = target;
        sourceChip.transform.position = targetPos;

        source.chip = targetChip;
        targetChip.slot = source;
        targetChip.transform.position = sourcePos;

        BoosterAssistant.main.RiseBoosterStartPlaying(name);
        UtilScript.EndEmitAndDestroy(selectParticleInstance, 0, 1.5f);
        AddTrails(sourceChip.gameObject, targetChip.gameObject);

        // Gravity stays off while the chips are in flight, so board physics does not pull them
        // while they are being lerped.
        sourceChip.gravityEnabled = false;
        targetChip.gravityEnabled = false;

        AudioAssistant.Shot("Boosters/Object swap");

        // This flight runs for 99% of the duration, so it ends just before the second one; its
        // completion sends the cat's finish trigger and destroys the cat 2.5 seconds later.
        FloatAnimator.CreateNewAnimation(v => {
            if (sourceChip != null)
                sourceChip.transform.position = Vector3.Lerp(sourcePos, targetPos, v);
        }, 0, 1, duration * 0.99f, () => {
            catInstance.GetComponent<Animator>().SetTrigger("finish");
            Observable.Timer(System.TimeSpan.FromSeconds(2.5)).Subscribe(l => {
                DestroyUtil.DestroyIfNotNull(catInstance);
            }).AddTo(catInstance);
        }, false, Common.Utils.EaseType.InOutQuad);

        bool animationFinished = false;

        FloatAnimator.CreateNewAnimation(v => {
            if (targetChip != null)
                targetChip.transform.position = Vector3.Lerp(targetPos, sourcePos, v);
        }, 0, 1, duration, () => {
            // The final positions add 1 to z, which undoes the earlier -1 offset and puts the
            // chips back at board depth.
            sourceChip.gameObject.transform.position = targetPos.Add(z: 1);
            targetChip.gameObject.transform.position = sourcePos.Add(z: 1);

            sourceChip.gravityEnabled = true;
            targetChip.gravityEnabled = true;
            onFinish ();

            BoosterAssistant.main.boosterMode = null;
            animationFinished = true;
        }, false, Common.Utils.EaseType.InOutQuad);

        // The coroutine only returns once the second flight's completion has run, so Run's caller
        // waits for the whole swap.
        while (!animationFinished)
            yield return null;
    }
}
