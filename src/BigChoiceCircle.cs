/*
 * Drives one card of a circular big-choice screen. Init takes the choice's image, price header and
 * title, and copies its rewards into a list. Selected then picks one of two timed paths. With no
 * rewards, the card hides after one second and reports the choice a second later. With rewards,
 * the card spins, and each IsRotatedHalf call flips to the back face and shows the next reward
 * through SetReward. That repeats until rewardIndexer passes the last reward, and then Hide
 * reports the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using DialogueEngine;
using Action = System.Action;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class BigChoiceCircle : MonoBehaviour
{
    /// <summary>
    /// Stays null until GetReward gets a non-null result; Selected treats null and an empty list
    /// alike, as no reward.
    /// </summary>
    public List<KeyValuePair<string, object>> rewards;
    public Image mainImage;
    
    public GameObject frontItem;
    public GameObject backItem;

    public TextMeshProUGUI textMain;

    public TextMeshProUGUI priceText;
    public TextMeshProUGUI freeText;
    public GameObject priceItem;

    public GameObject outline;

    public Button mainButton;

    public GameObject giftIcon;

    /// <summary>
    /// Index of the reward SetReward shows next; each call moves it on by one, and reaching
    /// rewards.Count ends the reveal.
    /// </summary>
    private int rewardIndexer = 0;

    public PackageContentItem rewardItem;    
    
    private Animator _animator;


    /// <summary>
    /// Looks up the Animator on first use and caches it for later calls.
    /// </summary>
    public Animator animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }
    }

    private BigChoiceChoice bigChoice;

    private BigChoiceCircles parent;

    private bool selected;
    private int id;

    /// <summary>
    /// The image comes from the bigChoice parameter, so it can load before the field is set.
    /// GetReward must stay after the assignment because it reads this.bigChoice.
    /// </summary>
    public void Init( int id, BigChoiceChoice bigChoice, BigChoiceCircles parent, Action onButtonClicked)
    {
        this.id = id;
        mainImage.sprite = LoadImage(bigChoice);
        this.bigChoice = bigChoice;

        SetHeader(bigChoice.price);
        
        EnableOutline(false);
        
        mainButton.interactable = true;
        
        // The click is wrapped, so the parent's callback runs on every press of the main button.
        mainButton.AddClickListener(()=>
        {
            onButtonClicked();
        });
        
        // Hides the title's container when titleKey is null or empty; the translation lookup uses
        // the key itself as the fallback text.
        textMain.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(bigChoice.titleKey));
        textMain.SetText(Manager.Get<TranslationsManager>().GetText(bigChoice.titleKey, bigChoice.titleKey));

        GetReward();
    }

    /// <summary>
    /// A price of 0 means free: price, gift icon and price text are hidden, FREE is set, and
    /// freeText's parent object is turned off. A price of 150 shows the price item and sets "150".
    /// </summary>
    public void SetHeader(int price)
    {
        var isFree = price == 0;
        
        priceItem.SetActive(!isFree);
        giftIcon.SetActive(!isFree);
        
        priceText.gameObject.SetActive(!isFree);
        freeText.gameObject.SetActive(isFree);

        if (isFree)
        {
            freeText.SetText(Manager.Get<TranslationsManager>().GetText("dialogues.free", "FREE"));
            
            freeText.transform.parent.gameObject.SetActive(false);
            
            return;
        }
        
        priceText.SetText(price.ToString());
    }
    
    /// <summary>
    /// Virtual so a subclass can load the image another way; imageName "x" loads the sprite at
    /// "Dialogues/Images/x" from Resources.
    /// </summary>
    protected virtual Sprite LoadImage(BigChoiceChoice choice)
    {
        return  Resources.Load<Sprite>($"Dialogues/Images/{choice.imageName}");
    }

    public void Selected()
    {
        // The hideFragment trigger fires at once on both paths; the later triggers run on UniRx
        // timers.
        animator.SetTrigger("hideFragment");

        if (rewards == null || rewards.Count == 0)
        {
            SelectWithoutReward();
            return;
        }
        SelectWithReward();
    }

    /// <summary>
    /// Waits one second and then spins; the next reward appears when IsRotatedHalf runs.
    /// </summary>
    private void SelectWithReward()
    {
        Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe((ll) =>
        {
            animator.SetTrigger("spin");
        });
    }

    /// <summary>
    /// Both timers start together, so onSelected fires one second after the hide trigger.
    /// </summary>
    private void SelectWithoutReward()
    {
        
        Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe((ll) =>
        {
            animator.SetTrigger("hide");
        });
        
        Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe((ll) =>
        {
            bigChoice.onSelected();
        });
    }

    public void GetReward()
    {
        // A null result returns early and leaves rewards unchanged; otherwise the entries go into
        // a new list.
        var reward = bigChoice.GetReward();

        if (reward == null )
        {
            return;
        }

        rewards = new List<KeyValuePair<string, object>>();
        
        foreach (var r in reward)
        {
            rewards.Add(r);
        }
    }

    public void EnableOutline(bool enable)
    {
        outline.SetActive(enable);
    }

    /// <summary>
    /// Negates backItem's x scale to mirror it, so 1 becomes -1 and -1 becomes 1.
    /// </summary>
    public void IsRotationStarted()
    {
        backItem.transform.localScale = backItem.transform.localScale.WithX(-backItem.transform.localScale.x);
    }
    
    /// <summary>
    /// Swaps the front face for the back face and makes sure the back is mirrored (x scale -1)
    /// before the next reward is placed on it.
    /// </summary>
    public void IsRotatedHalf()
    {
        frontItem.SetActive(false);
        backItem.SetActive(true);

        if (backItem.transform.localScale.x == 1)
        {
            backItem.transform.localScale = new Vector3(-1,1,1);
        }
        
        SetReward();
    }
    
    public void IsRotatedAlmostEnd()
    {
    }


    public void IsRotatedEnd()
    {
    }

    /// <summary>
    /// Needs a non-empty rewards list and rewardIndexer below its count. With two rewards, the
    /// first call shows index 0, rewardIndexer becomes 1 and a spin follows after 1s. The second
    /// call shows index 1, rewardIndexer becomes 2 and Hide follows after 1s.
    /// </summary>
    public void SetReward()
    {
        rewardItem.Init(rewards[rewardIndexer].Key,rewards[rewardIndexer].Value.ToString());
        rewardIndexer++;
        
        if (rewardIndexer >= rewards.Count)
        {
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe((l)=>
            {
                Hide();
            });
        }
        else
        {
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe((l) =>
            {
                animator.SetTrigger("spin");
            });
        }
    }

    /// <summary>
    /// Plays the hide trigger and reports the selection two seconds later.
    /// </summary>
    void Hide()
    {
        animator.SetTrigger("hide");
        
        Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe((ll) =>
        {
            bigChoice.onSelected();
        });
    }
}
