/*
 * Runs the level-selection screen. Each start finds the scene's LevelThingsContainer, picks the
 * starting level from the start parameter, subscribes to the container's level-change streams and
 * wires the connector's buttons and swipe surface. A swipe turns the camera through levelThings
 * with damping. On release it either moves to the neighbouring level or eases back to the valid
 * angle, and a short tap in the middle of the screen starts the level. The container's change
 * events drive the description text, the play button's look and whether the arrow buttons are
 * enabled, while a locked event room leads to the event lobby instead of a level.
 */
using System;
using System.Collections;
using Common.GameUI;
using Common.Managers;
using Common.Managers.States;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Common.Managers.Manager;
using Random = UnityEngine.Random;

namespace States
{
    public class LevelChooser : HomeDesignState<LevelChooserConnector>
    {
        /// <summary>
        /// Static, so it outlives this instance and every restart of the state: AtFirstVisit runs
        /// only on the first StartState of the app run.
        /// </summary>
        static bool visited;

        
        
        // camera things
        LevelThingsContainer levelThings;
        /// <summary>
        /// Easing animation that returns the camera to a valid angle; OnSwipeStart destroys it so a
        /// new drag is not pulled back by an easing still in progress.
        /// </summary>
        public GameObject comeBackAnimation;
                
        // Other things
        GameObject cloudFx;
        /// <summary>
        /// Null when StartState received no LevelChooserStart, in which case both level indices in
        /// it are skipped.
        /// </summary>
        LevelChooserStart param;
        /// <summary>
        /// Blocks a second entry into StartLevel, which both the play button and a centred tap can
        /// call, until the next StartState clears it.
        /// </summary>
        bool startedLevelEnter;
        EventManager eventManager;
        
        /// <summary>
        /// Camera offset, in the units GetMovedAngle returns, at which swipe movement is fully
        /// damped; moveStrenght is the drag factor at zero offset.
        /// </summary>
        public float maxMoveAngle = 8;
        public float moveStrenght = 0.3f;

        protected override bool canForceUpdate
        {
            get { return true; }
        }


        public override void StartState(StartParameter startParameter)
        {
            if (!visited)
            {
                AtFirstVisit();
            }

            
            base.StartState(startParameter);
            // levelThings is looked up again on every start, and everything below depends on it
            // being found.
            FindCameraThings();

            
            
            param = startParameter as LevelChooserStart;

            // A negative levelToStart keeps the container's own index; the index is set before
            // Init is called.
            if (param != null && param.levelToStart >= 0)
            {
                levelThings.currentIndex = param.levelToStart;
            }

            levelThings.Init();
            SetCurrentText();
            Subscribe();

            connector.animator.SetTrigger("Show");
            levelThings.cameraController.ActivateMotor(0);

            // Cleared on each start so the level can be entered again after returning to this
            // screen.
            startedLevelEnter = false;

            // These read levelThings.levelCamera and currentIndex, so they run only after the
            // index is settled and Init has run.
            CreateCloudFx();
            SetCurrentColor();
            RunTutorial();
            // levelToGo moves on from the start index; it runs after Subscribe, so the resulting
            // change events reach this state.
            if (param != null && param.levelToGo >= 0)
            {
                GoToLevelAtStart(param.levelToGo);
            }
            
                      
            AudioAssistant.PlayTrack("LevelSelect");
            
            // Button listeners are added on every StartState call, to the view made for this
            // start (FinishState destroys the last one), so they do not pile up.
            CheckButtons();
            InitButtons();
        }

        private void TryToShowOffer()
        {
      
            
            if (PlayerPrefs.GetInt("game.launched.once", 0) == 0)
            {
                PlayerPrefs.SetInt("game.launched.once", 1);
            }

        }
        
        IEnumerator InitAfter(IEnumerator coroutine)
        {
            yield return StartCoroutine(coroutine);
            CheckButtons();
            InitButtons();
        }
        
