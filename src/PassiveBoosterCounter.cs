/*
 * A counter tile for one passive booster shown before a level. Init hides every state object, then
 * shows the booster's owned count and one of two states. The available state has a click that
 * toggles selection, and the locked state shows the unlock level with a grayscale icon. Toggling
 * reports the booster through the selected or removed callback given to Init, so the owner keeps
 * the selection list. When no boosters are owned, a click opens the passive booster shop instead.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;

public class PassiveBoosterCounter : TargetCounter
{
    public GameObject number;
    public GameObject requiredLevel;
    public GameObject locked;
    public GameObject available;
    public GameObject active;
    public Text requiredLevelText;
    public Sprite selectedSprite;
    public Sprite deselectedSprite;
    public Color selectedColor;
    public Color deselectedColor;
    private Button button;
    private bool selected;
    private Action<IBooster> onBoosterSelected;
    private Action<IBooster> onBoosterRemoved;
    private List<IBooster> boostersSelected = new List<IBooster>();
    private IBooster booster;

    public void Init(int level, IBooster booster, Action<IBooster> onBoosterSelected, Action<IBooster> onBoosterRemoved)
    {
        // All five state objects start hidden, and the branch below turns on only the ones for its
        // case.
        number.SetActive(false);
        requiredLevel.SetActive(false);
        locked.SetActive(false);
        available.SetActive(false);
        active.SetActive(false);
        this.booster = booster;
        this.onBoosterSelected = onBoosterSelected;
        this.onBoosterRemoved = onBoosterRemoved;
        button = GetComponent<Button>();
        icon.sprite = booster.icon;
        int boosterCount = Manager.Get<BoosterManager>().GetBoosterCount(booster.name);
        ShowValue(boosterCount.ToString());
        if (Manager.Get<BoosterManager>().GetEnabledPassiveBoosters(level).Contains(booster))
        {
            available.SetActive(true);
            number.SetActive(true);
            // The sprite and text color follow the current selected flag, which Init itself does
            // not reset.
            number.GetComponent<Image>().sprite = selected ? selectedSprite : deselectedSprite;
            counter.color = selected ? selectedColor : deselectedColor;
            button.AddClickListener(OnClickEnabled);
        }
        else
        {
            locked.SetActive(true);
            requiredLevel.SetActive(true);
            int levelBoosterUnlocked = Manager.Get<BoosterManager>().GetLevelBoosterUnlocked(booster);
            button.AddClickListener(()=>ShowNotEnabled(booster, level));
            icon.sprite = booster.grayScaleIcon;
            string levelRequirementText = Manager.Get<TranslationsManager>().GetText("passive.boosters.level.requirement", "LEVEL {0}");
            // For example, an unlock level of 12 with the default text gives LEVEL 12.
            requiredLevelText.text = String.Format(levelRequirementText, levelBoosterUnlocked);
        }
    }

    private void OnClickEnabled() 
    {
        // Selection toggles only while at least one booster is owned, and the count is read again
        // on each click.
        if (Manager.Get<BoosterManager>().GetBoosterCount(booster.name) > 0)
        {
            selected = !selected;
            if (selected)
            {
                onBoosterSelected.Invoke(booster);
                active.SetActive(true);
            }
            else
            {
                onBoosterRemoved.Invoke(booster);
                available.SetActive(true);
            }

            number.GetComponent<Image>().sprite = selected ? selectedSprite : deselectedSprite;
            counter.color = selected ? selectedColor : deselectedColor; 
            active.SetActive(selected);
            return;
        } 

        BoosterManager boosterManager = Manager.Get<BoosterManager>();
        // The callback rewrites the count text from the manager's current count and sets the game
        // camera depth to 0.75.
        boosterManager.ShowPassiveBoosterShop(booster, delegate
        {
            counter.text = boosterManager.GetBoosterCount(booster.name).ToString();
            GameCamera.camera.depth = 0.75f;
        });
    }

    public void ShowNotEnabled(IBooster booster, int level)
    {
    }
}
