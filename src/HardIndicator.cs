/*
 * Shows the hard-level marker only when the current design's upper-cased name maps to the Hard
 * minigame type; with no design the marker is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;

public class HardIndicator : MonoBehaviour
{
    public GameObject indicator;
    public Image indiactorImage;
    public Image lightingImage;

    public void Init()
    {
        var currentDesign = Manager.Get<MinigameManager>().GetDesign();
        if (currentDesign != null)
        {
            var hard = Manager.Get<ModelManager>().levels.GetMinigameType(currentDesign.name.ToUpper()) == MinigameType.Hard;
            indicator.gameObject.SetActive(hard);

            // The tint is set on every call that has a design, even when the marker is hidden.
            indiactorImage.color = Manager.Get<GameUI.ColorManager>().GetColorForName("hard");
        }
        else
        {
            indicator.gameObject.SetActive(false);
        }
    }


}
