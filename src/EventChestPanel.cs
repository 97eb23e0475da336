/*
 * Binds three ChestObject views to ChestManager's level, booster and event chests after asking
 * ChestManager to load the event chest; shaking and highlighting apply to the event chest only.
 */
using UnityEngine;
using Common.Managers;

public class EventChestPanel : MonoBehaviour
{
    public ChestObject levelChest;

    public ChestObject boosterChest;

    public ChestObject eventChest;

    public void Init()
    {
        Manager.Get<ChestManager>().LoadEventChest();
        levelChest.Init(Manager.Get<ChestManager>().levelChest);
        boosterChest.Init(Manager.Get<ChestManager>().boosterChest);
        eventChest.Init(Manager.Get<ChestManager>().eventChest);
    }

    public void ShakeEventChest(bool enabled)
    {
        eventChest.AnimateProgress(enabled);
    }

    public void Highlight(bool enabled)
    {
        eventChest.Highlight(enabled);
    }
}
