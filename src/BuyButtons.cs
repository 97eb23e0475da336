/*
 * Keeps up to numberOfButtons buy buttons, one per placeable category, floating over their
 * furniture in the 3D scene. Init must run first, because it supplies the parent transform, the
 * click callback, the level whose prices are read and the camera used for positioning.
 * CreateBuyCategories builds, reuses or destroys buttons to match the category list. Show, hide
 * and sync passes also move buttons to their list's GetButtonPosition projected onto the canvas.
 * Show and hide run as coroutines on CorutineProvider, which keep the buttons non-interactable
 * while their animator triggers fire one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BuyButtons : MonoBehaviour
{
    /// <summary>
    /// Cap on a button's x in canvas units, applied before the position is centred on the canvas.
    /// </summary>
    public float maxPosX = 1670.0f;
    /// <summary>
    /// Number of button slots CreateBuyCategories fills; categories beyond this count get no
    /// button.
    /// </summary>
    private int numberOfButtons = 3;
    public List<Sprite> spriteCategories;
    public GameObject buyButtonPrefab;

    public Camera camera3d;

    private List<BuyItemButton> buyButtons = new List<BuyItemButton>();
    /// <summary>
    /// Handle of the running show pass, kept so HideBuyButtons can stop it before hiding.
    /// </summary>
    private Coroutine buttonCoroutine;
    private string activeLevel;
    private Transform buttonParent;
    private Action<PlacablesList, BuyItemButton, bool> buyButtonAction;

    public void Init(Transform buttonParent, Action<PlacablesList, BuyItemButton, bool> buyButtonAction, string activeLevel, Camera camera)
    {
        this.buttonParent = buttonParent;
        this.buyButtonAction = buyButtonAction;
        this.activeLevel = activeLevel;
        this.camera3d = camera;
    }

    public void ShowBuyButtons()
    {
        buttonCoroutine = CorutineProvider.instance.StartCoroutine(BuyButtonsTrigger("Show", 0.1f));
    }

    public void HideBuyButtons()
    {
        if (this.buttonCoroutine != null)
            CorutineProvider.instance.StopCoroutine(this.buttonCoroutine);

        CorutineProvider.instance.StartCoroutine(BuyButtonsTrigger("Hide", 0.1f));
    }

    /// <summary>
    /// Walks the slots in order. A slot gets a new hidden button when the compacted list is short,
    /// and is then bound to categories[i]; with no category left, its button is destroyed instead.
    /// For example, 3 slots and 2 categories leave two bound buttons and remove the third, after
    /// which positions are refreshed.
    /// </summary>
    public void CreateBuyCategories(List<PlacablesList> categories)
    {
        buyButtons.RemoveAll((item) => item == null);

        for (int i = 0; i < numberOfButtons; i++) 
        {
            if (buyButtons.Count < numberOfButtons)
            {
                CreateButton();
            }

            if (i < categories.Count)
            {
                SetBuyButton(categories[i], buyButtons[i]);
            }
            else if(buyButtons[i] != null)
            {
                DestroyUtil.DestroyIfNotNull(buyButtons[i].gameObject);
                // Destroy happens at the end of the frame, so the entry is cleared for the RemoveAll below.
                buyButtons[i] = null;
            }
        }

        buyButtons.RemoveAll((item) => item == null);
        UpdateBuyButtonPosition();
    }

    /// <summary>
    /// Instantiates the prefab with no parent, non-interactable, set to its Hidden animator state
    /// and scaled to zero; SetBuyButton later parents it and restores scale one.
    /// </summary>
    private BuyItemButton CreateButton()
    {
        BuyItemButton buyButton = GameObject.Instantiate(this.buyButtonPrefab).GetComponent<BuyItemButton>();
        buyButton.EnableBtn(false);
        buyButton.GetComponent<Animator>().SetTrigger("SetHidden");
        buyButton.transform.localScale = Vector3.zero;
        buyButtons.Add(buyButton);

        return buyButton;
    }

    /// <summary>
    /// Plays trigger at once on every button except btn, which is made interactable instead. For
    /// "Hide", buttons already in the Hidden state are left alone, and only "Show" makes the others
    /// clickable. Each button touched here is also repositioned.
    /// </summary>
    public void BuyButtonsSync(string trigger, BuyItemButton btn)
    {
        if (btn != null)
            btn.EnableBtn(true);

         foreach (BuyItemButton b in buyButtons)
        {
            if (b == null || b.gameObject == null || b == btn)
                continue;

            if (trigger.Equals("Hide") &&
                b.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hidden"))
                continue;

            b.gameObject.SetActive(true);
            b.GetComponent<Animator>().SetTrigger(trigger);
            b.EnableBtn(trigger.Equals("Show"));
            b.GetComponent<RectTransform>().localPosition = GetPositionOnCanvas(b.itemList.GetButtonPosition());
        }
    }

    /// <summary>
    /// Staggers trigger across the buttons. All are made non-interactable, each animator is
    /// triggered speed real-time seconds after the previous one, and after one more wait they all
    /// become interactable only when trigger is "Show". With 3 buttons and speed 0.1 a pass lasts
    /// about 0.4 s, less on Hide when hidden buttons are skipped.
    /// </summary>
    public IEnumerator BuyButtonsTrigger(string trigger, float speed)
    {
        UpdateBuyButtonPosition();
        // CreateBuyCategories leaves no destroyed entry in the list, so this needs no null check.
        buyButtons.ForEach((b) => b.EnableBtn(false));

        foreach (BuyItemButton b in buyButtons)
        {
            if (b == null || b.gameObject == null)
                continue;

            if (trigger.Equals("Hide") &&
                b.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hidden"))
                continue;

            b.gameObject.SetActive(true);
            b.GetComponent<Animator>().SetTrigger(trigger);
            yield return new WaitForSecondsRealtime(speed);
        }

        yield return new WaitForSecondsRealtime(speed);

        if (buyButtons != null)
            buyButtons.ForEach((b) =>
            {
                if (b != null)
                    b.EnableBtn(trigger.Equals("Show"));
            });
    }

    void SetBuyButton(PlacablesList furnitureList, BuyItemButton buyButton)
    {
        if (buyButton == null)
            return;

        buyButton.gameObject.SetActive(true);

        // Each click calls the shared callback with this slot's list and button; the price text
        // comes from ModelManager for activeLevel and the list's name.
        buyButton.Init(() => buyButtonAction(furnitureList, buyButton, true), GetSprite(furnitureList.furnitureCategory), furnitureList, GetItemCost(furnitureList).ToString(),this);
        buyButton.transform.SetParent(this.buttonParent);
        // Undoes the zero scale set in CreateButton.
        buyButton.transform.localScale = Vector3.one;
        buyButton.button.GetComponent<Button>().interactable = true;
    }

    public void UpdateBuyButtonPosition()
    {
        if (camera3d != null)
        {
            foreach (BuyItemButton buyButton in buyButtons)
            {
                if (buyButton == null || buyButton.transform == null || buyButton.itemList == null)
                    return;

                buyButton.GetComponent<RectTransform>().localPosition = GetPositionOnCanvas(buyButton.itemList.GetButtonPosition());
            }
        }
    }

    /// <summary>
    /// Projects a world point into canvas-local coordinates centred on the canvas. Take a 1920x1080
    /// canvas: viewport (0.9, 0.5) gives (1728, 540), x is replaced by maxPosX 1670, and
    /// subtracting the half-size (960, 540) yields (710, 0).
    /// </summary>
    Vector2 GetPositionOnCanvas(Vector3 worldPosition)
    {
        RectTransform canvasRect = Manager.Get<CanvasManager>().canvas.GetComponent<RectTransform>();
        
        Vector2 ViewportPosition = camera3d.WorldToViewportPoint(worldPosition);
        Vector2 ProportionalPosition = new Vector2(ViewportPosition.x * canvasRect.sizeDelta.x, ViewportPosition.y * canvasRect.sizeDelta.y);

        if (ProportionalPosition.x > maxPosX)
            ProportionalPosition = ProportionalPosition.WithX(maxPosX);

        Vector2 offset = new Vector2(canvasRect.sizeDelta.x / 2, canvasRect.sizeDelta.y / 2);

        return ProportionalPosition - offset;
    }

    public void EnableBuyButtons(bool enable)
    {
        buyButtons.ForEach((button) => { button.gameObject.SetActive(enable); });
    }

    /// <summary>
    /// Deactivates every button but exception unless its animator is currently in the "Hide" state.
    /// </summary>
    public void HideButtons(BuyItemButton exception = null)
    {
        buyButtons.ForEach((button) => 
            {
                if (button == exception) return;
                if (!button.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hide"))
                    button.gameObject.SetActive(false);
            });
    }

    Sprite GetSprite(FurnitureCategory category)
    {
        if (spriteCategories.Count == 0)
        {
            return null;
        }
        // The category's enum value wraps around the sprite list, so with 3 sprites a value of 4
        // uses sprite 1.
        return spriteCategories[((int) category) % (spriteCategories.Count)];
    }

    int GetItemCost(PlacablesList furnitureList)
    {
       return Manager.Get<ModelManager>().items.GetCostOfItem(activeLevel, furnitureList.name);
    }

    public void BuyButtonTrigger(int index, string trigger)
    {
        UpdateBuyButtonPosition();
        buyButtons[index].gameObject.SetActive(true);
        buyButtons[index].GetComponent<Animator>().SetTrigger(trigger);
    }

    public void InteractableBuyButtons(bool enable)
    {
        buyButtons.ForEach((button) => 
            {
                if (button == null)
                    return; 
                button.button.interactable = enable;
            });
    }

    /// <summary>
    /// Returns the button already bound to list; otherwise it creates a new unbound button and adds
    /// it to the slots.
    /// </summary>
    public BuyItemButton FindItemButtonForList(PlacablesList list)
    {
        BuyItemButton itemButton = buyButtons.Find((buyButton) => buyButton.itemList == list);

        if (itemButton == null)
            itemButton = CreateButton();

        return itemButton;
    }

    public string GetActiveButtonCategoryName()
    {
        PlacablesList activeButton = GetActiveButtonCategory();

        if (activeButton == null)
            return "";

        return activeButton.name;
    }

    /// <summary>
    /// The active button is the first one whose animator is in the ShowButtonPanel state, that is,
    /// the one with its panel open.
    /// </summary>
    public PlacablesList GetActiveButtonCategory()
    {
        BuyItemButton activeButton = buyButtons.Find((buyButton) => buyButton.IsButtonActive());

        if (activeButton == null)
            return null;

        return activeButton.itemList;
    }
}
