/*
 * Creates in code every asset the game reads at runtime: data tables, silent audio events, the
 * controls, camera and game configs, avatars with their prefabs, banner configs and the Resources
 * prefabs. It then registers each scene name with its builder method. Build runs the steps in the
 * order the references require. Tables come before the game config (button boost data) and the
 * avatars (unlock table). Avatars come before banners (test-drive rider), and everything comes
 * before the resources, which hand the finished objects to the managers. Results live in public
 * static fields that the scene builders read, so Build must run before any scene is built.
 */
using System.Collections.Generic;
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Audio;
using IXTADOR.Core.Data;
using IXTADOR.Core.Game;
using IXTADOR.Lanrirex;
using IXTADOR.Lanrirex.GameItems;

/// <summary>
/// The game's assets, data tables and Resources prefabs, built in code, and the scene registry:
/// what the Unity project holds as assets and what the player finds in its build.
/// </summary>
public static class Content {
	public const int RideSurfaceLayer = 8;
	const bool Keep = true, Run = false;	// bSave of a table var

	public static GameConfig Config;
	public static ControlsConfig Controls;
	public static CameraConfig Camera;
	public static AvatarConfig[] Avatars;

	public static DataTable GlobalsTable, SettingsTable, UITable, StatsTable, TimersTable;
	public static DataTable[] Quests;
	public static DataTable CoinData, HelmetData, GasCanData, CritterData, SpeedUpData, SlowDownData, RampData, ButtonBoostData;
	public static GameItemConfig GiftBanner, QuestBanner, VideoBanner, PrizeOfferBanner, RateAppBanner, TestDriveBanner, PurchasePromoBanner;

	public static AudioEvent MenuMusic, GameMusic, EngineLoop;
	public static AudioEvent[] AudioEvents;

	/// <summary>
	/// These four arrays are parallel and indexed by the same avatar number. Each must hold one
	/// entry per id, because BuildAvatars reads all four at index a. avatarCents becomes
	/// AvatarConfig.cost, so the first rider costs 0.
	/// </summary>
	static readonly string[] avatarIds = { "ID_AVATAR_01", "ID_AVATAR_02", "ID_AVATAR_04", "ID_AVATAR_06", "ID_AVATAR_08", "ID_AVATAR_12" };
	static readonly string[] avatarNames = { "Rookie", "Comic Kid", "Double Vision", "Pixel Pete", "Static Sam", "Retro Rex" };
	static readonly string[] avatarSuffixes = { "", "_Comic", "", "", "_Static", "" };
	static readonly int[] avatarCents = { 0, 99, 99, 199, 199, 299 };

	public static void Build() {
		Engine.NameLayer(RideSurfaceLayer, "RideSurface");
		BuildTables();
		BuildAudio();
		BuildConfig();
		BuildAvatars();
		BuildBanners();
		BuildResources();
		Tiles.Build();
		// This only registers the builder delegates by name; none of them runs here.
		Engine.RegisterScene("Boot", BootScenes.Boot);
		Engine.RegisterScene("Loading", BootScenes.Loading);
		Engine.RegisterScene("Services", BootScenes.Services);
		Engine.RegisterScene("CrashReporting", BootScenes.CrashReporting);
		Engine.RegisterScene("MainMenu", MainMenuScene.Build);
		Engine.RegisterScene("Gameplay", GameplayScene.Build);
	}

	/// <summary>A data table asset; each var is (id, bool|int|float|string default, bSave).</summary>
	public static DataTable Table(string name, params (string id, object value, bool save)[] vars) {
		var t = ScriptableObject.CreateInstance<DataTable>();
		t.name = t.id = name;
		var b = new List<DataTable.BoolDef>(); var i = new List<DataTable.IntDef>();
		var f = new List<DataTable.FloatDef>(); var s = new List<DataTable.StringDef>();
		foreach (var v in vars) {
			// Each var is sorted by the runtime type of its boxed value. ("coins", 250, Keep) goes
			// to IntVars, ("distance", 0f, Run) to FloatVars, and ("quest_config_name", "", Keep)
			// to StringVars. Anything that is not a bool, int or float is cast to string, so a
			// value must be written as one of those four types, with floats carrying the f suffix.
			// Within each typed array, vars keep their argument order.
			switch (v.value) {
			case bool x: b.Add(new DataTable.BoolDef { id = v.id, value = x, bSave = v.save }); break;
			case int x: i.Add(new DataTable.IntDef { id = v.id, value = x, bSave = v.save }); break;
			case float x: f.Add(new DataTable.FloatDef { id = v.id, value = x, bSave = v.save }); break;
			default: s.Add(new DataTable.StringDef { id = v.id, value = (string)v.value, bSave = v.save }); break;
			}
		}
		t.BoolVars = b.ToArray(); t.IntVars = i.ToArray(); t.FloatVars = f.ToArray(); t.StringVars = s.ToArray();
		return t;
	}

