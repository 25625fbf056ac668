using UnityEngine;
using Colorful;
using IXTADOR.Core;
using IXTADOR.Core.Audio;
using IXTADOR.Lanrirex;
using IXTADOR.Lanrirex.Tools;

/// <summary>
/// The ride: lights, the main camera and its effects, the street, the track and its randomizer,
/// the pool, the player with its art and crash rig, the polaroid, the music and the menus.
/// The rider comes along the +x axis toward the player, who sits at the origin; lanes lie on z.
/// </summary>
public static class GameplayScene {
	const float LaneSpacing = 2f;

	static GameObject Child(GameObject parent, string name, Vector3 at) {
		var go = Ui.Node(name, parent.transform);
		go.transform.localPosition = at;
		return go;
	}

	/// <summary>Gives the camera a square render texture of that size to draw into.</summary>
	internal static RenderTexture Target(Camera cam, int size) {
		cam.targetTexture = new RenderTexture(size, size, 24) { name = cam.name };
		return cam.targetTexture;
	}

	public static void Build() {
		Ui.Node("Directional Light").AddComponent<Light>().intensity = 1f;
		Ui.Node("Character Light").AddComponent<Light>().intensity = 1.2f;

		var camera = Ui.Node("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = Content.Camera.startCamera.position;
		camera.transform.rotation = Quaternion.Euler(Content.Camera.startCamera.rotation);
		var cam = camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();
		camera.AddComponent<FlareLayer>();
		camera.AddComponent<GUILayer>();
		camera.AddComponent<FPSCounter>();
		// each shows for one avatar while shaders are on (PlayerControl.AddCameraVFX)
		camera.AddComponent<AnalogTV>().enabled = false;
		camera.AddComponent<Pixelate>().enabled = false;
		camera.AddComponent<Blend>().enabled = false;
		camera.AddComponent<Convolution3x3>().enabled = false;
		camera.AddComponent<ComicBook>().enabled = false;
		camera.AddComponent<Wiggle>().enabled = false;
		camera.AddComponent<LoFiPalette>().enabled = false;

		var particles = Ui.Node("CharacterParticles");
		Child(particles, "FallingSnow", new Vector3(0f, 8f, 0f)).SetActive(false);

		var street = Ui.Node("Environment");
		street.AddComponent<BasicBuilder>().sceneParent = street;
		var road = Child(street, "Road", new Vector3(0f, -0.5f, 0f));
		road.layer = Content.RideSurfaceLayer;
		road.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 4f * LaneSpacing);
		road.AddComponent<MeshFilter>().sharedMesh = Tiles.BoxMesh;
		road.AddComponent<MeshRenderer>().sharedMaterial = Tiles.RoadMaterial;
		road.AddComponent<MeshCounts>();

		var pool = Ui.Node("PoolManager").AddComponent<PoolManager>();
		pool.pooledPrefabs = new[] {
			new PoolManager.PooledPrefab { prefab = Tiles.SkidMark, count = 32 },
			new PoolManager.PooledPrefab { prefab = Tiles.Coin, count = 16 },
			new PoolManager.PooledPrefab { prefab = Tiles.Barrel, count = 6 },
		};
		Ui.Node("_GameTrackRandomization").AddComponent<GameTrackRandomization>().trackBrackets = Tiles.Brackets;

		var trackObject = Ui.Node("GameTrack");
		var track = trackObject.AddComponent<GameTrack>();
		track.laneSpacing = LaneSpacing;
		track.numLanes = 3;
		track.spawnTarget = Child(trackObject, "SpawnTarget", new Vector3(40f, 2.5f, 0f)).transform;
		track.spawnDecorTarget = Child(trackObject, "SpawnDecorTarget", new Vector3(100f, 0f, 0f)).transform;
		track.removeLocation = -50f;
		track.decorCreationRate = 20f;
		track.decorPrefabsCity = Tiles.CityDecor;
		track.decorPrefabsPark = Tiles.ParkDecor;
		track.progressMarker = Tiles.Marker;
		track.distribution = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		track.TrackEditorTest = Tiles.Easy;

		PlayerControl player = Player(track, cam);

		var polaroid = Ui.Node("Polaroid");
		polaroid.transform.position = new Vector3(-3f, 2f, 4f);
		var kodak = polaroid.AddComponent<KodakMoment>();
		kodak.FollowTarget = player;
		kodak.PlayerCamera = cam;
		kodak.FreezeRotation = true;
		kodak.polaroid = Child(polaroid, "PolaroidCamera", Vector3.zero).AddComponent<Camera>();
		Target(kodak.polaroid, 512);
		kodak.polaroid.gameObject.SetActive(false);
		player.polaroids = new[] { kodak };

		Ui.Node("Music").AddComponent<AudioControl>().audioEventRef = Content.GameMusic;
		GameplayMenus.Build(kodak, player.cameraRTT.targetTexture);

		// the ragdoll test rig (a debug tool, off in play)
		var rig = Ui.Node("_RagdollTest");
		rig.SetActive(false);
		var tester = rig.AddComponent<RagdollTester>();
		tester.playerDynamic = rig;
		tester.riderInst = Object.Instantiate(Content.Avatars[0].gameplayPrefab, rig.transform);
	}

