/*
 * Base for purchasable shop items. Init shows the package's image and records the source tag, and
 * subclasses get helpers to grant packages and look up prices.
 */
using UnityEngine.UI;
using Common;
using Common.Managers;
using Common.Managers.IAP;

public class ShopItem : UnityEngine.MonoBehaviour 
{
    public Image    mainGraphic;
    public string   source;

    public virtual void Init(IAPModel.Package package, string source, System.Action onStart, System.Action onFinish, System.Action onSuccess = null, bool setColors = true)
    {
        var image = Manager.Get<ContentManager>().GetContentSprite(package.GetImageName());
        // Keeps the prefab's sprite when no content sprite has that name.
        if (image != null)
        {
            mainGraphic.sprite = image;
        }
        this.source = source;
    }

    protected void GrantPackage(IAPModel.Package package) 
    {
        IAPModel.Package.GrantPackage(package.content);
        package.SendPackageBought();
    }

    public string GetIAPInformation(string iap)
    {
        return Manager.Get<RemoteValidationIAPManager>().GetProductPrice(iap);
    }
}
