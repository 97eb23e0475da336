/*
 * Fills the offer pop-up: a translated header, one shop item for each package in its own parent, a
 * close button that pops the state, and a timer label that is refreshed from the getTimer
 * callback.
 */
using Common.Managers;
using Common.Managers.States.UI;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DoubleOfferConnector : UIConnector
{
    public GameObject packageItemPrefab;
    public Transform firstPackageParent;
    public Transform secondPackageParent;
    public MultipleText header;
    public TextMeshProUGUI timer;
    public GameObject waitObject;
    public Button closeButton;
    
    public void Init(IAPModel.Package firstOffer, IAPModel.Package secondOffer, Action onStart, Action onFinish, Func<string> getTimer, Action onSuccess)
    {
        header.SetText(Manager.Get<TranslationsManager>().GetText("xmas.offer.title", "XMAS PACK!"));
        CreateItem(firstOffer, firstPackageParent, onStart, onFinish, onSuccess);
        CreateItem(secondOffer, secondPackageParent, onStart, onFinish, onSuccess);
        
        closeButton.AddClickListener(() =>
        {
            Manager.Get<StateMachineManager>().PopState();
        });

        // The label is set once at once, so it is not blank during the first interval tick.
        timer.text = getTimer();
        // AddTo ties the one-second subscription to this gameObject, so the updates stop when the
        // pop-up is destroyed.
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(l =>{
            timer.text = getTimer();
        }).AddTo(gameObject);
    }
    
    void CreateItem(IAPModel.Package package, Transform transformParent, Action onStart, Action onFinish, Action onSuccess)
    {
        var item = Instantiate(packageItemPrefab, transformParent);
        // Both items get the same three callbacks, so buying either package goes through the same
        // wait, pop and bought-flag handling in DoubleOffer.
        item.GetComponent<PackageShopItem>().Init(package, "", onStart, onFinish, onSuccess, true);
    }
}
