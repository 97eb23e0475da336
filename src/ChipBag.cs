/*
 * Decides what piece each newly spawned field slot receives. Init loads the four prefabs,
 * SetValues takes the level's weights, and SimpleInit builds two RandomBag instances: one of
 * colors from the session's color mask with equal weights, and one of type codes weighted by the
 * probability fields. CreateChip draws one color and one type, then asks FieldAssistant to create
 * the matching content. RemoveBrooms moves the broom weight onto simple chips and rebuilds the
 * type bag. Init, SetValues and SimpleInit must run before CreateChip or RemoveBrooms.
 */
using Common.Managers;
using Yurowm.GameCore;
using UnityEngine;
using TMPro;
using Common.Utils;
using System.Collections.Generic;

public class ChipBag : Singleton<ChipBag>
{
    public int bagSize = 100;
    public float simpleChipProb = 100;

    public RandomBag colorBag;
    public RandomBag typeBag;
    public static bool active = false;

    public int colorSequenceSize = 1;

    //types
    private Broom broom;
    private SimpleChip mainChip;
    private SimpleBomb simpleBomb;
    private GrayBomb grayBomb;

    public float bombProb = 0f;
    public float grayBombProb = 0f;
    public float broomProb = 0f;

    List<object> typeArray;
    List<float> weightsArray;

    public void Init()
    {
        mainChip = Content.GetPrefab<SimpleChip>(x => x != null);
        simpleBomb = Content.GetPrefab<SimpleBomb>();
        grayBomb = Content.GetPrefab<GrayBomb>();
        broom = Content.GetPrefab<Broom>();
    }

    public void SetValues(int bagSize, int colorSequenceSize, float grayBombProb, float simpleChipProb, LevelDesign design)
    {
        if (design != null)
        {
            broomProb = design.broomProb;
        }

        this.bagSize = bagSize;
        this.grayBombProb = grayBombProb;
        // The broom weight is taken out of the simple chip weight so the two share the given
        // total; for example simpleChipProb 100 with broomProb 5 gives SC 95 and B 5. With a null
        // design, broomProb keeps its earlier value.
        this.simpleChipProb = simpleChipProb - broomProb;
        this.colorSequenceSize = colorSequenceSize;
    }

    public void SimpleInit()
    {
        // Every color gets an equal share; with four colors in the mask each weight is 0.25.
        float prob = 1f / SessionInfo.current.colorMask.Count;

        List<object> colors = new List<object>();
        List<float> weights = new List<float>();

        foreach (var item in SessionInfo.current.colorMask)
        {
            colors.Add(item.Value);
            weights.Add(prob);
        }

        colorBag = new RandomBag();

        colorBag.Initialize(colors, weights, bagSize, colorSequenceSize);

        // Each code maps to a CreateChip branch: SC simple chip, B broom, GB gray bomb, SB simple
        // bomb. bombProb is not set by SetValues, so it keeps its field value.
        typeArray = new List<object>() { "SC", "B", "GB", "SB" };
        weightsArray = new List<float>() { simpleChipProb, broomProb, grayBombProb, bombProb };

        typeBag = new RandomBag();
        typeBag.Initialize(typeArray, weightsArray, bagSize, 100);
    }

    public void RemoveBrooms()
    {
        // Requires SimpleInit to have run and both B and SC to still be in typeArray.
        int indexBroom = typeArray.FindIndex(t => t.ToString() == "B");
        int indexSimple = typeArray.FindIndex(t => t.ToString() == "SC");

        // For example, SC 95 and B 5 become a single SC entry of 100.
        weightsArray[indexSimple] += weightsArray[indexBroom];

        typeArray.RemoveAt(indexBroom);
        weightsArray.RemoveAt(indexBroom);

        typeBag.Initialize(typeArray, weightsArray, bagSize, 100);
    }

    private void CreateBroom(Slot slot, Vector3 offset)
    {
        FieldAssistant.main.CreateNewContent(broom, slot, offset, ItemColor.Dust);
    }

    private void CreateSimpleChip(Slot slot, Vector3 offset, ItemColor color)
    {
        FieldAssistant.main.CreateNewContent(mainChip, slot, offset, color);
    }

    private void CreateSimpleBomb(Slot slot, Vector3 offset, ItemColor color)
    {
        FieldAssistant.main.CreateNewContent(simpleBomb, slot, offset, color);
    }

    private void CreateGrayBomb(Slot slot, Vector3 offset, ItemColor color)
    {
        FieldAssistant.main.CreateNewContent(grayBomb, slot, offset, color);
    }

    public void CreateChip(Slot slot, Vector3 offset)
    {
		// A color is drawn even when the type turns out to be a broom, which uses ItemColor.Dust
		// instead, so each call consumes one draw from both bags.
		ItemColor color = (ItemColor)colorBag.GetItem();
        string type = (string)typeBag.GetItem();

        if (type.Equals("SB"))
        {
            CreateSimpleBomb(slot, offset, color);
            return;
        }

        if (type.Equals("GB"))
        {
            CreateGrayBomb(slot, offset, color);
            return;
        }

        if (type.Equals("B"))
        {
            CreateBroom(slot, offset);
            return;
        }

        // SC, and any other code not matched above, produces a simple chip.
        CreateSimpleChip(slot, offset, color);
    }
}
