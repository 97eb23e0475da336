/*
 * Runs an event's lobby screen. On start it unlocks the event and today, loads the first
 * unfinished day (or day 0), builds the day buttons through the connector, and shows progress,
 * chest and currencies. Play goes through energy checks and an optional booster popup to a pushed
 * Minigame state. The minigame's success callback advances the level and sets return flags.
 * UnfreezeState consumes those flags to show the special offer, chest popup or diorama reward,
 * while day clicks and paid unlocks reload the day and refresh checkpoints, chest and level
 * counter.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using Common.Managers.Analytic;
using Common.Behaviours;
using Yurowm.GameCore;

namespace States
{
    public class EventLobbyState : HomeDesignState<EventLobbyStateConnector>
    {
        /// <summary>
        /// onRewardConsumed is called with the event name after a diorama reward screen returns.
        /// </summary>
        public class EventLobbyStartParameter : StartParameter
        {
            public string levelDataName;
            public Action<string> onRewardConsumed;
        }

        /// <summary>
        /// Prefab the connector copies into each day place.
        /// </summary>
        public EventDayRepresentation eventDayRepresentation;
        /// <summary>
        /// Sprites for unreached and reached level checkpoints.
        /// </summary>
        public Sprite toggleOff;
        public Sprite toggleOn;

        /// <summary>
        /// Fetched in StartState; button listeners and callbacks rely on it being set by the time
        /// they fire.
        /// </summary>
        EventManager eventManager;
        /// <summary>
        /// Level design of the loaded day's current level, refreshed whenever the day or level
        /// changes and read for the level number and name.
        /// </summary>
        LevelDesign currentDesign;
        /// <summary>
        /// Set by OnSuccess and consumed once, then cleared, by UnfreezeState; the chest and house
        /// flags below work the same way.
        /// </summary>
        private bool minigameWon;
        private bool rewardChestOnReturn;
        private bool rewardHouseOnReturn;
        /// <summary>
        /// Backs hideUiOnPause: true from StartMinigame until the lobby unfreezes, so the UI hides
        /// on pause only during the minigame flow.
        /// </summary>
        private bool shouldHide;
        
        /// <summary>
        /// Boosters picked in the booster popup and passed to the minigame; cleared before each
        /// play, so a skipped popup starts with none.
        /// </summary>
        List<IBooster> boostersSelected = new List<IBooster>();

        private EventLobbyStartParameter eventLobbyStartParameter;
        protected override bool hideUiOnPause => this.shouldHide;

        /// <summary>
        /// Per-event win count in PlayerPrefs, defaulting to 0; for event "winter" the key is
        /// "event.winter.games.won".
        /// </summary>
        int GetMinigamesWon(string eventName)
        {
            return PlayerPrefs.GetInt("event." + eventName + ".games.won", 0);
        }
        
        /// <summary>
        /// Read-then-write increment of the same key, so 2 stored wins becomes 3.
        /// </summary>
        void AddMinigameWon(string eventName)
        {
            var wins = GetMinigamesWon(eventName);
            PlayerPrefs.SetInt("event." + eventName + ".games.won", wins + 1);
        }
        
        public override void StartState(StartParameter parameter)
        {
            base.StartState(parameter);

            // Stays null when the parameter is another StartParameter type; it is read only when a
            // diorama reward screen returns.
            eventLobbyStartParameter = parameter as EventLobbyStartParameter;

            connector.backButton.AddClickListener(OnBackButton);
            connector.playButton.AddClickListener(OnPlayButton);
            connector.settings.AddClickListener(() => Manager.Get<StateMachineManager>().PushState<SettingsState>());

            // Dev reset wipes the event progress and forces a save; it runs only on click, after
            // eventManager is set.
            connector.resetProgress.AddClickListener(() =>
            {
                eventManager.ResetEvent();
                eventManager.ForceSaveData();
            });

            // Uses only the connector and EnergyManager, so it can run before eventManager is
            // fetched.
            UpdateEnergyTimers();

            eventManager = Manager.Get<EventManager>();
            // Entering the lobby marks the event unlocked and unlocks today before any day is
            // chosen.
            eventManager.currentEventData.unlocked = true;
            eventManager.UnlockToday();

            // Resume at the first unfinished day; with none unfinished, fall back to day 0.
            var targetDay = eventManager.HasUnfinishedDays() ? eventManager.GetFirstNotFinishedDay() : 0;

            eventManager.LoadDay(targetDay);

            
            // Unlock is passed as the days' update callback, the free path, while OnUnlock charges
            // the day price first.
            connector.Init(eventDayRepresentation, eventManager.currentEventData, OnDayClick, OnUnlock, Unlock);
            connector.SelectDay(targetDay);

            currentDesign = eventManager.GetCurrentLevelDesign();
            connector.UpdateLevelCounter(currentDesign.number);

            connector.eventChestPanel.Init();
            // The chest stays visible only while the loaded day still has levels left.
            connector.eventChestPanel.eventChest.gameObject.SetActive(!eventManager.IsCurrentDayFinished());
            UpdateCheckpoints(currentDesign.number);

            // The event's intro dialogue plays once per event name, tracked by a PlayerPrefs flag,
            // and is skipped in developer mode; input is blocked while it runs.
            if (!DeveloperModeBehaviour.get.isDeveloper &&
                PlayerPrefs.GetInt("event.dialogue." + eventManager.currentEventData.eventName, 0) == 0)
            {
                Dialogue.onDialogStarted = () => { connector.blockInput.SetActive(true); };
                Dialogue.onDialogFinish = () => { connector.blockInput.SetActive(false); };
                Dialogue.StartDialogue(eventManager.currentEventData.eventName);
                PlayerPrefs.SetInt("event.dialogue." + eventManager.currentEventData.eventName, 1);
            }
            
            // Saves the unlocks and day load made above.
            eventManager.SaveData();
            
            // The chest shakes when the current level is the last of the day's map, e.g. level 5
            // of 5.
            connector.eventChestPanel.ShakeEventChest(currentDesign.number == eventManager.currentEventMap.levels.Length);


            connector.coinTextHolder.GetComponent<CurrencyShower>().SetCurrentValue();
            connector.diamondTextHolder.GetComponent<HardCurrencyShower>().SetCurrentValue();


            // Dev button: consumes the reward and saves before showing the diorama; on return the
            // top state is popped and the start parameter's callback gets the event name.
            connector.getDiorama.AddClickListener(() =>
            {
                eventManager.currentEventData.ConsumeReward();
                eventManager.SaveData();

                Manager.Get<StateMachineManager>().PushState<GetDioramaState>(new GetDioramaState.GetDioramaStartParameter
                {
                    sprite = eventManager.eventList.representation,
                    onReturn = () =>
                    {
                        Manager.Get<StateMachineManager>().PopState();
                        eventLobbyStartParameter.onRewardConsumed(eventManager.currentEventData.eventName);
                    }
                });

            });

            connector.offerpack.Init();
            UpdateTutorialText();
        }
        
        /// <summary>
        /// Levels before levelAt count as done. For levelAt 3 the slider is 2 and checkpoints 0 and
        /// 1 are lit. A finished day fills the slider to the level count and lights every
        /// checkpoint. lights must be at least as long as checkpoints.
        /// </summary>
        void UpdateCheckpoints(int levelAt)
        {
            connector.progressSlider.slider.value =
                (eventManager.IsCurrentDayFinished()) ? eventManager.currentEventMap.levels.Length : (levelAt - 1);
            for (int i = 0; i < connector.checkpoints.Length; i++)
            {
                var enable = (eventManager.IsCurrentDayFinished()) ? true : (i < (levelAt - 1));
                connector.checkpoints[i].sprite = enable ? toggleOn : toggleOff;
                connector.lights[i].enabled = enable;
            }
        }

        public override void FreezeState()
        {
            base.FreezeState();

            // Hides the listed objects while frozen; UnfreezeState shows them again.
            connector.disableOnPause.ForEach(go => go.SetActive(false));
        }

        public override void UnfreezeState()
        {
            base.UnfreezeState();
            
            connector.disableOnPause.ForEach(go => go.SetActive(true));

            connector.eventChestPanel.Init();
            // The minigame flow is over once the lobby unfreezes, so pause no longer hides the UI.
            this.shouldHide = false;
            if (this.minigameWon)
            {
                // Tries the special offer after a won minigame, then clears the flag so the next
                // unfreeze doesn't retry it.
                DoubleOffer.TryToShowSpecialOfferOnce("event.first.minigame.passed");
                this.minigameWon = false;
            }

            if (this.rewardChestOnReturn)
            {
                // When both flags are set, the chest popup is pushed before the diorama state.
                this.RewardChestOnReturn();
                this.rewardChestOnReturn = false;
            }

            if (this.rewardHouseOnReturn)
            {
                this.RewardHouseOnReturn();
                this.rewardHouseOnReturn = false;
            }
            
            

            connector.eventChestPanel.ShakeEventChest(currentDesign.number == eventManager.currentEventMap.levels.Length);
            connector.offerpack.Init();
            // Releases the input block so the lobby takes input again.
            connector.blockInput.SetActive(false);

            UpdateTutorialText();
        }
        
        void UpdateTutorialText()
        {
            // Text comes from the translation key, with the inline English as fallback.
            connector.tutorial.text = 
                Manager.Get<TranslationsManager>().GetText("event.lobby.tutorial", 
                    "Login <color=#FD67C7>every day</color> to unlock new levels! " +
                    "Progress trough them in order to receive gifts each day. " +
                    "Collect 7 gifts <sprite=\"InlineIcons\" name=\"IL_Gift\"> to get final reward - new christmass dollhouse!");
        }
        
        /// <summary>
        /// Paid unlock. A price of 30 with 50 hard currency leaves 20, saved at once, then the day
        /// is unlocked and selected. With 20, the shop opens instead and nothing is charged.
        /// </summary>
        void OnUnlock(int day)
        {
            var price = Manager.Get<ModelManager>().events.eventDayPrice;
            if (Manager.Get<CurrencyManager>().hardCurrency.Value >= price)
            {
                Manager.Get<CurrencyManager>().hardCurrency.Value -= price;
                Manager.Get<CurrencyManager>().Save(true);
                Unlock(day, true);
            }
            else
                BookmarkShop.TryToOpenShop();
        }

        /// <summary>
        /// Free unlock shared with the day representations. It loads the day and refreshes every
        /// day button, selecting the day only when select is true. Then it updates checkpoints,
        /// chest and counter.
        /// </summary>
        void Unlock(int day, bool select)
        {
            eventManager.UnlockDay(day);
            eventManager.LoadDay(day);
            currentDesign = eventManager.GetCurrentLevelDesign();
            connector.days.ForEach(eventDay => eventDay.UpdateRepresentation(eventManager.currentEventData));
            if (select)
                connector.SelectDay(day);
            UpdateCheckpoints(currentDesign.number);
            connector.eventChestPanel.eventChest.gameObject.SetActive(!eventManager.IsCurrentDayFinished());
            connector.UpdateLevelCounter(currentDesign.number);
        }
        
        void OnDayClick(int index)
        {
            // Finished and locked days can't be selected, so clicks on them do nothing.
            if (eventManager.currentEventData.IsDayFinished(index) || !eventManager.currentEventData.IsDayUnlocked(index))
                return;
            eventManager.LoadDay(index);
            currentDesign = eventManager.GetCurrentLevelDesign();
            connector.SelectDay(index);
            UpdateCheckpoints(currentDesign.number);
            connector.eventChestPanel.eventChest.gameObject.SetActive(!eventManager.IsCurrentDayFinished());
            connector.UpdateLevelCounter(currentDesign.number);
            
            

            connector.eventChestPanel.ShakeEventChest(currentDesign.number == eventManager.currentEventMap.levels.Length);
        }

        void OnBackButton()
        {
            // Back goes through a hint loading overlay whose second callback pops the state.
            Manager.Get<OverlayManager>()
                .ShowHintLoadingOverlayContent(HintLoadingOverlayContent.RandomHint(() => {},
                    () => Manager.Get<StateMachineManager>().PopState()));
        }

        void OnPlayButton()
        {
            // A finished day has nothing left to play.
            if (eventManager.IsCurrentDayFinished())
                return;
            if (Manager.Get<EnergyManager>().currentEnergy.Value > 0)
            {
                TryToShowBoosterWindow();
            }
            else
            {
                // With no energy the out-of-energy offer runs; on success energy is added and play
                // continues.
                Manager.Get<ContentManager>().ShowOutOfEnergy(OnAddEnergySuccess);
            }
        }
        
        void OnAddEnergySuccess()
        {
            Manager.Get<EnergyManager>().AddEnergy();
            TryToShowBoosterWindow();
        }
        
        void TryToShowBoosterWindow()
        {
            // Clears earlier picks and publishes the level through LevelDesign.selected before
            // anything is pushed.
            this.boostersSelected.Clear();
            LevelDesign.selected = this.currentDesign;
            var number = currentDesign.number;
            var name = this.currentDesign.name;

            // Levels whose dialogue contains a wait-next-move action skip the booster popup and
            // start at once with no boosters.
            var dialogList = Dialogue.GetActionList(name);
            if (dialogList != null)
                if (dialogList.Exists((info) => info is ActionWaitNextMove))
                {
                    this.StartMinigame();
                    return;
                }

            Manager.Get<StateMachineManager>().PushState<PassiveBoostersPopup>(
                new PassiveBoostersPopup.PassiveBoostersPopupParam()
                {
                    level = number,
                    passiveBoosters = Manager.Get<BoosterManager>().listOfPassiveBoosters,
                    onAnimationFinish = (clicked) =>
                    {
                        // Once the popup's animation ends, camera depth is set to 1 and the
                        // minigame starts.
                        GameCamera.camera.depth = 1;
                        this.StartMinigame();
                    },
                    onCancel = () =>
                    {
                        // Cancel pops the booster popup.
                        Manager.Get<StateMachineManager>().PopState();
                    },
                    minigameType = Manager.Get<ModelManager>().levels.GetMinigameType(this.currentDesign.name),
                    onBoostersSelected = this.OnBoostersSelected
                });
        }

        private void OnBoostersSelected(List<IBooster> boosters)
        {
            this.boostersSelected = boosters;
        }
        
        void StartMinigame()
        {
            // Set before the overlay so the lobby hides its UI when it pauses for the minigame.
            shouldHide = true;
            // The minigame is pushed from the overlay's second callback with the current design,
            // picked boosters and the success, start and finish callbacks. Its reward callback
            // plays the coin and diamond effects.
            Manager.Get<OverlayManager>().ShowHintLoadingOverlayContent(
                HintLoadingOverlayContent.RandomHint(
                    () => { },
                    () => Manager.Get<StateMachineManager>().PushState<Minigame>(
                        new MinigameStartParam(0, false,
                            Manager.Get<BoosterManager>().listOfBoosters, this.boostersSelected,
                            (coins, diamonds) => { if (coins) connector.ActivateCoinFx(); if (diamonds) connector.ActivateDiamondsFx(); },
                            currentDesign, OnSuccess, OnMinigameStart, OnMinigameFinish, MinigameType.Event)
                        )
                    )
                );
        }

        void RewardChestOnReturn()
        {
            // Opens the event chest popup on the panel's chest object, then hides that chest if
            // the day is finished.
            Manager.Get<StateMachineManager>().PushState<ChestPopup>(new OpenChestParam(Manager.Get<ChestManager>().eventChest, connector.eventChestPanel.eventChest, true));
            connector.eventChestPanel.eventChest.gameObject.SetActive(!eventManager.IsCurrentDayFinished());
        }

        void RewardHouseOnReturn()
        {
            // Same diorama flow as the dev button, without consuming the reward here, since
            // OnSuccess already did.
            Manager.Get<StateMachineManager>().PushState<GetDioramaState>(new GetDioramaState.GetDioramaStartParameter
            {
                sprite = eventManager.eventList.representation,
                onReturn = () =>
                {
                    Manager.Get<StateMachineManager>().PopState();
                    eventLobbyStartParameter.onRewardConsumed(eventManager.currentEventData.eventName);
                }
            });
            connector.eventChestPanel.eventChest.gameObject.SetActive(!eventManager.IsCurrentDayFinished());
        }

        /// <summary>
        /// Runs on a won minigame. It counts the win, adds energy and advances the level, then
        /// defers the chest and house rewards to UnfreezeState through flags.
        /// </summary>
        void OnSuccess(MinigameReturnData data)
        {
            this.minigameWon = true;
            AddMinigameWon(eventManager.currentEventData.eventName);
            
            Manager.Get<EnergyManager>().AddEnergy();

            // FinishLevel reports whether this win opened the chest; event completion is read
            // after it, so the last level counts.
            var chestOpened = eventManager.FinishLevel();
            var eventFinished = eventManager.IsEventFinished();

            if (chestOpened)
            {
                // The chest is claimed and saved now, while its popup waits for the return.
                Manager.Get<ChestManager>().eventChest.Claim();
                eventManager.SaveData();

                rewardChestOnReturn = true;
            }
            


            if (eventFinished)
            {
                // Reward is consumed and saved at win time; the diorama screen shows on return.
                eventManager.currentEventData.ConsumeReward();
                eventManager.SaveData();
                rewardHouseOnReturn = true;
            }

            // Reloads the design, since FinishLevel may have moved the current level on.
            currentDesign = eventManager.GetCurrentLevelDesign();
            
            UpdateCheckpoints(currentDesign.number);
            connector.UpdateLevelCounter(currentDesign.number);
            
            UpdateEnergyTimers();

            connector.days.ForEach(day => day.UpdateRepresentation(eventManager.currentEventData));
        }
        
        

        void OnMinigameFinish(int movesAvailable, int movesLeft, string minigameFinishState, RewardsDelta rewardsDelta)
        {
            Manager.Get<PlayerSkillManager>();
        }

        void OnMinigameStart()
        {
            Manager.Get<PlayerSkillManager>();
        }
        
        void UpdateEnergyTimers()
        {
            // Returns early when there is no connector.
            if (connector == null)
                return;
            bool isEnergyMax = Manager.Get<EnergyManager>().isEnergyMax();
            // Infinite energy shows only its badge; otherwise exactly one of the full indicator
            // and the refill timer shows.
            if (Manager.Get<EnergyManager>().IsEnergyInfinite())
            {
                connector.energyInfinite.SetActive(true);
                connector.energyMax.SetActive(false);
                connector.energyTimer.SetActive(false);
            }
            else
            {
                connector.energyInfinite.SetActive(false);
                connector.energyMax.SetActive(isEnergyMax);
                connector.energyTimer.SetActive(!isEnergyMax);
            }
        }
        
        
        /// <summary>
        /// These methods each toggle highlighting on one lobby element: the day buttons, their buy
        /// parts and timers, the progress bar, the chest panel or the diorama.
        /// </summary>
        public void HighlightDayRepresentation(bool highlighted)
        {
            connector.days.ForEach(day => day.Highlight(highlighted));
        }
        
        public void HighlightDayRepresentationBuy(bool highlighted)
        {
            connector.days.ForEach(day => day.HighlightBuy(highlighted));   
        }
        
        public void HighlightProgressBar(bool highlighted)
        {
            connector.progressSlider.Highlight(highlighted);
        }
        
        public void HighlightEventChest(bool highlighted)
        {
            connector.eventChestPanel.Highlight(highlighted);
        }
        
        public void HighlightEventDiorama(bool highlighted)
        {
            connector.dioramaRepresentation.Highlight(highlighted);
        }
        
        public void HighlightEventDayTimer(bool highlighted)
        {
            connector.days.ForEach(day => day.HighlightTimer(highlighted));
        }
    }
}
