/*
 * A UI connector holding one reference, the waiting overlay GameObject.
 */
using Common.Managers.States.UI;
using UnityEngine;

public class WatchAdConnector : UIConnector
{
    public GameObject waitingOverlay;
}
