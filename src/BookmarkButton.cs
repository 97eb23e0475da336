/*
 * Holds a shop tab's linked page and scroll values, and shows the deselected overlay whenever the
 * tab is not selected.
 */
using UnityEngine;

public class BookmarkButton : MonoBehaviour
{
    [HideInInspector]
    public ShopPage connectedPage = null;
    public float scrollPosition;
    public float positionWhenActive;
    public GameObject deselectedOverlay;

    private bool selected;

    public void SetSelected(bool enable)
    {
        selected = enable;
        deselectedOverlay.SetActive(!enable);
    }
}
