/*
 * The loading state that gives consent, waits for the match-3 content to load, and then leaves for
 * the first menu. Each frame UpdateState gives consent and calls TryToGoToTitle, which starts the
 * game once StartGameCheck reports the content loaded. The policy-popup path gives consent through
 * OnRodoAccepted and then polls StartGameCheck in a coroutine. The gameStarted flag makes the game
 * start only once even when both paths reach StartGame.
 */
using Common;
using Common.Managers;
using Common.Managers.States;
using Common.Utility;
using GameCore;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace States
{
	public class InitialLoading : HomeDesignState<InitialLoadingConnector>
	{
		/// <summary>
		/// Set by the first StartGame call; later calls return at once.
		/// </summary>
		private bool gameStarted = false;
		private bool wasConsentSpecifiedSet;

		public void StartGame()
		{
			if (gameStarted)
			{
				return;
			}

			gameStarted = true;

			// Multi-touch is turned off before the first menu state is entered.
			Input.multiTouchEnabled = false;

			// Canvas rooms are picked on the room chooser.
			if (Manager.Get<LevelManager>().GetLevel(0).GetPrefab().GetComponent<LevelRepBase>() is LevelRepresentationCanvas)
			{
				Manager.Get<StateMachineManager>().SetState<RoomChooser>();
				return;
			}

			// A LevelChooser started with -1 for both indices.
			Manager.Get<StateMachineManager>().SetState<LevelChooser>(new LevelChooserStart(-1, -1));
		}

		private Sprite logoBlackResource;
		public Sprite logoBlack;
		/// <summary>
		/// A real-time mark that TryToGoToTitle must pass. StartState sets it to the current time,
		/// and SpecifyConsent sets it again.
		/// </summary>
		private float endTime = 0.0f;

		protected bool hasBackground { get { return false; } }

		protected bool canShowBanner { get { return true; } }

		protected bool ShowsBanner { get { return true; } }

		private bool wasRodoShown { get { return true; } }

		public override void StartState(StartParameter parameter)
		{
			base.StartState(parameter);
			endTime = Time.realtimeSinceStartup;

			connector.Init();
		}

		public override void FinishState()
		{
			logoBlackResource = null;
			Resources.UnloadAsset(logoBlackResource);

			base.FinishState();
		}

		public override void UpdateState()
		{
			base.UpdateState();

			// wasRodoShown always returns true, so the policy counts as accepted: consent is given
			// once, then each frame only TryToGoToTitle runs and the policy branches below are
			// never reached.
			if (wasRodoShown)
			{
				SpecifyConsent(true);
				TryToGoToTitle();
			}
			else if (!Manager.Get<AbstractModelManager>().ModelCheck())
			{
				Manager.Get<AbstractModelManager>().CheckModelDownloadError((n) => ShowRodoPolicy());
			}
			else if(Manager.Get<ModelManager>().policyPopupSettings.GetEnabled())
			{
				ShowRodoPolicy();
			}
			else
				TryToGoToTitle();
		}

		/// <summary>
		/// Does nothing unless the state machine has a PolicyPopupState registered. Otherwise it
		/// pushes the single default policy entry with OnRodoAccepted as the accept callback.
		/// </summary>
		void ShowRodoPolicy()
		{
			if (Manager.Get<StateMachineManager>().ContainsState(typeof(PolicyPopupState)))
			{
				Queue<PolicyPopupData> popupDataQueue = GetDefaultRodoData();

				Manager.Get<StateMachineManager>().PushState<PolicyPopupState>(new PolicyPopupStateStartParameter(popupDataQueue, OnRodoAccepted));

				HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.RODO_SHOWN.ToString());
			}
		}

		void TryToGoToTitle()
		{
			bool test = false;

			// The two check helpers return fixed values, so with the last check true this
			// condition holds every frame. Only StartGameCheck then decides when the game starts.
			if ((Time.realtimeSinceStartup > endTime && FacebookCheck() != "not-logged-in") || test || HeyzapAdsCheck())
			{
				if (StartGameCheck())
					StartGame();
			}
		}

		/// <summary>
		/// Asks UtilScript to load match-3 while the content is not yet loaded, and reports the
		/// flag afterwards. Because it runs every frame until it succeeds, a load that is still
		/// running is retried on the next call.
		/// </summary>
		public bool StartGameCheck()
		{
			if (!UtilScript.match3Loaded)
				UtilScript.TryToLoadMatch3();

			return UtilScript.match3Loaded;
		}

		#region Policies

		/// <summary>
		/// Runs only once. Every manager in the container is told the consent result, and the
		/// timing mark is moved to now.
		/// </summary>
		private void SpecifyConsent(bool consent)
		{
			if (wasConsentSpecifiedSet)
				return;

			wasConsentSpecifiedSet = true;

			SpecifyConsentInManagers(consent);
			endTime = UnityEngine.Time.realtimeSinceStartup;

			Debug.Log("Consent specified");
		}

		private void SpecifyConsentInManagers(bool consentAquired)
		{
			foreach (var manager in MonoBehaviourSingleton<ManagersContainer>.get.GetManagers())
			{
				manager.OnConsentSpecified(consentAquired);
			}
		}

		private const string defaultRodoKey = "hasShownDefaultRodo";
		private const string defaultRodoMessage = "Dear Player!\n\nDue to the changes in personal data protection regulations you need to accept the updated terms of service and Personal Data Administrator information to play this game.";

		/// <summary>
		/// Shows the popup only while the stored key is still 0, that is, before OnRodoAccepted has
		/// set it to 1. Returns whether a popup was pushed.
		/// </summary>
		private bool TryShowRodoPolicy(bool fromOffline = false)
		{
			if (fromOffline || Manager.Get<ModelManager>().policyPopupSettings.GetEnabled())
			{
				if (PlayerPrefs.GetInt(defaultRodoKey, 0) == 0 && Manager.Get<StateMachineManager>().ContainsState(typeof(PolicyPopupState)))
				{
					Queue<PolicyPopupData> popupDataQueue = GetDefaultRodoData();

					Manager.Get<StateMachineManager>().PushState<PolicyPopupState>(new PolicyPopupStateStartParameter(popupDataQueue, OnRodoAccepted));

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Records consent and the shown flag and saves the key so the default popup is not offered
		/// again. It then polls until match-3 is loaded and starts the game; the gameStarted guard
		/// stops a second start.
		/// </summary>
		public void OnRodoAccepted()
		{
			SpecifyConsent(true);

			if (Manager.Contains<AbstractModelManager>())
			{
				StartCoroutine(Manager.Get<AbstractModelManager>().AssumeModelDownloaded(0f));
			}

			StartingPolicyShowState.wasInitialPolicyShown = true;

			PlayerPrefs.SetInt(defaultRodoKey, 1);

			HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.RODO_OK.ToString());

			StartCoroutine(CheckGameStart());
		}

		/// <summary>
		/// Waits one frame end between checks, so the load attempt in StartGameCheck is repeated
		/// each frame until it succeeds.
		/// </summary>
		private IEnumerator CheckGameStart()
		{
			while (!StartGameCheck())
				yield return new WaitForEndOfFrame();

			StartGame();
		}

		Queue<PolicyPopupData> GetDefaultRodoData()
		{
			Queue<PolicyPopupData> popupDataQueue = new Queue<PolicyPopupData>();

			popupDataQueue.Enqueue(new PolicyPopupData()
			{
				popupId = 0,
				showCheckbox = false,
				url = ConstructRodoFullPolicyURL(),
				messageKey = "policy.popup.message.rodo.short",
				defaultText = defaultRodoMessage,
				context = "RodoPolicy"
			});

			return popupDataQueue;
		}

		/// <summary>
		/// Only the game name is URL-escaped; the bundle identifier is appended as it is.
		/// </summary>
		private string ConstructRodoFullPolicyURL()
		{
			return "http://projectx-mobile.apps.policy-host.example/policy/policyOneStep?gamename=" + WWW.EscapeURL(Manager.Get<ConnectionInfoManager>().gameName) + "&packageid=" + VersionDependend.applicationBundleIdentifier + "&platform=android";
		}

		#endregion

		private void GoToError(Action onClick)
		{
		}

		private bool HeyzapAdsCheck()
		{
			return true;
		}

		private string FacebookCheck()
		{
			return "sample-user";
		}
	}
}
