using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.ootii.Cameras;
using com.ootii.Messages;
using Common.Behaviours;
using Common.Managers;
using Common.Managers.States;
using GameUI;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// The start: what Unity and the game's first scene did. It starts the server stand-in (unless
/// GAME_SERVER_URL names a server), points the outside addresses at it, creates the first scene's
/// objects with the Inspector values the jobs need and registers the "Match3" scene. Frames are
/// run by the caller (Program, or a test).
/// </summary>
public class GameScene : IDisposable
{
	/// <summary>The server stand-in started here, or null when GAME_SERVER_URL names the server.</summary>
	public readonly GameServer.Server server;
	public readonly string serverUrl;

	public Canvas canvas;
	public StateMachineManager stateMachine;

	/// <summary>The rooms of the home screen, in order: their LevelData assets are Resources/Rooms/*.asset.</summary>
	static readonly string[] Rooms = { "room1", "room2", "room3", "christmas" };

	public GameScene()
	{
		serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(serverUrl))
		{
			server = GameServer.Server.Start();
			serverUrl = server.BaseUrl;
		}
		serverUrl = serverUrl.TrimEnd('/');
		Environment.SetEnvironmentVariable("GAME_OUTSIDE_URL", serverUrl);
		Application.identifier = VersionDependend.applicationBundleIdentifier;
		FreshStatics();