        IEnumerator ShowEventDialogue(EventManager eventManager)
        {
            bool dialogueFinished = false;
            
            connector.blockInput.SetActive(true);
            
            Dialogue.onDialogFinish = () =>
            {
                dialogueFinished = true;
                connector.blockInput.SetActive(false);

                TryToShowOffer();
                
                
                Dialogue.onDialogFinish = null;
            };
            yield return new WaitForSeconds(2);
            Dialogue.StartDialogue($"{eventManager.currentEventData.eventName}_introduction");
            PlayerPrefs.SetInt($"introduction.event.{eventManager.currentEventData.eventName}", 1);
            while (!dialogueFinished) yield return null;
        }

        /// <summary>
        /// True while the player's current level is still below the event's required level;
        /// UpdatePlayButton uses its negation to colour the event room's button.
        /// </summary>
        bool IsLevelForEvent()
        {
            int lvl = Manager.Get<MinigameManager>().currentData.currentLevel;
            EventManager em = Get<EventManager>();

            if (lvl < em.requiredLevel) return true;
            
            return false;
        }

        /// <summary>
        /// Shows a popup and returns when the player's level is below requiredLevel. Otherwise the
        /// lobby opens if the current event data is unlocked, or if now lies after the start date
        /// and before the end date passed through AddADay. If neither holds, nothing happens.
        /// </summary>
        void EnterEventLobby(string levelName) { 
            
                               int highest = Manager.Get<MinigameManager>().currentData.currentLevel;   
                               TranslationsManager tm = Manager.Get<TranslationsManager>();
                               
                               EventManager em = Get<EventManager>();
                               if (highest < em.requiredLevel)
                               {
                                   Manager.Get<StateMachineManager>().PushState<GenericPopup>(new GenericPopup.GenericPopupParam
                                   (
                                       tm.GetText("event.enter.header", "ENTER EVENT"),
                                       tm.GetText("event.enter.ok", "OK"),
                                       Manager.Get<ContentManager>()
                                           .GetTextContent(tm.GetText("event.enter.message", "Beat level 24 to pass")),
                                       null,
                                       null,
                                       null,
                                       0,
                                       GenericPopup.RibbonColor.Pink
                                   ));
                                   return;
                               }
                               
                               
                               bool beatenPrevEvent = em.currentEventData != null && em.currentEventData.unlocked;
                               bool currentEvent = em.CurrentEventStartDate < DateTime.Now && em.CurrentEventEndDate.AddADay() > DateTime.Now;

                               if (beatenPrevEvent || currentEvent)
                               {
                                   // Of the two callbacks given to RandomHint, the first does
                                   // nothing and the second loads the event and pushes
                                   // EventLobbyState, which reports back through
                                   // OnEventRewardConsumed.
                                   Get<OverlayManager>().ShowHintLoadingOverlayContent(
                                       HintLoadingOverlayContent.RandomHint(
                                           () =>
                                           {
                                           },
                                           () =>
                                           {
                                               Manager.Get<EventManager>().LoadEvent("Christmas");
                                               
                                               Manager.Get<StateMachineManager>().PushState<EventLobbyState>(
                                                   new EventLobbyState.EventLobbyStartParameter()
                                                   {
                                                       levelDataName = levelName,
                                                       onRewardConsumed = OnEventRewardConsumed
                                                   });
                                           }));
                               }
        }

        /// <summary>
        /// Moves the camera to the room whose event matches eventName, using the index levelThings
        /// reports for it.
        /// </summary>
        void OnEventRewardConsumed(string eventName)
        {
            GoToLevelAtStart(levelThings.IndexOfEvent(eventName));
        }

        /// <summary>
        /// Refreshes the active level and the play button before showing the panel again, since a
        /// level's unlocked flag may differ from when the state was frozen.
        /// </summary>
        public override void UnfreezeState()
        {
            base.UnfreezeState();

            levelThings.ActivateCurrentLvl();
            UpdatePlayButton();
   
            connector.animator.SetTrigger("Show");
        }

        /// <summary>
        /// Logs the time since startup and sends the IAP log; visited makes this happen once per
        /// app run.
        /// </summary>
        void AtFirstVisit()
        {
            Debug.LogFormat("------------- start time --------------- {0}", Time.realtimeSinceStartup);
            
            visited = true;
            Get<FacebookManager>().logIAP = true;
            Get<FacebookManager>().LogIAP();
        }

