/*
 * Drives the level camera's ColorCorrectionLut2D from the FurnitureList on the same object, using
 * sourceLut[activeIndex] as the lookup texture; a negative index turns the effect off.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Common.Managers;

public class ChangeColorCorrection : FurnitureExtension
{
    public Texture2D[] sourceLut;

    /// <summary>
    /// -1 means no LUT is applied; Disable resets it, so the next Apply while loading starts again
    /// from effectiveness 0.
    /// </summary>
    private int currentIndex = -1;
    private ColorCorrectionLut2D colorCorrection;

    public override void Apply(bool loading)
    {
        var index = GetComponent<FurnitureList>().activeIndex;
        if (index < 0)
        {
            Disable();
            return;
        }

        if (colorCorrection == null)
            colorCorrection = Manager.Get<LevelManager>().levelThings.levelCamera.GetComponent<ColorCorrectionLut2D>();

        if (currentIndex < 0 && colorCorrection != null && loading) 
        {
            colorCorrection.effectiveness = 0f;
            colorCorrection.ChangeOverTime(-1f, 2f, sourceLut[index]);
        }
        else if(currentIndex != index)
        {
            colorCorrection.ChangeOverTime(-1f, -1f, sourceLut[index]);
        }

        colorCorrection.enabled = true;
        currentIndex = index;    
    }

    protected override void Disable()
    {
        currentIndex = -1;

        if (colorCorrection != null)
        {
            colorCorrection.effectiveness = 1.0f;
            colorCorrection.enabled = false;
        }
    }
}
