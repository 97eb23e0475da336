/*
 * Looks up particle prefabs by GameObject name. Init indexes the configured list, and callers
 * either read a prefab's own transform or get a fresh instantiated copy.
 */
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

public class ParticleManager : Manager
{
    public Dictionary<string, GameObject> nameToParticle;
    public List<GameObject> possibleParticles;

    public override void Init()
    {
        nameToParticle = new Dictionary<string, GameObject>();

        // If two items share a name, the last one in the list wins. Init must run before any
        // lookup.
        possibleParticles.ForEach(item => { nameToParticle[item.name] = item; });
    }

    public Transform GetTransform(string name)
    {
        if (nameToParticle.ContainsKey(name))
            return nameToParticle[name].transform;

        return null;
    }

    public GameObject GetParticles(string name)
    {
        if (nameToParticle.ContainsKey(name))
            return MonoBehaviour.Instantiate(nameToParticle[name]);

        return null;
    }
}
