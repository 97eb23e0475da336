/*
 * Base for shop page contents, where Init stores the connector that subclasses use.
 */
using UnityEngine;

public class ShopContent : MonoBehaviour 
{
    protected BookmarkShopConnector connector;

    public virtual void Init(BookmarkShopConnector connector)
    {
        this.connector = connector;
    }
}
