/*
 * Builds the front shop page by placing each offer package into the next free slot of its kind. It
 * adds a special offer that refreshes itself whenever the offer manager reports a change, and
 * wires a button that jumps to another bookmark. Package items turn the connector's wait state on
 * when a purchase starts and off when it ends.
 */
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class OfferShopContent : ShopContent
{
    public PackageShopItem      packageItem;
    public HCShopItem           hcItem;
    public GameObject           offerItem;
    public Transform[]          packagesPlaces;
    public Transform[]          hcPlaces;
    public Transform            specialOfferPlace;
    public Button               moreOffersBtn;

    public OfferpackShopButton  offerpack;

    public override void Init(BookmarkShopConnector connector)
    {
        base.Init(connector);
        CreateOffers();
        CreateSpecialOffer();
        moreOffersBtn.AddClickListener(delegate
        {
            // Opens the second bookmark in the connector's list.
            connector.GoToBookmark(connector.bookmarks[1]);
        });
    }

    private void CreateSpecialOffer()
    {
        GameObject obj = Instantiate(offerItem, specialOfferPlace);
        obj.transform.localScale = Vector3.one;
        offerpack = obj.GetComponent<OfferpackShopButton>();
        offerpack.Init();

        // Runs Init again on each change. AddTo ties the subscription to this object's lifetime,
        // and the null check skips an offer that has been destroyed.
        Manager.Get<OfferpackManager>().offerpackChangedEvent.Subscribe(delegate
        {
            if (offerpack != null)
            {
                offerpack.Init();
            }
        }).AddTo(this);
    }

    private void CreateOffers()
    {
        List<IAPModel.Package> listOfPackages = Manager.Get<ModelManager>().iap.GetOfferPackages();
        int packagesPlaceIndex = 0;
        int hcPlaceIndex = 0;

        for (int i = 0; i < listOfPackages.Count; i++)
        {
            Transform place = null;
            GameObject prefab = null;

            // Non-HC and HC packages use separate slot arrays and counters, so more packages of
            // one kind than there are slots throws IndexOutOfRangeException.
            if (!listOfPackages[i].IsHCPackage())
            {
                place = packagesPlaces[packagesPlaceIndex++];
                prefab = packageItem.gameObject;
            }
            else
            {
                place = hcPlaces[hcPlaceIndex++];
                prefab = hcItem.gameObject;
            }
            GameObject obj = Instantiate(prefab, place);
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<ShopItem>().Init(listOfPackages[i], "frontshop",
                delegate
                {
                    connector.EnableWait();
                },
                delegate
                {
                    connector.DisableWait();
                },
                null, true);
        }
	}
}
