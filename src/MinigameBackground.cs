/*
 * Styles the minigame background by type: Init toggles the floor, picks the background colour and
 * floor sprite, sets the shared glow colour, and stretches itself over its parent.
 */
using Common.Managers;
using GameUI;
using UnityEngine;
using UnityEngine.UI;


public class MinigameBackground : MonoBehaviour
{
    public Image backgroundColor;
    public GameObject floor;
    public UnityEngine.UI.Image floorMain;

    public Sprite colorNormal;
    public Sprite colorSpecial;
    public Sprite colorEvent;

    public Sprite floorNormal;
    public Sprite floorSpecial;
    public Sprite floorEvent;

    public Material glowMaterial;

    public void Init(bool showFloor, MinigameType? minigameType)
    {
        floor.SetActive(showFloor);

        // A null type or any other value hits default and leaves the colour and floor sprite
        // unchanged.
        switch (minigameType)
        {
            case MinigameType.Normal:
                backgroundColor.color = Manager.Get<ColorManager>().GetColorForName("minigameNormal");
                floorMain.sprite = floorNormal;
                break;
            case MinigameType.Hard:
                backgroundColor.color = Manager.Get<ColorManager>().GetColorForName("minigameSpecial");
                floorMain.sprite = floorSpecial;
                break;
            case MinigameType.Event:
                backgroundColor.color = Manager.Get<ColorManager>().GetColorForName("minigameEvent");
                floorMain.sprite = floorEvent;
                break;
            default:
                break;
        }

        // Only Hard uses glowSpecial; Normal, Event and null all use glowNormal.
        var color = Manager.Get<ColorManager>().GetColorForName(minigameType == MinigameType.Hard ? "glowSpecial" : "glowNormal");
        // Sets the colour on the material itself, so every graphic using glowMaterial changes.
        glowMaterial.SetColor("_TileColor", color);

        var rectTransform = GetComponent<RectTransform>();
        // Anchors from 0 to 1 with zero offsets make the rect fill its parent.
        rectTransform.anchorMax = Vector2.one;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.offsetMin = rectTransform.offsetMax = Vector2.zero;
    }
}