        void GoToLevelAtStart(int levelToGo)
        {
            levelThings.GoToLevel(levelToGo);
        }

        /// <summary>
        /// GAME_LOADED is raised on every start. The button's scale animation and the step advance
        /// happen only while the AnimateEnter step can run, so advancing it keeps the animation
        /// from repeating.
        /// </summary>
        void RunTutorial()
        {
            HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.GAME_LOADED.ToString());
            TutorialManager tm = Manager.Get<TutorialManager>();

            if (!tm.CanRunStep(TutorialEnum.AnimateEnter))
            {
                return;
            }
            
            tm.ScaleObject(connector.enterLevel.gameObject, Vector3.one * 0.07f, Vector3.one * 3);
            
            tm.StepProgress();
        }

        /// <summary>
        /// Sets the fog and both skybox colours from the current level's data;
        /// RenderSettings.skybox is a shared material, so the colours stay until the next call.
        /// </summary>
        void SetCurrentColor()
        {
            LevelData currentLevelData = Manager.Get<LevelManager>().GetLevel(levelThings.currentIndex);

            RenderSettings.fogColor = currentLevelData.fogColor;
            RenderSettings.skybox.SetColor("_Color2", currentLevelData.sky2);
            RenderSettings.skybox.SetColor("_Color", currentLevelData.sky1);
        }

        /// <summary>
        /// The registered transform's world position and rotation are applied as local values under
        /// the level camera, so the clouds keep a fixed offset from the camera.
        /// </summary>
        void CreateCloudFx()
        {
            cloudFx = Manager.Get<ParticleManager>().GetParticles("CloudFx");
            Transform parentTransform = Manager.Get<ParticleManager>().GetTransform("CloudFx");
            cloudFx.transform.parent = levelThings.levelCamera.transform;

            cloudFx.transform.localPosition = parentTransform.position;
            cloudFx.transform.localRotation = parentTransform.rotation;
            cloudFx.transform.localScale = parentTransform.localScale;
        }

        /// <summary>
        /// AddTo(this) ties each subscription to this component's lifetime. Change start disables
        /// the arrows, the middle of a change refreshes the text and play button, and its end
        /// re-checks the arrows.
        /// </summary>
        void Subscribe()
        {
            levelThings.changeLevelStartedEvent.Subscribe(g => OnStartLevelChange()).AddTo(this);
            levelThings.levelChangedEvent.Subscribe(l => OnLevelChangedEvent(l)).AddTo(this);
            levelThings.levelChangeMiddle.Subscribe(l => OnLevelChangedMiddle(l)).AddTo(this);
        }

        
        
        void FindCameraThings()
        {
            levelThings = FindObjectOfType<LevelThingsContainer>();
        }

        void StartLevel()
        {
            // The event room, until its reward unlocks it, opens the event's lobby instead.
            if (!IsCurrentLevelUnlocked() && levelThings.GetActiveData().IsEvent()) EnterEventLobby(levelThings.GetActiveData().name);
            // A locked level never starts; for a locked event room the lobby call above is the
            // only effect.
            if (!IsCurrentLevelUnlocked()) return;
            if (startedLevelEnter) return;
            startedLevelEnter = true;

            HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.ENTER_FIRST_HOUSE_SELECTED.ToString());
            
            // The arrows are disabled so the level cannot change while it is being entered.
            DisableChangeLevelButtons();

            connector.animator.SetTrigger("Hide");
            levelThings.StartLevel();

            

            // The clouds are detached from the camera and stopped so their particles stay where
            // they are and fade; the object is destroyed 1.5 s later.
            cloudFx.transform.parent = null;
            cloudFx.GetComponent<ParticleSystem>().Stop();
            
