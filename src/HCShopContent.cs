/*
 * Fills the page with hard-currency packages without the bundle-based base sizing, and widens the
 * parent by one package width for each pair of packages.
 */
using Common.Managers;
using UnityEngine;

public class HCShopContent : PackageShopContent
{
    public override void Init(BookmarkShopConnector connector)
    {
        this.connector = connector;
        CreatePackages(Manager.Get<ModelManager>().iap.listOfHCPackages);
        // For example, 5 packages at a size of 400 give Ceil(2.5) × 400 = 1200.
        transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Ceil(Manager.Get<ModelManager>().iap.listOfHCPackages.Count / 2f) * sizeOfPackage);
    }
}
