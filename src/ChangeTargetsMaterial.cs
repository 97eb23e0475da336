using UnityEngine;

/// <summary>
/// Copies the material from this object's mesh onto each target's mesh.
/// </summary>
[RequireComponent(typeof(FurnitureList))]
public class ChangeTargetsMaterial : FurnitureExtension
{
    public FurnitureList[] targets;
    public Material oldMaterial;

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
                    // oldMaterial is overwritten for each target, so every target reverts to the
                    // last stored material.
                    oldMaterial = renderTarget.material;
                    renderTarget.material = renderer.material;
                }
            }
        }

    }

    protected override void Disable()
    {
        foreach (var target in targets)
        {
            var renderTarget = target.GetComponentInChildren<MeshRenderer>();
            if (renderTarget)
            {
                renderTarget.material = oldMaterial;
            }
        }
    }

}
