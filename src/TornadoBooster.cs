/*
 * Runs the tornado booster as a coroutine. Every interactive chip is spun around a point beside
 * the camera, then the board is shuffled and the chips are turned back upright. Once the burst
 * particle is gone and nothing is falling, the booster mode is cleared and play returns to gravity
 * mode. A camera shake and a trail on each chip go with the spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Yurowm.GameCore;

class TornadoBooster : IMultipleUseBooster {

    public float timeToStopEmit = 2f;
    public float timeToKill = 1.5f;

    public GameObject trail;
    public GameObject clickParticle;
    GameObject clickParticleInstance;
    public float timeOfWhirpool = 0.75f;
    /// <summary>
    /// RotateAround takes degrees, so each chip turns speedOfWhirpool degrees per second; with 1200
    /// over 0.75 s that is 900 degrees, two and a half turns.
    /// </summary>
    public float speedOfWhirpool = 1200f;

    void CreateParticle()
    {
        clickParticleInstance = Instantiate(clickParticle);
        clickParticleInstance.transform.position = GameCamera.camera.transform.position.Add(0, 0, -3);
        MonoBehaviourSingleton<PerlinShake>.get.ActivateShake(1.2f, 2.5f, 0.2f, 0f);
        UtilScript.EndEmitAndDestroy(clickParticleInstance, timeToStopEmit, timeToKill);
    }

    void CreateTrail(Slot target)
    {
        if (target.chip is IDestroyable && (target.chip as IDestroyable).destroying)
        {
            return;
        }

        IChip chip = target.chip;
        if (chip == null) return;

        // The trail is parented to the chip so it moves with the chip during the spin.
        var trailInstance = Instantiate(trail, chip.transform.position.Add(0, 0, -1), Quaternion.identity, chip.transform);
        trailInstance.transform.localScale = Vector3.one;
        var setSpriteColor = trailInstance.GetComponent<SetSpriteColor>();
        if (chip.colored != null && setSpriteColor != null)
        {
            setSpriteColor.SetColor(chip.colored.color, true);
        }
        UtilScript.EndEmitAndDestroy(trailInstance, 1f, 1.5f);
    }


    public override IEnumerator Run()
    {
        var interactiveSlots = Slot.GetInteractiveSlots();

        var positionToGo = GameCamera.camera.transform.position.Add(0.5f, 0, -3);

        CreateParticle();

        foreach (Slot target in interactiveSlots)
        {
            if (target.chip != null)
            {
                target.chip.StopFlashing();
            }
            
            CreateTrail(target);

            FloatAnimator.CreateNewAnimation(
                (v) =>
                {
                    if (target != null && target.chip != null)
                    {
                        // The animator value v is ignored; each frame adds a turn scaled by
                        // Time.deltaTime, so the total angle depends on how long the animation
                        // runs.
                        target.chip.transform.RotateAround(positionToGo, Vector3.back, speedOfWhirpool * Time.deltaTime);
                    }
                },
                0,
                1f,
                timeOfWhirpool,
                () => { });
        }
        AudioAssistant.Shot("Boosters/Tornado");

        // The extra 0.05 s lets every spin animation end before Shuffle rearranges the chips.
        yield return new WaitForSeconds(timeOfWhirpool + 0.05f);

        SessionInfo.current.rule.Shuffle();

        foreach (Slot target in interactiveSlots)
        {
            Quaternion currentQuad = target.transform.rotation;

            FloatAnimator.CreateNewAnimation(
              (v) =>
              {
                  if (target != null && target.chip != null)
                  {
                      // Each chip is eased over 0.3 s from its slot's rotation, captured before
                      // this animation starts, to identity.
                      target.chip.transform.rotation = Quaternion.Lerp(currentQuad, Quaternion.identity, v);
                  }
              },
              0,
              1f,
              0.3f,
              () => { }
              );
        }



        while (clickParticleInstance != null || ILiveContent.Contains<IChip>(x => x.falling))
        {
            yield return new WaitForSeconds(0.1f);
        }
        MonoBehaviourAssistant<BoosterAssistant>.main.boosterMode = null;
        SessionInfo.current.rule.SetMode(PlayingMode.Gravity);
    }
}
