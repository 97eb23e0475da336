/*
 * Builds the full shop from the IAP model. It makes one hard-currency item per listOfHCPackages
 * entry under hcPanel and one bundle per listOfBundles entry under packagePanel. Each item gets
 * the "shop" source tag and callbacks that show or hide waitObject, which starts hidden. The close
 * button plays Hide; half a second later it pops the state, sets closedByClose and runs the
 * parameter's close callback. ShopStartParam carries that optional callback.
 */
using System;
using Common.Managers;
using Common.Managers.Configs;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace States
{
    public class ShopConnector : Common.Managers.States.UI.UIConnector
    {
        [SerializeField] public Transform hcPanel;
        [SerializeField] public GameObject hcItemPrefab;
        [SerializeField] public Transform packagePanel;
        [SerializeField] public GameObject packagePrefab;

        [SerializeField] public GameObject waitObject;
        
        [SerializeField] public Button closeButton;
        [SerializeField] public GridLayoutGroup gridLayout;
        
        public bool closedByClose => _closedByClose;
        private bool _closedByClose = false;
        
        
        public void Init(ShopStartParam actionParam)
        {
            _closedByClose = false;
            waitObject.SetActive(false);
            foreach (var pac in Manager.Get<ModelManager>().iap.listOfHCPackages)
            {
                CreatePackageItem(pac);
            }
            // Cells take half the panel width minus padding, with a fixed height. For example, a
            // panel 1000 units wide gives cells of 470 by 400.
            float rightPadding = 30;
            float width = packagePanel.gameObject.GetComponent<RectTransform>().rect.width;
            float cellSizeX = width / 2.0f - rightPadding;
            float cellSizeY = 400.0f;
            
            gridLayout.cellSize = new Vector2(cellSizeX, cellSizeY);
            
            foreach (var pac in Manager.Get<ModelManager>().iap.listOfBundles)
            {
                CreateBundleItem(pac);
            }

            closeButton.AddClickListener(() =>
            {
                GetComponentInChildren<Animator>().SetTrigger("Hide");
                Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe((_) =>
                {
                         Manager.Get<StateMachineManager>().PopState();
                         _closedByClose = true;
                         actionParam?.OnClose();
                }).AddTo(this);
            });
            
            AnimateStart();
        }
        
        public void AnimateStart()
        {
            GetComponentInChildren<Animator>().SetTrigger("Show");
        }
        
        private void CreateBundleItem(IAPModel.Package package)
        {
            var item = Object.Instantiate(packagePrefab, Vector3.zero, Quaternion.identity, packagePanel);
            // Instantiate placed the item at the world origin; resetting localPosition puts it at
            // its parent's origin instead.
            item.transform.localPosition = Vector3.zero;
            item.GetComponent<PackageShopItem>().Init(package, "shop", EnableWait, DisableWait);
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
            var item = Object.Instantiate(hcItemPrefab, Vector3.zero, Quaternion.identity, hcPanel);
            item.transform.localPosition = Vector3.zero;
            item.GetComponent<HCShopItem>().Init(package, "shop", EnableWait, DisableWait);
        }
    }

    public class ShopStartParam : Common.Managers.States.StartParameter
    {
        /// <summary>
        /// A null callback is allowed; OnClose then does nothing.
        /// </summary>
        private Action onClose = null;
        public void OnClose()
        {
            onClose?.Invoke();
        }
        
        public ShopStartParam(Action onClose)
        {
            this.onClose = onClose;
        }
    }
}
