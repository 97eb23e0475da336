/*
 * Fills the first two child ChestObjects, including inactive ones, with the level chest and then
 * the booster chest, so at least two must exist.
 */
using TMPro;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class ChestPanel : UnityEngine.MonoBehaviour
{
    public void Init()
    {
        var chests = GetComponentsInChildren<ChestObject>(true);

        chests[0].Init(Manager.Get<ChestManager>().levelChest);
        chests[1].Init(Manager.Get<ChestManager>().boosterChest);
    }

    public void CreateActiveChest()
    {
    }
}