	static void BuildTables() {
		// Built as a list so the per-avatar unlock vars can be appended before it becomes an
		// array.
		var globals = new List<(string, object, bool)> {
			("coins", 250, Keep), ("lives", 1, Run), ("award_coins", 0, Keep), ("coinget_anim_coins", 0, Run),
			("session_coins", 0, Run), ("session_helmets", 0, Run), ("gas_cans", 0, Run), ("protection", 0, Run),
			("quest_index", 0, Keep), ("cost_per_prize_machine_play", 500, Run),
			("counter_avatars_collected", 1, Run), ("target_avatars_collected", avatarIds.Length, Run),
			("distance", 0f, Run), ("total_distance", 0f, Keep), ("best_distance", 0f, Keep),
			("first_time_user_experience", true, Keep), ("critter_collection", false, Keep), ("debug_quests", false, Run),
			("helmet_on", false, Run), ("boosting", false, Run), ("BUTTON_Booster", false, Run),
			("last_avatar_puchase_cost", "", Run), ("last_avatar_puchase_location", "", Run),
			("last_track_segment_spawned", "", Run), ("player_track_segment", "", Run),
		};
		// a != 0 leaves only the first avatar unlocked: avatar_locked_ID_AVATAR_01 is false, and
		// the other five are true. This agrees with counter_avatars_collected starting at 1 and
		// target_avatars_collected at 6. These vars are Keep, so unlocks are saved.
		for (int a = 0; a < avatarIds.Length; a++)
			globals.Add(("avatar_locked_" + avatarIds[a], a != 0, Keep));
		GlobalsTable = Table("GameGlobalsTable", globals.ToArray());

		SettingsTable = Table("GameSettings",
			("MUSICMuted", false, Keep), ("SFXMuted", false, Keep), ("MUSICVolume", 0.8f, Keep), ("SFXVolume", 0.8f, Keep),
			("SHADERS", true, Keep), ("NOTIFICATIONS", true, Keep),
			("AvatarSelection", 0, Keep), ("SavedAvatarSelection", 0, Keep), ("TestDriveAvatar", -1, Keep));

		// Every UI var is Run, so it starts from these defaults on each launch.
		// UI_SelectionAvatarName starts as avatarNames[0], "Rookie".
		UITable = Table("UIDisplayTable",
			("UI_DisplayNotification", false, Run), ("UI_QuestCounter", 0, Run), ("UI_QuestTarget", 0, Run),
			("UI_QuestDescription", "", Run), ("UI_SelectionAvatarName", avatarNames[0], Run), ("UI_SelectionAvatarStatus", "", Run),
			("UI_AvatarSelection", 0, Run), ("UI_ShowPrizeButton", false, Run), ("UI_DisplayBestDistance", false, Run),
			("UI_DisplayBoostButton", false, Run), ("UI_ShowSettings", false, Run), ("UI_ShowDebug", false, Run),
			("UI_GameOverIntroSeen", false, Run), ("UI_CoinsShown", 0, Run));

		// Every stat is Keep, so the counters and the rated-app flag are saved.
		StatsTable = Table("GameStats",
			("counter_free_gifts", 0, Keep), ("counter_test_drives", 0, Keep), ("counter_boosters_taken", 0, Keep),
			("counter_cone_hits", 0, Keep), ("counter_critters_collected", 0, Keep), ("counter_helmet_saves", 0, Keep),
			("counter_helmets_collected", 0, Keep), ("counter_ramps_taken", 0, Keep),
			("user_rated_app", false, Keep), ("quest_config_active", false, Keep),
			("quest_config_name", "", Keep), ("id_test_drive", "", Keep));

		// milliseconds left; CooldownTimers counts them down
		TimersTable = Table("GameTimers",
			("cooldown_free_gift", 0, Keep), ("cooldown_gift_info", 0, Keep), ("cooldown_next_quest", 0, Keep),
			("cooldown_quest_info", 0, Keep), ("cooldown_prize_info", 0, Keep), ("cooldown_video_promo", 0, Keep),
			("cooldown_character_sale", 0, Keep), ("cooldown_next_test_drive", 0, Keep));

		// Each quest table carries its own target, counter and coin award. Only Quest_Ramps has
		// cooldown_mins, and Quest_Critters sets its own critter_collection var to true.
		Quests = new[] {
			Table("Quest_Helmets", ("target_helmets", 3, Run), ("counter_helmets_collected", 0, Run),
				("award_coins", 100, Run), ("max_award_coins", 201, Run),
				("active_description", "Collect 3 helmets", Run), ("cooldown_description", "Next quest in", Run)),
			Table("Quest_Ramps", ("target_ramps", 5, Run), ("counter_ramps_taken", 0, Run),
				("award_coins", 150, Run), ("max_award_coins", 301, Run), ("cooldown_mins", 2, Run),
				("active_description", "Jump 5 ramps", Run), ("cooldown_description", "Next quest in", Run)),
			Table("Quest_Critters", ("target_critters", 3, Run), ("counter_critters_collected", 0, Run),
				("award_coins", 200, Run), ("max_award_coins", 401, Run), ("critter_collection", true, Run),
				("active_description", "Rescue 3 critters", Run), ("cooldown_description", "Next quest in", Run)),
		};

		// Collected() adds each int to the GameGlobalsTable int of the same name
		CoinData = Table("Pickup_Coin", ("coins", 1, Run), ("session_coins", 1, Run));
		HelmetData = Table("Pickup_Helmet", ("protection", 1, Run));
		GasCanData = Table("Pickup_GasCan", ("gas_cans", 1, Run));
		CritterData = Table("Pickup_Critter", ("coins", 5, Run), ("session_coins", 5, Run));
		SpeedUpData = Table("Boost_SpeedUp", ("SpeedFactor", 1.5f, Run), ("Duration", 2f, Run));
		SlowDownData = Table("Boost_SlowDown", ("SpeedFactor", 0.6f, Run), ("Duration", 1.5f, Run));
		RampData = Table("Boost_Ramp", ("UpForce", 23f, Run));
		// ButtonBoostData is handed to Config.buttonBoostData, which is why BuildTables runs
		// before BuildConfig.
		ButtonBoostData = Table("Boost_Button", ("SpeedFactor", 1.6f, Run), ("Duration", 2.5f, Run));
	}

