/*
 * Represents a single buy button for one placeable list: Init binds its click action, icon, name
 * and price and remembers the owning BuyButtons. Pressing toggles an info panel through animator
 * triggers. Closing the panel through CancelPanel hands control back to the container, so the
 * other buttons show again.
 */
using System;
using Common.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class BuyItemButton : MonoBehaviour
{
   
    public Button button;
    public Button cancelButton;
    public Image image;
    public PlacablesList itemList;
    public TextMeshProUGUI categoryText;
    public TextMeshProUGUI coins;
    public BuyButtons container;

    public Animator _animator;
    /// <summary>
    /// Falls back to the Animator on this object when the serialized field is empty, and caches it.
    /// </summary>
    public Animator animator
    {
        get
        {
            if (!_animator)
                _animator = GetComponent<Animator>();
            return _animator;
        }
    }

    public void Init(Action buttonAction, Sprite sprite, PlacablesList itemList, string cost, BuyButtons buyButtons)
    {
        button.AddClickListener(() => buttonAction(), true);
        image.sprite = sprite;
        this.itemList = itemList;
        if (categoryText != null)
            categoryText.SetText(itemList.name);
        if (coins != null)
            coins.SetText(cost);

        if (cancelButton != null)
        {
            cancelButton.gameObject.SetActive(false);
            cancelButton.AddClickListener(() => CancelPanel(), true);
        }
        this.container = buyButtons;
    }
   
    /// <summary>
    /// Closes the panel only when the animator is in ShowButtonPanel; BuyButtonsSync then makes
    /// this button interactable and replays Show on the others.
    /// </summary>
    public void CancelPanel()
    {
        cancelButton.gameObject.SetActive(false);
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("ShowButtonPanel"))
            animator.SetTrigger("HidePanel");

        this.container.BuyButtonsSync("Show",this);
    }

    public void EnableBtn(bool enable)
    {
        button.interactable = enable;
    }

    public bool IsButtonActive()
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName("ShowButtonPanel");
    }

    /// <summary>
    /// Returns true only when this press opens the panel. A press on an already open panel returns
    /// false, and closes the panel unless the press came from the button itself.
    /// </summary>
    internal bool OnPress(PlacablesList furnitureList, bool wasButtonSource)
    {
        if (IsButtonActive())
        {
            if (!wasButtonSource)
                CancelPanel();
            return false;
        }
        else
        {
            animator.SetTrigger("ShowPanel");
            cancelButton.gameObject.SetActive(true);
            return true;
        }
    }
}
