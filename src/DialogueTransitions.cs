/*
 * Spawns copies of background and transition prefabs, picked by name from two inspector lists.
 */
using System.Collections.Generic;
using UnityEngine;

using Common.Utils;

public class DialogueTransitions : MonoBehaviour
{
    public List<DBackground> backgrounds;
    public List<DTransition> transitions;

    public DBackground GetBackground(string objectName)
    {
        // Matching ignores case and takes the first hit. An unknown name gives index -1, and the
        // indexer then throws ArgumentOutOfRangeException. The copy is renamed to the requested
        // name.
        int index = backgrounds.FindIndex(a => a.name.Equals(objectName, System.StringComparison.OrdinalIgnoreCase));
        var obj = Instantiate(backgrounds[index]);
        obj.gameObject.name = objectName;
        return obj;
    }

    public DTransition GetTransition(string objectName)
    {
        int index = transitions.FindIndex(a => a.name.Equals(objectName, System.StringComparison.OrdinalIgnoreCase));
        var obj = Instantiate(transitions[index]);
        obj.gameObject.name = objectName;
        return obj;
    }
}
