/*
 * Runs the room screen where the player buys and places furniture for one level and starts
 * minigames. StartState takes the level from the start parameter, reparents it under the
 * RoomCanvas object, wires connector callbacks and buy buttons, and ties energy changes to the
 * indicators. A purchase goes from OnBuyButtonPress through TryToBuyCategory and an optional
 * dialogue to InitItemPanel, which snapshots the list into itemPanelState. OnOkItemPanel or
 * OnCancelItemPanel then commits or restores that list. A minigame start passes an energy check,
 * an optional passive booster popup and a hint overlay before the Minigame state is pushed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Behaviours;
using Common.GameUI;
using Common.Managers;
using Common.Managers.States;
using DialogueEngine;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using StateMachineManager = Common.Managers.StateMachineManager;
using Action = System.Action;

namespace States
{
  public class RoomGameplay : HomeDesignState<RoomGameplayConnector>
  {
    protected override bool canForceUpdate => true;
    private LevelRepresentationCanvas activeLevel;
    public bool enableDialogues = true;
    /// <summary>
    /// Set by InitItemPanel and cleared by OnCancelItemPanel and ChangeItem. While it is non-null,
    /// IsPanelActive reports true and clicks on furniture in the room are ignored.
    /// </summary>
    private Memento itemPanelState;
    public bool somethingWasBought = false;
    /// <summary>
    /// When true, closing the item panel leaves the main UI and buy buttons hidden. InitialDialog
    /// clears it on every start, and UnfreezeState sets it from the tutorial step.
    /// </summary>
    public bool inTutorial = false;
    private float oldFov;
    private Quaternion oldRotation;

    public GameObject devButtonPrefab;
    private GameObject devButtonInstance;
    /// <summary>
    /// Filled by the booster popup's selection callback and handed to the player Minigame start. It
    /// is set to null when the level's dialogue waits for a next move.
    /// </summary>
    private List<IBooster> selectedPassiveBoosters;
    private BuyButtons buyButtons
    {
      get { return connector.buyButtons; }
    }

    public override void StartState(StartParameter startParameter)
    {
      base.StartState(startParameter);

      m_EventSystem = connector.GetComponentInParent<EventSystem>();
      m_Raycaster = connector.GetComponentInParent<GraphicRaycaster>();
      m_PointerEventData = new PointerEventData(m_EventSystem);

      // Callers must pass a RoomGameplayStartParameter. Otherwise the as-cast gives null, and the
      // dereferences below throw.
      RoomGameplayStartParameter roomGameplayStartParameter = startParameter as RoomGameplayStartParameter;
      // Returning calls the caller's onReturn and then destroys the level object that this state
      // placed in the room canvas.
      connector.toLevelChangeBtn.AddClickListener(() =>
      {
        roomGameplayStartParameter.onReturn();
        DestroyUtil.DestroyIfNotNull(activeLevel.gameObject);
      });
      
      activeLevel = roomGameplayStartParameter.activeLevel as LevelRepresentationCanvas;
      activeLevel.EnableBasicFurniture();

      GameObject levelParent = GameObject.FindGameObjectWithTag("RoomCanvas");
      
      // Passing false keeps the level's local transform values, so scale, rotation and anchored
      // position are reset next to seat it at the canvas origin.
      activeLevel.transform.SetParent(levelParent.transform, false);
      var rect = activeLevel.GetComponent<RectTransform>();
      rect.localScale = Vector3.one;
      rect.rotation = Quaternion.identity;
      rect.anchoredPosition3D = Vector3.zero;
      
      
      // Hands the connector TryToStartMinigame, RunAIAction, RunDebugAction and OnBlendeAnimation
      // as callbacks, with null in the fourth slot.
      connector.Init(TryToStartMinigame, RunAIAction, RunDebugAction, null, OnBlendeAnimation);
      connector.EnableChildren(false);
      InitialDialog();
      
      AudioAssistant.PlayTrack("Gameplay");

      UpdateEnergyTimers();
      // Every change to current energy reruns UpdateEnergyTimers. AddTo ends the subscription when
      // the connector is destroyed.
      Manager.Get<EnergyManager>().currentEnergy.Subscribe(v => { UpdateEnergyTimers(); }).AddTo(connector);

      connector.settings.AddClickListener(() =>
      {
        Manager.Get<StateMachineManager>().PushState<SettingsState>();
      });
      connector.levelText.text = Manager.Get<MinigameManager>().GetLevelNumberToShow().ToString();
      
      // The UI camera stops clearing and draws over what earlier cameras rendered. UnfreezeState
      // applies this again on resume.
      CameraCache.GetTaggedCamera("UICamera").clearFlags = CameraClearFlags.Nothing;
      buyButtons.Init(buyButtons.transform, OnBuyButtonPress, activeLevel.name, CameraCache.GetTaggedCamera("UICamera"));
      buyButtons.CreateBuyCategories(activeLevel?.GetCategoriesToBuy());
      // Lets clicks on furniture in the room open the same purchase flow as the buy buttons.
      ActivateClickingOnItems();
      
      Manager.Get<TutorialManager>().Skip();
    }

    /// <summary>
    /// Each entry in furnitureList is cast to FurnitureListCanvas and must be one. A room click
    /// opens the flow only while no item panel is open, and it always passes wasButtonSource as
    /// false.
    /// </summary>
    private void ActivateClickingOnItems()
    {
      foreach (PlacablesList itemList in activeLevel.furnitureList)
      {
        FurnitureListCanvas listCanv = itemList as FurnitureListCanvas;
        listCanv.SetButtons(() =>
        {
          if (itemPanelState == null)
          {
            OnBuyButtonPress(listCanv, buyButtons.FindItemButtonForList(listCanv), false);
          }
        });
      }
    }

    /// <summary>
    /// Lowers the game camera depth to 0.75 while the goals popup shows, and OnInitialWindowHide
    /// restores it to 1. The title fills the translated format with the shown level number: with
    /// the fallback format and level 12, the title reads LEVEL 12.
    /// </summary>
    private void ShowGoalsWindow(Action onPlay, LevelDesign design)
    {
      GameCamera.camera.depth = 0.75f;

      GenericPopup.GenericPopupParam parameters = new GenericPopup.GenericPopupParam(
        string.Format(Manager.Get<TranslationsManager>().GetText("minigame.level", "LEVEL {0}"),
          Manager.Get<MinigameManager>().GetLevelNumberToShow()),
        Manager.Get<TranslationsManager>().GetText("minigame.level.play", "PLAY"),
        Manager.Get<ContentManager>().GetGoalsContent(design),
        onPlay, OnInitialWindowHide,
        overiddeColor: GetMinigameWindowColor(),
        popupHeader: GetMinigameWindowHeader()
      );

      Manager.Get<StateMachineManager>().PushState<GenericPopup>(parameters);
    }

    /// <summary>
    /// The design name is upper-cased before the lookup, so names that differ only in case map to
    /// the same minigame type.
    /// </summary>
    MinigameType GetMinigameType()
    {
      LevelDesign design = Manager.Get<MinigameManager>().GetDesign();
      return Manager.Get<ModelManager>().levels.GetMinigameType(design.name.ToUpper());
    }

    /// <summary>
    /// Only hard minigames get an override color, taken from the color named "hard". Every other
    /// type gets null.
    /// </summary>
    private Color? GetMinigameWindowColor()
    {
      if (GetMinigameType() == MinigameType.Hard)
      {
        return Manager.Get<GameUI.ColorManager>().GetColorForName("hard");
      }

      return default(Color?);
    }

    private GameObject GetMinigameWindowHeader()
    {
      if (GetMinigameType() == MinigameType.Hard)
      {
        return Manager.Get<ContentManager>().popupHeader;
      }

      return null;
    }

    /// <summary>
    /// Also stores the design for the shown level in LevelDesign.selected. If that level's dialogue
    /// actions include an ActionWaitNextMove, the minigame starts at once with no passive boosters.
    /// Otherwise the passive booster popup is pushed.
    /// </summary>
    private void TryToShowBoosterWindow()
    {
      int level = Manager.Get<MinigameManager>().GetLevelNumberToShow();
      LevelDesign design = LevelDesign.selected = Manager.Get<MinigameManager>().GetDesignAt(level);
      string name = design.name;
      List<ActionInfo> actions = Dialogue.GetActionList(name);
      if (actions != null)
      {
        if (actions.Exists(info => info is ActionWaitNextMove))
        {
          selectedPassiveBoosters = null;
          StartMinigame(false);
          return;
        }
      }

      // Cancel only pops the popup and starts nothing. The animation-finish callback restores the
      // camera depth and starts the minigame, and the selection callback stores the chosen
      // boosters for StartMinigame.
      Manager.Get<StateMachineManager>().PushState<PassiveBoostersPopup>(
        new PassiveBoostersPopup.PassiveBoostersPopupParam()
        {
          level = level,
          passiveBoosters = Manager.Get<BoosterManager>().listOfPassiveBoosters,
          onAnimationFinish = (clicked) =>
          {
            OnInitialWindowHide(clicked);
            StartMinigame(false);
          },
          onCancel = () => { Manager.Get<StateMachineManager>().PopState(); },
          minigameType = Manager.Get<ModelManager>().levels.GetMinigameType(name),
          onBoostersSelected = OnBoosterSelected
        });
    }

    void OnBoosterSelected(List<IBooster> boosters)
    {
      selectedPassiveBoosters = boosters;
    }

    /// <summary>
    /// Ignores result and only resets the game camera depth that ShowGoalsWindow lowered.
    /// </summary>
    private void OnInitialWindowHide(bool result)
    {
      GameCamera.camera.depth = 1f;
    }

    /// <summary>
    /// For each currency, either plays its effect and shows a fake value on its display, or sets
    /// the display to the current value without an effect.
    /// </summary>
    private void RunFx(bool runCoinFx, bool runDiamondFx)
    {
      if (runCoinFx)
      {
        connector.ActivateCoinFx();
        connector.coinTextHolder.GetComponent<CurrencyShower>().SetFakeValue();
      }
      else
      {
        connector.coinTextHolder.GetComponent<CurrencyShower>().SetCurrentValue();
      }

      if (runDiamondFx)
      {
        connector.ActivateDiamondsFx();
        connector.diamondTextHolder.GetComponent<HardCurrencyShower>().SetFakeValue();
      }
      else
      {
        connector.diamondTextHolder.GetComponent<HardCurrencyShower>().SetCurrentValue();
      }
    }

    /// <summary>
    /// Shows one energy indicator: the infinite one when energy is unlimited, otherwise the max
    /// indicator when energy is full and the timer when it is not. The null check covers calls from
    /// the energy subscription when no connector is present.
    /// </summary>
    private void UpdateEnergyTimers()
    {
      if (connector == null) return;
      bool energyMax = Manager.Get<EnergyManager>().isEnergyMax();
      if (Manager.Get<EnergyManager>().IsEnergyInfinite())
      {
        connector.energyInfinite.SetActive(true);
        connector.energyMax.SetActive(false);
        connector.energyTimer.SetActive(false);
      }
      else
      {
        connector.energyInfinite.SetActive(false);
        connector.energyMax.SetActive(energyMax);
        connector.energyTimer.SetActive(!energyMax);
      }
    }

    /// <summary>
    /// Raises the first-house funnel event, turns tutorial mode off and shows the UI each time the
    /// state starts.
    /// </summary>
    private void InitialDialog()
    {
      HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.FIRST_HOUSE_ENTERED.ToString());
      var manager = Manager.Get<TutorialManager>();
      inTutorial = false;
      ShowUi();
    }

    /// <summary>
    /// Shows the connector but disables its children, then re-enables only the minigame button. The
    /// tutorial manager then scales that button between 0.1 and 3 times unit scale.
    /// </summary>
    public void TutorialMinigameButton()
    {
      connector.GetComponent<Animator>().SetTrigger("Show");
      connector.EnableChildren(false);
      connector.minigameBtn.gameObject.SetActive(true);

      Manager.Get<TutorialManager>().ScaleObject(connector.minigameBtn.gameObject, Vector3.one * 0.1f, Vector3.one * 3f);
      HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.SHOW_MINIGAME_BUTTON.ToString());
    }

    public void TutorialShow()
    {
      connector.AnimateStart();
    }

    /// <summary>
    /// Buy buttons appear 500 ms after the start animation is triggered.
    /// </summary>
    private void ShowUi()
    {
      connector.AnimateStart();
      Observable.Timer(TimeSpan.FromMilliseconds(500)).Subscribe(l => { buyButtons.ShowBuyButtons(); });
    }

    /// <summary>
    /// Reactivates the connector, re-registers the blend callback and refreshes the energy
    /// indicators, buy buttons, panels and level number when this state becomes active again.
    /// </summary>
    public override void UnfreezeState()
    {
      base.UnfreezeState();
      connector.gameObject.SetActive(true);
      connector.AnimateStart();
      connector.AddToObservableOnBlende(OnBlendeAnimation);
      UpdateEnergyTimers();
      buyButtons.ShowBuyButtons();
      connector.chestPanel.Init();
      connector.hardIndicator.Init();
      connector.levelText.text = Manager.Get<MinigameManager>().GetLevelNumberToShow().ToString();
      // StartState always clears this flag. On resume, however, any tutorial step other than
      // Finish counts as being in the tutorial.
      inTutorial = Manager.Get<TutorialManager>().GetStep() != TutorialEnum.Finish;
      CameraCache.GetTaggedCamera("UICamera").clearFlags = CameraClearFlags.Nothing;
    }

    /// <summary>
    /// Grants 10000 coins, 1000 hard currency and 10 of each booster, then refreshes only the coin
    /// display.
    /// </summary>
    void RunDebugAction()
    {
      Manager.Get<CurrencyManager>().AddCurrency(10000);
      Manager.Get<CurrencyManager>().AddHardCurrency(1000);
      Manager.Get<BoosterManager>().AddEachBooster(10);

      connector.coinTextHolder.GetComponent<CurrencyShower>().SetCurrentValue();
    }

    void FinishLevel()
    {
    }

    IEnumerator FinishAnimation()
    {
      yield return null;
    }

    /// <summary>
    /// Starts the AI test for the shown level, then starts the minigame in AI mode, which bypasses
    /// the energy check.
    /// </summary>
    void RunAIAction()
    {
      MonoBehaviourSingleton<AISupervisor>.get.InitTest(Manager.Get<MinigameManager>().GetLevelNumberToShow());
      TryToStartMinigame(true);
    }

    public override void FinishState()
    {
      base.FinishState();
    }

    /// <summary>
    /// AI runs push Minigame directly with the shown level number and no boosters. Player runs
    /// first show a 2 second hint overlay, whose second callback pushes Minigame with level 0, the
    /// design's enabled boosters and the selected passive boosters. Both paths pass OnMinigameWon
    /// and OnSuccess.
    /// </summary>
    public void StartMinigame(bool ai)
    {
      LevelDesign design = Manager.Get<MinigameManager>().GetDesign();

      if (ai)
      {
        Manager.Get<StateMachineManager>()
          .PushState<Minigame>(new MinigameStartParam(
            Manager.Get<MinigameManager>().GetLevelNumberToShow(),
            ai,
            null,
            null,
            OnMinigameWon, design, OnSuccess, null, null, GetMinigameType()));
      }
      else
      {
        Manager.Get<OverlayManager>().ShowHintLoadingOverlayContent(
          HintLoadingOverlayContent.RandomHint(() => { }, () =>
            {
              Manager.Get<StateMachineManager>()
                .PushState<Minigame>(new MinigameStartParam(
                  0,
                  ai,
                  Manager.Get<BoosterManager>().GetEnabledBoosters(design.number),
                  selectedPassiveBoosters,
                  OnMinigameWon, design, OnSuccess, null, null, GetMinigameType()));
            },
            duration: 2f)
        );
      }
    }

    /// <summary>
    /// A win refunds one energy point. Its currency effects play in OnMinigameWon, once this
    /// screen shows again (the level is still on top here).
    /// </summary>
    private void OnSuccess(MinigameReturnData data)
    {
      Manager.Get<MinigameManager>().OnSuccess();
      Manager.Get<EnergyManager>().AddEnergy();
    }

    public void OnMinigameWon(bool runCoinFx, bool runDiamondFx)
    {
      Manager.Get<StateMachineManager>().PopState();
      RunFx(runCoinFx, runDiamondFx);
    }

    public void GameEndScreen()
    {
      Manager.Get<StateMachineManager>().PushState<EndGame>();
    }

    /// <summary>
    /// With no current design, the end game state is pushed instead. AI runs start directly. Player
    /// runs need energy above 0 to reach the booster window; at 0, the out-of-energy offer opens
    /// and its success goes to OnAddEnergySuccess.
    /// </summary>
    public void TryToStartMinigame(bool ai)
    {
      LevelDesign design = Manager.Get<MinigameManager>().GetDesign();
      if (design == null)
      {
        GameEndScreen();
        return;
      }

      if (ai)
      {
        StartMinigame(true);
      }
      else if (Manager.Get<EnergyManager>().currentEnergy.Value > 0)
      {
        TryToShowBoosterWindow();
      }
      else
      {
        Manager.Get<ContentManager>().ShowOutOfEnergy(OnAddEnergySuccess);
      }
    }

    public void OnStartClickBackground()
    {
      clickTime = Time.time;
      lastTouch = InputInfo.ConstructInputInfo().inScreenPos;
    }

    private float clickTime;
    private bool moved;
    private Vector2 lastTouch;

    public void OnBlendeAnimation(AnimatorStateInfo stateInfo)
    {
    }

    /// <summary>
    /// Adds one energy and goes straight to the booster window without rechecking energy.
    /// </summary>
    private void OnAddEnergySuccess()
    {
      Manager.Get<EnergyManager>().AddEnergy();
      TryToShowBoosterWindow();
    }

    /// <summary>
    /// Polls each frame and builds the dev buttons once developer mode is on. While
    /// devButtonInstance exists, they are not built again.
    /// </summary>
    void Update()
    {
      if (MonoBehaviourSingleton<DeveloperModeBehaviour>.get.isDeveloper && devButtonInstance == null)
      {
        CreateDevButtons();
      }
    }

    /// <summary>
    /// With no connector, nothing is created, and Update retries on the next frame. The buttons
    /// receive, in order: the AI run, the debug grant, ending the current offer pack and pushing
    /// DevSettings.
    /// </summary>
    private void CreateDevButtons()
    {
      if (connector == null)
        return;
      connector.devButtonsParent.SetActive(true);
      devButtonInstance = Instantiate(devButtonPrefab, connector.devButtonsParent.transform);
      devButtonInstance.GetComponent<DevButtons>().Init(new Action[]
      {
        RunAIAction,
        RunDebugAction,
        () => { Manager.Get<OfferpackManager>().EndCurrentOfferpack(); },
        () => { Manager.Get<StateMachineManager>().PushState<DevSettings>(); }
      });
    }

    /// <summary>
    /// Reacts only to objects with a FurnitureList while no item panel is open. The level must also
    /// let that list be clicked or already allow changing its category.
    /// </summary>
    void OnItemClicked(GameObject item)
    {
      FurnitureList list = item.GetComponent<FurnitureList>();
      if (list != null && !IsPanelActive())
      {
        if (activeLevel.CanBeClicked(list.name) || activeLevel.CanChangeCategory(list.name))
        {
          OnBuyButtonPress(list, buyButtons.FindItemButtonForList(list), false);
          AudioAssistant.Shot("ClickButton");
        }
      }
    }

    private EventSystem m_EventSystem;
    private GraphicRaycaster m_Raycaster;
    private PointerEventData m_PointerEventData;

    /// <summary>
    /// During the ShowWall tutorial step, every buy press becomes the no-money tutorial. Returning
    /// true makes OnBuyButtonPress stop.
    /// </summary>
    bool TutorialBuyPress()
    {
      if (Manager.Get<TutorialManager>().GetStep() == TutorialEnum.ShowWall)
      {
        TutorialShowNoMoney();
        return true;
      }

      return false;
    }

    /// <summary>
    /// A category that is already bought opens its item panel with cancel allowed. For an unbought
    /// one, the button's own OnPress may handle it and hide the other buttons together. Otherwise a
    /// purchase attempt runs, and a failed purchase cancels the button's panel. TryToBuyCategory
    /// uses the buy buttons' active category, not furnitureList.
    /// </summary>
    void OnBuyButtonPress(PlacablesList furnitureList, BuyItemButton buyItemButton, bool wasButtonSource)
    {
      if (TutorialBuyPress())
      {
        return;
      }

      if (IsItemBought(furnitureList))
      {
        HideButtonsShowPanel(furnitureList, true);
      }
      else
      {
        if (buyItemButton.OnPress(furnitureList, wasButtonSource))
        {
          buyButtons.BuyButtonsSync("Hide", buyItemButton);
        }
        else if (TryToBuyCategory())
        {
          OnCategoryBought(furnitureList);
        }
        else
        {
          buyItemButton.CancelPanel();
        }
      }
    }

    /// <summary>
    /// Hides the main UI and runs the item's dialogue. A normal ending opens the item panel without
    /// cancel, and a furniture choice dialogue ends in HidePanelActions instead.
    /// </summary>
    private void OnCategoryBought(PlacablesList furnitureList)
    {
      connector.GetComponent<Animator>().SetTrigger("Hide");
      RunDialog(GetItemDialogueKey(furnitureList.name), () =>
      {
        HideButtonsShowPanel(furnitureList, false);
      }, HidePanelActions, furnitureList.name);
    }

    /// <summary>
    /// For level L1 and item sofa, the key is d.L1.sofa.
    /// </summary>
    string GetItemDialogueKey(string itemName)
    {
      return string.Format("d.{0}.{1}", activeLevel.name, itemName);
    }

    private void HideButtonsShowPanel(PlacablesList furnitureList, bool withCancel)
    {
      buyButtons.InteractableBuyButtons(false);
      StartCoroutine(buyButtons.BuyButtonsTrigger("Hide", 0.05f));
      InitItemPanel(furnitureList, withCancel);
    }

    /// <summary>
    /// An item counts as bought when the level allows changing its category.
    /// </summary>
    bool IsItemBought(PlacablesList item)
    {
      return activeLevel.CanChangeCategory(item.name);
    }

    /// <summary>
    /// Shows the no-money message. After 500 ms, it advances the tutorial step and hides the first
    /// buy button.
    /// </summary>
    private void TutorialShowNoMoney()
    {
      Manager.Get<CurrencyManager>().ShowNoMoney();
      Observable.Timer(TimeSpan.FromMilliseconds(500)).Subscribe(l =>
      {
        Manager.Get<TutorialManager>().StepProgress();
        buyButtons.BuyButtonTrigger(0, "Hide");
      });
      HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.NO_MONEY_FAIL.ToString());
    }

    int GetItemCost(PlacablesList furnitureList)
    {
      string levelName = activeLevel.name;
      string furnitureName = furnitureList.name;
      return Manager.Get<ModelManager>().items.GetCostOfItem(levelName, furnitureName);
    }

    /// <summary>
    /// The list is snapshotted before the panel opens, so that cancelling can restore it.
    /// </summary>
    void InitItemPanel(PlacablesList furnitureList, bool cancel)
    {
      string levelName = activeLevel.name;
      string furnitureName = furnitureList.name;
      int itemCost = GetItemCost(furnitureList);

      // furnitureList must produce a FurnitureMemento, because the memento's fields are read
      // below.
      FurnitureListCanvas.FurnitureMemento memento =
        furnitureList.CreateMemento() as FurnitureListCanvas.FurnitureMemento;
      itemPanelState = memento;
      connector.itemPanel.transform.parent.gameObject.SetActive(true);
      connector.itemPanel.Init(OnCancelItemPanel, OnOkItemPanel, OnFurnitureItemClicked, furnitureList, itemCost,
        levelName, true, cancel);
      connector.ShowItemPanel();

      // When nothing is placed yet (activeIndex below 0) and the category is not Remove, variant 0
      // is previewed and its color selected. Otherwise the panel selects the active index.
      if (memento.activeIndex < 0 && furnitureList.furnitureCategory != FurnitureCategory.Remove)
      {
        OnFurnitureItemClicked(furnitureList, 0);
        connector.itemPanel.SetColor(0);
      }
      else
      {
        connector.itemPanel.SetColor((itemPanelState as FurnitureListCanvas.FurnitureMemento).activeIndex);
      }
    }

    bool IsPanelActive()
    {
      return itemPanelState != null;
    }

    /// <summary>
    /// Hides the panel first. If a snapshot exists, the list is restored from it, the snapshot is
    /// cleared and the active extensions are reapplied. With no panel open, this call only hides
    /// the panel and refreshes the UI.
    /// </summary>
    void OnCancelItemPanel()
    {
      HidePanelActions();

      if (itemPanelState == null) return;

      itemPanelState.Restore();
      itemPanelState = null;
      FurnitureExtension.activeExtensions.ForEach(extension => { extension.Apply(false); });
    }

    /// <summary>
    /// Rebuilds the buy categories from the level. The main UI and buy buttons come back only
    /// outside the tutorial.
    /// </summary>
    void HidePanelActions()
    {
      HideItemPanel(!inTutorial);
      buyButtons.CreateBuyCategories(activeLevel.GetCategoriesToBuy());
      if (!inTutorial)
      {
        buyButtons.ShowBuyButtons();
      }
    }

    public void HideItemPanel(bool showUI = true)
    {
      connector.itemPanel.gameObject.GetComponent<Animator>().SetTrigger("Hide");
      if (showUI)
        connector.AnimateStart();
      MonoBehaviourSingleton<ItemsRender>.get.DisableAll();
    }

    /// <summary>
    /// Commits only when the category open in the panel was bought; otherwise it acts like cancel.
    /// With no panel open, the category passed in is the empty string.
    /// </summary>
    void OnOkItemPanel(int i)
    {
      if (activeLevel.levelData.data.WasCategoryBought(GetActiveCategory()))
        ChangeItem(i);
      else
        OnCancelItemPanel();
    }

    /// <summary>
    /// Needs an open panel, because GetActiveList returns null without one. Normal categories place
    /// index i, while Remove categories place and show index 0. The stat name still carries i: for
    /// level L1, list sofa and i 2, it is L1.sofa.2. The snapshot is dropped without a restore, so
    /// the placement stays.
    /// </summary>
    void ChangeItem(int i)
    {
      FurnitureListCanvas list = GetActiveList();
      string category = list.name;
      string levelName = activeLevel.levelData.name;
      string fullName = string.Format("{0}.{1}.{2}", levelName, list.name, i);
      if (GetActiveList().furnitureCategory != FurnitureCategory.Remove)
      {
        activeLevel.levelData.data.PlaceObject(category, i);
      }
      else
      {
        activeLevel.levelData.data.PlaceObject(category, 0);
        list.SetItem(0, false);
      }

      HidePanelActions();
      itemPanelState = null;

      Singleton<MatchStatSender>.get.OnFurniturePlaced(levelName, fullName, 0);
    }

    /// <summary>
    /// The cost is looked up before the empty-name check. The purchase succeeds only if the level
    /// data's BuyCategory accepts that cost.
    /// </summary>
    bool TryToBuyCategory()
    {
      PlacablesList boughtItem = buyButtons.GetActiveButtonCategory();
      int cost = GetItemCost(boughtItem);
      string category = boughtItem.name;
      if (string.IsNullOrEmpty(category))
      {
        return false;
      }

      if (activeLevel.levelData.data.BuyCategory(category, cost))
      {
        return true;
      }

      return false;
    }

    void OnBoughtActions(PlacablesList boughtItem)
    {
      Debug.LogFormat("Bought category: {0}", boughtItem.name);
      CreateBoughtParticles(boughtItem);
      AudioAssistant.Shot("Furniture");
      Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(l =>
      {
      }).AddTo(this);
    }

    /// <summary>
    /// Particles are attached at the item's origin with unit scale and destroyed after 3 seconds.
    /// AddTo(particles) ends the timer if the particles are destroyed first.
    /// </summary>
    void CreateBoughtParticles(PlacablesList boughtItem)
    {
      GameObject particles = Manager.Get<ParticleManager>().GetParticles(boughtItem.onBuyParticleName);
      if (particles != null)
      {
        particles.transform.SetParent(boughtItem.transform);
        particles.transform.localPosition = Vector3.zero;
        particles.transform.localScale = Vector3.one;
        Observable.Timer(TimeSpan.FromSeconds(3.0)).Subscribe(l => { DestroyUtil.DestroyIfNotNull(particles); })
          .AddTo(particles);
      }
    }

    /// <summary>
    /// If no valid dialogue loads for the key, onDialogFinish runs at once and the UI stays as it
    /// is. Otherwise the UI hides and the dialogue plays on the RoomCamera. A dialogue containing
    /// BigChoiceFurniture ends with onFurnitureChoiceDialog and any other ends with onDialogFinish;
    /// both then show the UI again.
    /// </summary>
    void RunDialog(string dialog, Action onDialogFinish, Action onFurnitureChoiceDialog, string sourceName)
    {
      DialogueEngine.DialogueKeeper dialogueKeeper = DialogueEngine.DialogueKeeper.LoadDialogFiles(dialog);
      if (dialogueKeeper == null || !dialogueKeeper.IsValid())
      {
        onDialogFinish();
        return;
      }

      Camera camera = CameraCache.GetTaggedCamera("RoomCamera");
      connector.GetComponent<Animator>().SetTrigger("Hide");
      if (dialogueKeeper.ContainsActionType<BigChoiceFurniture>())
      {
        StoryManager.instance.StartDialog(dialog, camera, () =>
        {
          onFurnitureChoiceDialog();
          connector.GetComponent<Animator>().SetTrigger("Show");
        }, sourceName);
      }
      else
      {
        StoryManager.instance.StartDialog(dialog, camera, () =>
        {
          onDialogFinish();
          connector.GetComponent<Animator>().SetTrigger("Show");
        }, sourceName);
      }
    }

    /// <summary>
    /// Clears onDialogStarted after hiding, so this handler runs only once.
    /// </summary>
    void HideUiOnDialogStart()
    {
      connector.GetComponent<Animator>().SetTrigger("Hide");
      Dialogue.onDialogStarted = null;
    }

    void CheckLevelFinish()
    {
      bool done = true;
      foreach (PlacablesList list in activeLevel.furnitureList)
      {
      }

      if (done)
      {
        OnLevelFinished();
      }
      else if (!inTutorial)
      {
        connector.AnimateStart();
      }
    }

    void OnLevelFinished()
    {
      FinishLevel();
    }

    /// <summary>
    /// Returns the list captured by the open panel's snapshot, or null when no panel is open.
    /// </summary>
    FurnitureListCanvas GetActiveList()
    {
      FurnitureListCanvas.FurnitureMemento memento = itemPanelState as FurnitureListCanvas.FurnitureMemento;
      return memento == null ? null : memento.origin;
    }

    string GetActiveCategory()
    {
      string category = "";
      FurnitureListCanvas.FurnitureMemento memento = itemPanelState as FurnitureListCanvas.FurnitureMemento;
      if (memento != null)
        category = memento.origin.name;
      return category;
    }

    /// <summary>
    /// Previews variant i and reapplies the active extensions. The snapshot in itemPanelState lets
    /// cancel undo this.
    /// </summary>
    void OnFurnitureItemClicked(PlacablesList itemList, int i)
    {
      itemList.SetItem(i, true);
      FurnitureExtension.activeExtensions.ForEach(extension => { extension.Apply(false); });
    }
  }
}
