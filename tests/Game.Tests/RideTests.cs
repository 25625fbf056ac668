using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex;
using IXTADOR.Lanrirex.LevelData;
using IXTADOR.Lanrirex.Menus;

namespace Game.Tests {
	/// <summary>The ride reached as the player does, and the content's tiles placed ahead of the rider.</summary>
	static class Ride {
		public static PlayerControl Player => World.Find<PlayerControl>();
		public static DataTable Globals => GameGlobals.Instance.GameGlobalTable;
		public static int Int(string id) => Globals.GetInt(id, true).Value;
		public static int Stat(string id) => DataManager.Instance.GetTableByName("GameStats").GetInt(id, true).Value;
		public static float Distance => GameGlobals.Instance.distance;
		public static float Speed => GameGlobals.Instance.speed;
		public static eGameState State => GameGlobals.Instance.state;
		public static string Text(string name) => CoreTests.Text(name);
		public static bool Shown(string name) => CoreTests.Shown(name);

		/// <summary>Launch, main menu Play, the gameplay scene's start panel with the rider set up. A rider
		/// who has finished the tutorial before unless firstTime.</summary>
		public static void ToStartPanel(bool firstTime = false, int coins = 250) {
			CoreTests.ToMenu();
			Globals.GetInt("coins").Value = coins;
			if (!firstTime) Globals.GetBool("first_time_user_experience", true).Value = false;
			CoreTests.ToGameplay();
		}

		/// <summary>The start panel's ride button; without obstacles the track deals no rows (the
		/// config's disableObstacles), so only the tiles a test places come at the rider.</summary>
		public static void Start(bool firstTime = false, bool obstacles = true) {
			ToStartPanel(firstTime);
			if (!obstacles) GameGlobals.Instance.activeGameConfig.disableObstacles = true;
			World.Do("click Ride");
			Assert.Equal(eGameState.Normal, State);
		}

		/// <summary>A tile prefab of the content's segments, by name.</summary>
		public static GameObject Tile(string name) => Tiles.Brackets.SelectMany(b => b.weightedSegments)
			.SelectMany(w => w.segments.trackSegments).SelectMany(s => s.lane00.Concat(s.lane01).Concat(s.lane02))
			.SelectMany(c => c.tiles).First(t => t.name == name);

		/// <summary>Spawns the tile as the track spawns a segment's cell, `ahead` units in front of the
		/// rider in the rider's lane (or the given one), and returns the piece.</summary>
		public static GameObject Place(string name, float ahead, int? lane = null) {
			GameObject prefab = Tile(name);
			var cell = new TrackSegment.Cell { tiles = new List<GameObject> { prefab }, positions = new List<int> { 0 } };
			World.Find<GameTrack>().MakeSceneElement(null, cell, new Vector3(ahead, 2.5f, 0f), Quaternion.identity, (lane ?? Player.lane) + 1);
			return UnityEngine.Object.FindObjectsOfType<SceneObstacle>().Where(o => o.prefab == prefab)
				.OrderBy(o => Mathf.Abs(o.transform.position.x - ahead)).First().gameObject;
		}

		/// <summary>Frames until the condition holds (fails past the limit).</summary>
		public static int FramesUntil(Func<bool> condition, int max, string what) {
			int frames = 0;
			World.StepUntil(() => { if (condition()) return true; frames++; return false; }, max, what);
			return frames;
		}
	}

	public class RideTests {
		[Fact]
		public void RideFromTheMenusScrollsTheTrackDealsSegmentsAndCountsDistance() {
			Ride.ToStartPanel();
			// behind the start panel the street already scrolls, but no distance counts
			Transform decor = UnityEngine.Object.FindObjectsOfType<SceneObstacle>().First(o => o.bIsStaticInScene).transform;
			float x = decor.position.x;
			World.Do("frames 30");
			Assert.True(decor.position.x < x, "decor scrolls in the menus");
			Assert.Equal(0f, Ride.Distance);
			Assert.Empty(GameGlobals.TrackSegmentList);

			World.Do("click Ride", "frames 90");
			Assert.True(Ride.Distance > 20f, "distance " + Ride.Distance);
			Assert.Equal(Ride.Distance.ToString("N2"), Ride.Text("Distance"));
			Assert.Equal(Ride.Distance, Ride.Globals.GetFloat("distance", true).Value);
			// a returning rider is dealt the warm-up bracket's segments, never the tutorial
			Assert.NotEmpty(GameGlobals.TrackSegmentList);
			Assert.All(GameGlobals.TrackSegmentList, s => Assert.True(s.StartsWith("Easy_") || s.StartsWith("Pickups_"), s));
			// the rows of those segments come down the lanes toward the rider
			var rows = UnityEngine.Object.FindObjectsOfType<SceneObstacle>().Where(o => o.trackSegment != null).ToList();
			Assert.NotEmpty(rows);
			Assert.All(rows, o => Assert.Contains(o.trackSegment.name, GameGlobals.TrackSegmentList));
			Assert.All(rows, o => Assert.Contains(o.transform.position.z, new[] { -2f, 0f, 2f }));
			Transform row = rows[0].transform;
			x = row.position.x;
			World.Do("frames 6");
			Assert.True(row.position.x < x, "rows scroll toward the rider");
		}