	/// <summary>A silent clip of that length.</summary>
	public static AudioClip Clip(string name, float seconds) {
		// The clip is mono at 22050 samples per second, and the sample count is truncated. For
		// example, 0.5 s gives 11025 samples and 0.3 s gives 6615. No sample data is written.
		return AudioClip.Create(name, (int)(seconds * 22050), 1, 22050, false);
	}

	static AudioEvent Audio(string id, float seconds, bool loops = false, eAudioEventId style = default(eAudioEventId)) {
		var e = ScriptableObject.CreateInstance<AudioEvent>();
		// Name and id are the same string, which is how an event can be found by id, as the coin
		// event is below.
		e.name = e.id = id;
		e.style = style;
		e.audioClip = Clip(id, seconds);
		e.loops = loops;
		// Every event gets volume 0.5. style stays at the enum's default unless passed in.
		e.volume = 0.5f;
		return e;
	}

	static void BuildAudio() {
		var events = new List<AudioEvent>();
		// The loop is created first so MenuMusic.linkedEvent can point at it; both go into the
		// list.
		var menuLoop = Audio("AUDIO_MUSIC_Menu_Loop", 48f, true, eAudioEventId.MusicLoop);
		MenuMusic = Audio("AUDIO_MUSIC_Menu_Intro", 6f, false, eAudioEventId.MusicLoop);
		MenuMusic.linkedEvent = menuLoop;
		GameMusic = Audio("AUDIO_MUSIC_Gameplay", 64f, true, eAudioEventId.MusicLoop);
		EngineLoop = Audio("AUDIO_SFX_Engine_Loop", 2f, true);
		events.AddRange(new[] { MenuMusic, menuLoop, GameMusic, EngineLoop });

		// Twenty-one short effects, each 0.5 s, with ids formed as "AUDIO_SFX_" plus the word.
		foreach (string sfx in new[] { "Banner_Collect_FreeGift", "CharacterSelect_BuyCharacterButton",
			"CharacterSelect_ConfirmPurchase", "CharacterSelect_Move2Character", "CharacterSelect_Select",
			"Crash_CameraMove_SloMo", "Crashed", "LaneChange", "LaneChangeStopped", "Motorcycle_RampJump",
			"NewHighScore_Earned", "Nitro", "Pickup_Coin", "Pickup_Helmet", "PrizeMachine_ArrowMoves",
			"PrizeMachine_BoxShakes", "PrizeMachine_Button", "PrizeMachine_CharacterAppears", "Quest_Finished",
			"Quest_babyanimal_pickup", "TakeHelmetHit" })
			events.Add(Audio("AUDIO_SFX_" + sfx, 0.5f));

		// coins ring a different pitch each time, never the same twice in a row
		AudioEvent coin = events.Find(e => e.id == "AUDIO_SFX_Pickup_Coin");
		// This relies on the loop above having added "AUDIO_SFX_Pickup_Coin"; without it, Find
		// returns null.
		coin.audioClips = new[] { Clip("coin_a", 0.3f), Clip("coin_b", 0.3f), Clip("coin_c", 0.3f) };
		coin.playbackRule = eRandomType.RandomNoRepeat;

		// avatar voices: the id plus the avatar's audioEventSuffix
		foreach (string id in new[] { "AUDIO_SFX_Crashed_Comic", "AUDIO_SFX_CharacterSelect_Select_Comic",
			"AUDIO_SFX_Pickup_Coin_Comic", "AUDIO_SFX_LaneChange_Static", "AUDIO_SFX_Nitro_Static", "AUDIO_SFX_Crashed_Static" })
			events.Add(Audio(id, 0.5f));
		// AudioEvents is what BuildResources gives the AudioManager, so BuildAudio must run before
		// it.
		AudioEvents = events.ToArray();
	}

