/*
 * Runs a hammer booster on the cell held in cfw: a hammer flies in, strikes, hits the target, and
 * flies back out. Run starts the sequence, waits 1.5 seconds, and then returns control to regular
 * play and clears cfw and the booster mode. The strike is scheduled through FloatAnimator and
 * UniRx timers, so the hit lands while Run is still waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

internal class GloveBooster : IMultipleUseBooster
{
    public GameObject clickParticle;
    private GameObject clickParticleInstance;

    public GameObject hammerToSpawn;

    private GameObject hammer;

    /// <summary>
    /// Does nothing when no target is set.
    /// </summary>
    private void CreateParticle()
    {
        if (cfw != null)
        {
            hammer = UnityEngine.Object.Instantiate(hammerToSpawn);
            // Starts the hammer offset from the target by (0, -10, -3) and slides it in over 0.4
            // seconds.
            hammer.transform.position = cfw.transform.position.Add(0f, -10f, -3f);

            var firstPos = hammer.transform.position;
            var targetPos = cfw.transform.position;
            // Start and end points are captured here, so the return slide doesn't read cfw again.
            FloatAnimator.CreateNewAnimation(f =>
            {
                hammer.transform.position = Vector3.Lerp(firstPos, targetPos, f);
            }, 0f, 1f, 0.4f, () =>
            {
                hammer.GetComponent<Animator>().SetTrigger("play");
                // The hit fires 0.4 + 0.65 = 1.05 seconds after launch, before Run clears cfw at
                // 1.5 seconds.
                Observable.Timer(TimeSpan.FromSeconds(0.65f)).Subscribe(l =>
                {
                    clickParticleInstance = UnityEngine.Object.Instantiate(clickParticle);
                    clickParticleInstance.transform.position = cfw.transform.position;
                    UtilScript.EndEmitAndDestroy(clickParticleInstance, 0.1f, 1.5f);

                    MonoBehaviourSingleton<PerlinShake>.get.ActivateShake(0.25f, 16f, 0.45f, 0f);
                    
                    // Visual effects and the shake play even when cancelled; only the sound, the
                    // hit and the match counter depend on it.
                    if (!IsCanceled())
                    {
                        AudioAssistant.Shot("Boosters/Hammer");
                    
                        cfw.HitAndScore();
                        
                        SessionInfo.current.rule.matchDate++;
                    }

                    // Half a second after the strike, the hammer slides back over 0.3 seconds and
                    // is then destroyed.
                    Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe((lv) =>
                    {
                        FloatAnimator.CreateNewAnimation(f =>
                        {
                            hammer.transform.position = Vector3.Lerp(targetPos, firstPos, f);
                        }, 0f, 1f, 0.3f, () =>
                        {
                            DestroyUtil.DestroyIfNotNull(hammer);
                        });
                    });
                });
            });
        }
    }

    public override IEnumerator Run()
    {
        List<Slot> activeSlots = new List<Slot>();

        foreach (Slot s in Slot.GetInteractiveSlots())
        {
            if ((s.chip != null && s.chip.IsSelectable) || (s.block != null && s.block.IsSelectable))
                activeSlots.Add(s);
        }

        CreateParticle();

        // Matches the length of the hammer sequence's strike before control and booster mode are
        // reset.
        yield return new WaitForSeconds(1.5f);

        ControlAssistant.main.ChangeMode(ControlAssistant.ControlMode.Regular);
        cfw = null;

        BoosterAssistant.main.boosterMode = null;
        // Switches play back to gravity mode once the booster is done.
        SessionInfo.current.rule.SetMode(PlayingMode.Gravity, false);
    }
}
