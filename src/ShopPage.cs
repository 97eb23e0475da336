/*
 * A shop page that instantiates its content prefab as a child at unit scale and initializes it
 * with the connector. GetWidth reports the page's rect width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPage : UnityEngine.MonoBehaviour
{
    public ShopContent      content;
    private ShopContent     contentInstance;
    private BookmarkShopConnector       connectedConnector;

    public void Init(BookmarkShopConnector connector)
    {
        if (content == null)
        {
            // With no content prefab, the page stays empty.
            return;
        }
        connectedConnector = connector;
        contentInstance = Instantiate(content, transform);
        contentInstance.transform.localScale = Vector3.one;
        contentInstance.Init(connector);
    }

    public float GetWidth()
    {
        return GetComponent<RectTransform>().rect.width;
    }
}
