/*
 * Shows items in front of a set of cameras, one item per camera slot, and exposes each camera's
 * active render texture. Placing an item enables that camera and destroys the item that held the
 * slot before. DisableAll turns every camera off and destroys all placed items.
 */
using System;
using UnityEngine;

public class ItemsRender : MonoBehaviourSingleton<ItemsRender>
{
    public Camera[] cameras;

    public GameObject[] placedItems;
    public void Awake()
    {
        placedItems = new GameObject[cameras.Length];
    }

    public void DisableAll()
    {
        Array.ForEach(cameras, camera => { camera.enabled = false; });
        Array.ForEach(placedItems, item => { DestroyUtil.DestroyIfNotNull(item); });
    }

    public RenderTexture GetTexture(int i)
    {
        if (i >= cameras.Length)
            return null;
        return cameras[i].activeTexture;
    }

    public void PlaceObjectFront(GameObject item, int i)
    {
        if (i >= cameras.Length)
            return;
        cameras[i].enabled = true;
        DestroyUtil.DestroyIfNotNull(placedItems[i]);

        var savedTransform = item.GetComponent<SavedTransform>();
        if (savedTransform != null)
            savedTransform.SetOnThis();
        // The item's current position is treated as an offset from the camera. Parenting with
        // worldPositionStays true keeps that world position.
        item.transform.position = cameras[i].transform.position + item.transform.position;
        item.transform.SetParent(cameras[i].transform, true);
        placedItems[i] = item;
    }
}