	static void BuildConfig() {
		// Controls and Camera are created before Config, which links to both.
		Controls = ScriptableObject.CreateInstance<ControlsConfig>();
		Controls.name = "ControlsConfig";
		Controls.description = "Swipe or tap right half to change lanes, tap bottom left to boost";
		Controls.jumpSupported = false;
		Controls.allowInAirSteer = true;
		Controls.safeLaneChanges = true;
		Controls.swipeControls = true;
		// Each Rect reads x, y, width, height. UP spans x 640–1280 and y 360–720, DOWN spans x
		// 640–1280 and y 0–360, and ACTION01 covers x 0–320, y 0–240. That is the split right half
		// and bottom-left corner the description names.
		Controls.buttons = new[] {
			new ScreenSpaceButton("UP", new Rect(640, 360, 640, 360), KeyCode.UpArrow, true, eButtonFlags.Up),
			new ScreenSpaceButton("DOWN", new Rect(640, 0, 640, 360), KeyCode.DownArrow, true, eButtonFlags.Down),
			new ScreenSpaceButton("ACTION01", new Rect(0, 0, 320, 240), KeyCode.Space, false, eButtonFlags.Action01),
		};

		Camera = ScriptableObject.CreateInstance<CameraConfig>();
		Camera.name = "CameraConfig";
		Camera.startCamera = new GameCameraDef { position = new Vector3(-9f, 4f, 0f), rotation = new Vector3(15f, 90f, 0f), fov = 55f, dolly = 10f };
		Camera.endCamera = new GameCameraDef { position = new Vector3(-12f, 6f, 0f), rotation = new Vector3(20f, 90f, 0f), fov = 65f, dolly = 14f };
		Camera.crashCamera = new GameCameraDef { position = new Vector3(-4f, 8f, 6f), rotation = new Vector3(45f, 135f, 0f), fov = 40f, dolly = 6f };

		Config = ScriptableObject.CreateInstance<GameConfig>();
		Config.name = "GameConfig";
		Config.descriptionShort = "Endless ride";
		Config.descriptionDetailed = "Three lanes, speeding up over time";
		Config.controlConfiguration = Controls;
		Config.cameraConfiguration = Camera;
		Config.increaseSpeedWithTime = true;
		Config.boostTimeIsCumulative = true;
		Config.metresPerSecStart = 20f; Config.metresPerSecMin = 30f; Config.metresPerSecMax = 60f;
		Config.initialUpForce = 10f; Config.sustainedUpForce = 1f; Config.maxFramesApplyUpForce = 10;
		Config.rampUpForce = 20f;
		Config.wipeoutMaxDuration = 6f; Config.secondsUntilMaxSpeed = 120f; Config.laneChangeTime = 0.15f;
		Config.boostAccelerationTime = 0.5f; Config.boostDecelerationTime = 1f; Config.slowAccelerationTime = 0.5f;
		Config.buttonBoostData = ButtonBoostData;
		// Each id maps to a scene of the same name that Build registers.
		Config.scenes = new[] {
			new GameConfig.SceneMapper { id = "MainMenu", sceneTarget = "MainMenu" },
			new GameConfig.SceneMapper { id = "Gameplay", sceneTarget = "Gameplay" },
		};
	}