            Observable.Timer(TimeSpan.FromMilliseconds(1500)).Subscribe(l =>
            {
                DestroyUtil.DestroyIfNotNull(cloudFx);
            });
        }

        void OnLevelChangedMiddle(LevelData levelData)
        {
            SetCurrentText();
            connector.descriptionPanelAnimator.SetTrigger("Show");
            UpdatePlayButton();
        }

        /// <summary>
        /// The button is clickable for unlocked levels and for any event room, locked or not, so a
        /// tap can reach EnterEventLobby. Its colour uses a separate flag: a locked event room is
        /// green when the player's level is at or above requiredLevel, and grey but still clickable
        /// when below it.
        /// </summary>
        void UpdatePlayButton()
        {
            bool unlocked = IsCurrentLevelUnlocked();
            bool lobby = levelThings.GetActiveData().IsEvent();
            
            connector.enterLevel.interactable = unlocked || lobby;
            // The event room's play looks enabled once the player's level is high enough for the event.
            unlocked = unlocked || lobby && !IsLevelForEvent();
            connector.enterLevel.image.color = GetPlayButtonColor(unlocked);
            
            if (connector.playText != null)
            {
                connector.playText.color = GetPlayButtonText(unlocked);
            }
        }

        bool IsCurrentLevelUnlocked()
        {
            return levelThings.GetActiveLevel().levelData.IsUnlocked();
        }

        /// <summary>
        /// Black text when enabled, translucent grey otherwise.
        /// </summary>
        Color GetPlayButtonText(bool enabled)
        {
            Color color;
            ColorUtility.TryParseHtmlString(enabled ? "#000000ff" : "#aaaaaa99", out color);
            return color;
        }

        /// <summary>
        /// Green button when enabled, the same translucent grey as the text when not.
        /// </summary>
        Color GetPlayButtonColor(bool enabled)
        {
            Color color;
            ColorUtility.TryParseHtmlString(enabled ? "#85DA29FF" : "#aaaaaa99", out color);
            return color;
        }

        /// <summary>
        /// Runs when a level change finishes and re-enables the arrows according to the new index.
        /// </summary>
        void OnLevelChangedEvent(LevelData levelData)
        {
            CheckButtons();
        }

        void OnStartLevelChange()
        {
            DisableChangeLevelButtons();
            connector.descriptionPanelAnimator.SetTrigger("Hide");
        }

        void SetCurrentText()
        {
            connector.SetLevel(Manager.Get<LevelManager>().GetLevel(levelThings.currentIndex));
        }

        /// <summary>
        /// Each arrow steps one level through GoToNear. The swipe callbacks ignore the finger id.
        /// </summary>
        void InitButtons()
        {
            connector.nextLevel.AddClickListener((() =>
                {
                    levelThings.GoToNear(1);
                }
            ));

            connector.previousLevel.AddClickListener((() =>
                {
                    levelThings.GoToNear(-1);
                }
            ));

            connector.enterLevel.AddClickListener(StartLevel);
            connector.reset.AddClickListener((Reset));
            connector.unlock.AddClickListener(Unlock);
            connector.skipTutorial.AddClickListener(SkipTutorial);
            connector.restoreTut.AddClickListener(RestoreTutorial);
            connector.deleteAllPrefs.AddClickListener(DeleteAllPrefs);
            connector.urlChanger.AddClickListener(() =>
            {
                Get<StateMachineManager>().PushState<UrlChangerState>(null);
                Singleton<SocialStatSender>.get.TestAll();
            });
            connector.swipeButton.onFingerDown = fId => OnSwipeStart();
            connector.swipeButton.onFingerUp = fId => OnSwipeEnd();
            connector.swipeButton.onFingerStay = fId => OnSwipeUpdate();
        }

        void Reset()
        {
            Get<LevelManager>().Reset();
        }

        void Unlock()
        {
            Get<LevelManager>().UnlockAll();
        }

        void SkipTutorial()
        {
            StoryManager.instance.StartDialog("BigChoice", levelThings.levelCamera);
        }

        void RestoreTutorial()
        {
            Get<PlayerDataManager>().ClearData();
        }

        void DeleteAllPrefs()
        {
            // Every PlayerPrefs key is cleared before quitting, so the next launch reads no saved
            // preferences.
            PlayerPrefs.DeleteAll();
            Application.Quit();
        }

        void DisableChangeLevelButtons()
        {
            connector.previousLevel.interactable = connector.nextLevel.interactable = false;
        }

        bool CanGoToPrevious()
        {
            // Index 0 is the first level, so going back is allowed only above it.
            bool ok = levelThings.currentIndex > 0;
            Debug.LogFormat("{0} : can go previous", ok);
            return ok;
        }

        bool CanGoToNext()
        {
            // With 5 levels, for example, going forward is allowed only from indices 0 to 3.
            bool ok = levelThings.currentIndex < Manager.Get<LevelManager>().GetLevelCount() - 1;
            Debug.LogFormat("{0} : can go next", ok);
            return ok;
        }
        
        void CheckButtons()
        {
            connector.previousLevel.interactable = CanGoToPrevious();
            connector.nextLevel.interactable = CanGoToNext();
        }

        /// <summary>
        /// clickTime and firstTouch are set when the finger goes down; lastTouch follows each
        /// update so movement is measured per frame.
        /// </summary>
        float clickTime;
        Vector2 lastTouch;
        Vector2 firstTouch;

        public void OnSwipeStart()
        {
            clickTime = Time.time;
            firstTouch = lastTouch = InputInfo.ConstructInputInfo().inScreenPos;
            DestroyUtil.DestroyIfNotNull(comeBackAnimation);
        }

        /// <summary>
        /// Ignored while levelThings is animating. The horizontal delta turns the camera against
        /// the finger, scaled by a factor that falls from moveStrenght to 0 as the moved angle
        /// nears maxMoveAngle. With the defaults 0.3 and 8, a moved angle of 4 gives 0.3 × (1 −
        /// 4/8) = 0.15, and at 8 or more the drag has no effect.
        /// </summary>
        void OnSwipeUpdate()
        {
            if (levelThings.IsDuringAnimation())
            {
                return;
            }

            Vector2 currentPos = InputInfo.ConstructInputInfo().inScreenPos;
            Vector2 delta = currentPos - lastTouch;
            lastTouch = currentPos;
            float x = Mathf.InverseLerp(0, maxMoveAngle, Mathf.Abs(levelThings.GetMovedAngle()));
            float moveModifier = Mathf.Lerp(moveStrenght, 0, x);
            levelThings.ChangeCameraAngle(-delta.x * moveModifier);
            lastTouch = currentPos;
        }

        public void OnSwipeEnd()
        {
            // A press shorter than 0.2 s counts as a click.
            bool click = Time.time - clickTime < 0.2f;
            Vector2 endPoint = InputInfo.ConstructInputInfo().inScreenPos;
            bool shouldMove = ReturnToPositionOrGo();
            // When the swipe did not change level, the camera is already easing back; a click
            // ending inside the 0.3 to 0.7 box on both axes then starts the level.
            if (!shouldMove)
            {
                if (click && endPoint.x > 0.3f && endPoint.x < 0.7f && endPoint.y > 0.3f && endPoint.y < 0.7f)
                {
                    StartLevel();
                }
            }
        }

        /// <summary>
        /// Eases from the real camera angle to the level's valid angle over 0.5 s, then calls
        /// ChangeCameraAngleValid.
        /// </summary>
        private void ReturnToValidPosition()
        {
            float from = levelThings.GetCurrentRealAngle();
            float to = levelThings.GetCurrentValidAngle();

            comeBackAnimation = FloatAnimator.CreateNewAnimation(value =>
            {
                levelThings.SetCameraAngle(Mathf.Lerp(from, to, value));
            }, 0f, 1f, 0.5f, () => { levelThings.ChangeCameraAngleValid(); });
        }

        /// <summary>
        /// Horizontal travel from firstTouch above 0.2 picks a direction: a delta of −0.3 gives
        /// −Sign = +1, the next level. It moves and returns true only if that neighbour exists;
        /// otherwise, or for shorter travel, it eases back and returns false.
        /// </summary>
        bool ReturnToPositionOrGo()
        {
            Vector2 delta = InputInfo.ConstructInputInfo().inScreenPos - firstTouch;
            if (Mathf.Abs(delta.x) > 0.2f)
            {
                int direction = (int) (-Mathf.Sign(delta.x));
                bool previous = direction < 0 && CanGoToPrevious();
                bool next = direction > 0 && CanGoToNext();
                if (previous || next)
                {
                    levelThings.GoToNear(direction);
                    return true;
                }
                
                ReturnToValidPosition();
            }
            else
            {
                ReturnToValidPosition();
            }

            return false;
        }
    }

}
