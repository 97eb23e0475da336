/*
 * Builds the compact shop from the IAP model's small-shop lists: hard-currency items go under
 * hcPanel and bundles under packagePanel. Each item is tagged "smallshop" and gets callbacks that
 * toggle waitObject. Close plays Hide; half a second later it pops the state and runs the
 * parameter's close callback. More offers swaps this state for the full Shop and hands it the same
 * parameter, so the close callback can still run from there.
 */
using System;
using Common.Managers;
using Common.Managers.Configs;
using Common.Managers.States;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace States
{
    public class SmallShopConnector : Common.Managers.States.UI.UIConnector
    {
        [SerializeField] public Transform hcPanel;
        [SerializeField] public GameObject hcItemPrefab;
        [SerializeField] public Transform packagePanel;
        [SerializeField] public GameObject packagePrefab;
        
        [SerializeField] public Button closeButton;
        [SerializeField] public Button moreOfferButton;

        [SerializeField] public GameObject waitObject;
        
        public MultipleText moreOffers;


        public void Init(ShopStartParam actionParam)
        {
            waitObject.SetActive(false);
            foreach (var pac in Manager.Get<ModelManager>().iap.listSmallShopHC)
            {
                CreatePackageItem(pac);
            }
            
            foreach (var pac in Manager.Get<ModelManager>().iap.listSmallShopBundle)
            {
                CreateBundleItem(pac);
            }

            closeButton.AddClickListener(() =>
            {
                GetComponent<Animator>().SetTrigger("Hide");
                // AddTo drops the pending pop if this component is destroyed before the half
                // second passes.
                Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe((_) =>
                {
                    Manager.Get<StateMachineManager>().PopState();
                    actionParam?.OnClose();
                }).AddTo(this);
            });
            
            moreOfferButton.AddClickListener(() =>
            {
                // Popping first replaces the small shop instead of stacking the full shop above
                // it.
                Manager.Get<StateMachineManager>().PopState();
                Manager.Get<StateMachineManager>().PushState<Shop>(actionParam);
            });
            
            AnimateStart();
        }
        
        public void AnimateStart()
        {
            GetComponent<Animator>().SetTrigger("Show");
        }
        
        
        private void CreateBundleItem(IAPModel.Package package)
        {
            var item = Object.Instantiate(packagePrefab, Vector3.zero, Quaternion.identity, packagePanel);
            item.transform.localPosition = Vector3.zero;
            item.GetComponent<PackageShopItem>().Init(package, "smallshop", EnableWait, DisableWait);
        }
        
        private void EnableWait()
        {
            waitObject.SetActive(true);
        }
		
        private void DisableWait()
        {
            waitObject.SetActive(false);
        }
        
        private void CreatePackageItem(IAPModel.Package package)
        {
            var item = GameObject.Instantiate(hcItemPrefab, Vector3.zero, Quaternion.identity, hcPanel);
            item.transform.localPosition = Vector3.zero;
            item.GetComponent<HCShopItem>().Init(package, "smallshop", EnableWait, DisableWait);
        }
    }
}
