/*
 * Maps indices to Resources paths; LoadAt returns null for an out-of-range index or empty path,
 * otherwise loads that resource.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityToolbag;

[CreateAssetMenu(fileName = "ResourcesList", menuName = "Util/ResourcesListS", order = 3)]
public class ResourcesList : ScriptableObject {

    public List<string> resources;

    public UnityEngine.Object LoadAt(int index)
    {
        if (index < 0 || index >= resources.Count)
            return null;
        if (string.IsNullOrEmpty(resources[index]))
            return null;
        return Resources.Load(resources[index]);
    }
}
