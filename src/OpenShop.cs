/*
 * When its button is clicked, tries to open the bookmark shop with null.
 */
using UnityEngine.UI;
using Common.Managers;
public class OpenShop : UnityEngine.MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().AddClickListener(delegate
        {
            BookmarkShop.TryToOpenShop(null);
        });
    }
}