		[Fact]
		public void KeysTapsAndSwipesChangeLanesButNotPastTheOuterLanes() {
			Ride.Start(obstacles: false);
			PlayerControl player = Ride.Player;
			World.Do("key UpArrow", "frames 20");
			Assert.Equal(1, player.lane);
			Assert.Equal(2f, player.transform.position.z, 2);
			Assert.True(player.artContainer.position.z > 1.5f, "the art follows into the lane");
			// a tap on the lower right half steers down, one outside the buttons or a sideways swipe does nothing
			World.Do("tap 900 200", "tap 400 600", "swipe left", "swipe right", "frames 20");
			Assert.Equal(0, player.lane);
			World.Do("swipe down", "frames 20");
			Assert.Equal(-1, player.lane);
			Assert.Equal(-2f, player.transform.position.z, 2);
			// past the outer lane the move is refused: the bike only wobbles
			World.Do("swipe down", "frames 2");
			Assert.Equal(-1, player.lane);
			Assert.Equal(-2f, player.transform.position.z, 2);
			Assert.Equal("wobbleRight", player.currentBikeAnim);
			World.Do("key UpArrow", "key UpArrow", "key UpArrow", "frames 2");
			Assert.Equal(1, player.lane);
			Assert.Equal("wobbleLeft", player.currentBikeAnim);
		}

		[Fact]
		public void GasCansShowTheBoostButtonAndBoostsSpeedPadsAndRampsWork() {
			Ride.Start(obstacles: false);
			World.Do("frames 30");
			float cruising = Ride.Speed;
			Assert.False(Ride.Shown("Boost"));
			Ride.Place("GasCan", 5f);
			World.StepUntil(() => Ride.Int("gas_cans") == 1, 120, "gas can taken");
			World.Do("frames 2");
			Assert.Equal("1", Ride.Text("GasCans"));
			Assert.True(Ride.Shown("Boost"), "the boost button shows with a gas can");

			World.Do("click Boost", "frames 45");
			Assert.True(Ride.Speed > cruising * 1.5f, "boosted " + Ride.Speed + " from " + cruising);
			Assert.True(Ride.Globals.GetBool("boosting", true).Value);
			Assert.Equal(1, Ride.Stat("counter_boosters_taken"));
			// the button's boost lasts its 2.5 s, then the bike eases back
			World.StepUntil(() => Ride.Speed < Ride.Player.speed * 1.05f, 300, "boost over");

			Ride.Place("SpeedUpPad", 5f);
			World.StepUntil(() => Ride.Stat("counter_boosters_taken") == 2, 120, "speed pad");
			World.Do("frames 45");
			Assert.True(Ride.Speed > cruising * 1.4f, "speed pad " + Ride.Speed);
			World.StepUntil(() => Ride.Speed < Ride.Player.speed * 1.05f, 300, "speed pad over");

			GameObject ramp = Ride.Place("Ramp", 5f);
			World.StepUntil(() => Ride.Stat("counter_ramps_taken") == 1, 120, "ramp taken");
			World.StepUntil(() => Ride.Player.transform.position.y > 2f, 60, "the jump");
			Assert.True(ramp.GetComponent<Pickup>().bConsumed);
			World.StepUntil(() => GameGlobals.Instance.lastJumpDistance > 0f, 300, "landing");
			Assert.True(Ride.Player.transform.position.y < 1f);
			Assert.Equal(1, Ride.Stat("counter_ramps_taken"));
		}

