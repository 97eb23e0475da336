/*
 * Drives the item picker panel for one PlacablesList: Init wires the cancel and OK buttons, binds
 * one button per choice and fills in the title and cost. Clicking a choice reports it through
 * onChoose, stores it in currentItem and recolors the buttons; OK later passes that stored index
 * on. Previews come from GetSpawnedPossibleItems, and each is shown either as a 2D sprite or
 * through one of the render cameras.
 */
using Common.Managers;
using GameUI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemChooserPanel : MonoBehaviour
{
	private int currentItem = -1;

	public Button cancelButton;

	public Button okButton;

	public List<Button> itemsToChoose;

	public TextMeshProUGUI furnitureName;

	public TextMeshProUGUI costText;

	public Image removeItems;

	public GameObject[] cameras;

	public Image[] images;

	public void Init(Action onCancel, Action<int> onOk, Action<PlacablesList, int> onChoose, PlacablesList furniture, int itemCost, string levelName, bool isChange, bool showCancel = true)
	{
	    cancelButton.AddClickListener(() => onCancel(), true);
	    // currentItem is read when OK is clicked, not when the listener is added.
	    okButton.AddClickListener(() => onOk(currentItem), true);

		CreateItems(onChoose, furniture);
		SetName(itemCost, GetNameOfFurniture(furniture, levelName), isChange);

		if (removeItems != null)
		{
			removeItems.gameObject.SetActive(furniture.furnitureCategory == FurnitureCategory.Remove);
			// Remove lists start with nothing chosen (-1); other lists preselect choice 0.
			currentItem = furniture.furnitureCategory == FurnitureCategory.Remove ? -1 : 0;
		}

		cancelButton.gameObject.SetActive(showCancel);
	}

	private void SetName(int itemCost, string itemName, bool isChange)
	{
		if (furnitureName)
			furnitureName.text = itemName;

		if (costText)
		{
			if (isChange)
			{
				// Changing an existing choice costs nothing, so no price is shown.
				costText.text = "";
				return;
			}

			costText.text = string.Format("{0} {1}", itemCost.ToString(), "<sprite=\"coinIcon\" index=0>");
		}
	}

	private string GetNameOfFurniture(PlacablesList furnitureList, string levelName)
	{
		if (furnitureList.furnitureCategory == FurnitureCategory.Remove)
			return Manager.Get<TranslationsManager>().GetText("gameplay.tothrowaway", "To Remove");

		return Manager.Get<TranslationsManager>().GetText(string.Format("{0}.{1}", levelName, furnitureList.name), furnitureList.name);
	}

	private void CreateItems(Action<PlacablesList, int> onChoose, PlacablesList furniture)
	{
		var counter = 0;

		foreach (Button itemButton in itemsToChoose)
		{
			// A per-iteration copy, so each closure keeps its own index instead of the final
			// counter value.
			var itemIndex = counter;
			itemButton.AddClickListener(() =>
			{
				onChoose(furniture, itemIndex);
				currentItem = itemIndex;
				SetColor(itemIndex);
			}, true);

			// Buttons beyond the list's choice count are hidden.
			var isEnabled = counter < furniture.GetFurnitureCount();
			itemButton.gameObject.SetActive(isEnabled);

			counter++;
		}

		var items = furniture.GetSpawnedPossibleItems();

		for (var i = 0; i < items.Count; i++)
		{

            var mainImage = items[i].GetComponent<Image>();
            // A preview with an Image component is shown as its sprite in images[i]; otherwise
            // camera i renders it, so both arrays need one entry per preview.
            if (mainImage)
            {
                Debug.LogWarning("NEW: using 2D");
                cameras[i].SetActive(false);
                images[i].gameObject.SetActive(true);
                images[i].sprite = mainImage.sprite;
                DestroyUtil.DestroyIfNotNull(items[i]);

                var savedTransform = items[i].GetComponent<SavedTransform>();
                if (savedTransform != null)
                {
                    savedTransform.SetOnThis();
                }
            }
            else
            {
                cameras[i].SetActive(true);
                images[i].gameObject.SetActive(false);
                ItemsRender.get.PlaceObjectFront(items[i], i);
            }
		}
	}

	public void SetColor(int choosen)
	{
		for (var i = 0; i < itemsToChoose.Count; i++)
			itemsToChoose[i].image.color = i == choosen ? Manager.Get<ColorManager>()._name2Color["panelSelectedColor"] : Manager.Get<ColorManager>()._name2Color["panelDeselectedColor"];
	}
}
