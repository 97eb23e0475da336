/*
 * Base for furniture add-ons: each enabled instance is added to the static activeExtensions list,
 * and disabling one runs its Disable hook before removal.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class FurnitureExtension : MonoBehaviour
{

    public static List<FurnitureExtension> activeExtensions = new List<FurnitureExtension>();

    public abstract void Apply(bool loading);

    protected virtual void Disable()
    {

    }

    void OnEnable()
    {
        activeExtensions.Add(this);
    }

    void OnDisable()
    {
        Disable();
        activeExtensions.Remove(this);
    }
}
