/*
 * Runs one match-three minigame as a state on the shared state machine. StartState reads the
 * MinigameStartParam, spends energy and wires the connector's callbacks; for real runs it also
 * starts the session and the booster buttons. When the connector's animator reports "Shown",
 * OnHideAnimation calls StartMinigame, which takes either the AI test path or the real path. Both
 * paths fill the chip bag, slide the field camera in and subscribe to the session rule's events.
 * Those events lead through OnSuccess, OnNoMoves and the lose handler to win, out-of-moves, fail
 * and retry popups pushed above this state, and to finish statistics. boughtMovesCounter,
 * wonMinigame, boostersUsed and startTimeStamp hold per-run state shared by these handlers and are
 * reset in StartState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCore;
using UniRx;
using UnityEngine;
using Yurowm.GameCore;
using Utils = GameCore.Utils;
using Common.Managers;
using Common.Managers.States;
using Common.Utils;

namespace States
{
    /// <summary>
    /// The generic argument ties this state to a MinigameConnector, reached through the inherited
    /// connector field, which holds the animator, status panel, booster buttons, clapper and mascot
    /// that the methods below drive.
    /// </summary>
    public class Minigame : HomeDesignState<MinigameConnector>
    {
        /// <summary>
        /// Set true in StartState and cleared only when the slide-in animation started by
        /// StartFieldAnimation completes; being static, it can be read without a reference to this
        /// state.
        /// </summary>
        public static bool           animatingCamera        = false;
        /// <summary>
        /// Counts the move purchases in this run. OnNoMoves compares it with the model's
        /// buyMovementTimes to choose between the buy offer and the fail window, and it is reported
        /// in the statistics and the skill recalculation.
        /// </summary>
        private       int            boughtMovesCounter;
        private       MinigameStartParam startParam;
        /// <summary>
        /// Taken once in StartState and embedded in the minigame id, so runs of the same design get
        /// different ids whenever their timestamps differ.
        /// </summary>
        double     startTimeStamp;

        MinigameManager    minigameManager;
        PlayerSkillManager playerSkillManager;
        Difficulty         difficulty;

        /// <summary>
        /// Holder object for the rule subscriptions made with AddTo; destroying it disposes them,
        /// which is why SubscribeForMinigameEvents destroys the previous holder before subscribing
        /// again.
        /// </summary>
        [HideInInspector]
        public GameObject disposableObject;
        private LiveOpsManager liveOpsManager;
        /// <summary>
        /// Set in ShowWinWindow; OnSuccess ignores later success calls for a real run once it is
        /// set, and OnHideAnimation passes it to onMinigameWon.
        /// </summary>
        private bool wonMinigame;
        /// <summary>
        /// Live op types skipped when InitPossibleLiveOps picks the first active live op to show at
        /// start.
        /// </summary>
        private string[] blacklistedLiveOps = {"FurniturePlaced", "SoftCurrency", "HardCurrency"};
        private bool wasClappAwarded;
        private bool wasBonusStarted;
        /// <summary>
        /// Uses per booster name, filled by OnBoosterFinish and handed to RecalculateSkillValue on
        /// both win and fail.
        /// </summary>
        private Dictionary<string, int> boostersUsed = new Dictionary<string, int>();
        /// <summary>
        /// Filled from the PassiveBoostersPopup selection in Retry and passed into the next
        /// MinigameStartParam by StartNextMinigame; it stays empty if nothing is selected.
        /// </summary>
        private List<IBooster> passiveBoostersForNextGame = new List<IBooster>();
        public  CollectionEffect nodeEffect;
        /// <summary>
        /// Holds only the most recent particle instance; Run keeps waiting while it is non-null.
        /// </summary>
        private           GameObject              showParticlesInst;
        /// <summary>
        /// Chip instances that Run places on the field after a move purchase: rocket always,
        /// lightningChip only on the later purchases.
        /// </summary>
        public IChip              rocket;
        public IChip              lightningChip;

        public GameObject showParticles;
        
        protected override bool hideUiOnPause => false;

        /// <summary>
        /// Win notifications; minigameWinEvent exposes the stream through AsObservable, so
        /// subscribers cannot push values into the subject through it.
        /// </summary>
        public static Subject<bool> minigameWin = new Subject<bool>();

        public static IObservable<bool> minigameWinEvent => minigameWin.AsObservable();

        public static void RiseMinigameWin(bool win)
        {
            minigameWin.OnNext(win);
        }

        /// <summary>
        /// Expects a MinigameStartParam; the as-cast gives null for any other parameter type.
        /// </summary>
        public override void StartState(StartParameter startParameter)
        {
            startParam = startParameter as MinigameStartParam;
            base.StartState(startParameter);

            // The UI camera clears to a solid colour while the minigame runs; QuitMinigame sets it
            // back to CameraClearFlags.Nothing.
            CameraCache.GetTaggedCamera("UICamera").clearFlags = CameraClearFlags.SolidColor;
            
            minigameManager     = Manager.Get<MinigameManager>();
            playerSkillManager = Manager.Get<PlayerSkillManager>();
            // Read once per start and reused by the chip bag setup, the bonus move percentage and
            // every statistic sent for this run.
            difficulty = playerSkillManager.GetDifficultySetting();

            // Without a design there is nothing to play, so control goes straight to EndGame
            // before any energy is spent or any callback is wired.
            if (startParam.design == null)
            {
                Manager
                    .Get<StateMachineManager>()
                    .SetState<EndGame>();
                return;
            }
            
            // Per-run results are cleared before any handler can read them, so counts start from
            // zero for this run.
            wonMinigame = false;
            wasClappAwarded = false;
            boostersUsed.Clear();

            animatingCamera      = true;
            boughtMovesCounter = 0;
            // Used by GetMinigameId, so every statistic and goal report of this run shares one id.
            startTimeStamp = Misc.GetTimeStampDouble();
            
            InitPossibleLiveOps();

            // Energy is spent on every start that passes the design check, including AI runs and
            // the new Minigame pushed by StartNextMinigame.
            Manager.Get<EnergyManager>().DecreaseEnergy();

            AudioAssistant.PlayTrack("MatchThree");
            
            // OnQuit is the quit handler, OnSuccess fills the next two slots, and OnHideAnimation
            // is how the connector's animator later starts play and hands back the result.
            connector.Init(startParam.design.name, this, startParam.boostersActive,
                           OnQuit,
                           OnSuccess,
                           OnSuccess,
                           OnNoMoves, OnHideAnimation);

            // AI runs skip the real session and booster buttons. The AI session and its goal
            // panel are started in StartMinigameAI.
            if (!IsAI())
            {
                // The field camera stays disabled until StartFieldAnimation re-enables it after
                // its first short wait.
                SessionAssistant.main.StartSession(startParam.design);
                GameCamera.camera.enabled = false;

                // Booster buttons are built from the design number, which is also the key for
                // level rewards.
                connector.CreateBoosterButtons(startParam.design.number);

                // The status panel is initialised only once the rule reports the field ready; the
                // subscription is disposed when the connector's game object is destroyed.
                SessionInfo.current.rule.onFieldReadyEvent.Subscribe(l =>
                                                                         {
                                                                             connector.statusPanel.Init(OnGoalComplete);
                                                                         })
                           .AddTo(connector.gameObject);
            }

            // These are set for both real and AI runs; an AI run started before any level was
            // played has no session yet.
            if (SessionInfo.current == null) return;
            // Stored on the session rule so gameplay code can read the minigame type and passive
            // boosters for this run.
            SessionInfo.current.mingameType = startParam.minigameType;
            SessionInfo.current.rule.passiveBoosters = startParam.passiveBoosters;
        }

        /// <summary>
        /// Shows at most one live op at start: the first active one whose type is not blacklisted,
        /// bumped with a count of 0; with no match nothing is shown.
        /// </summary>
        private void InitPossibleLiveOps()
        {
            liveOpsManager = Manager.Get<LiveOpsManager>();
            
            var firstLiveOp = liveOpsManager.GetActiveLiveOps().Where(l => !blacklistedLiveOps.Contains(l.type)).FirstOrDefault();
            if(firstLiveOp != null)
                OnPossibleLiveOpsAdded(firstLiveOp.type, 0);
        }

        void PlayAnimation()
        {
            connector.clapper?.PlayAnimation();
        }
        
        /// <summary>
        /// Also assigned as the session's onAddedPossibleLiveOps callback; a type with no live op
        /// requiring it is ignored, otherwise the connector shows that live op's sprite with the
        /// given count.
        /// </summary>
        void OnPossibleLiveOpsAdded(string type, int count)
        {
            var oneLiveOp = liveOpsManager.LiveOpWithRequirement(type);
            if (oneLiveOp != null)
            {
                connector.liveOp.Bump(liveOpsManager.GetSpriteResource(oneLiveOp.representationPath), count);
            }
        }

        /// <summary>
        /// Does nothing when ChipBag is not active. The third and fourth values are bombs and 1 -
        /// bombs, so they always add up to 1, for example 0.3 and 0.7; Init then SimpleInit run
        /// after the values are set.
        /// </summary>
        void InitializeBag(Difficulty difficulty, LevelDesign design)
        {
            if (ChipBag.active)
            {
                ChipBag.get.SetValues(ChipBag.get.bagSize, difficulty.automatch, difficulty.bombs, 1 - difficulty.bombs, design);
                ChipBag.get.Init();
                ChipBag.get.SimpleInit();
            }
        }

        public void HighlightBooster(string booster)
        {
            connector.HighlightBooster(booster);
        }

        /// <summary>
        /// Passes through the connector's booster click stream so other code can react to booster
        /// taps without the connector.
        /// </summary>
        public IObservable<string> boosterClickEvent {
            get {
                return connector.boosterClickEvent;
            }
        }

        /// <summary>
        /// SECOND_MINIGAME_ATTEMPT is raised whenever NoEverSended returns false for
        /// MINIGAME_STARTED; MINIGAME_STARTED itself is raised on every real start.
        /// </summary>
        void TutorialThings()
        {
            if (!HomeDesignFunnel.Instance.NoEverSended(HomeDesignFunnelType.MINIGAME_STARTED.ToString()))
            {
                HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.SECOND_MINIGAME_ATTEMPT.ToString());
            }

            HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.MINIGAME_STARTED.ToString());
        }

        /// <summary>
        /// Real-run win path, called from OnSuccess after the reward has been granted. Setting
        /// wonMinigame before pushing MinigameWin makes repeated success calls return early, and
        /// EndMinigame is the popup's exit action. The Hide trigger later makes OnHideAnimation
        /// report the win through onMinigameWon.
        /// </summary>
        void ShowWinWindow()
        {
            connector.DestroyTapToSkip();
            // 0.75 is the depth used whenever a popup covers the field; PopWindow, AddMoves and
            // OnOutOfMovesSuccess set it back to 1.
            GameCamera.camera.depth = 0.75f;

            wonMinigame = true;
            RiseMinigameWin(true);
            connector.GetComponent<Animator>().SetTrigger("Hide");


            Manager.Get<OverlayManager>().CancelCombos();
            Manager.
                   Get<StateMachineManager>().
                   PushState<MinigameWin>(new MinigameWinParameter()
                                          {
                                              levelReward = GetLevelReward(startParam.design.number), 
                                              onExit = EndMinigame, 
                                              minigameType = startParam.minigameType,
                                              isClapperAwarded = wasClappAwarded
                                          });

            AudioAssistant.PlayTrack("");
            AudioAssistant.Shot("Match3Victory");
            Manager.Get<TutorialManager>().StepProgress();

            HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.TUTORIAL_FINISHED.ToString());


            // The save runs only when a PlayerDataManager is registered.
            if (Manager.Contains<PlayerDataManager>())
            {
                Manager.Get<PlayerDataManager>().SaveMinigame();
            }

            SendMinigameFinishStat();

            // Slides the field camera back out, the reverse of StartFieldAnimation.
            HideField();
            connector.DestroyTapToSkip();
        }

        /// <summary>
        /// Both branches report total moves and moves left, for example 20 real moves with 14
        /// burned gives 20 and 6. The override receives an energy delta of 0 and the level's soft
        /// and hard reward, while MatchStatSender gets the full set including bought moves and
        /// difficulty.
        /// </summary>
        void SendMinigameFinishStat()
        {
            if (startParam.overrideOnMinigameFinishStat != null)
            {
                startParam.overrideOnMinigameFinishStat.Invoke(startParam.design.GetRealNumberOfMoves(),
                                                               startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves,
                                                               "win",
                                                               new RewardsDelta()
                                                               {
                                                                   energyDelta = 0,
                                                                   goldDelta = GetLevelReward(startParam.design.number).soft,
                                                                   hcDelta = GetLevelReward(startParam.design.number).hard
                                                               }
                );
            }
            else
            {
                MatchStatSender.get.MinigameFinish(Manager.Get<LevelManager>().GetUnlockedLevelName(),
                                                   startParam.design.name,
                                                   startParam.design.number,
                                                   "win",
                                                   startParam.design.GetRealNumberOfMoves(),
                                                   startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves,
                                                   boughtMovesCounter,
                                                   GetMinigameId(),
                                                   0,
                                                   GetLevelReward(startParam.design.number).soft,
                                                   GetLevelReward(startParam.design.number).hard,
                                                   playerSkillManager.isEnabled, playerSkillManager.GetSkillValue(),
                                                   difficulty.name,
                                                   startParam.minigameType == MinigameType.Hard, SessionInfo.current.bombMixesCreated);
            }
        }
        /// <summary>
        /// Joins player id, design name and start timestamp with dots; a design "D" started at
        /// 100.5 gives "&lt;player id&gt;.D.100.5", where the fractional timestamp adds a dot of
        /// its own.
        /// </summary>
        static string GetMinigameId(string designName, double startTimeStamp) {
            return   $"{PlayerId.GetId()}.{designName}.{startTimeStamp}";
        }

        public string GetMinigameId() {
            return GetMinigameId(startParam.design.name, startTimeStamp);
        }

        /// <summary>
        /// Reached from OnNoMoves once every allowed purchase is used. When the popup animation
        /// finishes, the fail stat and the unfinished goal stats are sent before QuitFail pops this
        /// state; cancel only closes the popup.
        /// </summary>
        void ShowFailWindow(string loseReason, LevelDesign design)
        {
            GameCamera.camera.depth = 0.75f;

            // The second argument of each GetText call is the fallback text when no translation is
            // found.
            var param = new GenericPopup.GenericPopupParam(
                                                           Manager.Get<TranslationsManager>().GetText("minigame.level.lose",
                                                                                                      "YOU LOSE"),
                                                           Manager.Get<TranslationsManager>().GetText("minigame.level.failexit",
                                                                                                      "EXIT"),
                                                           Manager.Get<ContentManager>().GetFailContent(design),
                                                           onAnimationFinish: b => {
                                                                         SendFailStat(loseReason);
                                                                         SendUnfinishedGoalsStat();
                                                                         QuitFail();
                                                                     },
                                                           onCancel: PopWindow);

            Manager.
                   Get<StateMachineManager>().
                   PushState<GenericPopup>(param);
            AudioAssistant.PlayTrack("");
            AudioAssistant.Shot("Match3Lose");
        }

        /// <summary>
        /// Reports every goal still open through OnGoalComplete with its current completion, so
        /// goals left unfinished on fail or resign are also reported. Nothing is sent when
        /// connector is null.
        /// </summary>
        void SendUnfinishedGoalsStat()
        {
            if (connector == null)
                return;
            foreach (var pair in connector.statusPanel.GetUnfinishedGoals())
            {
                OnGoalComplete(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Unlike the finish statistics, which use GetRealNumberOfMoves, this builds totals from
        /// design.movesCount.
        /// </summary>
        public StatInformation GetStatInfo()
        {
            return new StatInformation(Manager.Get<LevelManager>().GetUnlockedLevelName(),
                                       startParam.design.name,
                                       startParam.design.number,
                                       startParam.design.movesCount,
                                       startParam.design.movesCount - SessionInfo.current.burnedMoves,
                                       boughtMovesCounter);
        }

        /// <summary>
        /// Fail path: the energy delta is -1 and both currency amounts are 0 on either branch; the
        /// reason string, such as "outOfMoves", is passed through unchanged.
        /// </summary>
        void SendFailStat(string failReason)
        {
            if (startParam.overrideOnMinigameFinishStat != null)
            {
                startParam.overrideOnMinigameFinishStat.Invoke(startParam.design.GetRealNumberOfMoves(),
                                                               startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves,
                                                               failReason,
                                                               new RewardsDelta()
                                                               {
                                                                   energyDelta = -1,
                                                                   goldDelta = 0,
                                                                   hcDelta = 0
                                                               }
                    );
            }
            else
            {
                MatchStatSender.get.MinigameFinish(Manager.Get<LevelManager>().GetUnlockedLevelName(),
                                                   startParam.design.name,
                                                   startParam.design.number,
                                                   failReason,
                                                   startParam.design.GetRealNumberOfMoves(),
                                                   startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves,
                                                   boughtMovesCounter,
                                                   GetMinigameId(), 
                                                   -1,
                                                   0,
                                                   0, 
                                                   playerSkillManager.isEnabled, playerSkillManager.GetSkillValue(),
                                                   difficulty.name,
                                                   startParam.minigameType == MinigameType.Hard, SessionInfo.current.bombMixesCreated);
            }
        }

        /// <summary>
        /// Same report as a fail with the fixed reason "resign", sent when the player confirms
        /// leaving through the OnQuit popup.
        /// </summary>
        void SendResignStat()
        {
            if (startParam.overrideOnMinigameFinishStat != null)
            {
                startParam.overrideOnMinigameFinishStat.Invoke(startParam.design.GetRealNumberOfMoves(),
                                                               startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves,
                                                               "resign",
                                                               new RewardsDelta()
                                                               {
                                                                   energyDelta = -1,
                                                                   goldDelta = 0,
                                                                   hcDelta = 0
                                                               }
                    );
            }
            else
            {
                MatchStatSender.get.MinigameFinish(Manager.Get<LevelManager>().GetUnlockedLevelName(),
                                                   startParam.design.name,
                                                   startParam.design.number,
                                                   "resign",
                                                   startParam.design.GetRealNumberOfMoves(),
                                                   startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves,
                                                   boughtMovesCounter,
                                                   GetMinigameId(),
                                                   -1,
                                                   0,
                                                   0,
                                                   playerSkillManager.isEnabled, playerSkillManager.GetSkillValue(),
                                                   difficulty.name,
                                                   startParam.minigameType == MinigameType.Hard, SessionInfo.current.bombMixesCreated);
            }
        }

        /// <summary>
        /// boughtTimes is the purchase count from before this purchase. Any non-negative value adds
        /// moves; 0 gives moves only, 1 also places a rocket, and 2 or more places a rocket and a
        /// lightning chip. The third purchase, for example, arrives with 2. The counter is
        /// increased last, so the next no-moves event sees the new total.
        /// </summary>
        private void OnOutOfMovesSuccess(int boughtTimes)
        {
            if (boughtTimes >= 0)
            {
                AddMoves();
            }
            
            if (boughtTimes == 1)
            {
                StartCoroutine(Run(false));
            }
            else if (boughtTimes >= 2)
            {
                StartCoroutine(Run(true));
            }

            AudioAssistant.PlayTrack("MatchThree");

            GameCamera.camera.depth = 1f;

            boughtMovesCounter += 1;
        }

        /// <summary>
        /// Overwrites showParticlesInst, so when two chips spawn only the second effect's particles
        /// are tracked by Run.
        /// </summary>
        private void CreateParticles(Slot target)
        {
            showParticlesInst = Instantiate(showParticles, target.transform.position, Quaternion.identity);
            UtilScript.EndEmitAndDestroy(showParticlesInst, 2f, 0f);
        }

        /// <summary>
        /// The flying effect takes the slot's colour; on arrival the slot's current content is
        /// destroyed and the chip is added to the field at that slot with ItemColor.Unknown.
        /// </summary>
        void SpawnChip(IChip chip, Slot targetSlot)
        {
            CreateParticles(targetSlot);

            CollectionEffect hintNode = Content.Emit(nodeEffect);
            hintNode.transform.position = targetSlot.transform.position;

            hintNode.SetTarget(targetSlot.transform);
            hintNode.SetItem(chip, targetSlot.color);
            hintNode.onReach = () =>
                               {
                                   targetSlot.GetCurrentContent().DestroyHard();
                                   MonoBehaviourAssistant<FieldAssistant>.main.Add(chip, targetSlot, ItemColor.Unknown);
                               };
            hintNode.Play();
        }

        /// <summary>
        /// Places bonus chips after a purchase. Candidate slots must hold a SimpleChip; when both
        /// chips are wanted, a candidate also needs a SimpleChip neighbour on one of the four
        /// sides, so the lightning chip has a place next to the rocket.
        /// </summary>
        public IEnumerator Run(bool both)
        {
            var allSlots = Slot.GetInteractiveSlots();

            var sides = new[] {Side.Left, Side.Down, Side.Up, Side.Right};
             
            if (both)
            {
                allSlots = allSlots.Where(x =>
                                          {
                                              return x.GetCurrentContent() is SimpleChip && sides.Any(side =>
                                                                                                      {
                                                                                                          return x[side] != null && x[side].GetCurrentContent() is SimpleChip;
                                                                                                      });
                                          })
                                   .ToList();
            }
            else
            {
                allSlots = allSlots.Where(x =>
                                          {
                                              return x.GetCurrentContent() is SimpleChip;
                                          })
                                   .ToList();
            }

            // The rocket slot is chosen at random from the filtered candidates.
            var slotToSpawn = allSlots.GetAndRemoveRandomItem();
            SpawnChip(rocket, slotToSpawn);
            
            if (both)
            {
                // Sides are tried in the order Left, Down, Up, Right, and the first neighbour
                // holding a SimpleChip gets the lightning chip.
                var slotToSpawnV2 = slotToSpawn[sides.FirstOrDefault(side => ( slotToSpawn[side] != null && slotToSpawn[side].GetCurrentContent() is SimpleChip ))];
                SpawnChip(lightningChip, slotToSpawnV2);
            }

            // A short wait first, then a check once per second until the latest particle instance
            // is gone, before the rule counter is advanced and booster mode is cleared.
            yield return new WaitForSeconds(0.1f);

            while (showParticlesInst != null)
            {
                yield return new WaitForSeconds(1f);
            }

            SessionInfo.current.rule.matchDate += 1;
            BoosterAssistant.main.boosterMode = null;
        }

        /// <summary>
        /// Passed as the opening callback to the out-of-moves and don't-give-up windows: lowers the
        /// field camera and plays the lose sound.
        /// </summary>
        void AtStartOutOfMoves()
        {
            GameCamera.camera.depth = 0.75f;
            AudioAssistant.PlayTrack("");
            AudioAssistant.Shot("Match3Lose");
        }

        /// <summary>
        /// Runs when the player declines to buy moves. The out-of-moves window is popped first; if
        /// the session still has possible live ops, a don't-give-up offer is shown with the same
        /// purchase path. Otherwise the fail is reported and the retry state is pushed. Declining
        /// that offer also sends the unfinished goal stats and closes the offer before retrying.
        /// </summary>
        void OnFailBuyMoves(int timesBought)
        {
            PopWindow();

            var possibleLiveOps = SessionInfo.current.GetPossibleLiveOps();
            GameCamera.camera.depth = 0.75f;

            if (possibleLiveOps.Count > 0)
            {
                Manager.Get<ContentManager>().ShowDontGiveUp(possibleLiveOps,
                                                             AtStartOutOfMoves, () => OnOutOfMovesSuccess(timesBought),
                                                             () => { 
                                                                   SendFailStat("outOfMoves");
                                                                   SendUnfinishedGoalsStat();
                                                                       PopWindow(); 
                                                                       PushRetryState();
                                                                   }, startParam.design, timesBought);
                return;
            }
            
            SendFailStat("outOfMoves");
            PushRetryState();
        }

        /// <summary>
        /// Used after an out-of-moves fail, a resign and the rule's lose event. The Hide trigger
        /// hides the connector, finishing the retry animation calls Retry, and cancelling runs
        /// QuitFail.
        /// </summary>
        void PushRetryState()
        {
            GameCamera.camera.depth = 0.75f;
            connector.GetComponent<Animator>().SetTrigger("Hide");
            Manager.Get<StateMachineManager>().PushState<RetryState>(new RetryStateStartParameter()
                {
                    design = startParam.design,
                    onAnimationFinish = b => Retry(),
                    onCancel = QuitFail
                }
            );
        }

        /// <summary>
        /// With no energy left, the minigame is quit and, one Update frame later, the current state
        /// is checked; only if it is Gameplay is it asked to try to start a minigame.
        /// </summary>
        private void Retry()
        {
            if (Manager.Get<EnergyManager>().currentEnergy.Value <= 0)
            {
                QuitMinigame();
                Observable.TimerFrame(1, FrameCountType.Update).Subscribe(l =>
                                                                          {
                                                                              var gameplay = Manager.Get<StateMachineManager>().currentState as Gameplay;
                                                                              if (gameplay != null)
                                                                              {
                                                                                  gameplay.TryToStartMinigame(false);
                                                                              }
                                                                          });
                return;
            }

            // A dialogue list for this design containing ActionWaitNextMove skips the passive
            // booster popup and starts the next run directly.
            var actions = Dialogue.GetActionList(startParam.design.name);

            if (actions != null)
            {
                if (actions.Any(info => info is ActionWaitNextMove))
                {
                    StartNextMinigame();
                    return;
                }
            }

            // Otherwise the player picks passive boosters first: the selection is stored by
            // OnBoostersSelected, finishing the popup's animation starts the next run, and
            // cancelling pops the popup and quits as a fail.
            Manager
                .Get<StateMachineManager>()
                .PushState<PassiveBoostersPopup>(new PassiveBoostersPopup.PassiveBoostersPopupParam()
                                                 {
                                                     minigameType = startParam.minigameType,
                                                     level = Manager.Get<MinigameManager>().GetLevelNumberToShow(),
                                                     onAnimationFinish = b => StartNextMinigame(),
                                                     onBoostersSelected = OnBoostersSelected,
                                                     onCancel = () =>
                                                                {
                                                                    Manager.Get<StateMachineManager>().PopState();
                                                                    QuitFail();
                                                                },
                                                     passiveBoosters = Manager.Get<BoosterManager>().listOfPassiveBoosters
                                                 });
        }

        /// <summary>
        /// Behind a hint loading overlay, this run is closed through QuitFail and a new Minigame is
        /// pushed with the same design, type and callbacks, the design's enabled boosters and the
        /// passive boosters chosen in Retry. That new state goes through StartState again and
        /// spends energy.
        /// </summary>
        public void StartNextMinigame()
        {
            Manager
                .Get<OverlayManager>()
                .ShowHintLoadingOverlayContent(HintLoadingOverlayContent.RandomHint(
                                                                                    () => { },
                                                                                    () =>
                                                                                    {
                                                                                        QuitFail();
                                                                                        Manager.Get<StateMachineManager>()
                                                                                               .PushState<Minigame>(
                                                                                                                    new MinigameStartParam(0, 
                                                                                                                                           false,
                                                                                                                                           Manager.Get<BoosterManager>().GetEnabledBoosters(startParam.design.number),
                                                                                                                                           passiveBoostersForNextGame,
                                                                                                                                           startParam.onMinigameWon,
                                                                                                                                           startParam.design,
                                                                                                                                           startParam.onSuccess,
                                                                                                                                           null, null,
                                                                                                                                           startParam.minigameType
                                                                                                                                          )
                                                                                                                   );
                                                                    },
                                                                                    2f));
        }

        private void OnBoostersSelected(List<IBooster> boosters)
        {
            passiveBoostersForNextGame = boosters;
        }

        /// <summary>
        /// The purchase count from before this offer goes both to ContentManager and to the success
        /// and decline handlers.
        /// </summary>
        void ShowOutOfMovesWindow(LevelDesign design, int timesBought)
        {
            Manager.Get<ContentManager>().ShowOutOfMoves(AtStartOutOfMoves, () => OnOutOfMovesSuccess(timesBought),
                                                         () => OnFailBuyMoves(timesBought), design, timesBought);
        }

        /// <summary>
        /// Exit confirmation popup, built from the session's possible live ops. Confirming sends
        /// the unfinished goal stats, then the resign stat, then pushes the retry state; cancelling
        /// closes the popup through PopWindow.
        /// </summary>
        void OnQuit()
        {
            GameCamera.camera.depth = 0.75f;

            var param = new GenericPopup.GenericPopupParam(
                                                           Manager.Get<TranslationsManager>().GetText("minigame.level.exitlevel",
                                                                                                      "EXIT LEVEL"),
                                                           Manager.Get<TranslationsManager>().GetText("minigame.level.exit", "EXIT"),
                                                           Manager.Get<ContentManager>().GetOutOfExitContent(SessionInfo.current.GetPossibleLiveOps()),
                                                           null,
                                                           b => {
                                                                         SendUnfinishedGoalsStat();
                                                                         SendResignStat(); PushRetryState();
                                                                     },
                                                           PopWindow,
                                                           1);

            Manager.
                   Get<StateMachineManager>().
                   PushState<GenericPopup>(param);
            
            // Calls a static method of an Android Java class through AndroidJavaClass with the tag
            // "intervalSetting"; QuitFail makes the same call with "intervalResult".
            new AndroidJavaClass("com.example.app.Ads").CallStatic("showInterstitial", "intervalSetting");
        }
        /// <summary>
        /// Closes the top state and puts the field camera depth back to 1, undoing the 0.75 set
        /// when a popup opened.
        /// </summary>
        private void PopWindow()
        {
            Manager.
                   Get<StateMachineManager>().
                   PopState();
            GameCamera.camera.depth = 1f;
        }

        /// <summary>
        /// Called from OnHideAnimation when the connector reports the "Shown" animator state.
        /// </summary>
        public void StartMinigame()
        {
            if (IsAI())
            {
                StartMinigameAI();
            }
            else
            {
                StartMinigameReal();
            }
        }

        /// <summary>
        /// The bonus move percentage is set before anything reads the design's move count. The
        /// level's soft and hard reward are registered as possible live ops so popups can show
        /// them; OnSuccess strips those two keys again and adds them back only when positive.
        /// </summary>
        public void StartMinigameReal()
        {
            startParam.design.SetBonusMovesPercentage(difficulty.moves);

            var levelReward = GetLevelReward(startParam.design.number);

            SessionInfo.current.AddPossibleLiveOps("SoftCurrency", levelReward.soft);
            SessionInfo.current.AddPossibleLiveOps("HardCurrency", levelReward.hard);
             
            TutorialThings();
            InitializeBag(difficulty, startParam.design);
            AnimateFieldCamera();
            SubscribeForMinigameEvents();
            // The current level is disabled while the minigame runs; QuitMinigame enables it
            // again.
            Manager.Get<LevelManager>().EnableCurrentLevel(false);

            if (startParam.overrideOnMinigameStartStat != null)
            {
                startParam.overrideOnMinigameStartStat.Invoke();
            }
            else
            {
                MatchStatSender.get.MinigameStart(Manager.Get<LevelManager>().GetUnlockedLevelName(),
                                                  startParam.design.name,
                                                  startParam.design.number,
                                                  playerSkillManager.isEnabled, playerSkillManager.GetSkillValue(),
                                                  difficulty.name,
                                                  startParam.minigameType == MinigameType.Hard, GetMinigameId());
            }
        }

        /// <summary>
        /// Starts an AI supervisor test on startParam.levelSim. The status panel is initialised at
        /// once, with no wait for the field-ready event, and the chip bag uses the default
        /// difficulty instead of the player's. StartNewTest calls this again for each further test.
        /// </summary>
        public void StartMinigameAI() {
            AISupervisor.get.StartTest();
            LevelAssistant.RunAI();
            LevelAssistant.TestLevel(startParam.levelSim);
            connector.statusPanel.Init(OnGoalComplete);

            InitializeBag(playerSkillManager.defaultDifficulty, startParam.design);
            AnimateFieldCamera();
            SubscribeForMinigameEvents();
        }

        /// <summary>
        /// Routes the session rule's events to this state. The old holder is destroyed first, so a
        /// repeated AI start drops the previous handlers instead of stacking them.
        /// </summary>
        void SubscribeForMinigameEvents()
        {
            disposableObject.DestroyIfNotNull();
            disposableObject = new GameObject("disposable");

            SessionInfo.current.rule.noMovesEvent.Subscribe(b => OnNoMoves()).AddTo(disposableObject);
            SessionInfo.current.rule.onSuccessEvent.Subscribe(b => OnSuccess()).AddTo(disposableObject);
            // A loss starts the next AI test as a failure, or shows the retry state for a real
            // player.
            SessionInfo.current.rule.onLoseEvent.Subscribe(b =>
                                                           {
                                                               if (IsAI()) 
                                                                   StartNewTest(false); 
                                                               else 
                                                                   PushRetryState();
                                                           }).AddTo(disposableObject);
            SessionInfo.current.rule.onBonusEvent.Subscribe(b => OnBonusStarted()).AddTo(disposableObject);
            // Combo overlays are suppressed once the tap-to-skip control exists, which
            // OnBonusStarted creates.
            SessionInfo.current.rule.onHitCounterChangedEvent.Subscribe(c =>
                                                                 {
                                                                     if(!connector.tapToSkipCreated)
                                                                        Manager.Get<OverlayManager>().ShowCombo(c, PlayAnimation);
                                                                 }).AddTo(disposableObject);
            
            UtilScript.get.onTouchRealase.Subscribe(b => SessionInfo.current.rule.OnTouchRelease()).AddTo(disposableObject);

            BoosterAssistant.main.onBoosterFinish.Subscribe(b => OnBoosterFinish(b)).AddTo(disposableObject);
            connector.SubscribeHighlights();

            // Assigned, not added, so it replaces whatever callback the session held before.
            SessionInfo.current.onAddedPossibleLiveOps = OnPossibleLiveOpsAdded;

            // The as-cast gives null when the rule is not a MatchThreeSwapRule, and that null is
            // what the mascot and clapper then receive.
            var matchThreeSwapRule = SessionInfo.current.rule as MatchThreeSwapRule;
            connector.mascot.InitBarkness(matchThreeSwapRule);
            connector.clapper.Init(matchThreeSwapRule);
        }

        /// <summary>
        /// Counts each finished booster by name: the first use stores 1, and a second use of the
        /// same booster makes it 2.
        /// </summary>
        private void OnBoosterFinish(string boosterName)
        {
            if (boostersUsed.ContainsKey(boosterName))
            {
                boostersUsed[boosterName] += 1;
            }
            else
            {
                boostersUsed[boosterName] = 1;
            }
        }

        /// <summary>
        /// After the base unfreeze, refreshes the connector's counters so values changed while
        /// another state was on top, such as bought moves, are shown.
        /// </summary>
        public override void UnfreezeState()
        {
            base.UnfreezeState();
            connector.UpdateCounterNumbers();
        }


        public void AnimateFieldCamera()
        {
            StartCoroutine(StartFieldAnimation());
        }

        /// <summary>
        /// The target comes from the design. The camera rig is first offset by (-10, 0, 0), then
        /// after a 0.05 second wait the camera is enabled and lerped to the target over 0.75
        /// seconds; animatingCamera turns false when the lerp ends.
        /// </summary>
        public IEnumerator StartFieldAnimation()
        {
            var currentModetarget = GameCamera.main.GetValidPosition(startParam.design);

            GameCamera.camera.transform.parent.position = GameCamera.camera.transform.parent.position.Add(-10, 0, 0);
            var currentModePosition = GameCamera.camera.transform.parent.position;

            yield return new WaitForSeconds(0.05f);
            GameCamera.camera.enabled = true;

            FloatAnimator.CreateNewAnimation(value => {
                                                 GameCamera.camera.transform.parent.position = Vector3.Lerp(currentModePosition, currentModetarget, value);
                                             },
                                             0,
                                             1,
                                             0.75f,
                                             () => animatingCamera = false);
        }


        /// <summary>
        /// Status panel callback, also used by SendUnfinishedGoalsStat. Real runs send the goal
        /// with moves left and the minigame id; AI runs give the supervisor the burned moves
        /// instead.
        /// </summary>
        void OnGoalComplete(string goalName, float completion) {
            if (!IsAI()) {
                MatchStatSender.get.OnGoalFinished(Manager.Get<LevelManager>().GetUnlockedLevelName(),
                                                   startParam.design.name,
                                                   startParam.design.number,
                                                   startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves,
                                                   GetMinigameId(),
                                                   goalName,
                                                   completion);
            }
            else
            {
                AISupervisor.get.OnGoalCompleted(goalName, SessionInfo.current.burnedMoves);
            }
        }

        /// <summary>
        /// Reverse of StartFieldAnimation: moves the rig from its current position to 10 units
        /// further in negative x over 1.25 seconds.
        /// </summary>
        public void HideField()
        {
            var currentModePosition = GameCamera.camera.transform.parent.position;

            var currentModetarget = GameCamera.camera.transform.parent.position.Add(-10, 0, 0);

            FloatAnimator.CreateNewAnimation(value => {
                                                 GameCamera.camera.transform.parent.position = Vector3.Lerp(currentModePosition, currentModetarget, value);
                                             },
                                             0,
                                             1,
                                             1.25f,
                                             () => { },
                                             false);
        }

        /// <summary>
        /// "Hidden" follows the Hide trigger from ShowWinWindow or PushRetryState, so a loss
        /// reports false and a win true, with the same value in both arguments. Any other animator
        /// state is ignored.
        /// </summary>
        public void OnHideAnimation(AnimatorStateInfo info)
        {
            if (info.IsName("Hidden"))
            {
                startParam.onMinigameWon(wonMinigame, wonMinigame);
                return;
            }

            if (info.IsName("Shown"))
            {
                StartMinigame();
            }
        }

        /// <summary>
        /// Fail exit: the fail is reported to MinigameManager, an energy notification is scheduled,
        /// this state is popped, and the skill value is recalculated as a failure with the bought
        /// moves, moves left and booster uses.
        /// </summary>
        private void QuitFail()
        {
            Manager.Get<MinigameManager>().OnFail();
            Manager.Get<EnergyManager>().ScheduleEnergyNotification();
            QuitMinigame();
            Manager.Get<OfferpackManager>().AtLose();
            playerSkillManager.RecalculateSkillValue(playerSkillManager.HasPlayerEverBoughtAnything(), false, boughtMovesCounter,
                startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves, boostersUsed);

            new AndroidJavaClass("com.example.app.Ads").CallStatic("showInterstitial", "intervalResult");
        }

        /// <summary>
        /// Can be called by the connector and by the rule's success event; for a real run, calls
        /// after the win window has been shown return at once. AI runs have no such guard, since
        /// wonMinigame is only set in ShowWinWindow.
        /// </summary>
        private void OnSuccess()
        {
            if (wonMinigame && startParam.ai == false) {
                return;
            }
            
            Dictionary<string, int> liveOps = new Dictionary<string, int>();

            var possibleLiveOps = SessionInfo.current.GetPossibleLiveOps();
            // Currency keys are removed and re-added only from the level reward when positive. For
            // example, possible live ops {A: 3, SoftCurrency: 50} with a reward of 50 soft and 0
            // hard give {A: 3, SoftCurrency: 50}, while only A becomes a live-op goal.
            possibleLiveOps = possibleLiveOps.Where(ps => ps.Key != "SoftCurrency" && ps.Key != "HardCurrency").ToDictionary();
            
            foreach (var possibleLiveOp in possibleLiveOps)
            {
                liveOps.Add(possibleLiveOp.Key, possibleLiveOp.Value);
            }

            var levelReward = GetLevelReward(startParam.design.number);

            if (levelReward.soft > 0)
            {
                liveOps.Add("SoftCurrency", levelReward.soft);
            }

            if (levelReward.hard > 0)
            {
                liveOps.Add("HardCurrency", levelReward.hard);
            }

            startParam.onSuccess(new MinigameReturnData()
                                 {
                                     softCurrency = true,
                                     hardCurrency = true,
                                     liveOpsShowers = liveOps
                                 });


            // The reward is granted for AI and real runs alike, before either branch below runs.
            AddLevelReward();
            
            if (IsAI())
            {
                StartNewTest(true); 
            }
            else {
                possibleLiveOps.ForEach(kvp => {
                                    liveOpsManager.AddGoal(kvp.Key.ToString(), kvp.Value);
                                });
                
                Manager.Get<OneSignalManager>().AddTag("minigame.finished", startParam.design.number.ToString());
                ShowWinWindow();
            }

            // Runs after either branch, so AI runs recalculate the skill value as well.
            playerSkillManager.RecalculateSkillValue(playerSkillManager.HasPlayerEverBoughtAnything(), true, boughtMovesCounter,
                startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves, boostersUsed);
        }

        /// <summary>
        /// When the supervisor's EndTest returns true, this state is popped; otherwise another AI
        /// run starts one second later, tied to this component's lifetime.
        /// </summary>
        private void StartNewTest(bool success) {
            if(AISupervisor.get.EndTest(success)) {
                Manager.Get<StateMachineManager>().PopState();
            }
            else
                Observable
                    .Timer(TimeSpan.FromSeconds(1))
                    .Subscribe(l => StartMinigameAI())
                    .AddTo(this);
        }

        /// <summary>
        /// Entering the bonus phase settles the clapper award and creates the tap-to-skip control,
        /// which also stops combo overlays.
        /// </summary>
        void OnBonusStarted() {
            wasBonusStarted = true;
            ResolveClapps();
            
            connector.CreateTapToSkip();
        }

        /// <summary>
        /// Marks the manager as waiting for moves. An AI run gets moves at once and keeps playing.
        /// A real run gets the buy offer while its purchases stay below buyMovementTimes: with a
        /// limit of 2, counts 0 and 1 show the offer and 2 shows the fail window.
        /// </summary>
        void OnNoMoves()
        {
            minigameManager.waitingForNoMoreMoves = true;

            Debug.LogError("Fail: no moves");

            if (IsAI())
            {
                AddMoves();
                return;
            }

            Debug.LogFormat($"boughtMovesCounter:{boughtMovesCounter} {Manager.Get<ModelManager>().minigame.buyMovementTimes}");
            
            if (boughtMovesCounter < Manager.Get<ModelManager>().minigame.buyMovementTimes)
            {
                ShowOutOfMovesWindow(startParam.design, boughtMovesCounter);
            }
            else
            {
                ShowFailWindow("outOfMoves", startParam.design);
            }
        }

        bool IsAI()
        {
            return startParam.ai;
        }

        /// <summary>
        /// Adds buyMovementMoves moves one at a time, clears the manager's waiting flag and brings
        /// the field camera forward again.
        /// </summary>
        public void AddMoves()
        {
            var count = Manager.Get<ModelManager>().minigame.buyMovementMoves;

            for (var i = 0; i < count; i++)
                SessionInfo.current.AddMove();
            minigameManager.waitingForNoMoreMoves = false;
            GameCamera.camera.depth = 1f;
        }

        /// <summary>
        /// Cancels any active booster, quits the session, re-enables the current level, restores
        /// the UI camera clear flags set in StartState and pops this state.
        /// </summary>
        public void QuitMinigame()
        {
            BoosterAssistant.main.Cancel();
            SessionAssistant.main.Quit();
            Manager.Get<LevelManager>().EnableCurrentLevel(true);

            CameraCache.GetTaggedCamera("UICamera").clearFlags = CameraClearFlags.Nothing;
            PopWindow();
        }

        /// <summary>
        /// Exit action of the win popup. The rate-us manager records the win first; if it then asks
        /// for the rate-us screen, quitting waits until that screen returns.
        /// </summary>
        public void EndMinigame(bool success)
        {
            var rateUs = Manager.Get<RateUsManager>();
            rateUs.GameWon();

            if (rateUs.ShouldShowRateUs())
            {
                Manager.Get<StateMachineManager>().PushState<RateUsState>(new RateUsState.RateUsStateParameter()
                                                                          {
                                                                              onReturn = () =>
                                                                                         {
                                                                                             QuitMinigame();
                                                                                         }
                                                                          });
            }
            else
            {
                QuitMinigame();
            }
        }

        /// <summary>
        /// Grants both the soft and the hard amount of the design's reward.
        /// </summary>
        public void AddLevelReward()
        {
            var levelReward = GetLevelReward(startParam.design.number);

            Manager.Get<CurrencyManager>().AddCurrency(levelReward.soft);
            Manager.Get<CurrencyManager>().AddHardCurrency(levelReward.hard);
        }

        /// <summary>
        /// Rewards are looked up by design number in the minigame model.
        /// </summary>
        public MinigameModel.LevelReward GetLevelReward(int i)
        {
            return Manager.Get<ModelManager>().minigame.GetLevelReward(i);
        }

        /// <summary>
        /// Compares the fraction of moves left with movesLeftReward: 6 of 20 left gives 0.3, so a
        /// threshold of 0.25 awards the clapper and 0.35 does not.
        /// </summary>
        void ResolveClapps()
        {
            if (GetMovesLeftProc() >= startParam.design.movesLeftReward)
            {
                wasClappAwarded = true;
                Manager.Get<CurrencyManager>().AddClapper();
                connector.clapper?.FillToMax();
            }
        }

        int GetMovesLeft()
        {
            return startParam.design.GetRealNumberOfMoves() - SessionInfo.current.burnedMoves;
        }

        /// <summary>
        /// Float division, so 6 of 20 gives 0.3 and not 0; with zero real moves the result is NaN
        /// or infinity instead of an exception.
        /// </summary>
        float GetMovesLeftProc()
        {
            return GetMovesLeft() / (float) (startParam.design.GetRealNumberOfMoves());
        }
    }
}
