/*
 * Fills a panel with one shop item per bundle package and widens the panel's parent to fit them,
 * and subclasses reuse CreatePackages for other package lists. Every item puts the connector into
 * its wait state when clicked and takes it out when the transaction ends.
 */
using Common;
using Common.Managers;
using System.Collections.Generic;
using UnityEngine;

public class PackageShopContent : ShopContent
{
    public Transform        packagePanel;
    public GameObject       packagePrefab;
    public float            sizeOfPackage = 400f;

    public override void Init(BookmarkShopConnector connector)
    {
        base.Init(connector);
        // The width is the package count times sizeOfPackage, so 3 bundles × 400 = 1200.
        packagePanel.transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Manager.Get<ModelManager>().iap.listOfBundles.Count * sizeOfPackage);
        CreatePackages(Manager.Get<ModelManager>().iap.listOfBundles);
    }

    protected void CreatePackages(List<IAPModel.Package> packages)
    {
        foreach (IAPModel.Package package in packages)
        {
            CreateBundleItem(package, 
                delegate
                {
                    connector.EnableWait();
                },
                delegate 
                {
                    connector.DisableWait();
                });
        }
    }

    protected void CreateBundleItem(IAPModel.Package package, System.Action onClick, System.Action onTransactionEnd)
    {
        GameObject obj = Instantiate(packagePrefab, Vector3.zero, Quaternion.identity, packagePanel);
        // Instantiate took Vector3.zero as a world position, so this line moves the item to the
        // panel's local origin.
        obj.transform.localPosition = Vector3.zero;
        obj.GetComponent<ShopItem>().Init(package, "packageshop", onClick, onTransactionEnd, null, true);
    }
}
