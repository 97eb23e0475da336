/*
 * Drives the minigame's on-screen controls: the quit, cheat and tap-to-skip buttons, and the row
 * of booster buttons with their counters. Init wires the callbacks, starts the Show animation and
 * schedules TransplateTexts three seconds later, which moves each button's text and counter into
 * separate containers and then runs any pending highlight. CreateBoosterButtons builds the
 * buttons, and each click either selects a booster or cancels it. Selecting dims the screen and
 * puts a cross on the other buttons, and the booster assistant's finish event undoes this in
 * OnBoosterFinish. currentBoosterCounter is shared across these methods and holds the selected
 * booster's name, or an empty string when none is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using Common.Managers.States.UI;
using Common.Utils;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;
using States;

namespace States
{
    /// <summary>
    /// This is parent component for the minigame, connects all properties, controls turning on/of events from all game objects
    /// </summary>
    public class MinigameConnector : UIConnector
    {
        public Button quitMinigameBtn;
        public Button winButton;
        public Button addMovesButton;
        /// <summary>
        /// Runs when the tap-to-skip button is pressed. Init assigns it, so Init has to run before
        /// CreateTapToSkip.
        /// </summary>
        public Action skipEndAction = null;
        public Subject<string> boosterClicked = new Subject<string>();
        /// <summary>
        /// Receives the AnimatorStateInfo of every animator state this object enters, forwarded by
        /// OnAnimationState.
        /// </summary>
        Action<AnimatorStateInfo> onBlende;
        public GameObject blende;

        public MinigameStatusPanel statusPanel;

        public bool tapToSkipCreated { get; private set; } = false;
        /// <summary>
        /// object to be created holds the button and textmeshpro elements
        /// </summary>
        public GameObject tapToSkipObj;
        GameObject tapToSkipInstance;

        public GameObject boosterView;
        public GameObject boosterTextView;
        public GameObject boosterCounters;
        public GameObject boosterButton;

        public Text levelName;

        public Image boosterBG;
        
        Minigame minigame;

        public SelectUIElement selector;
        
        public BarkTwain mascot;

        public ClapperBar clapper;

        public PossibleLiveOpRepresentation liveOp;

        bool boosterHighlight = false;

        /// <summary>
        /// Boosters passed to Init, in order. CreateBoosterButtons takes at most the first four of
        /// them.
        /// </summary>
        List<IBooster> boostersActive;

        public void Init(string levelName, Minigame minigame, List<IBooster> boostersActive, Action quitMinigame, Action skipEndAnimations, Action winCheat, Action addMovesCheat,  Action<AnimatorStateInfo> onBlende)
        {
            this.minigame = minigame;
            this.boostersActive = boostersActive;
            this.onBlende = onBlende;
            this.levelName.text = levelName;
            // The subscriptions below are tied to this gameObject through AddTo, so they are
            // disposed together with it.
            quitMinigameBtn.AddClickListener(quitMinigame, true);
            winButton.AddClickListener(winCheat, true);
            // Any open dialogue is killed before the add-moves cheat runs.
            addMovesButton.AddClickListener(() => {
                Dialogue.ForceKill();
                addMovesCheat();
            }, true);

            skipEndAction = skipEndAnimations;
            GetComponent<Animator>().SetTrigger("Show");
            gameObject.AddStateMachineObserableEnter(OnAnimationState);

            MonoBehaviourAssistant<BoosterAssistant>.main.onBoosterFinish.Subscribe(b => {
                OnBoosterFinish();
            }).AddTo(gameObject);

            // Text transplanting is delayed by three seconds, and a HighlightBooster call made
            // before then is held in onTextsTransplated until this timer fires.
            Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(l => {
                TransplateTexts();
            }).AddTo(gameObject);

            boosterHighlight = false;
        }
        public void OnAnimationState(ObservableStateMachineTrigger.OnStateInfo stateInfo) {
            onBlende(stateInfo.StateInfo);
        }
        public void OnBoosterFinish() {
            // An empty name means no booster was selected, so there is nothing to undo.
            if (string.IsNullOrEmpty(currentBoosterCounter)) return;
            boosterBG.gameObject.SetActive(true);
            boosterBG.color = boosterBG.color.WithAlpha(0.9f);
            // Fades the dimming background from 0.9 alpha to 0 over 0.3 seconds. The null checks
            // cover the connector being destroyed during the fade, and the quit button comes back
            // only once the fade is done.
            FloatAnimator.CreateNewAnimation((float f) => {
                if (boosterBG != null) boosterBG.color = boosterBG.color.WithAlpha(f);
            }, 0.9f, 0, 0.3f, () => { 
                if (boosterBG != null) {
                    boosterBG.gameObject.SetActive(false);
                    quitMinigameBtn.gameObject.SetActive(true);
                }
            });
            boosterCounterButtons[currentBoosterCounter].UpdateText();
            boosterCounterButtons[currentBoosterCounter].clicked = false;
            currentBoosterCounter = "";

            statusPanel.EnableBooster(false);
            BoosterButtonsEnableForground(false);
            selector.Deselect();

            // Turns all buttons and the counter and text containers back on, which reverses a
            // tutorial Highlight.
            EnableBoosterCounters(true);
        }
        /// <summary>
        /// Enables the cross over the booster button
        /// </summary>
        /// <param name="enable"></param>
        public void BoosterButtonsEnableForground(bool enable) {
            foreach (KeyValuePair<string, BoosterCounterButton> kp in boosterCounterButtons) {
                kp.Value.EnableForground(enable);
            }
        }
        /// <summary>
        /// after the action is done, reverts the cross sign on all but the selected buttons
        /// </summary>
        public void BoosterButtonsEnableForgroundCurrent() {
            foreach (KeyValuePair<string, BoosterCounterButton> kp in boosterCounterButtons) {
                // For example, with TORNADO selected, every button except TORNADO shows its cross.
                kp.Value.EnableForground(!kp.Key.Equals(currentBoosterCounter));
            }
        }
        /// <summary>
        /// Creates the counter buttons based on the boosters active.
        /// NOTE: Extra boosters are not considered.
        /// </summary>
        /// <param name="currentLevel">Tutorial level.</param>
        public void CreateBoosterButtons(int currentLevel) {
            int boosterCount = 0;
            counterButtons = new List<BoosterCounterButton>();
            foreach(IBooster booster in boostersActive) {
                // The check runs before each booster is created, so counts 0 to 3 pass and at most
                // four buttons are built.
                if (boosterCount > 3) return;
                BoosterCounterButton boosterCounter = CreateBoosterCounterButton(booster);

                // Any booster whose name contains TORNADO, in any letter case, still gets a button
                // but cannot be picked for the low-moves bounce hint in SubscribeHighlights.
                if (!booster.name.ToUpper().Contains("TORNADO")) counterButtons.Add(boosterCounter);

                ImageHighlight ih = boosterCounter.GetComponentInChildren<ImageHighlight>();
                boosterCounter.Init(booster.name, booster.icon, () =>
                {
                    string current = MonoBehaviourAssistant<BoosterAssistant>.main.GetCurrentBoosterName();
                    // A click does anything only when no booster is running or the running one
                    // belongs to this button. The clicked flag then toggles between select and
                    // cancel.
                    if (current.Equals(booster.name) || string.IsNullOrEmpty(current)) {
                        if (!boosterCounter.clicked) {
                            BoosterCounterClick(currentLevel, booster, boosterCounter);
                        } else {
                            if (Dialogue.isDialogActive) return;
                            CancelBoosterCounter(boosterCounter);
                        }
                    }
                    // Every click stops the bounce hint on all buttons, including clicks that are
                    // ignored.
                    counterButtons.ForEach(counter => counter.GetComponent<Animator>().SetBool("bounce", false));
                });

                boosterCount++;
            }

        }
        /// <summary>
        /// Logic to work with tutorial level # where we skip adding a "+" to the button counter
        /// </summary>
        /// <param name="counterLevel">Control the logic of adding a plus based on tutorial</param>
        /// <param name="booster">Booster screen name</param>
        /// <param name="boosterCounter">Booster Button</param>
        void BoosterCounterClick(int counterLevel, IBooster booster, BoosterCounterButton boosterCounter) {
            // Tutorial levels 1, 10, 13 and 16 skip the Dialogue.CanUseBooster gate. On other
            // levels a blocked dialogue stops the click before the event is raised.
            if (!(counterLevel == 13 || counterLevel == 10 || counterLevel == 1 || counterLevel == 16 ) && !Dialogue.CanUseBooster()) return;
            // boosterClickEvent subscribers are told about the click before it is known whether
            // the booster can be used.
            RiseBoosterClicked(booster.name);
            if (Manager.Get<BoosterManager>().CanUseBooster(booster.name)) {
                currentBoosterCounter = booster.name;
                boosterCounter.clicked = true;
                boosterBG.gameObject.SetActive(true);
                quitMinigameBtn.gameObject.SetActive(false);
                boosterBG.color = boosterBG.color.WithAlpha(0);
                // Fades the dimming background in from 0 to 0.9 alpha over 0.3 seconds while the
                // quit button is hidden.
                FloatAnimator.CreateNewAnimation((float f) => {
                    boosterBG.color = boosterBG.color.WithAlpha(f);
                }, 0, 0.9f, 0.3f, () => {
                });
                BoosterButtonsEnableForgroundCurrent();
                statusPanel.EnableBooster(true, booster.name);
                Manager.Get<BoosterManager>().TryToRunBooster(booster.name);
            } else {
                // When the booster cannot be used and a dialogue is open, nothing more happens.
                // Otherwise any running booster is cancelled and the shop opens, and the button's
                // count text is refreshed through the shop callback.
                if (Dialogue.isDialogActive) return;
                Manager.Get<BoosterManager>().CancelBooster();
                BoosterButtonsEnableForground(false);
                currentBoosterCounter = "";
                boosterCounter.clicked = false;
                Manager.Get<BoosterManager>().ShowBoosterShop(
                    booster, () => {
                        boosterCounter.UpdateText();
                    }
                );
            }
        }
        
        void CancelBoosterCounter(BoosterCounterButton boosterCounter) {
            // Cancelling works only while ControlAssistant is in Click mode. In any other mode the
            // button stays selected.
            if (ControlAssistant.main.GetMode() != ControlAssistant.ControlMode.Click) return;
            boosterCounter.clicked = false;
            boosterBG.gameObject.SetActive(true);
            boosterBG.color = boosterBG.color.WithAlpha(0.9f);
            FloatAnimator.CreateNewAnimation((float f) => {
                boosterBG.color = boosterBG.color.WithAlpha(f);
            }, 0.9f, 0, 0.3f, () => {
                boosterBG.gameObject.SetActive(false);
                quitMinigameBtn.gameObject.SetActive(true);
            });
            statusPanel.EnableBooster(false);
            Manager.Get<BoosterManager>().CancelBooster();
            currentBoosterCounter = "";
            BoosterButtonsEnableForground(false);
        }
        /// <summary>
        /// Remove the tap to skip object
        /// </summary>
        public void DestroyTapToSkip() {
            if (tapToSkipInstance)
                Destroy(tapToSkipInstance);
        }

        /// <summary>
        /// Create the tap to skip object
        /// </summary>
        public void CreateTapToSkip() {
            // tapToSkipCreated is never reset here, so the overlay is created at most once per
            // connector, even after DestroyTapToSkip.
            if (tapToSkipInstance != null || tapToSkipCreated) return;

            // Created without a parent, so it is not placed under this connector's hierarchy.
            tapToSkipInstance = Instantiate(tapToSkipObj);

            var tmpro = tapToSkipInstance.GetComponentInChildren<TextMeshProUGUI>();
            if(tmpro) {
                tmpro.SetText(Manager.Get<TranslationsManager>().GetText("minigame.taptoskip", "TAP TO SKIP"));
            }

            tapToSkipInstance.GetComponentInChildren<Button>().AddClickListener(() => {
                skipEndAction();
            }, true);
            // The quit button is hidden while skipping is offered.
            quitMinigameBtn.gameObject.SetActive(false);
            tapToSkipCreated = true;
        }
        /// <summary>
        /// CounterButtons that have been instantiated and bound
        /// </summary>
        Dictionary<string, BoosterCounterButton> boosterCounterButtons = new Dictionary<string, BoosterCounterButton>();
        /// <summary>
        /// The subset of buttons eligible for the bounce hint. It excludes TORNADO boosters and is
        /// rebuilt on every CreateBoosterButtons call.
        /// </summary>
        List<BoosterCounterButton> counterButtons = new List<BoosterCounterButton>();

        bool textsTransplated = false;

        /// <summary>
        /// Holds the last highlight requested through HighlightBooster and runs when
        /// TransplateTexts finishes.
        /// </summary>
        Action onTextsTransplated = null;
        /// <summary>
        /// Transfer the TMPro text prefab elements created as pre-reqs to the other two objects
        /// </summary>
        public void TransplateTexts() {
            textsTransplated = true;
            // Each child of boosterView is expected to carry a BoosterCounterButton. Passing true
            // to SetParent keeps the text and counters at their world positions while they move to
            // the other containers.
            foreach(Transform transformKid in boosterView.transform) {
                BoosterCounterButton bcb = transformKid.GetComponent<BoosterCounterButton>();
                bcb.text.transform.SetParent(boosterTextView.transform, true);
                bcb.counters.transform.SetParent(boosterCounters.transform, true);
            }
            onTextsTransplated?.Invoke();
        }

        public void UpdateCounterNumbers() {
            // GetComponentsInChildren finds only active buttons, and the buttons still find their
            // own text after it has been transplanted.
            Array.ForEach(boosterView.GetComponentsInChildren<BoosterCounterButton>(), counterButton =>
            {
                counterButton.UpdateText();
            });
        }

        public void SubscribeHighlights() {
            SessionInfo.current.movesEvent.Subscribe(i =>
            {
                // Fires once per session connector, the first time the emitted move value drops
                // below 20% of design.movesCount. For example, with 25 moves the threshold is 5,
                // so a value of 4 makes one random eligible button bounce.
                if (!boosterHighlight && i < (SessionInfo.current.design.movesCount * 0.2f)) {
                    boosterHighlight = true;
                    if (counterButtons.Count > 0) counterButtons.GetRandomItem().GetComponent<Animator>().SetBool("bounce", true);
                }
            }).AddTo(minigame.disposableObject);
        }

        string currentBoosterCounter = "";

        public IObservable<string> boosterClickEvent => boosterClicked.AsObservable();
        
        public void RiseBoosterClicked(string boosterName) {
            boosterClicked.OnNext(boosterName);
        }

        public void HighlightBooster(string boosterName) {
            // Before the transplant, only the callback is stored. After it, the booster is
            // highlighted at once, and the callback is still replaced so a later TransplateTexts
            // call highlights it again. Only the most recent name is kept.
            if (textsTransplated) Highlight(boosterName);
            onTextsTransplated = () => {
                Highlight(boosterName);
            };
        }

        void Highlight(string boosterName) {
            if (boosterCounterButtons.ContainsKey(boosterName)) {
                // A highlighted booster with a count of zero is given one, so the highlighted
                // button can actually be used.
                if (Manager.Get<BoosterManager>().GetBoosterCount(boosterName) == 0) Manager.Get<BoosterManager>().AddBooster(boosterName, 1);

                // Disables every button, hides the counter and text containers, then makes just
                // this button interactable and moves the selector onto it.
                EnableBoosterCounters(false);
                EnableBooster(boosterName);
                selector.Select(boosterCounterButtons[boosterName].gameObject);
            }
        }

        void EnableBooster(string name) {
            boosterCounterButtons[name].button.interactable = true;
        }

        void EnableBoosterCounters(bool enable) {
            foreach (KeyValuePair<string, BoosterCounterButton> kp in boosterCounterButtons) {
                kp.Value.button.interactable = enable;
                // Disabled buttons are set to be ignored by their layout group.
                kp.Value.GetComponent<LayoutElement>().ignoreLayout = !enable;
            }
            boosterCounters.gameObject.SetActive(enable);
            boosterTextView.gameObject.SetActive(enable);
        }

        BoosterCounterButton CreateBoosterCounterButton(IBooster booster) {
            // Instantiated under boosterView, then its scale and local position are reset so the
            // layout places it. The button is registered by booster name for later lookups.
            var boosterGO = Instantiate(boosterButton, boosterView.transform);
            boosterGO.transform.SetParent(boosterView.transform);
            boosterGO.transform.localScale = Vector3.one;
            boosterGO.transform.localPosition = Vector3.zero;
            BoosterCounterButton bcb = boosterGO.GetComponent<BoosterCounterButton>();
            boosterCounterButtons[booster.name] = bcb;
            return bcb;
        }
    }
}
