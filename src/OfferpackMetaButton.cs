/*
 * Shows a button for one offer pack. It hides its image until Init, loads the pack's icon
 * asynchronously and opens the pack on click. From Start on, it refreshes the end timer every half
 * second and deactivates the button once the pack's timer string is empty.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Common.Behaviours;

public class OfferpackMetaButton : MonoBehaviour
{
    public Image imageToSet;
    public TextMeshProUGUI timerText;
    public Button button;
    public TextMeshProUGUI uiqText;
    
    private Offerpacks.Offerpack offerpack;

    private void Awake() {
        imageToSet.enabled = false;

        if(uiqText)
        {
            // The uiq label appears only in the editor with developer mode on.
            uiqText.gameObject.SetActive(Application.isEditor && MonoBehaviourSingleton<DeveloperModeBehaviour>.get.isDeveloper);
        }
    }

    private void Start()
    {
        if(timerText)
        {
            timerText.SetText("");
        }

        // Ticks before Init do nothing, since offerpack is still null. The subscription is
        // disposed with the GameObject.
        Observable.Interval(TimeSpan.FromSeconds(.5f)).Subscribe(l=>
        {
            UpdateTimer();
        }).AddTo(gameObject);
        
    }

    public void Init(Offerpacks.Offerpack offerpack)
    {
        this.offerpack = offerpack;

        imageToSet.enabled = true;
        offerpack.TryToGetButtonIcon(sprite =>
        {
            imageToSet.enabled = true;
            imageToSet.gameObject.SetActive(true);

            if(timerText)
            {
                timerText.gameObject.SetActive(true);
            }
            
            imageToSet.sprite = sprite;
        });

        if(uiqText)
        {
            uiqText.SetText(offerpack.uiq);
        }

        button.AddClickListener(()=>
        {
            Common.Managers.Manager.Get<OfferpackManager>().TryShowOfferpack(offerpack, false);
        });

        // Init leaves the button at zero scale, and nothing in this class scales it back up.
        this.gameObject.transform.localScale = Vector3.zero;
    }

    private void UpdateTimer()
    {
        if(offerpack != null)
        {
            imageToSet.enabled = true;
            imageToSet.gameObject.SetActive(true);
            // Each tick forces the image visible and untinted, whatever state the icon load left
            // it in.
            imageToSet.color = Color.white;

            if(string.IsNullOrEmpty(offerpack.EndTimerString()))
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                if(timerText)
                {
                    timerText.SetText(offerpack.EndTimerString());
                }
            }
        }
    }
}
