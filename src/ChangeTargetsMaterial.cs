/*
 * Copies the material of the first MeshRenderer under this object onto the first MeshRenderer of
 * each target, and puts the targets' own materials back on Disable.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(FurnitureList))]
public class ChangeTargetsMaterial : FurnitureExtension
{
    public FurnitureList[] targets;
    /// <summary>
    /// Original material per target renderer, which Disable puts back.
    /// </summary>
    Dictionary<MeshRenderer, Material> oldMaterials = new Dictionary<MeshRenderer, Material>();

    public override void Apply(bool loading)
    {
        var renderer = GetComponentInChildren<MeshRenderer>();

        if(renderer)
        {
            foreach (var target in targets)
            {
                var renderTarget = target.GetComponentInChildren<MeshRenderer>();
                if(renderTarget)
                {
                    // Each target's own material is kept once, so a repeated Apply does not store the
                    // copied one.
                    if (!oldMaterials.ContainsKey(renderTarget))
                        oldMaterials[renderTarget] = renderTarget.material;
                    renderTarget.material = renderer.material;
                }
            }
        }

    }

    /// <summary>
    /// Targets whose renderer was never changed by Apply have no entry and are skipped.
    /// </summary>
    protected override void Disable()
    {
        foreach (var target in targets)
        {
            var renderTarget = target.GetComponentInChildren<MeshRenderer>();
            if (renderTarget && oldMaterials.ContainsKey(renderTarget))
            {
                renderTarget.material = oldMaterials[renderTarget];
            }
        }
    }

}
