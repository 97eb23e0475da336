/*
 * When its button is clicked, tries to open the bookmark shop, passing null.
 */
using UnityEngine.UI;
using Common.Managers;
public class OpenHPShop : UnityEngine.MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().AddClickListener(delegate
        {
            BookmarkShop.TryToOpenShop(null);
        });
    }
}