		EngineHost.RegisterScene("Match3", BuildMatch3);
		BuildFirstScene();
	}

	public void Dispose()
	{
		if (server != null)
		{
			server.Stop();
		}
	}

	/// <summary>
	/// The game's static state that start-up sets, as a new process has it, so that a scene built
	/// again in the same process (a test) starts as the program does.
	/// </summary>
	static void FreshStatics()
	{
		SharedState.readyToUpdate = false;
		UtilScript.match3Loaded = false;
		SetStatic(typeof(UtilScript), "loadingMatch3Started", false);
		SetStatic(typeof(UtilScript), "iapInited", false);
		SetStatic(typeof(UtilScript), "checkInProgress", false);
		SetStatic(typeof(CameraCache), "tagCameras", new Dictionary<string, Camera>());
		SetStatic(typeof(States.LevelChooser), "visited", false);
		AppsFlyerManager.wasLaunchSend = false;
		AppsFlyerManager.endInit = false;
		SetStatic(typeof(HomeDesignFunnel), "_instance", null);
		DoubleOffer.shown = false;
		DoubleOffer.shownPlaces = null;
	}

	static void SetStatic(Type type, string name, object value)
	{
		type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>
	/// The first scene: each object is built under an inactive root and filled as the Inspector
	/// had it, then the roots are switched on in the order Unity ran them (UtilScript first, its
	/// Awake sets the culture; the managers before the objects that ask for them in Awake).
	/// </summary>
	void BuildFirstScene()
	{
		var roots = new List<GameObject>();

		roots.Add(Root<UtilScript>("UtilScript").gameObject);
		roots.Add(Root<CorutineProvider>("CorutineProvider").gameObject);
		DeveloperModeBehaviour developerMode = Root<DeveloperModeBehaviour>("DeveloperModeBehaviour");
		// A developer build's scene had developer mode on (GAME_DEVELOPER=1).
		SetField(developerMode, "developer", Environment.GetEnvironmentVariable("GAME_DEVELOPER") == "1");
		roots.Add(developerMode.gameObject);
		roots.Add(Root<AdUnlockHandler>("AdUnlockHandler").gameObject);
		roots.Add(new GameObject("AppsFlyerTrackerCallbacks"));

		Camera roomCamera = Root<Camera>("RoomCamera");
		roomCamera.gameObject.tag = "RoomCamera";
		roots.Add(roomCamera.gameObject);
		Camera uiCamera = Root<Camera>("UICamera");
		uiCamera.gameObject.tag = "UICamera";
		roots.Add(uiCamera.gameObject);

		canvas = Root<Canvas>("Canvas");
		((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
		roots.Add(canvas.gameObject);
		GameObject roomCanvas = Inactive("RoomCanvas");
		roomCanvas.AddComponent<Canvas>();
		roomCanvas.tag = "RoomCanvas";
		roots.Add(roomCanvas);

		roots.Add(Root<AssetBundleManager>("AssetBundleManager").gameObject);
		roots.Add(Root<DustManager>("DustManager").gameObject);
		StoryManager story = Root<StoryManager>("StoryManager");
		story.dialogCanvasPrefab = Resources.Load<DialogueCanvas>("Prefabs/DialogueCanvas");
		story.charactersRepo = Resources.Load<DialogueEngine.CharacterRepository>("Prefabs/Characters");
		story.probsRepo = Resources.Load<PropsRepository>("Prefabs/Props");
		story.transitions = Resources.Load<DialogueTransitions>("Prefabs/DialogueTransitions");
		roots.Add(story.gameObject);
		roots.Add(Root<ItemsRender>("ItemsRender").gameObject);
		roots.Add(Root<AISupervisor>("AISupervisor").gameObject);

		LevelThingsContainer levelThings = BuildLevelThings();
		roots.Add(levelThings.gameObject);

		roots.Add(BuildManagers(levelThings));
		roots.Add(Root<LevelAssistant>("LevelAssistant").gameObject);

		foreach (GameObject root in roots)
		{
			root.SetActive(true);
		}
	}

	/// <summary>
	/// The ManagersContainer with every Manager the game uses, each on a child named after it; the
	/// state machine's child holds one object per State.
	/// </summary>
	GameObject BuildManagers(LevelThingsContainer levelThings)
	{
		GameObject root = Inactive("Managers");

		Manager<ConnectionInfoManager>(root, m =>
		{
			m.gameName = "home-design";
			m.homeURL = serverUrl;
		});
		Manager<StatsManager>(root);
		Manager<TranslationsManager>(root);
		Manager<CanvasManager>(root, m => m.canvas = canvas);
		stateMachine = Manager<StateMachineManager>(root);
		AddStates(stateMachine.gameObject);
		Manager<ModelManager>(root);
		Manager<IAPManager>(root);
		Manager<PlayerDataManager>(root);
		Manager<CurrencyManager>(root);
		Manager<EnergyManager>(root);
		Manager<BoosterManager>(root, m =>
		{
			// A level shows the first four unlocked boosters: these two come at level 3, before the four of level 2.
			m.listOfBoosters = new[] { "TornadoBooster", "TransmogrifyBooster", "GloveBooster", "FireworkBooster", "CrossBooster", "ObjectSwapBooster" }
				.Select(name => Content.GetPrefab<IBooster>(name)).ToList();
			m.boosterName = m.listOfBoosters.Select(b => b.name).ToList();
			m.enabledLevel = new List<int> { 3, 3, 2, 2, 2, 2 };
			SetField(m.listOfBoosters[1], "bombWeight", new List<float> { 1, 1 });
			m.listOfPassiveBoosters = new List<IBooster> { StartBombsBooster(m.listOfBoosters[1]), Content.GetPrefab<IBooster>("PearlBooster") };
			m.passiveBoostersEnabledLevel = new List<int> { 3, 4 };
			m.boosterShopPrefab = Resources.Load<GameObject>("UI/BoosterShop");
			m.passiveBoosterShopPrefab = Resources.Load<GameObject>("UI/PassiveBoosterShop");
		});
		Manager<LevelManager>(root, m =>
		{
			// GAME_ROOMS names other rooms, e.g. the canvas room "loft".
			string[] rooms = Environment.GetEnvironmentVariable("GAME_ROOMS")?.Split(',') ?? Rooms;
			m.levelThings = levelThings;
			m.levelsToLoad = ScriptableObject.CreateInstance<ResourcesList>();
			m.levelsToLoad.resources = rooms.Select(r => "Rooms/" + r).ToList();
			m.lastLevelPath = "Rooms/" + rooms.Last();
		});
		Manager<MinigameManager>(root, m =>
		{
			m.loadLevelsAtStart = true;
			m.bagRandomization = true;
		});
		Manager<OverlayManager>(root, m =>
		{
			m.overlayCanvas = canvas;
			m.hintLoadingOverlayContent = Resources.Load<HintLoadingOverlayContent>("Overlays/HintLoadingOverlayContent");
			m.textOverlayContent = Resources.Load<TextOverlayContent>("Overlays/TextOverlayContent");
			m.comboBreakpoint = new[] { 3, 5, 8 };
			m.comboTrigger = new[] { "Good", "Great", "Amazing" };
		});
		Manager<ContentManager>(root, m =>
		{
			m.contentItems = Enum.GetNames(typeof(ContentType)).Select(n => "Content/" + n).ToList();
			m.pathToSprites = "Sprites";
		});
		Manager<TutorialManager>(root);
		Manager<OfferpackManager>(root);
		Manager<OneSignalManager>(root, m => m.appId = "onesignal-app");
		// The local live-ops file that replaces the server's is left unset.
		Manager<LiveOpsManager>(root).textLiveOps = null;
		Manager<SocialEngine.GameSocialManager>(root, m =>
		{
			m.accountSprites = Sprites("Avatar", 4).ToArray();
			m.emblemsSprites = Sprites("Emblem", 4).ToArray();
			m.playerNames = Resources.Load<TextAsset>("Social/playerNames");
			m.communityNames = Resources.Load<TextAsset>("Social/communityNames");
		});
		Manager<EventManager>(root, m => m.eventList = Resources.Load<EventList>("Events/Christmas"));
		Manager<ChestManager>(root);
		Manager<ColorManager>(root, m => m.colors = new List<ColorManager.NamedColor>
		{
			Named("hard", new Color(0.93f, 0.2f, 0.55f)),
			Named("red", new Color(0.9f, 0.15f, 0.15f)),
			Named("font_white", Color.white),
			Named("panelSelectedColor", new Color(1f, 0.85f, 0.3f)),
			Named("panelDeselectedColor", Color.white),
			Named("minigameNormal", new Color(0.45f, 0.7f, 0.95f)),
			Named("minigameSpecial", new Color(0.7f, 0.35f, 0.9f)),
			Named("minigameEvent", new Color(0.2f, 0.6f, 0.35f)),
			Named("glowNormal", new Color(1f, 1f, 0.8f)),
			Named("glowSpecial", new Color(1f, 0.6f, 1f)),
		});
		Manager<GraphicVersionManager>(root, m =>
		{
			m.stoneChipVersions = Sprites("StoneChip", 2);
			m.origami = Sprites("Origami", 2);
			m.sandwichVersions = Graphics("Sandwich", 3);
			m.lockBlockVersions = Sprites("LockBlock", 2);
			m.ingredientVersions = Sprites("Ingredient", 2);
			m.shelfVersion = Graphics("Shelf", 2);
			m.generatorVersion = Sprites("Generator", 2);
			m.lightbulbVersion = new List<SpriteList> { new SpriteList { sprites = Sprites("Lightbulb", 2) } };
		});
		Manager<PlayerSkillManager>(root);
		Manager<ParticleManager>(root, m => m.possibleParticles = new List<GameObject> { Placeholder.Prefab("CloudFx") });
		Manager<FacebookManager>(root, m =>
		{
			m.appID = "facebook-app";
			m.logIAP = true;
		});
		Manager<AppsFlyerManager>(root);
		Manager<TimeManager>(root);
		Manager<LevelDownloadManager>(root);
		Manager<FeedbackManager>(root);
		Manager<RoomsDownloaderManager>(root);
		Manager<RateUsManager>(root);
		Manager<DialogueManager>(root, m => m.dialogue = Resources.Load<Dialogue>("Prefabs/Dialogue"));

		root.AddComponent<ManagersContainer>();
		return root;
	}

	/// <summary>One object per State type of the game, each loading its UI from a prefab named after it.</summary>
	static void AddStates(GameObject parent)
	{
		IEnumerable<Type> stateTypes = typeof(State).Assembly.GetTypes()
			.Where(t => typeof(State).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
			.OrderBy(t => t.Name, StringComparer.Ordinal);
		foreach (Type type in stateTypes)
		{
			var go = new GameObject(type.Name);
			go.transform.SetParent(parent.transform, false);
			var state = (State)go.AddComponent(type);
			var resource = type.GetField("uiPrefabResource");
			if (resource != null)
			{
				resource.SetValue(state, "UI/" + type.Name);
			}
			var uiPrefab = type.GetField("uiPrefab");
			if (uiPrefab != null)
			{
				uiPrefab.SetValue(state, Placeholder.Prefab(type.Name));
			}
			if (state is GenericPopup popup)
			{
				popup.prefabsPaths = new List<string> { "UI/GenericPopup", "UI/GenericPopupPink" };
			}
			if (state is SocialEngine.SocialState social)
			{
				social.contents = Enum.GetNames(typeof(SocialEngine.SocialStateContent)).Select(n => Resources.Load<SocialEngine.Content>("Social/" + n)).ToArray();
			}
			if (state is States.ChangeLanguageState language)
			{
				language.enabledLanguages = new[] { SystemLanguage.English, SystemLanguage.German };
				language.flags = language.enabledLanguages.Select(l => Resources.Load<Sprite>("Sprites/flag" + l)).ToArray();
			}
			if (state is States.Gameplay gameplay)
			{
				gameplay.devButtonPrefab = Resources.Load<GameObject>("Prefabs/DevButtons");
			}
			if (state is States.EventLobbyState lobby)
			{
				lobby.eventDayRepresentation = Resources.Load<EventDayRepresentation>("Prefabs/EventDayRepresentation");
			}
			if (state is States.RoomGameplay roomGameplay)
			{
				roomGameplay.devButtonPrefab = Resources.Load<GameObject>("Prefabs/DevButtons");
			}
			if (state is States.Minigame minigame)
			{
				minigame.nodeEffect = Content.GetPrefab<CollectionEffect>();
				minigame.rocket = Content.GetPrefab<SimpleBomb>();
				minigame.lightningChip = Content.GetPrefab<GrayBomb>();
			}
			FillWithPrefabs(state);
		}
	}

	/// <summary>
	/// The home screen's camera rig: levels sit around it, its camera (the main camera) is moved by
	/// the ootii controller's motors, and the end of the "LevelEnter" flight starts the level.
	/// </summary>
	LevelThingsContainer BuildLevelThings()
	{
		LevelThingsContainer levelThings = Root<LevelThingsContainer>("LevelThingsContainer");
		var cameraObject = new GameObject("LevelCamera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.SetParent(levelThings.transform, false);
		levelThings.levelCamera = cameraObject.AddComponent<Camera>();
		levelThings.cameraController = cameraObject.AddComponent<CameraController>();
		levelThings.cameraController.Motors = new List<CameraMotor>
		{
			new CameraMotor { Name = "Standard" },
			new SplineMotor { Name = "LevelEnter" },
			new FixedMotor { Name = "Level" },
		};
		Placeholder.Fill(levelThings);
		MessageDispatcher.AddListener(CameraMessage.MotorEnded, levelThings.OnMotorEnd);
		return levelThings;
	}

	/// <summary>
	/// What the "Match3" scene held: the match-3 engine's assistants.
	/// </summary>
	static void BuildMatch3()
	{
		GameObject root = Inactive("Match3");
		foreach (Type type in new[] { typeof(SessionAssistant), typeof(FieldAssistant), typeof(BoosterAssistant), typeof(ControlAssistant), typeof(AudioAssistant), typeof(GameCamera) })
		{
			Placeholder.Fill(root.AddComponent(type));
		}
		root.SetActive(true);
		GameCamera.camera.gameObject.AddComponent<PerlinShake>();
	}

	// ---- helpers ----

	static GameObject Inactive(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static T Root<T>(string name) where T : Component
	{
		T component = Inactive(name).AddComponent<T>();
		FillWithPrefabs(component);
		return component;
	}

	static T Manager<T>(GameObject root, Action<T> inspector = null) where T : Manager
	{
		var go = new GameObject(typeof(T).Name);
		go.transform.SetParent(root.transform, false);
		T manager = go.AddComponent<T>();
		inspector?.Invoke(manager);
		FillWithPrefabs(manager);
		return manager;
	}

	/// <summary>
	/// The Inspector of a scene object: its unset object references are prefabs (blank placeholder
	/// assets named after the field, not objects of the scene); other unset fields as Placeholder.Fill.
	/// </summary>
	static void FillWithPrefabs(Component component)
	{
		for (Type t = component.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsDefined(typeof(HideInInspector), true);
				bool reference = field.FieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract);
				if (!serialized || field.IsStatic || field.IsInitOnly || !reference || (UnityEngine.Object)field.GetValue(component) != null)
				{
					continue;
				}
				GameObject prefab = Placeholder.Prefab(field.Name);
				field.SetValue(component, field.FieldType == typeof(GameObject) ? (object)prefab : prefab.GetComponent(field.FieldType));
			}
		}
		Placeholder.Fill(component);
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// The passive booster "StartBombsBooster": a prefab of the transmogrify booster's class that
	/// turns three chips into bombs as the level starts.
	/// </summary>
	static IBooster StartBombsBooster(IBooster transmogrify)
	{
		IBooster booster = UnityEngine.Object.Instantiate(transmogrify, Placeholder.Prefab("PassiveBoosters").transform);
		booster.name = "StartBombsBooster";
		booster.count = 3;
		return booster;
	}

	static ColorManager.NamedColor Named(string name, Color color)
	{
		return new ColorManager.NamedColor { name = name, color = color };
	}

	static List<Sprite> Sprites(string name, int count)
	{
		return Enumerable.Range(0, count).Select(i => Resources.Load<Sprite>("Sprites/" + name + i)).ToList();
	}

	static List<GameObject> Graphics(string name, int count)
	{
		return Enumerable.Range(0, count).Select(i => Placeholder.Prefab(name + i)).ToList();
	}
}
