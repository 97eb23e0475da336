/*
 * Shows a live op's progress as a slider of currentCount against required. Each reward tier gets
 * an icon, a checkpoint number and a bar, placed along the slider's fill area at that tier's share
 * of the total. StartState reads the fill area's world corners once and passes its top-left point
 * and width to CreateRewardIcons. UpdateState refreshes the countdown to the end of the live op
 * and pops the state once the live op has ended.
 */
using System;
using Common.Managers;
using Common.Managers.States;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class LiveOpStartParameter : StartParameter
{
    public LiveOp liveOp;
    public Action onBack;
    public Action onStart;
}

public class LiveOpRewardState : HomeDesignState<LiveOpRewardConnector>
{
    public RewardIcon iconPrefab;
    public GameObject checkpointPrefab;
    public GameObject barPrefab;
    /// <summary>
    /// One pose is picked at random for the dog image at each start.
    /// </summary>
    public Sprite[] poses;

    LiveOpStartParameter liveOpStartParameter;
    LiveOp liveOp;
    LiveOpsManager liveOpManager;

    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        liveOpStartParameter = startParameter as LiveOpStartParameter;
        
        liveOp = liveOpStartParameter.liveOp;

        liveOpManager = Manager.Get<LiveOpsManager>();

        connector.headerText.text = Manager.Get<TranslationsManager>().GetText(liveOp.nameKey, "EVENT");
        connector.graphic.sprite = liveOpManager.GetSpriteResource(liveOp.graphicPath);
        connector.indicatorRepresentation.sprite = liveOpManager.GetSpriteResource(liveOp.representationPath);

        connector.text.text = Manager.Get<TranslationsManager>().GetText(liveOp.descriptionKey, "");

        connector.slider.maxValue = liveOp.required;
        connector.slider.value = liveOp.currentCount;

        connector.back.AddClickListener(liveOpStartParameter.onBack);
        connector.start.AddClickListener(liveOpStartParameter.onStart);
        connector.play.text = Manager.Get<TranslationsManager>().GetText("live.op.reward.play", "Go Challenge");

        // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that order,
        // so v[1] and v[2] are the two ends of the top edge.
        Vector3[] v = new Vector3[4];
        connector.fillArea.GetWorldCorners(v);

        Vector3 left = v[1];
        Vector3 right = v[2];
        float distance = Vector3.Distance(left, right);

        connector.count.text = liveOpStartParameter.liveOp.currentCount.ToString();

        connector.dog.sprite = poses.GetRandom();

        CreateRewardIcons(v, left, distance);
    }

    void CreateRewardIcons(Vector3[] v, Vector3 left, float distance)
    {
        foreach (var reward in liveOpStartParameter.liveOp.rewards)
        {
            // Floats prevent integer division, and liveOp.required must be non-zero to give a
            // finite position. Example: left.x 100, distance 400, and a tier needing 50 of 200
            // gives 100 + 400 × 0.25 = 200.
            float childPosX = left.x + distance * ((float)reward.required / (float)liveOpStartParameter.liveOp.required);
            var iconObject = Instantiate(iconPrefab.gameObject, connector.icons.transform);

            GameObject markerObject = null;
            // v is refilled with the container's corners; the placement uses only left and
            // distance, which were taken from the fill area earlier.
            connector.icons.GetComponent<RectTransform>().GetWorldCorners(v);
            // Only x is moved; y and z keep the values the prefab has inside its container.
            iconObject.transform.position = new Vector3(childPosX, iconObject.transform.position.y, iconObject.transform.position.z);
            var rewardIcon = iconObject.GetComponent<RewardIcon>();
           
            rewardIcon.icon.sprite = liveOpManager.GetSpriteResource(reward.iconPath);
            rewardIcon.ReparentLabel(connector.labels.transform);

            // Only the tier's first item decides the label. An item that is neither "INF_E" nor
            // "HC" and has value 1 loses its label entirely.
            var rew = reward.rewards.FirstOrDefault();
            if (rew.rewardType == "INF_E") // INFINITY ENERGY   
                rewardIcon.text.text = rew.value.ToString() + "h";
            else if (rew.rewardType == "HC") // HARD CURRENCY
                rewardIcon.text.text = rew.value.ToString();
            else if (rew.value > 1) // ITEMS
                rewardIcon.text.text = rew.value.ToString();
            else
                Destroy(rewardIcon.label);

            markerObject = Instantiate(checkpointPrefab, connector.checkpoints.transform);

            connector.checkpoints.GetComponent<RectTransform>().GetWorldCorners(v);
            markerObject.transform.position = new Vector3(childPosX, markerObject.transform.position.y, markerObject.transform.position.z);
            markerObject.GetComponent<TMPro.TextMeshProUGUI>().text = reward.required.ToString();

            markerObject = Instantiate(barPrefab, connector.bars.transform);

            connector.bars.GetComponent<RectTransform>().GetWorldCorners(v);
            markerObject.transform.position = new Vector3(childPosX, markerObject.transform.position.y, markerObject.transform.position.z);
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();
        // The end is the start moved forward by duration days.
        System.DateTime toEnd = liveOp.start.AddDays(liveOp.duration);
        System.DateTime cur = Manager.Get<TimeManager>().GetCurrentTime();
        System.TimeSpan diff = toEnd - cur;
        // Above one day the text shows whole days plus one: 2.3 days shows (int)3.3 = 3. Otherwise
        // it shows unpadded hours, minutes and seconds, such as 5:3:9.
        if (diff.TotalDays > 1)
            connector.timer.text = string.Format(Manager.Get<TranslationsManager>().GetText("live.ops.days", "{0} DAYS"), (int)(diff.TotalDays + 1));
        else
            connector.timer.text = string.Format("{0}:{1}:{2}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);

        // Once the current time passes the end, the screen closes itself.
        if (cur > toEnd)
            Manager.Get<StateMachineManager>().PopState();
    }
}
