// Stand-in for the match-3 engine library's BoosterAssistant (library not available): runs a booster:
// an instance of its prefab waits for the player's target slot(s) when it needs them (not a passive
// booster, played at the level's start with no target), plays its Run,
// and when it is done the use is reported (onBoosterFinish, and the game's BoosterManager.UseBooster
// takes one from the stock) and the board settles.
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using Yurowm.GameCore;

public class BoosterAssistant : MonoBehaviourAssistant<BoosterAssistant>
{
    readonly Subject<string> boosterStartPlaying = new Subject<string>();
    readonly Subject<string> boosterFinish = new Subject<string>();

    /// <summary>The booster running (or waiting for its target); a booster sets it to null when it is done.</summary>
    public IBooster boosterMode { get; set; }

    public IObservable<string> onBoosterStartPlaying { get { return boosterStartPlaying; } }
    public IObservable<string> onBoosterFinish { get { return boosterFinish; } }
    public IObservable<string> onBoosterFinishEvent { get { return boosterFinish; } }

    public string GetCurrentBoosterName()
    {
        return boosterMode != null ? boosterMode.name : "";
    }

    public void RiseBoosterStartPlaying(string name)
    {
        boosterStartPlaying.OnNext(name);
    }

    public IEnumerator Run(IBooster prefab, bool passive = false)
    {
        var session = SessionInfo.current;
        if (prefab == null || boosterMode != null || session == null) yield break;
        var exclusive = prefab as ILevelRuleExclusive;
        if (exclusive != null && !exclusive.IsCompatibleWith(session.rule)) yield break;

        IBooster booster = Content.Emit(prefab);
        boosterMode = booster;
        var single = booster as IMultipleUseBooster;
        var two = booster as ITwoTargetsBooster;
        if (!passive && (single != null || two != null))
        {
            ControlAssistant.main.ChangeMode(ControlAssistant.ControlMode.Click);
            while (ReferenceEquals(boosterMode, booster) && (single != null ? single.cfw == null : two.slotTarget == null))
                yield return null;
            ControlAssistant.main.ChangeMode(ControlAssistant.ControlMode.Regular);
            if (!ReferenceEquals(boosterMode, booster))
            {
                booster.Kill();
                yield break;
            }
        }
        while (session.rule.GetMode() != PlayingMode.Wait && session.rule.GetMode() != PlayingMode.Finished)
            yield return null;
        if (session.rule.GetMode() == PlayingMode.Finished)
        {
            boosterMode = null;
            booster.Kill();
            yield break;
        }

        if (two == null) RiseBoosterStartPlaying(booster.name);
        session.rule.OnBoosterUsed();
        yield return booster.StartCoroutine(booster.Run());
        while (ReferenceEquals(boosterMode, booster) && !(booster is ISingleUseBooster))
            yield return null;
        boosterMode = null;

        // The game's stock of the booster goes down by one use (the engine's join to the game).
        GameLink.UseBooster(prefab.name);
        boosterFinish.OnNext(prefab.name);
        if (session.rule.GetMode() == PlayingMode.Wait || session.rule.GetMode() == PlayingMode.Swap)
            session.rule.SetMode(PlayingMode.Gravity);
        booster.Kill();
    }

    /// <summary>A slot the player tapped while a booster waits for its target.</summary>
    public void SelectSlot(Slot slot)
    {
        if (slot == null || slot.GetCurrentContent() == null) return;
        var single = boosterMode as IMultipleUseBooster;
        if (single != null && single.cfw == null)
        {
            single.cfw = slot;
            return;
        }
        var two = boosterMode as ITwoTargetsBooster;
        if (two == null || slot.chip == null) return;
        if (two.cfw == null)
        {
            two.cfw = slot;
            two.selectParticleInstance = new GameObject("BoosterSelection");
            two.selectParticleInstance.transform.position = slot.transform.position;
        }
        else if (slot != two.cfw)
            two.slotTarget = slot;
    }

    /// <summary>Drops the booster waiting for its target (one already playing ends on its own).</summary>
    public void Cancel()
    {
        if (boosterMode == null) return;
        var single = boosterMode as IMultipleUseBooster;
        var two = boosterMode as ITwoTargetsBooster;
        bool waiting = single != null ? single.cfw == null : two != null && two.slotTarget == null;
        if (!waiting) return;
        if (two != null && two.selectParticleInstance != null) Destroy(two.selectParticleInstance);
        boosterMode = null;
        ControlAssistant.main.ChangeMode(ControlAssistant.ControlMode.Regular);
    }
}
