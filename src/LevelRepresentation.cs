/*
 * 3D level representation that adds camera anchors, a path, final-animation points and interior
 * and exterior roots to LevelRepBase. Indoor levels show their interior on demand and initialize
 * furniture one list per frame. Outdoor levels (isOutdoor) keep the interior on, set it up at
 * once, and toggle the main Animator's terrain flag when the level is entered and left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using UnityEngine.Rendering;

[System.Serializable]
public class LevelRepresentation : LevelRepBase
{
    public GameObject main;
    public BezierSolution.BezierSpline bezierPath;
    public GameObject anchor;
    public GameObject cameraPosition;
    public GameObject interior;
    public GameObject exterior;
    public float finalAnimationFov;
    public GameObject finalAnimationAnchorStart;
    public GameObject finalAnimationAnchorStop;
    public GameObject lockIcon;
    public GameObject lockBlende;
    [Range(0, 5)]
    public float fovMulti = 1;
    public string startLevelDialog;
    public string finishLevelDialog;
    public bool isOutdoor = false;

    public GameObject GetAnchor()
    {
        // Falls back to main when no separate anchor is set; GetCameraPosition does the same.
        if (anchor != null)
            return anchor;

        return main;
    }

    /// <summary>
    /// Hides the base method rather than overriding it, so a call through a LevelRepBase reference
    /// runs the base version; this version skips ReloadShaders and enables the interior for outdoor
    /// levels.
    /// </summary>
    new public void AtCreation()
    {
        nameToFurniture = new Dictionary<string, PlacablesList>();

        if (furnitureList.Count == 0)
            return;

        foreach (var furniture in furnitureList)
        {
            if (furniture == null)
                continue;

            nameToFurniture[furniture.name] = furniture;
        }

        if (isOutdoor)
            EnableInterior(true);
    }

    public GameObject GetCameraPosition()
    {
        if (cameraPosition != null)
            return cameraPosition;

        return main;
    }

    public void DisableOutlines()
    {
        foreach (var furniture in furnitureList)
            furniture.EnableOutline(false);
    }

    public void EnableOutlines()
    {
        var counter = 0;

        // At most outlinesNumber buyable categories get an outline; every category is reset first.
        foreach (var furniture in furnitureList)
        {
            furniture.EnableOutline(false);

            if (counter < outlinesNumber && CanBuyCategory(furniture.name))
            {
                furniture.EnableOutline(true);
                counter++;
            }
        }
    }

    public void EnableInterior(bool enabled)
    {
        if (isOutdoor)
        {
            // Outdoor levels ignore enabled: the interior stays on and furniture is set up
            // synchronously.
            interior.SetActive(true);
            EnableBasicFurniture();
            return;
        }


        if (interior != null)
            interior.SetActive(enabled);

        if (enabled)
            CorutineProvider.instance.StartCoroutine(EnableInteriorEnumerator());
    }

    public void AtLevelEnter()
    {
        if (isOutdoor)
        {
            var animator = main.GetComponent<Animator>();
            if (animator != null)
                animator.SetBool("terrain", true);
        }
    }

    public void AtLevelLeave()
    {
        if (isOutdoor)
        {
            var animator = main.GetComponent<Animator>();
            if (animator != null)
                animator.SetBool("terrain", false);
        }
    }

    public void EnableExterior(bool enabled)
    {
        // Outdoor levels never toggle their exterior.
        if (exterior != null && !isOutdoor)
            exterior.SetActive(enabled);
    }

    private IEnumerator EnableInteriorEnumerator()
    {
        foreach (var furniture in furnitureList)
        {
            furniture.Init(levelData.data.GetPlacedObject(furniture.name));
            // Initializes one list per frame, then runs one extensions pass per frame, keeping the
            // same lists-before-extensions order as EnableBasicFurniture.
            yield return new WaitForEndOfFrame();
        }

        foreach (var furniture in furnitureList)
        {
            furniture.InitExtensions();
            yield return new WaitForEndOfFrame();
        }
    }
}
