/*
 * Builds a sandwich variant whose graphics come from a shared version manager and are split into
 * per-layer child objects. Setup reads the layer and sprite set from slot content, builds the
 * layer objects (all hidden), and then reveals those the current layer calls for. Layer changes
 * only ever switch layer objects on, releasing each one's effect as it appears. Destruction that
 * isn't forced reports the stat name to the session, and the piece always reports three layers.
 */
using System.Collections;
using Common.Managers;
using UnityEngine;

public class Flower : Sandwich
{
    public override void LateChangeGraphicVersion(int idx = -1)
    {
        // An idx of -1 means use the stored graphicSet, so callers can rebuild the current look
        // without knowing it.
        var g = Manager.Get<GraphicVersionManager>().GetSandwichVersion(idx == -1 ? graphicSet : idx);

        g.transform.SetParent(iconObject.transform);
        g.transform.localPosition = Vector3.zero;
        g.transform.localScale = Vector3.one;

        // Each child of the version object becomes one layer, in child order; they start hidden,
        // and OnChangeLayer decides which to show.
        layerObjects = new GameObject[g.transform.childCount];

        for (int i = 0; i < layerObjects.Length; i++)
        {
            layerObjects[i] = g.transform.GetChild(i).gameObject;
            layerObjects[i].SetActive(false);
        }
    }

    public override void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info["layer"].Int;
        graphicSet = info["sprite"].Int;
        // Must run before OnChangeLayer, which indexes into the layerObjects array built here.
        LateChangeGraphicVersion();

        OnChangeLayer(layer);
    }

    public override void OnChangeLayer(int layer)
    {
        sound.Play("LayerDown");
        animator.Play("LayerDown");
        // Counts down from the last child to layer-1. With three children and layer 2, indices 2
        // and 1 are shown; layer 0 or 1 shows all three.
        for (int i = layerObjects.Length - 1; i >= Mathf.Max(layer-1, 0); i--)
        {
            if (!layerObjects[i].IsActive())
            {
                var effect = layerObjects[i].GetComponentInChildren<IEffect>(true);
                if (effect)
                {
                    effect.gameObject.SetActive(true);
                    // Moved to the scene root so the effect no longer sits under the layer object
                    // it came from.
                    effect.transform.SetParent(null);
                    effect.Play();
                }

                layerObjects[i].SetActive(true);
            }
        }
    }

    public override IEnumerator Destroying(bool isForced)
    {
        if (!isForced)
        {
            SessionInfo.current.AddPossibleLiveOps(this.StatName);
        }
        yield break;
    }

    public override int GetLayerCount()
    {
        return 3;
    }
}
