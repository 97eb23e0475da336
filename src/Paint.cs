/*
 * A three-layer sandwich slot content that can hold a chip. Its graphic-version hooks are empty,
 * and setup reads the layer and sprite set from the content info before applying the layer.
 */
using UnityEngine;
using Yurowm.GameCore;

public class Paint : Sandwich {
    public override void LateChangeGraphicVersion(int idx) {
        // Nothing
    }

    public override void ChangeGraphicVersion() {
        // Nothing
    }

    public override bool CanItContainChip() {
        return true;
    }

    void Start () {
        var spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        var color = spriteRenderer.color;
        color.a = 255;
        spriteRenderer.color = color;
    }

    public override int GetLayerCount() {
        return 3;
    }

    /// <summary>
    /// Each layer change plays the layer-down sound and animation, then Relayer applies the new
    /// layer to this object.
    /// </summary>
    public override void OnChangeLayer(int layer) {
        sound.Play("LayerDown");
        animator.Play("LayerDown");

        ISlotContent.Relayer(this, layer);
    }

    public override void OnSetupByContentInfo(Slot slot, SlotContent info) {

        layer = info["layer"].Int;
        graphicSet = info["sprite"].Int;

        // Calling OnChangeLayer during setup means the layer-down sound and animation also play
        // when the level is loaded.
        OnChangeLayer(layer);
    }
}
