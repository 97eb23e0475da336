/*
 * Shows a live op's icon, name and description; its help button opens the reward state.
 */
using Common.Managers;
using Common.Managers.States;
using Newtonsoft.Json;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class LiveOpRepresentation : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI descriptionText;
    public Button helpButton;

    LiveOp liveOp;
    public void Init(LiveOp liveOp, string nameText, string descriptionText, Action onReturn)
    {
        this.liveOp = liveOp;
        // The icon sprite comes from LiveOpsManager by the live op's iconPath.
        icon.sprite = Manager.Get<LiveOpsManager>().GetSpriteResource(liveOp.iconPath);
        this.nameText.text = nameText;
        this.descriptionText.text = descriptionText;

        helpButton.AddClickListener(() =>
        {
            // Passes onReturn as both onStart and onBack, so either path the state takes runs the
            // same callback.
            Manager.Get<StateMachineManager>().PushState<LiveOpRewardState>(new LiveOpStartParameter { liveOp = liveOp, onStart = onReturn, onBack = onReturn });
        }, true);
    }
}
