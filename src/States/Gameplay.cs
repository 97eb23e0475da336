/*
 * Drives the home-design screen where the player buys furniture for a room, launches minigames and
 * sees live-op rewards. StartState wires the connector's UI callbacks and builds the buy buttons
 * and live-op icons. Tapping a buy button or a furniture collider opens the item panel, whose
 * starting state is captured as a memento so cancel can restore it. A purchase updates the level's
 * runtime data, then runs a delayed dialog, a live-op claim check and the level-finish check,
 * which plays a camera sweep and switches to the level chooser. Minigames are pushed as states;
 * their results are queued in onUnfreezeActions and replayed by the UnfreezeActions enumerator,
 * which UpdateState steps once per frame after the state is unfrozen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Behaviours;
using Common.Managers;
using Common.Managers.States;
using Common.Utils;
using SocialEngine;
using Stores;
using UniRx;
using UnityEngine;

namespace States
{
	public class Gameplay : HomeDesignState<GameplayConnector>
	{
		public LevelThingsContainer levelThings;

		/// <summary>
		/// Snapshot of the furniture list taken when the item panel opens. A non-null value means
		/// the panel is open, and GetActiveList and GetActiveCategory read the edited list from it.
		/// </summary>
		private Memento itemPanelState;

		public bool somethingWasBought;

		public bool inTutorial;

		public bool enableDialogues = true;

		/// <summary>
		/// Field of view and rotation saved by ZoomOnSofa so that ReturnZoomFromSofaZoom can
		/// animate back to them.
		/// </summary>
		private float oldFov;

		private Quaternion oldRotation;

		public GameObject devButtonPrefab;

		private GameObject devButtonInstance;

		protected override bool canForceUpdate => true;

		/// <summary>
		/// Actions to run once the player is back on this screen, such as currency effects after a
		/// minigame; UnfreezeActions drains them first in, first out.
		/// </summary>
		Queue<Action> onUnfreezeActions = new Queue<Action>();

		private GameplayStartParam gameplayParam;

		/// <summary>
		/// True for event levels. Finishing one neither unlocks the next level nor advances the
		/// chooser index.
		/// </summary>
		private bool isEvent;

		private LevelRepresentation activeLevel;

		private CameraSlightMove cameraSlightMove;

		public LiveOpIcon liveOpPrefab;

		private LiveOpsManager liveOpsManager;

		/// <summary>
		/// Filled by CreateLiveOpsButtons and rebuilt on every unfreeze; every icon lookup by
		/// live-op type goes through this list.
		/// </summary>
		List<LiveOpIcon> liveOpIcons = new List<LiveOpIcon>();

		/// <summary>
		/// Passive boosters picked in the booster popup and handed to the next player minigame; set
		/// to null when the popup is skipped.
		/// </summary>
		List<IBooster> selectedPassiveBoosters;

		private void FindCameraThings()
		{
			levelThings = Manager.Get<LevelManager>().levelThings;
		}

		private BuyButtons buyButtons => connector.buyButtons;

		public override void StartState(StartParameter startParameter)
		{
			base.StartState(startParameter);
			// The unfreeze enumerator is created before any UI work because UpdateState advances
			// it every frame from now on.
			DoUnfreezeActions = UnfreezeActions();
			connector.levelCompleted.SetActive(false);
			gameplayParam = startParameter as GameplayStartParam;
			isEvent = gameplayParam.isEvent;
			FindCameraThings();
			activeLevel = gameplayParam.activeLevel as LevelRepresentation;
			CreateCameraSlightMove();
			// The connector receives, in order, the minigame, AI, debug, level-change,
			// background-press, background-move and background-release handlers.
			connector.Init(
				TryToStartMinigame,
				RunAIAction,
				RunDebugAction,
				ToLevelChange,
				OnStartClickBackground,
				cameraSlightMove.OnBackgroundMove,
				OnClickAtBackground);
			connector.EnableChildren(false);
			InitialDialog();
			AudioAssistant.PlayTrack("Gameplay");
			UpdateEnergyTimers();
			// The energy indicators refresh on every energy change; the subscription is tied to
			// the connector object.
			Manager.Get<EnergyManager>().currentEnergy.Subscribe((v) =>
			{
				UpdateEnergyTimers();
			}).AddTo(connector);
			connector.settings.AddClickListener(() =>
			{
				Manager.Get<StateMachineManager>().PushState<SettingsState>();
			}, true);
			connector.levelText.text = Manager.Get<MinigameManager>().GetLevelNumberToShow().ToString();

			buyButtons.Init(connector.transform, OnBuyButtonPress, activeLevel.name, levelThings.levelCamera);
			buyButtons.CreateBuyCategories(activeLevel?.GetCategoriesToBuy());



			// ShowClaimLiveOp may push a claim state over this one at start-up; the icons are
			// still built afterwards so they exist when the player returns.
			liveOpsManager = Manager.Get<LiveOpsManager>();
			ShowClaimLiveOp();
			UpdateSocialButtons();
			ShowSocialDialog();
			CreateLiveOpsButtons(liveOpsManager);
		}

		/// <summary>
		/// Adds the component that offsets the camera slightly on background moves, anchored at the
		/// level's position and rotation.
		/// </summary>
		private void CreateCameraSlightMove()
		{
			cameraSlightMove = connector.gameObject.AddComponent<CameraSlightMove>();
			cameraSlightMove.Init(levelThings.GetCameraAnchor(),activeLevel.transform.position,activeLevel.transform.rotation);
		}

		/// <summary>
		/// Returns true when a claim state was pushed; in that case onReturn waits until the claim
		/// animation finishes, otherwise it runs at once. UnfreezeActions uses the result to
		/// postpone queued actions.
		/// </summary>
		private bool ShowClaimLiveOp(Action onReturn = null)
		{
			LiveOp liveOp = liveOpsManager.GetLiveOpToClaim();
			if (liveOp != null)
			{
				Manager.Get<StateMachineManager>().PushState<LiveOpClaimRewardState>(new LiveOpClaimRewardStartParameter()
				{
					liveOp = liveOp,
					onAnimationFinish = (b) => { onReturn?.Invoke(); },
					onClaim = () => { liveOpsManager.ClaimNextReward(liveOp); }
				});
				return true;
			}
			else
			{
				onReturn?.Invoke();
				return false;
			}
		}

		/// <summary>
		/// Rebuilds the icon row from scratch: old children are destroyed and the list is cleared,
		/// so icon references taken earlier go stale. Each icon's end time is the live op's start
		/// plus its duration in days, for example start plus 7 for a duration of 7.
		/// </summary>
		private void CreateLiveOpsButtons(LiveOpsManager liveOpsManager)
		{
			connector.liveOps.transform.DestroyAllChildren();
			var activeLiveOps = liveOpsManager.GetActiveLiveOps();
			liveOpIcons.Clear();
			if(activeLiveOps != null)
			foreach (var liveOp in activeLiveOps)
			{
				var type = liveOp.type;
				LiveOpIcon liveOpIcon =
					Instantiate(liveOpPrefab.gameObject, connector.liveOps.transform).GetComponent<LiveOpIcon>();
				liveOpIcon.Init(liveOp.type, liveOpsManager.GetSpriteResource(liveOp.iconPath),
					() =>
					{
						Manager.Get<StateMachineManager>().PushState<LiveOpRewardState>(new LiveOpStartParameter()
						{
							liveOp = liveOp,
							onBack = Manager.Get<StateMachineManager>().PopState,
							onStart = () =>
							{
								// Starting from the reward window pops that window first, then
								// goes through the usual energy check in TryToStartMinigame.
								Manager.Get<StateMachineManager>().PopState();
								TryToStartMinigame(false);
							}
						});
					}, liveOp.start.AddDays(liveOp.duration));
				liveOpIcons.Add(liveOpIcon);
			}
		}

		/// <summary>
		/// The design name is upper-cased before the model lookup, so the model is keyed by
		/// upper-case level names.
		/// </summary>
		MinigameType GetMinigameType()
		{
			LevelDesign currentLevel = Manager.Get<MinigameManager>().GetDesign();
			return Manager.Get<ModelManager>().levels.GetMinigameType(currentLevel.name.ToUpper());
		}
		
		/// <summary>
		/// Marks the design at the displayed level number as selected. Levels whose dialogue script
		/// contains an ActionWaitNextMove skip the booster popup and start without passive
		/// boosters. All other levels show the popup, which starts the minigame after its closing
		/// animation or pops itself on cancel.
		/// </summary>
		private void TryToShowBoosterWindow()
		{
			int currentLevelNumber = Manager.Get<MinigameManager>().GetLevelNumberToShow();
			LevelDesign currentLevel = LevelDesign.selected = Manager.Get<MinigameManager>().GetDesignAt(currentLevelNumber);
			List<ActionInfo> actionList = Dialogue.GetActionList(currentLevel.name);
			if (actionList != null)
			{
				if (actionList.Exists((info) =>
				{
					return info is ActionWaitNextMove;
				}))
				{
					selectedPassiveBoosters = null;
					StartMinigame(false);
					return;
				}

			}
			Manager.Get<StateMachineManager>().PushState<PassiveBoostersPopup>(new PassiveBoostersPopup.PassiveBoostersPopupParam()
			{
				level = currentLevelNumber,
				passiveBoosters = Manager.Get<BoosterManager>().listOfPassiveBoosters,
				onAnimationFinish = (clicked) =>
				{
					OnInitialWindowHide(clicked);
					StartMinigame(false);
				},
				onCancel = () =>
				{
					Manager.Get<StateMachineManager>().PopState();
				},
				minigameType = GetMinigameType(),
				onBoostersSelected = OnBoosterSelected
			});
		}

		private void OnBoosterSelected(List<IBooster> boosters)
		{
			selectedPassiveBoosters = boosters;
		}

		private void OnInitialWindowHide(bool result)
		{
			// Raises the game camera's depth back to 1 once the popup has closed.
			GameCamera.camera.depth = 1f;
		}

		/// <summary>
		/// For each currency, either runs its fly effect and shows the display's fake value, or
		/// sets the display straight to the current value.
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
		/// Leaves exactly one of the infinite, max and timer indicators active, and infinite energy
		/// takes precedence over the max check. Returns early when there is no connector.
		/// </summary>
		private void UpdateEnergyTimers()
		{
			if (connector == null)
			{
				return;
			}
			bool isFull = Manager.Get<EnergyManager>().isEnergyMax();

			if (Manager.Get<EnergyManager>().IsEnergyInfinite())
			{
				connector.energyInfinite.SetActive(true);
				connector.energyMax.SetActive(false);
				connector.energyTimer.SetActive(false);
				return;
			}
			connector.energyInfinite.SetActive(false);
			connector.energyMax.SetActive(isFull);
			connector.energyTimer.SetActive(!isFull);
		}

		/// <summary>
		/// Runs the tutorial opening dialog when the DialogZoom step can run. Otherwise it shows
		/// the UI and plays the level's start dialog only while startDialogRun in the level data is
		/// false.
		/// </summary>
		private void InitialDialog()
		{
			HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.FIRST_HOUSE_ENTERED.ToString());

			TutorialManager tutorial = Manager.Get<TutorialManager>();
			if (tutorial.CanRunStep(TutorialEnum.DialogZoom))
			{
				inTutorial = true;
				string tutorialDialog = tutorial.GetDialogForCurrentStep();
				if (tutorialDialog.IsNOTNullOrEmpty())
				{
					// The handler clears itself, so the UI is hidden only when the first dialog
					// starts.
					Dialogue.onDialogStarted = () =>
					{
						connector.GetComponent<Animator>().SetTrigger("Hide");
						Dialogue.onDialogStarted = null;
					};
					Dialogue.StartDialogue(tutorialDialog);
				}
				HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.TUTORIAL_DIALOG_STARTED.ToString());
				activeLevel.DisableOutlines();
				MatchStatSender.get.OnEnterNewWorld(Manager.Get<LevelManager>().GetLevelName(0));
			}
			else
			{
				inTutorial = false;
				ShowUi();
				if (!activeLevel.levelData.data.startDialogRun)
				{
					RunDialog(activeLevel.startLevelDialog, () =>
					{
						buyButtons.ShowBuyButtons();
					});
					activeLevel.levelData.data.OnStartDialog();
				}
			}
		}

		/// <summary>
		/// Re-shows the UI, then disables every child except the minigame button, which the
		/// tutorial manager scales.
		/// </summary>
		public void TutorialMinigameButton()
		{
			connector.GetComponent<Animator>().SetTrigger("Show");
			connector.EnableChildren(false);
			connector.minigameBtn.gameObject.SetActive(true);
			Manager.Get<TutorialManager>().ScaleObject(connector.minigameBtn.gameObject, Vector3.one * 0.1f, Vector3.one * 3f);
			HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.SHOW_MINIGAME_BUTTON.ToString());
		}

		public void TutorialSofa()
		{
			ZoomOnSofa("Sofa");
			buyButtons.BuyButtonTrigger(0, "Show");
			HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.ZOOM_ON_SOFA.ToString());
		}

		/// <summary>
		/// Turns the level camera toward the named child, aiming 0.1 units above its pivot, and
		/// narrows the field of view to 22 over 1.05 seconds. Nothing happens if the child is
		/// missing; the starting rotation and field of view are stored for the return animation.
		/// </summary>
		public void ZoomOnSofa(string name)
		{
			Transform sofaTrans = activeLevel.transform.FindChildRecursively(name);
			if (sofaTrans == null)
			{
				return;
			}
			Camera camera = levelThings.levelCamera;
			Vector3 focusSpot = sofaTrans.transform.position + Vector3.up * 0.1f;
			Quaternion lookAt = Quaternion.LookRotation((focusSpot - levelThings.levelCamera.transform.position).normalized);

			oldRotation = camera.transform.rotation;
			oldFov = camera.fieldOfView;

			var newFov = 22f;

			FloatAnimator.CreateNewAnimation(value =>
			{
				camera.transform.rotation = Quaternion.Slerp(oldRotation, lookAt, value);
				camera.fieldOfView = Mathf.Lerp(oldFov, newFov, value);
			}, 0f, 1f, 1.05f, () => { }, true);
		}

		/// <summary>
		/// Animates from wherever the camera is now back to the values saved by ZoomOnSofa, then
		/// shows the first buy button.
		/// </summary>
		public void ReturnZoomFromSofaZoom()
		{
			Camera camera = levelThings.levelCamera;
			Quaternion currentRot = camera.transform.rotation;
			float currentFov = camera.fieldOfView;
			FloatAnimator.CreateNewAnimation(value =>
			{
				camera.transform.rotation = Quaternion.Slerp(currentRot, oldRotation, value);
				camera.fieldOfView = Mathf.Lerp(currentFov, oldFov, value);
			}, 0f, 1f, 1.05f, () => { buyButtons.BuyButtonTrigger(0, "Show"); }, true);
		}

		private void ShowUi()
		{
			connector.AnimateStart();
			// The buy buttons appear half a second after the start animation begins.
			Observable.Timer(TimeSpan.FromMilliseconds(500)).Subscribe(l => { buyButtons.ShowBuyButtons(); });
		}

		/// <summary>
		/// Runs when a pushed state such as a minigame, popup or settings is popped. It refreshes
		/// everything the other state may have changed, rebuilds the live-op icons, and creates a
		/// fresh UnfreezeActions enumerator so queued actions run on the following frames.
		/// </summary>
		public override void UnfreezeState()
		{
			base.UnfreezeState();
			connector.gameObject.SetActive(true);
			connector.AnimateStart();
			UpdateEnergyTimers();
			buyButtons.ShowBuyButtons();
			connector.chestPanel.Init();
			connector.hardIndicator.Init();
			connector.levelText.text = Manager.Get<MinigameManager>().GetLevelNumberToShow().ToString();
			// Any step other than Finish counts as tutorial, which hides the panel's cancel button
			// and suppresses several UI animations.
			inTutorial = Manager.Get<TutorialManager>().GetStep() != TutorialEnum.Finish;
			CreateLiveOpsButtons(liveOpsManager);
			CheckLevelThings();
			UpdateSocialButtons();
			DoUnfreezeActions = UnfreezeActions();
		}

		/// <summary>
		/// Only the key's presence is checked; the stored 1 or 0 is never read back.
		/// </summary>
		bool wasSocialDialogShown
		{
			get { return PlayerPrefs.HasKey("social.dialog.shown"); }
			set { PlayerPrefs.SetInt("social.dialog.shown", value ? 1 : 0); }
		}

		/// <summary>
		/// Shows the social intro dialog outside the tutorial, only if it has not been shown and
		/// social features are active. A full-screen input blocker is created and kept active, and
		/// the social button is disabled. Returns whether the dialog started.
		/// </summary>
		private bool ShowSocialDialog()
		{
			if (!inTutorial && !wasSocialDialogShown && Manager.Get<GameSocialManager>().IsSocialActive())
			{
				if (connector.blockInputInstance != null)
				{
					Destroy(connector.blockInputInstance);
				}

				connector.blockInputInstance = Instantiate(blockInput, connector.transform);
				KeepBlockInputActive();
				connector.socialButton.EnableButton(false);

				Dialogue.StartDialogue("Social");
				wasSocialDialogShown = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The pre-unlocked placeholder and the real social button are toggled independently by the
		/// social manager's two flags.
		/// </summary>
		private void UpdateSocialButtons()
		{
			bool activeButton = Manager.Get<GameSocialManager>().IsSocialActive();
			bool preButton = Manager.Get<GameSocialManager>().IsSocialPreUnlocked();
			connector.fakeSocialButton.gameObject.SetActive(preButton);
			connector.socialButton.gameObject.SetActive(activeButton);
		}

		public override void FreezeState()
		{
			base.FreezeState();
			StopCoroutine(DoUnfreezeActions);
		}

		IEnumerator DoUnfreezeActions;
		/// <summary>
		/// Stepped by UpdateState rather than run with StartCoroutine. The first yield makes the
		/// initial MoveNext do nothing, so the checks happen one frame later. If a claim state or
		/// the social dialog takes over, the enumerator stops and the queue stays filled until the
		/// next unfreeze creates a new one.
		/// </summary>
		IEnumerator UnfreezeActions()
		{
			yield return null;

			if (ShowClaimLiveOp() || ShowSocialDialog())
			{
				yield break;
			}

			// The count is rechecked on each pass, so actions enqueued while draining also run.
			while (onUnfreezeActions.Count > 0)
			{
				onUnfreezeActions.Dequeue()();
			}
		}


		/// <summary>
		/// Sets the terrain flag on the active level's main object, but only when that object has
		/// an Animator.
		/// </summary>
		private void CheckLevelThings()
		{
			GameObject lvlInst = (levelThings.GetActiveLevel() as LevelRepresentation).main;
			if (lvlInst.GetComponent<Animator>() != null)
			{
				lvlInst.GetComponent<Animator>().SetBool("terrain", true);
			}
		}

		/// <summary>
		/// Debug grant of 10000 soft currency, 1000 hard currency and 10 of each booster; only the
		/// coin display is refreshed here.
		/// </summary>
		private void RunDebugAction()
		{
			Manager.Get<CurrencyManager>().AddCurrency(10000);
			Manager.Get<CurrencyManager>().AddHardCurrency(1000);
			Manager.Get<BoosterManager>().AddEachBooster(10);
			connector.coinTextHolder.GetComponent<CurrencyShower>().SetCurrentValue();
		}

		/// <summary>
		/// Plays the finish dialog, or skips straight on when it is empty. It then clears every
		/// furniture item and its outline, hides the buy buttons, drops the dialog callback and
		/// starts the finish animation.
		/// </summary>
		private void FinishLevel()
		{
			RunDialog(activeLevel.finishLevelDialog, () =>
			{
				activeLevel.furnitureList.ForEach((item) =>
				{
					item.EnableOutline(false);
					item.Clear();
				});
				buyButtons.HideButtons();
				Dialogue.onDialogFinish = null;
				StartCoroutine(FinishAnimation());
			});
		}

		/// <summary>
		/// Pans the camera from the start anchor to the stop anchor over count × 0.4 seconds while
		/// items reappear one by one, 0.4 seconds apart; with 5 items the pan lasts 2 seconds.
		/// Items missing from placedItems get index 0. After 0.5 more seconds the completed banner
		/// shows for 2 seconds, then the level chooser opens at the next index, or at the same
		/// index for events.
		/// </summary>
		private IEnumerator FinishAnimation()
		{
			LevelRepresentation currentLevel = activeLevel;
			levelThings.cameraController.ActivateMotor(levelThings.cameraController.GetMotor("Standard"));
			float timeBetween = 0.4f;
			// The gameplay UI stays hidden for the whole sequence; ToLevelChange replaces the
			// state at the end.
			connector.gameObject.SetActive(false);
			FloatAnimator.CreateNewAnimation((float v) =>
			{
				levelThings.levelCamera.transform.position = Vector3.Lerp(currentLevel.finalAnimationAnchorStart.transform.position, currentLevel.finalAnimationAnchorStop.transform.position, v);
				levelThings.levelCamera.transform.rotation = Quaternion.Lerp(currentLevel.finalAnimationAnchorStart.transform.rotation, currentLevel.finalAnimationAnchorStop.transform.rotation, v);
			}, 0f, 1f, currentLevel.furnitureList.Count * timeBetween, () => { }, true);
			Dictionary<string, int> placedItems = currentLevel.levelData.data.placedItems;
			var sortedFurnitureList = GetSortedFurnitureList(currentLevel);
			foreach (var item in sortedFurnitureList)
			{
				yield return new WaitForSeconds(timeBetween);
				item.SetItem(placedItems.ContainsKey(item.name) ? placedItems[item.name] : 0, true);
				CreateBoughtParticles(item);
			}
			yield return new WaitForSeconds(0.5f);
			connector.levelCompleted.SetActive(true);
			connector.levelCompleted.GetComponent<MultipleText>()
				.text = Manager.Get<TranslationsManager>().GetText("level.completed", "LEVEL COMPLETED");
			// The banner is moved out of the connector, which is inactive at this point, so that
			// it can be seen.
			connector.levelCompleted.transform.parent = connector.transform.parent;
			yield return new WaitForSeconds(2f);
			DestroyUtil.DestroyIfNotNull(connector.levelCompleted);
			ToLevelChange(new LevelChooserStart(levelThings.currentIndex, levelThings.currentIndex + (isEvent ? 0 : 1)));  
		}

		/// <summary>
		/// Casts each entry to FurnitureList and orders by world x, so the reveal runs from lowest
		/// to highest x.
		/// </summary>
		List<FurnitureList> GetSortedFurnitureList(LevelRepresentation currentLevel)
		{
			List<PlacablesList> origin = currentLevel.furnitureList;
			List<FurnitureList> list = new List<FurnitureList>();
			foreach (var item in origin)
			{
				list.Add(item as FurnitureList);
			}

			return list.OrderBy(item => item.transform.position.x).ToList();
		}

		/// <summary>
		/// Starts the AI supervisor test for the shown level number, then launches through the AI
		/// branch, which skips the energy check and the booster popup.
		/// </summary>
		void RunAIAction()
		{
			MonoBehaviourSingleton<AISupervisor>.get.InitTest(Manager.Get<MinigameManager>().GetLevelNumberToShow());
			TryToStartMinigame(true);
		}

		/// <summary>
		/// Lets the level run its leave logic before the state machine replaces this state rather
		/// than pushing over it.
		/// </summary>
		public void ToLevelChange(LevelChooserStart param = null)
		{
			activeLevel.AtLevelLeave();
			Manager.Get<StateMachineManager>().SetState<LevelChooser>(param);
		}

		/// <summary>
		/// AI runs push the minigame at once with the shown level number and no boosters. Player
		/// runs first show a random-hint loading overlay and push the minigame from its second
		/// callback. That push passes the enabled boosters for the design's number and the passive
		/// boosters picked earlier.
		/// </summary>
		public void StartMinigame(bool ai)
		{
			LevelDesign design = Manager.Get<MinigameManager>().GetDesign();
			
			if (ai)
			{
				Manager.Get<StateMachineManager>().PushState<Minigame>(
					new MinigameStartParam(
						Manager.Get<MinigameManager>().GetLevelNumberToShow(), true,
						null, null,
						OnMinigameWon,
						design,
						OnSuccess,
						null,
						null,
						GetMinigameType()
						));
			}
			else
			{
				Manager.Get<OverlayManager>().ShowHintLoadingOverlayContent(
					HintLoadingOverlayContent.RandomHint(
						() => { },
						() =>
						{
							Manager.Get<StateMachineManager>().PushState<Minigame>(
								new MinigameStartParam(
									0, false, 
									Manager.Get<BoosterManager>().GetEnabledBoosters(design.number),
									selectedPassiveBoosters, 
									OnMinigameWon, 
									design, 
									OnSuccess, null, null,
									GetMinigameType()));
						}, 2f));
			}
		}

		/// <summary>
		/// Called with the minigame result. The effects are queued rather than run, because this
		/// state is frozen under the minigame; they play when UnfreezeActions drains the queue.
		/// Level progress and energy are applied immediately.
		/// </summary>
		void OnSuccess(MinigameReturnData data)
		{
			onUnfreezeActions.Enqueue(() => {
				RunFx(data.softCurrency, data.hardCurrency);
			});
			foreach (var liveOpShower in data.liveOpsShowers)
			{
				// Only live ops that have an icon on this screen get a fly-to effect. The live op
				// is looked up now but the effect runs later; CreateLiveOpsButtons runs before the
				// queue is drained and destroys the old icons, so the icon is looked up again then.
				var iconGathering = liveOpIcons.FirstOrDefault(icon => icon.type == liveOpShower.Key);
				if (iconGathering)
				{
					var liveOp = liveOpsManager.LiveOpWithRequirement(iconGathering.type);
					onUnfreezeActions.Enqueue(() =>
					{
						iconGathering = liveOpIcons.FirstOrDefault(icon => icon.type == liveOp.type);
						if (iconGathering)
							connector.ActivateGenericFx(
								liveOpsManager.GetSpriteResource(liveOp.representationPath),
								connector.genericFxParent.transform.position,
								iconGathering.transform.position, () => { TriggerLiveOpAnimation(liveOp.type, "collect"); });
					});
				}
			}

			Manager.Get<MinigameManager>().OnSuccess();
			Manager.Get<EnergyManager>().AddEnergy();
		}

		/// <summary>
		/// Fires the trigger on every icon of that type, in case several share it.
		/// </summary>
		private void TriggerLiveOpAnimation(string liveOpType, string trigger)
		{
			foreach (var icon in liveOpIcons)
			{
				if (icon.type == liveOpType)
				{
					icon.GetComponent<Animator>().SetTrigger(trigger);
				}
			}
		}

		public void OnMinigameWon(bool runCoinFx, bool runDiamondFx)
		{
			RunFx(runCoinFx, runDiamondFx);
		}

		public void GameEndScreen()
		{
			Manager.Get<StateMachineManager>().PushState<EndGame>();
		}

		/// <summary>
		/// Entry point for every minigame launch. A null design pushes the end screen. Player
		/// launches need positive energy. With none, the out-of-energy content is shown, and a
		/// successful top-up adds energy and continues to the booster window.
		/// </summary>
		public void TryToStartMinigame(bool ai)
		{
			if (Manager.Get<MinigameManager>().GetDesign() == null)
			{
				GameEndScreen();
				return;
			}
			if (ai)
			{
				StartMinigame(true);
				return;
			}
			if (Manager.Get<EnergyManager>().currentEnergy.Value > 0)
			{
				TryToShowBoosterWindow();
			}
			else
			{
				Manager.Get<ContentManager>().ShowOutOfEnergy(OnAddEnergySuccess);
			}
		}

		private void OnAddEnergySuccess()
		{
			Manager.Get<EnergyManager>().AddEnergy();
			TryToShowBoosterWindow();
		}

		/// <summary>
		/// Creates the dev buttons once developer mode is on; once devButtonInstance is set, they
		/// are not created again.
		/// </summary>
		void Update()
		{
			if (MonoBehaviourSingleton<DeveloperModeBehaviour>.get.isDeveloper && devButtonInstance == null && connector != null)
			{
				CreateDevButtons();
			}
		}

		/// <summary>
		/// Besides keeping the buy buttons positioned, this advances the unfreeze enumerator one
		/// step per frame; after it has finished, MoveNext just returns false.
		/// </summary>
		public override void UpdateState()
		{
			base.UpdateState();
			buyButtons.UpdateBuyButtonPosition();
			DoUnfreezeActions.MoveNext();
		}

		/// <summary>
		/// The order of the actions array decides which dev button runs which action: AI run, debug
		/// grant, dev settings, UtilScript.ClearThings, fly effects for every active live op, and a
		/// forced claim of the first active live op, or an icon rebuild when there is none.
		/// </summary>
		void CreateDevButtons()
		{
			if (connector == null || devButtonPrefab == null)
			{
				return;
			}
			connector.devButtonsParent.SetActive(true);
			devButtonInstance = Instantiate(devButtonPrefab, connector.devButtonsParent.transform);
			devButtonInstance.GetComponent<DevButtons>().Init(new Action[] { RunAIAction, RunDebugAction, () => Manager.Get<StateMachineManager>().PushState<DevSettings>(),
				() => { UtilScript.ClearThings(); }, () => { 
					LiveOp[] liveOps = liveOpsManager.GetActiveLiveOps();
					for (var index = 0; index < liveOps.Length; index++)
					{
						var liveOp = liveOps[index];
						var icon = liveOpIcons.FirstOrDefault(lio => lio.type == liveOp.type);
						connector.ActivateGenericFx(
							liveOpsManager.GetSpriteResource(liveOp.representationPath),
							connector.genericFxParent.transform.position,
							icon.gameObject.transform.position,
							() => { TriggerLiveOpAnimation(liveOp.type, "collect"); });
					}
				}, () =>
				{
					LiveOp liveOp = liveOpsManager.GetActiveLiveOps().FirstOrDefault();
					if (liveOp != null)
					{
						Manager.Get<StateMachineManager>().PushState<LiveOpClaimRewardState>(new LiveOpClaimRewardStartParameter()
						{
							force = true,
							liveOp = liveOp,
							onAnimationFinish = (b) => { },
							onClaim = () => {  }
						});
					} else
					{
						CreateLiveOpsButtons(liveOpsManager);
					}
				}
			});
		}

		/// <summary>
		/// moved, lastTouch and clickTime track a background press, and a release counts as a tap
		/// only within 0.3 seconds of the press.
		/// </summary>
		bool moved;
		Vector2 lastTouch;

		float clickTime;
		public void OnStartClickBackground()
		{
			clickTime = Time.time;
			lastTouch = InputInfo.ConstructInputInfo().inScreenPos;
		}

		/// <summary>
		/// If moved is set, the slight camera offset is undone first. A release with no recorded
		/// press (clickTime 0) or more than 0.3 seconds after it is ignored. Otherwise a ray from
		/// the pointer picks the first collider hit; a press at 4.0 s and release at 4.2 s
		/// raycasts, a release at 4.4 s does not.
		/// </summary>
		public void OnClickAtBackground()
		{
			if (moved)
			{
				cameraSlightMove.ReturnToRotation();
			}
			if (clickTime == 0)
			{
				return;
			}
			if (Time.time - clickTime > 0.3f)
			{
				return;
			}
			Ray ray = GetRayFromCamera();
			Debug.DrawRay(levelThings.levelCamera.transform.position, ray.direction * 1000, Color.red, 10);
			if (Physics.Raycast(ray, out RaycastHit hit))
			{
				OnItemClicked(hit.collider.gameObject);
			}
		}

		/// <summary>
		/// Only colliders carrying a FurnitureList open the panel. A panel must not already be
		/// open, and the level must allow clicking or changing that category. The same path as a
		/// buy button is used, with no button.
		/// </summary>
		private void OnItemClicked(GameObject item)
		{
			FurnitureList furnitureList = item.GetComponent<FurnitureList>();
			if (furnitureList == null || IsPanelActive())
			{
				return;
			}
			if (activeLevel.CanBeClicked(furnitureList.name) || activeLevel.CanChangeCategory(furnitureList.name))
			{
				OnBuyButtonPress(furnitureList, null, false);
				AudioAssistant.Shot("ClickButton");
			}
		}

		/// <summary>
		/// Projects the pointer onto the near clip plane in world space and aims from the camera
		/// through that point.
		/// </summary>
		Ray GetRayFromCamera()
		{
			InputInfo.CurrentInputInfo input = InputInfo.ConstructInputInfo();
			Vector3 screen = levelThings.levelCamera.ScreenToWorldPoint(input.position.WithZ(levelThings.levelCamera.nearClipPlane));
			return new Ray(levelThings.levelCamera.transform.position, (screen - levelThings.levelCamera.transform.position).normalized);
		}

		/// <summary>
		/// During the ShowWall tutorial step, any press shows the no-money feedback instead of the
		/// panel. Otherwise the buy buttons are made non-interactable and hidden before the panel
		/// opens.
		/// </summary>
		private void OnBuyButtonPress(PlacablesList furnitureList, BuyItemButton btn, bool wasButtonSource)
		{
			
			if(Manager.Get<TutorialManager>().GetStep() == TutorialEnum.ShowWall)
			{
				TutorialShowNoMoney();
				return;
			}
			buyButtons.InteractableBuyButtons(false);
			StartCoroutine(buyButtons.BuyButtonsTrigger("Hide", 0.05f));
			InitItemPanel(furnitureList);
		}

		/// <summary>
		/// After 500 ms the tutorial advances a step and the first buy button is hidden.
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

		/// <summary>
		/// Remove categories share one translated label. Others use the key levelName.listName and
		/// fall back to the raw list name, so Kitchen.Sofa falls back to Sofa.
		/// </summary>
		private string GetNameOfFurniture(PlacablesList furnitureList, string levelName)
		{
			return furnitureList.furnitureCategory == FurnitureCategory.Remove ? 
				Manager.Get<TranslationsManager>().GetText("gameplay.tothrowaway", "To Remove") : 
				Manager.Get<TranslationsManager>().GetText($"{levelName}.{furnitureList.name}", furnitureList.name);
		}

		private int GetItemCost(PlacablesList furnitureList)
		{
			var currentLevelName = activeLevel.name;
			var levelPlacableName = furnitureList.name;
			return Manager.Get<ModelManager>().items.GetCostOfItem(currentLevelName, levelPlacableName);
		}

		/// <summary>
		/// The memento is taken before the panel previews anything, so cancelling restores the list
		/// as it was. When nothing is placed yet (activeIndex below 0) and the category is not
		/// Remove, item 0 is previewed and colour 0 selected; otherwise the panel highlights the
		/// current index. The cancel button is hidden during the tutorial.
		/// </summary>
		private void InitItemPanel(PlacablesList furnitureList)
		{	
			string currentLevelName = activeLevel.name;
			string levelPlacableName = furnitureList.name;
			int itemCost = GetItemCost(furnitureList);

			string nameOfFurniture = GetNameOfFurniture(furnitureList, currentLevelName);

			itemPanelState = furnitureList.CreateMemento();
			connector.itemPanel.transform.parent.gameObject.SetActive(true);
			connector.itemPanel.Init(OnCancelItemPanel, OnOkItemPanel, OnFurnitureItemClicked, furnitureList, itemCost,
				currentLevelName, activeLevel.levelData.data.WasCategoryBought(GetActiveCategory()));
			connector.ShowItemPanel();
			connector.itemPanel.cancelButton.gameObject.SetActive(!inTutorial);
			if ((itemPanelState as FurnitureList.FurnitureMemento).activeIndex < 0 && furnitureList.furnitureCategory != FurnitureCategory.Remove)
			{
				OnFurnitureItemClicked(furnitureList, 0);
				connector.itemPanel.SetColor(0);
				return;
			}
			connector.itemPanel.SetColor((itemPanelState as FurnitureList.FurnitureMemento).activeIndex);
		}

		private bool IsPanelActive()
		{
			return itemPanelState != null;
		}

		/// <summary>
		/// Hides the panel even when none is open. It then restores the previewed list from its
		/// snapshot, clears the open flag, and re-applies every active furniture extension with
		/// false.
		/// </summary>
		private void OnCancelItemPanel()
		{
			HidePanelActions();
			if (itemPanelState == null)
			{
				return;
			}
			itemPanelState.Restore();
			itemPanelState = null;
			FurnitureExtension.activeExtensions.ForEach((extension) => { extension.Apply(false); });
		}

		/// <summary>
		/// The buy categories are rebuilt because a purchase can change which ones are offered; the
		/// buttons reappear only outside the tutorial.
		/// </summary>
		private void HidePanelActions()
		{
			HideItemPanel(!inTutorial);
			buyButtons.CreateBuyCategories(activeLevel.GetCategoriesToBuy());
			if (!inTutorial)
			{
				buyButtons.ShowBuyButtons();
			}
		}

		/// <summary>
		/// Passing false leaves the main UI hidden, as in the tutorial. Item renders are disabled
		/// in either case.
		/// </summary>
		public void HideItemPanel(bool showUI = true)
		{
			connector.itemPanel.gameObject.GetComponent<Animator>().SetTrigger("Hide");
			if (showUI)
			{
				connector.AnimateStart();
			}
			MonoBehaviourSingleton<ItemsRender>.get.DisableAll();
		}

		/// <summary>
		/// Counts one FurniturePlaced goal, then plays a fly effect only if both a matching live op
		/// and its icon exist.
		/// </summary>
		void LiveOpsFurniture()
		{
			Manager.Get<LiveOpsManager>().AddGoal("FurniturePlaced", 1);
			var liveOp = liveOpsManager.LiveOpWithRequirement("FurniturePlaced");
			var icon = liveOpIcons.FirstOrDefault(lio => lio.type == "FurniturePlaced");
			if (liveOp != null && icon)
			{
				connector.ActivateGenericFx(
					liveOpsManager.GetSpriteResource(liveOp.representationPath),
					connector.genericFxParent.transform.position,
					icon.gameObject.transform.position,
					() => { TriggerLiveOpAnimation(liveOp.type, "collect"); });
			}
		}

		void OnPanelButtonClick()
		{
		}

		/// <summary>
		/// Tries a paid purchase first. If that fails but the category was already bought, the
		/// choice is swapped for free; otherwise the panel is cancelled and the preview restored.
		/// The tutorial step advances in all three cases.
		/// </summary>
		private void OnOkItemPanel(int i)
		{
			if (TryToBuyItem(i))
			{
				LiveOpsFurniture();
			} else if (activeLevel.levelData.data.WasCategoryBought(GetActiveCategory()))
			{
				ChangeItem(i);
			}
			else
			{
				OnCancelItemPanel();
			}
			somethingWasBought = true;
			Manager.Get<TutorialManager>().StepProgress();
			if (inTutorial)
			{
				HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.ITEM_BOUGHT.ToString());
			}
		}

		/// <summary>
		/// The stats key is level.list.index, for example Kitchen.Sofa.2, sent with cost 0. The key
		/// is built before itemPanelState is cleared because GetActiveList depends on it.
		/// </summary>
		private void ChangeItem(int i)
		{
			var levelName = activeLevel.levelData.name;
			var unique = $"{levelName}.{GetActiveList().name}.{i}";
			activeLevel.levelData.data.PlaceObject(GetActiveCategory(), i);
			HidePanelActions();
			itemPanelState = null;
			MatchStatSender.get.OnFurniturePlaced(levelName, unique, 0);
		}
		
		/// <summary>
		/// BuyCategory receives the cost, and when it returns false nothing else here changes. On
		/// success, every use of GetActiveList comes before itemPanelState is set to null, since it
		/// returns null afterwards.
		/// </summary>
		private bool TryToBuyItem(int i)
		{
			var cost = GetItemCost(GetActiveList());
			if (activeLevel.levelData.data.BuyCategory(GetActiveCategory(), cost))
			{
				var levelName = activeLevel.levelData.name;
				var unique = $"{levelName}.{GetActiveList().name}.{i}";
				OnBoughtActions(GetActiveList());
				ResolvePlacingObject(i);
				connector.coinTextHolder.GetComponent<CurrencyShower>().SetCurrentValue();
				HidePanelActions();
				itemPanelState = null;
				MatchStatSender.get.OnFurniturePlaced(levelName, unique, cost);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Normal categories record the chosen index. Remove categories always record index 0 and
		/// show item 0, whatever index was chosen.
		/// </summary>
		private void ResolvePlacingObject(int placedItem)
		{
			if (GetActiveList().furnitureCategory != FurnitureCategory.Remove)
			{
				activeLevel.levelData.data.PlaceObject(GetActiveCategory(), placedItem);
				return;
			}
			activeLevel.levelData.data.PlaceObject(GetActiveCategory(), 0);
			GetActiveList().SetItem(0, false);
		}

		/// <summary>
		/// The dialog starts 0.3 seconds after the purchase, and the timer is bound to this
		/// component. Only when dialogues are enabled does the chain continue to the live-op claim
		/// and then to CheckLevelFinish.
		/// </summary>
		private void OnBoughtActions(FurnitureList boughtItem)
		{
			Debug.LogFormat("Bought category: {0}", boughtItem.name);
			CreateBoughtParticles(boughtItem);
			AudioAssistant.Shot("Furniture");
			Observable.Timer(TimeSpan.FromSeconds(0.30f)).Subscribe(l =>
			{
				if (enableDialogues)
				{
					RunDialog(boughtItem.dialogKey, () =>
					{
						ShowClaimLiveOp(CheckLevelFinish);
					});
				}
			}).AddTo(this);
		}

		/// <summary>
		/// If the particle manager returns an object, it is attached to the item at local origin
		/// with unit scale and destroyed after 3 seconds.
		/// </summary>
		private void CreateBoughtParticles(FurnitureList boughtItem)
		{
			GameObject particles = Manager.Get<ParticleManager>().GetParticles(boughtItem.onBuyParticleName);
			if (particles != null)
			{
				particles.transform.SetParent(boughtItem.transform);
				particles.transform.localPosition = Vector3.zero;
				particles.transform.localScale = Vector3.one;
				Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(l =>
				{
					DestroyUtil.DestroyIfNotNull(particles);
				}).AddTo(particles);
			}
		}

		/// <summary>
		/// An empty key runs the callback at once and leaves the UI untouched. Otherwise the UI is
		/// hidden and the single shared Dialogue.onDialogFinish callback is replaced; it restores
		/// the UI and calls back only if the connector still exists.
		/// </summary>
		private void RunDialog(string dialog, Action onDialogFinish)
		{
			if (string.IsNullOrEmpty(dialog))
			{
				onDialogFinish();
				return;
			}
			connector.gameObject.SetActive(false);
			Dialogue.onDialogFinish = () =>
			{
				if (connector != null)
				{
					connector.gameObject.SetActive(true);
					onDialogFinish();
					connector.AnimateStart();
				}
			};
			Dialogue.StartDialogue(dialog);
		}

		/// <summary>
		/// A level already marked finished is ignored. The level completes when every entry in
		/// furnitureList was bought. The first unbought category stops the scan, and the UI
		/// reappears unless the tutorial is running.
		/// </summary>
		private void CheckLevelFinish()
		{
			LevelRuntimeData levelData = activeLevel.levelData.data;
			if (levelData.isFinished)
			{
				return;
			}
			bool allBought = true;
			foreach (PlacablesList item in activeLevel.furnitureList)
			{
				if (!levelData.WasCategoryBought(item.name))
				{
					allBought = false;
					break;
				}
			}
			if (allBought)
			{
				OnLevelFinished();
			}
			else if (!this.inTutorial)
			{
				connector.AnimateStart();
			}
		}

		/// <summary>
		/// The finished flag is set before the animation, so any later CheckLevelFinish returns
		/// early.
		/// </summary>
		private void OnLevelFinished()
		{
			activeLevel.levelData.data.isFinished = true;
			if (!isEvent)
			{
				Manager.Get<LevelManager>().UnlockNextLevel();
			}
			FinishLevel();
		}

		/// <summary>
		/// Returns null when no panel is open.
		/// </summary>
		FurnitureList GetActiveList()
		{
			if (((itemPanelState as FurnitureList.FurnitureMemento) != null))
				return (itemPanelState as FurnitureList.FurnitureMemento).origin;
			return null;
		}
		
		/// <summary>
		/// Returns an empty string when no panel is open; the category key is the list's name.
		/// </summary>
		string GetActiveCategory()
		{
			string currentCategory = "";

			if (((itemPanelState as FurnitureList.FurnitureMemento) != null))
				currentCategory = (itemPanelState as FurnitureList.FurnitureMemento).origin.name;

			return currentCategory;
		}

		private string GetCategoryConnectedDialog()
		{
			return activeLevel.GetDialogForCategory(GetActiveCategory());
		}

		/// <summary>
		/// Previews item i on the list and re-applies active extensions with false; the memento
		/// still allows cancel to undo the preview.
		/// </summary>
		private void OnFurnitureItemClicked(PlacablesList itemList, int i)
		{
			itemList.SetItem(i, true);
			FurnitureExtension.activeExtensions.ForEach((extension) => { extension.Apply(false); });
		}
		/// <summary>
		/// Any existing blocker is destroyed first, and a new one is created and kept active only
		/// when highlighting is enabled.
		/// </summary>
		public void HighlightSocialButton(bool enabled, Action onButtonClicked)
		{
			if (connector.blockInputInstance != null)
			{
				Destroy(connector.blockInputInstance);
			}

			if (enabled)
			{
				connector.blockInputInstance = Instantiate(blockInput, connector.transform);
				KeepBlockInputActive();
			}
			connector.socialButton.HighlightEnabled(enabled, onButtonClicked);
		}

		IDisposable input;
		/// <summary>
		/// Re-activates the blocker on every LateUpdate. Once the blocker or the connector is gone,
		/// the subscription disposes itself; the field holds the most recent subscription.
		/// </summary>
		void KeepBlockInputActive()
		{
			input = Observable.EveryLateUpdate().Subscribe(l =>
			{
				if (connector != null && connector.blockInputInstance != null)
				{
					connector.blockInputInstance.SetActive(true);
				}
				else
				{
					input.Dispose();
				}
			}).AddTo(this);
		}

		public GameObject blockInput;
	}
}
