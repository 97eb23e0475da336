/*
 * Shows the first active offerpack as a shop button, or a "soon" cover when there is none. Init
 * fetches the active offerpacks from OfferpackManager, loads the thumbnail, wires the click and
 * the optional colors and title, then sets the scale to zero. Update rewrites the countdown text
 * each frame, but only once Init has stored an offerpack.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OfferpackShopButton : MonoBehaviour
{
    public TextMeshProUGUI timer;
    public Button openOffer;
    public Image coverImage;
    public Image soonCover;
    public GameObject parent;

    public Image ribbon;
    public Image timerBack;
    public MultipleText title;

    public Image topRibbon;

    Offerpacks.Offerpack offerpack;

    OfferpackManager manager;

    public void Init()
    {
        manager = Common.Managers.Manager.Get<OfferpackManager>();

        List<Offerpacks.Offerpack> offerpacks = manager.GetActiveOfferpack();
        // Only the first entry is ever used. An empty list or a null first entry shows the soon
        // cover and leaves offerpack null, so Update writes no timer.
        if(offerpacks.Count == 0 || offerpacks[0] == null)
        {
            soonCover.gameObject.SetActive(true);
            parent.SetActive(false);
            return;
        }
        else
        {
            soonCover.gameObject.SetActive(false);
            parent.SetActive(true);
            offerpack = offerpacks[0];
            // The sprite arrives through a callback; the color is set to white only then, so the
            // image shows the loaded sprite untinted.
            manager.offerpackDownloader.TryToGetThumbnail(offerpack, delegate (Sprite sprite)
            {
                coverImage.color = Color.white;
                coverImage.sprite = sprite;
            });
            openOffer.AddClickListener(delegate
            {
                manager.TryShowOfferpack(offerpack, false);
            }, true);
            // Each optional decoration is skipped when its field is unassigned.
            if (ribbon)
                ribbon.color = offerpack.GetLimitedColor();
            if (timerBack)
                timerBack.color = offerpack.GetTimerColor();
            if (title)
                title.SetText(offerpack.GetTitle());
            if (topRibbon)
                topRibbon.color = offerpack.GetRibbonColor();

        }

        // Only the found-offerpack path reaches this line, and it leaves the button at zero scale,
        // so it stays invisible until its scale is changed.
        transform.localScale = Vector3.zero;



    }

    void Update()
    {
        if (offerpack != null && timer != null)
        {
            timer.SetText(offerpack.EndTimerString());
        }
    }
}
