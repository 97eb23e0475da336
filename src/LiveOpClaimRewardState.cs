/*
 * Shows the reward of a live op and lets the player claim it. The start parameter picks a reward
 * tier, and each item in that tier gets an icon with an optional amount label. The claim button
 * calls onClaim once and fires "Hide". When the animator enters "Hidden", the state pops and
 * onAnimationFinish receives whether the claim button closed it.
 */
using Common.Managers;
using Common.Managers.States;
using UniRx;
using System;
using UnityEngine;
using System.Linq;

public class LiveOpClaimRewardStartParameter : StartParameter
{
    public LiveOp liveOp;
    public Action onClaim;
    public Action<bool> onAnimationFinish; 
    /// <summary>
    /// When true, the first reward tier is shown instead of the one the live op reports as
    /// claimable.
    /// </summary>
    public bool force;
}

public class LiveOpClaimRewardState : HomeDesignState<LiveOpClaimRewardStateConnector>
{
    public LiveOpRewardRepresentation liveOpRepresentationPrefab;
    public LiveOpClaimRewardStartParameter liveOpClaimRewardStartParameter;
    bool buttonClicked = false;

    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        buttonClicked = false;

        connector.GetComponent<Animator>().SetTrigger("Show");

        connector.gameObject.AddStateMachineObserableEnter(state =>
        {
            AnimatorBehavior(state.StateInfo);
        });

        liveOpClaimRewardStartParameter = startParameter as LiveOpClaimRewardStartParameter;

        // force takes the first entry of rewards; otherwise GetRewardsToClaim on the live op
        // chooses the tier.
        var reward = liveOpClaimRewardStartParameter.force ? liveOpClaimRewardStartParameter.liveOp.rewards.FirstOrDefault() : liveOpClaimRewardStartParameter.liveOp.GetRewardsToClaim();

        LiveOpsManager liveOpManager = Manager.Get<LiveOpsManager>();
        TranslationsManager translationsManager = Manager.Get<TranslationsManager>();

        foreach (var rew in reward.rewards)
        {
            var representation = Instantiate(liveOpRepresentationPrefab, connector.rewards.transform).GetComponent<LiveOpRewardRepresentation>();
            representation.image.sprite = liveOpManager.GetSpriteResource(rew.iconPath);
            // The amount label is shown for infinite energy always, and for other items only when
            // the value is above 1, so a single item shows just its icon.
            representation.text.transform.parent.gameObject.SetActive(rew.rewardType == "INF_E" || rew.value > 1);

            string toWrite = "";
            // "INF_E" values are shown as hours: a value of 2 shows "2h".
            if (rew.rewardType == "INF_E")
                toWrite = rew.value.ToString() + "h";
            else
                toWrite = rew.value.ToString();

            representation.text.text = toWrite;
        }

        connector.textName.text = translationsManager.GetText(liveOpClaimRewardStartParameter.liveOp.nameKey, "Event");
        connector.textReward.text = translationsManager.GetText("live.ops.reward", "Claim reward");
        connector.textEventReward.text = translationsManager.GetText("live.ops.event.reward", "event reward:");

        connector.claim.AddClickListener(() =>
        {
            // Claim happens before hiding, once; the flag tells onAnimationFinish the pop-up
            // closed through claiming.
            if (buttonClicked) return;
            buttonClicked = true;
            liveOpClaimRewardStartParameter.onClaim();
            Hide();
        });

    }

    public void Hide()
    {
        connector.GetComponent<Animator>().SetTrigger("Hide");
    }

    void AnimatorBehavior(AnimatorStateInfo info)
    {
        if (info.IsName("Hidden"))
        {
            Manager.Get<StateMachineManager>().PopState();
            if (liveOpClaimRewardStartParameter.onAnimationFinish != null)
                liveOpClaimRewardStartParameter.onAnimationFinish(buttonClicked);
        }
    }
}
