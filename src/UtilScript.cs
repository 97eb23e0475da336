/*
 * A singleton that turns mouse and touch releases into the touchRealase stream, relays state names
 * through stateChange, and in Start enters InitialLoading and sets up logging and cameras. Static
 * helpers load the Match3 scene additively once, stop and then destroy particle effects, and set
 * up in-app purchases. Once a validity check runs, it keeps rescheduling itself, and
 * TryToInitChest retries until its data is ready. Static flags carry this state across calls.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using Common.Behaviours;
using Common.Managers;
using Common.Managers.IAP;
using Common.Utils;
using States;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UniRx;

public class UtilScript : MonoBehaviourSingleton<UtilScript>
{
	/// <summary>
	/// Emits true on each frame with a mouse or touch release; onTouchRealase exposes it without
	/// OnNext.
	/// </summary>
	public UniRx.Subject<bool> touchRealase = new UniRx.Subject<bool>();
	public IObservable<bool> onTouchRealase { get { return touchRealase.AsObservable(); } }

	public void TouchReleaseEvent()
	{
		touchRealase.OnNext(true);
	}

	public UniRx.Subject<string> stateChange = new UniRx.Subject<string>();
	public IObservable<string> onStateChange { get { return stateChange.AsObservable(); } }

	const string SAVED_STATE_NAME = "SAVED_STATE_NAME";
	/// <summary>
	/// Kept in PlayerPrefs so it survives restarts; reads as empty when never set.
	/// </summary>
	string _state
	{
		get{return PlayerPrefs.GetString(SAVED_STATE_NAME,"");}
		set{PlayerPrefs.SetString(SAVED_STATE_NAME,value);}
	}

	public bool showScoreText;

	public void RiseStateChangeEvent(string stateName)
	{
		stateChange.OnNext(stateName);
	}

	private void Awake() {
		Debug.LogError("changing culture");
		// Invariant culture makes number formatting and parsing on this thread ignore the device
		// locale.
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
	}

	// Use this for initialization
	void Start()
	{
		Manager.Get<StateMachineManager>().SetState<InitialLoading>();	

		Shader.WarmupAllShaders();

		// Logs only in debug builds or the editor, until developer mode turns logging on.
		Debug.unityLogger.logEnabled = Debug.isDebugBuild || Application.isEditor;
		DeveloperModeBehaviour.get.AddOnActivatedCallback(
			delegate () {
				MatchStatSender.get.DevModeActivated();
				Debug.unityLogger.logEnabled = true;
				Debug.LogError("you are developer harry");
				Debug.LogError("I'm a what? *looks astonished*");
			}
		);

		ChangeSkybox();
	}

	/// <summary>
	/// The UI camera clears nothing, so it draws over what is already in the frame.
	/// </summary>
	private void ChangeSkybox() {
		Camera cam = CameraCache.GetTaggedCamera("RoomCamera");
		cam.gameObject.SetActive(false);

		Camera uiCam = CameraCache.GetTaggedCamera("UICamera");
		uiCam.clearFlags = CameraClearFlags.Nothing;
	}

	// Update is called once per frame
	void Update()
	{
		TouchReleaseCheck();
	}

	public void OnChangeState(string data)
	{
		if (!string.IsNullOrEmpty(data))
		{
			RiseStateChangeEvent(data);
		}
	}

	public static bool match3Loaded = false;

	private static bool loadingMatch3Started = false;
	public static void TryToLoadMatch3()
	{
		bool load = ShouldLoadMatch3();

		// Match3 is already open, so it is marked loaded at once.
		if (!load)
		{
			match3Loaded = true;
			return;
		}

		// Calls made while the asynchronous load runs return here, so the load is requested at
		// most once.
		if (loadingMatch3Started)
		{
			return;
		}

		if (load)
		{
			loadingMatch3Started = true;

			SceneManager.LoadSceneAsync("Match3", LoadSceneMode.Additive).AsObservable().Subscribe(f => {
				match3Loaded = true;
			});
		}
	}

	public static bool ShouldLoadMatch3()
	{
		bool load = true;
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene scene = SceneManager.GetSceneAt(i);
			if (scene.name.Equals("Match3"))
			{
				load = false;
			}
		}

		return load;
	}

	/// <summary>
	/// Stop halts emission so live particles fade out before obj is destroyed; both timers are tied
	/// to obj, so destroying it first cancels them.
	/// </summary>
	public static void EndEmitAndDestroy(GameObject obj, float timeToRun, float timeToDestroy) {
		Observable.Timer(System.TimeSpan.FromSeconds(timeToRun)).Subscribe(t => {
			ParticleSystem[] systems = obj.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem s in systems) {
				s.Stop();
			}

			Observable.Timer(System.TimeSpan.FromSeconds(timeToDestroy)).Subscribe(l => {
				DestroyUtil.DestroyIfNotNull(obj);
			}).AddTo(obj);
		}).AddTo(obj);
	}

	public static void RestartParticles(GameObject obj) {
		// Includes inactive children; Simulate(0) resets each system before Play restarts it.
		ParticleSystem[] systems = obj.GetComponentsInChildren<ParticleSystem>(true);
		foreach(ParticleSystem s in systems) {
			s.Simulate(0f);
			s.Play();
		}
	}

	public static void InitIAPManager() {
		if(!Manager.Contains<AbstractIAPManager>()) {
			return;
		}

		AbstractIAPManager iapManager = Manager.Get<AbstractIAPManager>();

		// Later calls set isDirty and re-run the check instead of initializing again.
		if(iapInited) {
			iapManager.isDirty = true;
			CheckIfIAPAreValid();
			return;
		}
		iapInited = true;


		iapManager.SetIapGameId("");

		iapManager.additionalData.AddRange(Manager.Get<ModelManager>().iap.GetProductsInfo());
		// The handler is attached before the init coroutine starts, so it sees the initialization
		// event.
		iapManager.onInitialization += OnIAPInitialization;
		iapManager.StartInitCoroutine();

		Manager.Get<OfferpackManager>().RealInit();
	}

	/// <summary>
	/// iapInited limits full setup to one run; checkInProgress stays true after the first check, so
	/// later initialization events start no second loop; nextCheck holds the pending timer.
	/// </summary>
	static bool iapInited = false;
	static bool checkInProgress = false;
	static IDisposable nextCheck;

	static void OnIAPInitialization(object sender, AbstractIAPManager.InitializationEvent initEvent) {
		var iap = Manager.Get<RemoteValidationIAPManager>();

		if (!checkInProgress) {
			CheckIfIAPAreValid();
		}
	}

	/// <summary>
	/// Valid needs at least three products and a non-empty price on the second; with two products
	/// it returns false.
	/// </summary>
	public static bool AreIAPValid() {
		var iap = Manager.Get<RemoteValidationIAPManager>();
		if(iap.productsList == null) {
			return false;
		}

		if(iap.productsList.Count < 3) {
			return false;
		}

		if (string.IsNullOrEmpty(iap.GetProductPrice(iap.productsList[1].ID))) {
			return false;
		}

		return true;
	}

	static void CheckIfIAPAreValid() {
		checkInProgress = true;
		var iap = Manager.Get<RemoteValidationIAPManager>();
		bool valid = AreIAPValid();
		// Product info is reloaded from the model either way, but a refresh is requested only once
		// the manager is initialized.
		if(!valid || iap.isDirty) {
			iap.isDirty = false;
			iap.additionalData.Clear();
			iap.additionalData.AddRange(Manager.Get<ModelManager>().iap.GetProductsInfo());
			
			if(iap.IsInitialized()) {
				iap.RefreshCurrentProducts(
					() => {
						Debug.Log("Refreshed succesfully");
					},
					reason => Debug.LogError(reason)
				);
			}
		}

		// Polls without end: every 300 s while valid, every 30 s while invalid. A check replaces the
		// pending one, so one loop runs; the timer is tied to CorutineProvider.instance, so the loop
		// lives as long as that object does.
		int time = valid ? 300 : 30;
		nextCheck?.Dispose();
		nextCheck = Observable.Timer(System.TimeSpan.FromSeconds(time)).Subscribe(l => {
			CheckIfIAPAreValid();
		}).AddTo(CorutineProvider.instance);
		Debug.LogWarningFormat("IAP seem to be {0}. Next check in {1} sec.", valid ? "valid" : "invalid", time);
	}

	static void TryToReinitIIAP() {
		var iap = Manager.Get<RemoteValidationIAPManager>();
		var inited = iap.IsInitialized();

	}

	public static void ClearThings() {
		Manager.Get<CurrencyManager>().Clear();
		Manager.Get<BoosterManager>().Clear();
		Manager.Get<EnergyManager>().Clear();
	}

	/// <summary>
	/// Retries every 0.2 s on a timer tied to CorutineProvider.instance until the model is
	/// downloaded and BoosterAssistant.main exists, then loads chest data.
	/// </summary>
	public static void TryToInitChest() {
		if (Manager.Get<ModelManager>().modelDownloaded && BoosterAssistant.main != null) {
			Manager.Get<ChestManager>().LoadData();
		}else {			
			Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(l => {
				TryToInitChest();
			}).AddTo(CorutineProvider.instance);
		}
	}
		

	void TouchReleaseCheck()
	{
		//check for mouse button up
		if (Input.GetMouseButtonUp(0))
		{
			TouchReleaseEvent();
		}
		else
		{
			// Checked only without a mouse release, and the loop stops at the first ended touch,
			// so a frame raises at most one event.
			bool touchFinished = false;
			for (int i = 0; i < Input.touches.Length; i++)
			{
				touchFinished = Input.touches[i].phase == TouchPhase.Ended;
				if (touchFinished) break;
			}
			
			if (touchFinished) TouchReleaseEvent();
		}

	}
	
	
    /// <summary>
	/// Returns -1 when to the left, 1 to the right, and 0 for forward/backward
	/// </summary>
	/// <param name="fwd"></param>
	/// <param name="targetDir"></param>
	/// <param name="up"></param>
	/// <returns></returns>
		public static float GetAngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up){
		// The cross product's sign along up gives the side: fwd (0,0,1), target (1,0,0), up
		// (0,1,0) give cross (0,1,0), dot 1, so it returns 1.
		Vector3 perp = Vector3.Cross(fwd, targetDir);
		float dir = Vector3.Dot(perp, up);
		
		if (dir > 0f) {
			return 1f;
		} else if (dir < 0f) {
			return -1f;
		} else {
			return 0f;
		}
	}
}