	/// <summary>The rider: Animator, a Head with its helmetAttach point, and a ragdoll child.</summary>
	static GameObject RiderPrefab(string name) {
		var rider = Engine.CreatePrefab(name);
		rider.AddComponent<Animator>();
		var body = Ui.Node("Body", rider.transform);
		body.AddComponent<SkinnedMeshRenderer>();
		// Nests Body/Head/helmetAttach, placing the attach point 0.2 units above the head's
		// origin.
		Ui.Node("helmetAttach", Ui.Node("Head", body.transform).transform).transform.localPosition = new Vector3(0f, 0.2f, 0f);
		var ragdoll = Ui.Node("Ragdoll", rider.transform);
		// The ragdoll starts inactive and tagged "ragdoll", with a 60-mass rigidbody and a box
		// collider 1.7 units tall.
		ragdoll.tag = "ragdoll";
		ragdoll.AddComponent<Rigidbody>().mass = 60f;
		ragdoll.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.7f, 0.5f);
		ragdoll.SetActive(false);
		return rider;
	}

	/// <summary>An avatar effect that follows the rider (PlayerControl sets its TrackTransform).</summary>
	static GameObject EffectPrefab(string name) {
		var fx = Engine.CreatePrefab(name);
		fx.AddComponent<TrackTransform>();
		return fx;
	}

	static void BuildAvatars() {
		// A single helmet prefab and a single set of three effect prefabs are shared by every
		// avatar.
		var helmet = Engine.CreatePrefab("Helmet");
		helmet.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Helmet" };
		helmet.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Helmet" };
		var boost = EffectPrefab("VFX_Boost");
		var impact = EffectPrefab("VFX_ImpactObstacle");
		var wipeout = EffectPrefab("VFX_Wipeout");

		Avatars = new AvatarConfig[avatarIds.Length];
		for (int a = 0; a < Avatars.Length; a++) {
			var c = ScriptableObject.CreateInstance<AvatarConfig>();
			c.name = c.id = avatarIds[a];
			c.descriptionShort = avatarNames[a];
			c.description = avatarNames[a] + " rides for you";
			// Each avatar gets two separate rider prefabs from RiderPrefab, one for play and one
			// for menus, each named by id.
			c.gameplayPrefab = RiderPrefab("Rider_" + avatarIds[a]);
			c.uiPrefab = RiderPrefab("Menu_" + avatarIds[a]);
			c.uiTexture = new Texture2D(8, 8);
			c.helmetPrefab = helmet;
			c.vfxBoostPrefab = boost; c.vfxImpactObstaclePrefab = impact; c.vfxWipeoutPrefab = wipeout;
			c.audioEventSuffix = avatarSuffixes[a];
			c.cost = avatarCents[a];
			c.currencyId = "USD";
			// Substring(10) removes the ten characters "ID_AVATAR_", so "ID_AVATAR_04" gives
			// "rider_04". Both SKUs use that value.
			c.googleSku = c.appleSku = "rider_" + avatarIds[a].Substring(10);
			// unlockedKey names the avatar_locked_ var added in BuildTables, and dataTableRef
			// points at the table that holds it, so both use the same id text.
			c.unlockedKey = "avatar_locked_" + avatarIds[a];
			c.dataTableRef = GlobalsTable;
			c.customTint = Color.white;
			Avatars[a] = c;
		}
		Avatars[4].roadTexture = new Texture2D(16, 16);	// Static Sam rides on a noisy road
	}

	static GameItemConfig Banner(string id, string description, DataTable customParams) {
		var c = ScriptableObject.CreateInstance<GameItemConfig>();
		c.name = c.id = id;
		c.description = description;
		c.customParams = customParams;
		c.customTint = Color.white;
		return c;
	}

	static void BuildBanners() {
		GiftBanner = Banner("FREE_GIFT", "Free Gift", Table("Banner_Gift",
			("description", "Free coins!\nTap to collect", Run), ("award_coins", 50, Run), ("max_award_coins", 151, Run),
			("jackpot_award_coins_min", 500, Run), ("jackpot_award_coins_max", 1001, Run)));
		// The quest banner's params are the first quest table itself, Quest_Helmets.
		QuestBanner = Banner("QUEST", "Quest", Quests[0]);
		// The video banner gets no params table.
		VideoBanner = Banner("VIDEO_PROMO", "Watch a video\nfor 100 coins", null);
		PrizeOfferBanner = Banner("PRIZE_OFFER", "Prize machine", Table("Banner_PrizeOffer",
			("description", "Play the prize machine!", Run), ("currency_name", "coins", Run), ("cost", 500, Run),
			("award_item_name", "rider", Run), ("award_riders", 1, Run)));
		RateAppBanner = Banner("RATE_APP", "Rate the app", Table("Banner_RateApp",
			("description", "Enjoying the ride?\nRate us!", Run)));
		TestDriveBanner = Banner("TEST_DRIVE", "Test drive", Table("Banner_TestDrive",
			("counter_test_drives", 3, Run), ("cooldown_hours", 24, Run), ("cooldown_mins", 0, Run)));
		// Avatars[3] is ID_AVATAR_06, "Pixel Pete", so the test-drive banner takes its cost of
		// 199.
		TestDriveBanner.objRef = Avatars[3];
		TestDriveBanner.cost = Avatars[3].cost;
		PurchasePromoBanner = Banner("PURCHASE_PROMO", "Buy this rider", Table("Banner_PurchasePromo",
			("purchase_promo", true, Run), ("award_coins", 500, Run)));
		// the purchase promo, with its bonus, offers the rider of the test drive
		PurchasePromoBanner.objRef = Avatars[3];
		PurchasePromoBanner.cost = Avatars[3].cost;
		PurchasePromoBanner.googleSku = Avatars[3].googleSku;
	}

	static void BuildResources() {
		// Each prefab is registered under the same name it was created with.
		var globals = Engine.CreatePrefab("_GameGlobals");
		var gg = globals.AddComponent<GameGlobals>();
		gg.availableGameConfigurations = new[] { Config };
		gg.AvatarsRef = Avatars;
		gg.showArtPrefabs = true;
		Engine.RegisterResource("_GameGlobals", globals);

		var data = Engine.CreatePrefab("_DataManager");
		// Only these five tables go to the DataManager; the quest tables are given to the
		// QuestManager below instead.
		data.AddComponent<DataManager>().dataTables = new[] { GlobalsTable, SettingsTable, UITable, StatsTable, TimersTable };
		// CooldownTimers counts down the same TimersTable instance the DataManager holds.
		data.AddComponent<CooldownTimers>().timers = TimersTable;
		Engine.RegisterResource("_DataManager", data);

		var audio = Engine.CreatePrefab("_AudioManager");
		audio.AddComponent<AudioManager>().audioEventsRef = AudioEvents;
		Engine.RegisterResource("_AudioManager", audio);

		var quests = Engine.CreatePrefab("_QuestManager");
		quests.AddComponent<QuestManager>().availableQuests = Quests;
		Engine.RegisterResource("_QuestManager", quests);

		var loading = Engine.CreatePrefab("_Loading");
		loading.AddComponent<Loading>();
		var loader = loading.AddComponent<SceneLoader>();
		// Services is always loaded and CrashReporting is enabled. The ad list is an empty array
		// rather than null.
		loader.MustLoadScenes = new[] { "Services" };
		loader.ConditionalScenes = new[] { new ConditionalScene { SceneName = "CrashReporting", SceneEnabled = true } };
		loader.AdControlConditionalScenes = new ConditionalScene[0];
		Engine.RegisterResource("_Loading", loading);

		var services = Engine.CreatePrefab("_ExternalGameServices");
		services.AddComponent<EBExternalGameServices>();
		Engine.RegisterResource("_ExternalGameServices", services);

		// Registered under the names set in BuildConfig, "GameConfig" and "ControlsConfig", so
		// this step must run after it.
		Engine.RegisterResource(Config.name, Config);
		Engine.RegisterResource(Controls.name, Controls);
	}
}