		[Fact]
		public void CoinsGasCansHelmetsAndCrittersAreCountedInTheTables() {
			Ride.Start(obstacles: false);
			int coins = Ride.Int("coins");
			GameObject coin = Ride.Place("Coin", 5f);
			Ride.Place("Critter", 9f);
			Ride.Place("GasCan", 13f);
			Ride.Place("Helmet", 17f);
			World.StepUntil(() => Ride.Int("protection") == 1, 200, "helmet taken");
			World.Do("frames 2");
			Assert.False(coin.activeSelf, "a taken coin leaves the track");
			Assert.Equal(coins + 1 + 5, Ride.Int("coins"));
			Assert.Equal(6, Ride.Int("session_coins"));
			Assert.Equal(1, Ride.Int("gas_cans"));
			Assert.Equal(1, Ride.Int("session_helmets"));
			Assert.Equal(1, Ride.Stat("counter_helmets_collected"));
			Assert.Equal(1, Ride.Stat("counter_critters_collected"));
			Assert.True(Ride.Globals.GetBool("helmet_on", true).Value);
			Assert.Equal("Coins: 6", Ride.Text("RideCoins"));
			Assert.Equal("Helmet: on", Ride.Text("HelmetOn"));
			Assert.Equal("1", Ride.Text("GasCans"));
		}

		[Fact]
		public void APlaceholderWhoseSetIsEmptyLeavesTheTrackWithoutAPickup() {
			Ride.Start(obstacles: false);
			foreach (WeightedSelection.WeightedSet set in Ride.Tile("WeightedPickup").GetComponent<WeightedComponentSelector>().activeWhenFalse.weightSets)
				set.collection = new WeightedSelection.WeightedObject[0];
			GameObject placeholder = Ride.Place("WeightedPickup", 20f);
			World.Do("frames 2");
			Assert.False(placeholder.activeSelf);
			Assert.Empty(World.Logged("Exception"));
		}

		[Fact]
		public void AHelmetSavesOneHitAndTheNextCrashEndsTheRunWithItsDistanceSaved() {
			Ride.Start(obstacles: false);
			Ride.Globals.GetFloat("total_distance", true).Value = 100f;	// the earlier launches' total, as loaded
			World.Do("frames 60");
			Ride.Place("Helmet", 5f);
			World.StepUntil(() => Ride.Globals.GetBool("helmet_on", true).Value, 120, "helmet on");
			Ride.Place("Barrel", 5f);
			World.StepUntil(() => Ride.Stat("counter_helmet_saves") == 1, 120, "helmet save");
			Assert.Equal(eGameState.Normal, Ride.State);
			Assert.Equal(0, Ride.Int("protection"));
			World.Do("frames 2");
			Assert.Equal("Helmet: none", Ride.Text("HelmetOff"));

			World.Do("frames 90");	// past the hit's grace time
			Ride.Place("Barrel", 5f);
			World.StepUntil(() => Ride.State == eGameState.Wipeout, 120, "wipeout");
			float distance = Ride.Distance;
			Assert.True(distance > 20f);
			World.StepUntil(() => Ride.Shown("Panel_WIPEOUT"), 600, "wipeout notice");
			Assert.Equal(eGameState.GameOver, Ride.State);
			World.StepUntil(() => Ride.Shown("Panel_GAME_OVER"), 300, "game over panel");
			Assert.Equal(distance, Ride.Distance);
			Assert.Equal(distance, Ride.Globals.GetFloat("best_distance", true).Value);
			Assert.Equal(100f + distance, Ride.Globals.GetFloat("total_distance", true).Value);
			Assert.Equal(distance, PlayerPrefs.GetFloat("GameGlobalsTable.FLOAT.best_distance"));
			Assert.Contains(World.Logged("PlayGames"), l => l.Contains("score " + Mathf.CeilToInt(distance)));
			Assert.Contains(World.Logged("Flurry"), l => l.Contains("GameOver"));
			// the total is added after the game-over save: the next save (the app sent away) keeps it
			World.Do("pause");
			Assert.Equal(100f + distance, PlayerPrefs.GetFloat("GameGlobalsTable.FLOAT.total_distance"));
		}

