/*
 * Makes a three-layer flower variant of the colored sandwich block that shows its layers by
 * switching child objects on, not by destroying them. Setup loads the graphic version under
 * iconObject, which hides every layer child, and then OnChangeLayer switches on the children from
 * the end of the array down to one below the current layer. Destroying records the live-ops stat
 * but does not clear the layers the way the base class does.
 */
using System.Collections;
using Common.Managers;
using UnityEngine;

public class ColoredFlower : ColoredSandwich
{
    public override void LateChangeGraphicVersion(int idx = -1)
    {
        GameObject version = Manager.Get<GraphicVersionManager>()
            .GetSandwichVersion(idx == -1 ? graphicSet : idx);
        
        version.transform.SetParent(iconObject.transform);
        version.transform.localPosition = Vector3.zero;
        version.transform.localScale = Vector3.one;

        // Each child of the loaded graphic becomes one layer entry, in child order, and starts
        // hidden so that OnChangeLayer decides what shows.
        layerObjects = new GameObject[version.transform.childCount];
        for (int i = 0; i < layerObjects.Length; i++)
        {
            layerObjects[i] = version.transform.GetChild(i).gameObject;
            layerObjects[i].SetActive(false);
        }
    }

    public override void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        color = info["color"].ItemColor;
        layer = info["layer"].Int;
        graphicSet = info["sprite"].Int;
        LateChangeGraphicVersion(-1);
        
        OnChangeLayer(layer);
        ISlotContent.Repaint(this, _color);
    }
    
    public override void OnChangeLayer(int layer)
    {
        sound.Play("LayerDown");
        animator.Play("LayerDown");
        
        // The lower bound is layer - 1, clamped at 0: with 3 objects and layer 2, indices 2 and 1
        // switch on; with layer 0 or 1, all three do.
        for (int i = layerObjects.Length - 1; i >= Mathf.Max(layer - 1, 0); i--)
        {
            if (layerObjects[i].IsActive() == false)
            {
                var effect = layerObjects[i].GetComponentInChildren<IEffect>(true);
                if (effect)
                {
                    effect.gameObject.SetActive(true);
                    // Detaching moves the effect to the scene root, so its transform no longer
                    // follows the layer object.
                    effect.transform.SetParent(null);
                    effect.Play();
                }
                
                layerObjects[i].gameObject.SetActive(true);
            }
        }
    }
    
    public override IEnumerator Destroying(bool isForced)
    {
        if (!isForced)
        {
            SessionInfo.current.AddPossibleLiveOps(StatName, 1);
        }
        yield break;
    }

    public override int GetLayerCount() => 3;
}
