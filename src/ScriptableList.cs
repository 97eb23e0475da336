/*
 * Asset holding a list of ScriptableObject references, created from the Util menu.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityToolbag;

[CreateAssetMenu(fileName = "ScriptableList", menuName = "Util/ListS", order = 2)]
public class ScriptableList : ScriptableObject {

    public List<ScriptableObject> objects;

}