		[Fact]
		public void RidersWithoutSomePartsStillBoostLoseTheHelmetAndEndTheRun() {
			World.Launch();
			Content.Avatars[1].dataTableRef = null;	// a rider whose lock is kept in no table
			World.StepUntil(() => World.Find<MainMenu>() != null, 600, "main menu");
			AvatarConfig rider = GameGlobals.Instance.avatars[0];	// the rider ridden: no helmet model, no ragdoll
			rider.helmetPrefab = null;
			rider.gameplayPrefab.transform.Find("Ragdoll").tag = "Untagged";
			rider.vfxBoostPrefab = Engine.CreatePrefab("Sparks");	// an effect that follows nothing
			Ride.Globals.GetBool("first_time_user_experience", true).Value = false;
			CoreTests.ToGameplay();
			GameGlobals.Instance.activeGameConfig.disableObstacles = true;
			World.Do("click Ride", "frames 30", "key Space", "frames 30");
			Assert.True(Ride.Globals.GetBool("boosting", true).Value);

			Ride.Place("Helmet", 5f);
			World.StepUntil(() => Ride.Int("protection") == 1, 120, "helmet on");
			Ride.Place("Barrel", 5f);
			World.StepUntil(() => Ride.Stat("counter_helmet_saves") == 1, 120, "helmet save");
			Assert.Equal(0, Ride.Int("protection"));
			World.Do("frames 90");
			Ride.Place("Barrel", 5f);
			World.StepUntil(() => Ride.State == eGameState.GameOver, 900, "game over");
			Assert.Contains(World.Logged("Flurry"), l => l.Contains("GameOver"));
		}

		[Fact]
		public void TheFirstRideStopsAtTheSwipePromptUntilTheRightSwipe() {
			Ride.Start(firstTime: true);
			PlayerControl player = Ride.Player;
			World.StepUntil(() => Ride.Shown("Overlay_FTUE_SWIPE"), 300, "swipe prompt");
			float distance = Ride.Distance;
			World.Do("frames 60", "tap 100 600");
			Assert.Equal(distance, Ride.Distance);
			World.Do("swipe up", "frames 10");
			Assert.False(Ride.Shown("Overlay_FTUE_SWIPE"));
			Assert.Equal(1, player.lane);
			Assert.True(Ride.Distance > distance);

			// in a side lane, only the swipe back to the middle lane goes on
			World.StepUntil(() => Ride.Shown("Overlay_FTUE_SWIPE"), 300, "second prompt");
			distance = Ride.Distance;
			World.Do("swipe up", "frames 30");
			Assert.True(Ride.Shown("Overlay_FTUE_SWIPE"));
			Assert.Equal(distance, Ride.Distance);
			World.Do("swipe down", "frames 10");
			Assert.False(Ride.Shown("Overlay_FTUE_SWIPE"));
			Assert.Equal(0, player.lane);
			Assert.True(Ride.Distance > distance);
			Assert.Equal(eGameState.Normal, Ride.State);
		}

		[Fact]
		public void TheCameraRisesWithSpeedAndSwingsToTheCrash() {
			Ride.Start(obstacles: false);
			Transform cam = Camera.main.transform;
			CameraConfig view = GameGlobals.Instance.activeGameConfig.cameraConfiguration;
			World.Do("frames 30");
			Assert.Equal(view.startCamera.position.y, cam.localPosition.y, 2);
			World.Do("key Space", "frames 60");
			float boosted = cam.localPosition.y;
			Assert.True(boosted > view.startCamera.position.y + 0.05f, "camera height " + boosted);
			Assert.True(Camera.main.fieldOfView > view.startCamera.fov);
			World.Do("frames 300");
			Assert.True(cam.localPosition.y < boosted, "camera eases down with the speed");
			// the view switch: one view, so the index stays on it
			Ride.Player.playerCamera.NextCamera();
			Assert.Equal(0, GameGlobals.Instance.cameraIndex);

			// the crash draws its camera at random: from this seed, the crash camera and slow motion
			UnityEngine.Random.InitState(12);
			Ride.Place("Barrel", 5f);
			World.StepUntil(() => Ride.State == eGameState.Wipeout, 120, "wipeout");
			World.StepUntil(() => Time.timeScale < 0.5f, 120, "slow motion");
			World.StepUntil(() => cam.localPosition.z > view.crashCamera.position.z / 2f, 600, "crash camera swing");
			World.StepUntil(() => Ride.State == eGameState.GameOver, 900, "game over");
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void PauseStopsTheRegisteredObjectsAndResumeRestartsThem() {
			Ride.Start(obstacles: false);
			Transform coin = Ride.Place("Coin", 30f).transform;
			World.Do("frames 30", "click Pause");
			Assert.True(Ride.Shown("Overlay_PAUSE"));
			Assert.True(GameGlobals.isPaused);
			float distance = Ride.Distance, x = coin.position.x;
			World.Do("frames 60");
			Assert.Equal(distance, Ride.Distance);
			Assert.Equal(x, coin.position.x);
			Assert.False(Ride.Player.enabled);

			World.Do("click Resume", "frames 30");
			Assert.False(Ride.Shown("Overlay_PAUSE"));
			Assert.False(GameGlobals.isPaused);
			Assert.True(Ride.Distance > distance);
			Assert.True(coin.position.x < x);
		}
	}
}
