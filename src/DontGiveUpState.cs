/*
 * Shows a pop-up listing the live-op points the player would lose and the extra moves they can
 * buy, built from a DontGiveUpStateStartParameter. StartState fills the connector's texts and
 * icons, wires the buttons and subscribes to the animator's state-enter events. The main button
 * only sets a flag and fires the "Hide" trigger. When the animator then enters "Hidden",
 * AnimatorBehavior pops this state and passes that flag to onAnimationFinish. The cancel button
 * goes straight to the caller's onCancel and skips the flag and the animation path.
 */
using Common.Managers;
using Common.Managers.Analytics;
using Common.Managers.States;
using Common.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class DontGiveUpState : HomeDesignState<DontGiveUpStateConnector>
{
    public GameObject plus;
    DontGiveUpStateStartParameter dontGiveUpStateStartParameter;
    /// <summary>
    /// Set to true only by the main button; AnimatorBehavior reads it to tell onAnimationFinish
    /// whether the pop-up closed through that button.
    /// </summary>
    bool buttonClicked = false;

    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        // The caller must pass a DontGiveUpStateStartParameter. Any other type leaves this field
        // null, and the loop below dereferences it.
        dontGiveUpStateStartParameter = startParameter as DontGiveUpStateStartParameter;
    
        var liveOpManager = Manager.Get<LiveOpsManager>();
        // Each entry pairs a live-op requirement key with the points at stake; the text fields are
        // set inside the loop, so with no entries whose live op is active they keep their prefab text.
        foreach (var liveOp in dontGiveUpStateStartParameter.possiveLiveOps)
        {
            // Entries whose requirement key returns null from LiveOpWithRequirement get no count
            // widget.
            if (liveOpManager.LiveOpWithRequirement(liveOp.Key) == null) continue;
            var liveOpCount = Object.Instantiate(connector.liveOpCountPrefab.gameObject, connector.liveOps.transform).GetComponent<LiveOpCount>();
            var liveOpForCount = liveOpManager.LiveOpWithRequirement(liveOp.Key);
            liveOpCount.Init(liveOpManager.GetSpriteResource(liveOpForCount.representationPath), liveOp.Value);

            connector.text.text = Manager.Get<TranslationsManager>().GetText("dont.give.up.text", "Keep event points that you've earned on this level");
            connector.headerText.text = dontGiveUpStateStartParameter.headerText;
            connector.buttonText.text = dontGiveUpStateStartParameter.buttonText;
        }
            
        connector.gameObject.AddStateMachineObserableEnter(state =>{
            AnimatorBehavior(state.StateInfo);
        });

        connector.mainButton.AddClickListener(() =>{
            buttonClicked = true;
            Hide();
        });
        connector.cancelButton.AddClickListener(dontGiveUpStateStartParameter.onCancel);
        // timesBought decides which purchase options show: 0 shows moves only, 1 adds the rocket,
        // and 2 or more shows all three. A negative value hides all of them.
        connector.addMoves.SetActive(dontGiveUpStateStartParameter.timesBought >= 0);
        connector.addRocket.SetActive(dontGiveUpStateStartParameter.timesBought >= 1);
        connector.addLightning.SetActive(dontGiveUpStateStartParameter.timesBought >= 2);

        connector.movesText.text = string.Format(Manager.Get<TranslationsManager>().GetText("add.moves", "{0} moves"), Manager.Get<ModelManager>().minigame.buyMovementMoves);

        // One plus marker per earlier purchase, capped at two: timesBought 5 gives 2 markers, and
        // -1 gives none.
        var count = Mathf.Clamp(dontGiveUpStateStartParameter.timesBought, 0, 2);
        for (int i = 0; i < count; i++) {
            Object.Instantiate(plus, connector.pluses.transform);
        }
    }

    void AnimatorBehavior(AnimatorStateInfo info)
    {
        if (info.IsName("Hidden"))
        {
            Manager.Get<StateMachineManager>().PopState();
            if (dontGiveUpStateStartParameter.onAnimationFinish != null)
                dontGiveUpStateStartParameter.onAnimationFinish(buttonClicked);
        }
    }

    public void Hide()
    {
        connector.GetComponent<Animator>().SetTrigger("Hide");
    }
}
