/*
 * Component whose only state is a public list of connected objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class FurnitureParent : MonoBehaviour
{
    public List<FurnitureConnectedObject> connectedObjects;
}