	/// <summary>The player: the physics body with its controls and camera, the art that follows it
	/// into the lanes, the crash rig, the effects and the start marker.</summary>
	static PlayerControl Player(GameTrack track, Camera cam) {
		var start = Ui.Node("PlayerStart");
		start.transform.position = new Vector3(0f, 0.5f, 0f);

		var art = Ui.Node("PlayerArt");
		art.AddComponent<ObjectShouldPause>();
		var onBike = Child(art, "OnBike", Vector3.zero);
		var bike = Child(onBike, "Bike", Vector3.zero);
		var bikeAnimation = bike.AddComponent<Animation>();
		bike.AddComponent<MeshFilter>().sharedMesh = Tiles.BoxMesh;
		bike.AddComponent<MeshRenderer>();
		var ridingParent = Child(onBike, "RidingParent", new Vector3(0f, 0.6f, 0f));
		var portrait = Child(art, "RiderPortraitCamera", new Vector3(3f, 1.5f, 0f));
		portrait.transform.rotation = Quaternion.Euler(10f, -90f, 0f);
		var rtt = portrait.AddComponent<Camera>();
		Target(rtt, 256);

		var body = Ui.Node("Player");
		body.transform.position = start.transform.position;
		body.AddComponent<Rigidbody>().mass = 3f;
		body.AddComponent<BoxCollider>().size = new Vector3(1.6f, 1f, 0.8f);
		body.AddComponent<PlayerInput>();
		var playerCamera = body.AddComponent<PlayerCamera>();
		playerCamera.mainGameCamera = cam;
		playerCamera.views = new[] { Content.Camera };
		body.AddComponent<ObjectShouldPause>();

		// off the bike, the rider flies as a ragdoll, or as a plain capsule when it has none
		var dynamic = Child(body, "Dynamic", Vector3.zero);
		var capsule = Child(dynamic, "RiderCapsule", Vector3.zero);
		capsule.AddComponent<Rigidbody>().mass = 60f;
		capsule.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.7f, 0.5f);
		Child(dynamic, "RiderRagdoll", Vector3.zero);
		dynamic.SetActive(false);

		var pc = body.AddComponent<PlayerControl>();
		pc.m_PlayerObj = body;
		pc.m_gameTrack = track;
		pc.artContainer = art.transform;
		pc.ridingParent = ridingParent.transform;
		pc.playerOnBike = onBike;
		pc.playerDynamic = dynamic;
		pc.bikeAnimation = bikeAnimation;
		pc.engineLoop = Content.EngineLoop;
		pc.roadMaterial = Tiles.RoadMaterial;
		pc.cameraRTT = rtt;
		pc.helmetVfxPrefab = Tiles.HelmetVfx;
		pc.boostVfxPrefab = Tiles.BoostVfx;
		pc.impactVfxPrefab = Tiles.HelmetHitVfx;
		pc.wipeoutVfxPrefab = Tiles.CrashVfx;
		pc.skidVfxPrefab = Tiles.SkidMark;
		pc.explodingPartsPrefabs = Tiles.BikeParts;
		pc.bSaveSnapshotOnCrash = true;
		pc.playerStartPos = start.transform;
		pc.heightOffGround = 0.6f;
		return pc;
	}
}
