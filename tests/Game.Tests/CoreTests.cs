using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Fabric.Crashlytics;
using IXTADOR.Core;
using IXTADOR.Core.Audio;
using IXTADOR.Lanrirex.Menus;
using IsoEdFileFormat;

namespace Game.Tests {
	/// <summary>The game's core: saved progress, audio, widgets, services, debug tools, file format.</summary>
	public class CoreTests {
		/// <summary>Launches (debug: the development start) and waits for the main menu.</summary>
		internal static void ToMenu(bool debug = false) {
			World.Launch(debug: debug);
			World.StepUntil(() => World.Find<MainMenu>() != null, 600, "main menu");
			World.Do("frames 2");
		}

		/// <summary>From the main menu into the gameplay scene's start panel.</summary>
		internal static void ToGameplay() {
			World.Do("click Play");
			World.StepUntil(() => MenuManager.Instance != null && Shown("Panel_START") && GameGlobals.Instance.speed > 0f, 900, "start panel");
		}

		/// <summary>The text the player sees on the object of that name, or null when it is not shown.</summary>
		internal static string Text(string name) {
			string line = Commands.Screen().FirstOrDefault(l => l.StartsWith("  " + name + ": "));
			return line?.Substring(name.Length + 4);
		}

		internal static bool Shown(string name) => Engine.LiveObjects().Any(go => go.name == name && go.activeInHierarchy);

		static AudioSource[] Sources => AudioManager.Instance.GetComponents<AudioSource>();
		static AudioSource Music => Sources[18];	// 16 one-shot channels, 2 loop channels, then music

		/// <summary>Notes the loaded scenes when the scene loader reports them loaded.</summary>
		class ScenesHeard : SceneLoaderListener {
			public string scenes;
			public void onScenesLoaded() => scenes = Commands.Screen().First();
		}

		[Fact]
		public void SceneLoaderTellsItsListenersOnceTheScenesAreLoaded() {
			World.Launch();
			var heard = new ScenesHeard();
			World.Find<SceneLoader>().AddListener(heard);
			World.StepUntil(() => heard.scenes != null, 10, "scenes loaded");
			Assert.Equal("scenes: Loading, Services, CrashReporting", heard.scenes);
		}

		[Fact]
		public void ProgressIsSavedAndCooldownsRunAlsoWhileAway() {
			ToMenu();
			World.Do("click Settings", "frames 2", "slide MusicVolume 0.3", "click MusicMute", "frames 1");
			Content.TimersTable.GetInt("cooldown_free_gift").Value = 3600000;	// an hour
			Content.TimersTable.GetInt("cooldown_gift_info").Value = 300000;	// five minutes
			World.Do("frames 60");
			int left = Content.TimersTable.GetInt("cooldown_free_gift").Value;
			Assert.InRange(left, 3600000 - 1100, 3600000 - 900);
			// the app goes to the background and comes back ten minutes later
			World.Do("pause");
			PlayerPrefs.SetString("Common.SessionEndTime", DateTime.Now.AddMinutes(-10).ToBinary().ToString());
			World.Do("resume");
			left -= 600000;
			Assert.InRange(Content.TimersTable.GetInt("cooldown_free_gift").Value, left - 1000, left);
			Assert.Equal(0, Content.TimersTable.GetInt("cooldown_gift_info").Value);	// stops at zero
			Assert.Equal(0, Content.TimersTable.GetInt("cooldown_next_quest").Value);
			// a later scene holding its own DataManager loads nothing over the session's values
			Content.GlobalsTable.GetInt("coins").Value = 777;
			UnityEngine.Object.Instantiate(Resources.Load("_DataManager"));
			World.Do("frames 1");
			Assert.Equal(777, Content.GlobalsTable.GetInt("coins").Value);
			Assert.InRange(Content.TimersTable.GetInt("cooldown_free_gift").Value, left - 1100, left);

			World.Do("quit");
			World.Relaunch();
			World.StepUntil(() => World.Find<MainMenu>() != null, 600, "main menu");
			World.Do("click Settings", "frames 1");
			Assert.Equal("Music volume: 30 %", Text("MusicVolumeValue"));
			Assert.Equal("Music: off", Text("MusicMuteOn"));
			Assert.InRange(Content.TimersTable.GetInt("cooldown_free_gift").Value, left - 10000, left - 1);
		}

		[Fact]
		public void MusicLinksFadesAndFollowsTheSettings() {
			ToMenu();
			Assert.Equal("AUDIO_MUSIC_Menu_Intro", Music.clip.name);
			Assert.True(Music.isPlaying);
			Assert.Equal(0.4f, Music.volume, 3);	// the event's 0.5 at the 0.8 setting
			World.Do("frames 360");	// the 6 s intro hands over to its linked loop
			Assert.Equal("AUDIO_MUSIC_Menu_Loop", Music.clip.name);
			Assert.True(Music.isPlaying && Music.loop);

			World.Do("click Settings", "frames 2", "slide MusicVolume 0.5", "frames 1");
			Assert.Equal(0.25f, Music.volume, 3);
			World.Do("click MusicMute", "frames 1");
			Assert.False(Music.isPlaying);
			World.Do("click MusicMute", "frames 1");
			Assert.True(Music.isPlaying);

			World.Do("click MusicMute");	// muted into the ride, whose start unmutes it at its set volume
			ToGameplay();
			Assert.Equal("AUDIO_MUSIC_Gameplay", Music.clip.name);
			Assert.Equal(0.25f, Music.volume, 3);
			World.Do("click Riders", "frames 2", "click SelectRider", "frames 6");
			Assert.Contains(Sources.Take(16), s => s.isPlaying && s.clip.name == "AUDIO_SFX_CharacterSelect_Select");
			Assert.Equal(0.075f, Music.volume, 3);	// ducked to 30 %
			World.StepUntil(() => Music.volume > 0.076f, 60, "fade up");
			Assert.InRange(Music.volume, 0.08f, 0.2f);	// fades back up step by step
			World.Do("frames 60");
			Assert.Equal(0.25f, Music.volume, 3);
			World.Do("click Home", "frames 100");	// the ride ends without a crash: its engine loop stops
			Assert.DoesNotContain(Sources.Skip(16).Take(2), s => s.isPlaying);
		}

		[Fact]
		public void WidgetsShowTheTablesTickAwardsAndTimePanels() {
			ToMenu();
			Assert.Equal("Coins: 250", Text("Coins"));
			Assert.Equal("Best distance: 0", Text("BestDistance"));
			World.Do("click Settings", "frames 2");
			Assert.Equal("Sound volume: 80 %", Text("SoundVolumeValue"));
			Assert.Equal("Sound: on", Text("SoundMuteOff"));
			World.Do("slide SoundVolume 0.25", "click SoundMute", "frames 2");
			Assert.Equal("Sound volume: 25 %", Text("SoundVolumeValue"));
			Assert.Equal(0.25f, Content.SettingsTable.GetFloat("SFXVolume").Value);
			Assert.Equal("Sound: off", Text("SoundMuteOn"));
			Assert.Null(Text("SoundMuteOff"));

			// a pending award ticks into the wallet: at most 1000, 100, 10 and 1 per tick
			Content.GlobalsTable.GetInt("award_coins").Value = 2500;
			World.StepUntil(() => Content.GlobalsTable.GetInt("coins").Value != 250, 10, "first tick");
			Assert.Equal(1361, Content.GlobalsTable.GetInt("coins").Value);
			World.StepUntil(() => Content.GlobalsTable.GetInt("award_coins").Value == 0, 600, "award paid");
			World.Do("frames 1");
			Assert.Equal("Coins: 2750", Text("Coins"));

			ToGameplay();
			World.Do("click Ride", "frames 90");
			float distance = GameGlobals.Instance.distance;
			Assert.True(distance > 0f);
			Assert.Equal(distance.ToString("N2"), Text("Distance"));
			Assert.Equal(GameGlobals.Instance.speed.ToString("N2"), Text("Speed"));
			Assert.Equal("0", Text("GasCans"));
			Assert.Equal("Coins: 0", Text("RideCoins"));

			bool done = false;
			MenuManager.Instance.AwardUserCoinsWithAnimation(() => done = true, 100);
			World.Do("frames 2");
			Assert.Equal("+100 coins", Text("CoinsWon"));
			World.Do("frames 150");
			Assert.True(done);
			Assert.False(MenuManager.Instance.coinGet.gameObject.activeSelf);

			// the wipeout notice moves on to game over, whose banners show after a moment
			MenuManager.Instance.OnGameOver();
			World.Do("frames 2");
			Assert.NotNull(Text("WipeoutTitle"));
			World.Do("frames 125");
			Assert.NotNull(Text("GameOverTitle"));
			Assert.Null(Text("WipeoutTitle"));
			Assert.False(Shown("Banners"));
			World.Do("frames 30");
			Assert.True(Shown("Banners"));
		}

		[Fact]
		public void AnalyticsEventsAndCrashKeysFollowThePlay() {
			ToMenu();
			Assert.Equal(new[] { "[Flurry] session started with key YOUR_FLURRY_ANDROID_API_KEY", "[Flurry] event Test" }, World.Logged("Flurry"));
			Assert.Equal("Off", Crashlytics.Keys[EBCrashlyticsDataVarHooks.kDebugStatus]);
			Assert.False(Crashlytics.DebugMode);
			Assert.False(Crashlytics.Keys.ContainsKey(EBCrashlyticsDataVarHooks.kCoins));

			ToGameplay();
			World.Do("click Ride", "frames 60");
			Assert.Contains("StartPlay {Coins=250, Character=Rookie}", FlurryAnalytics.Flurry.Events);
			Assert.Equal("Rookie", Crashlytics.Keys[EBCrashlyticsDataVarHooks.kCharacter]);
			Assert.Equal(GameGlobals.Instance.distance.ToString(), Crashlytics.Keys[EBCrashlyticsDataVarHooks.kDistance]);
			Content.GlobalsTable.GetInt("coins").Value += 5;
			Assert.Equal("255", Crashlytics.Keys[EBCrashlyticsDataVarHooks.kCoins]);
		}

		[Fact]
		public void PreviewSnapshotsKeepOnlyTheLastTexture() {
			ToMenu();
			ToGameplay();
			World.Find<KodakMoment>().PreviewMode = true;	// a capture every frame
			World.Do("frames 1");
			Texture2D first = KodakMoment.LastSavedSnapshot;
			World.Do("frames 1");
			Assert.NotSame(first, KodakMoment.LastSavedSnapshot);
			Assert.True(first == null);	// the earlier one destroyed
		}

		[Fact]
		public void SupportMailCarriesTheStateAndSettings() {
			ToMenu();
			World.Do("click Settings", "frames 2", "slide SoundVolume 0.25", "click Shaders", "frames 1", "click Support");
			string url = Assert.Single(World.Logged("URL")).Substring(6);
			Assert.StartsWith("mailto:support@example.com?subject=Support%20Request&body=", url);
			string body = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6));
			Assert.StartsWith("App Version: 1.0\n", body);
			Assert.Contains("\nSelected Character: Rookie\nUnlocked Characters: Rookie\nCloud Save Data dump: \nCloud Save not enabled\n", body);
			Assert.EndsWith("Settings:\n\tMusic Volume: 0.8\n\tSFX Volume: 0.25\n\tNotifications: On\n\tShaders: Off\n\tCloud Save: Off", body);
		}

		[Fact]
		public void AdsInTheEditorOfferNoVideoAndTakeTheFailurePath() {
			ToMenu();
			var ads = MULAdControl2Manager.AdControl;
			Assert.False(ads.isRewardedAdAvailable());
			Assert.False(ads.displayAd());
			Assert.Equal(7, ads.getAdparamInt("video_coins", 7));
			Assert.Equal("", ads.getLastAdNets());
			var calls = new List<string>();
			MULAdControl2Manager.Instance.DisplayIncentivizedVideoAd(() => calls.Add("started"), () => calls.Add("failed"),
				() => calls.Add("rewarded"), () => calls.Add("closed"));
			Assert.Equal(new[] { "failed" }, calls);
			Assert.Contains("[Log] AdControl: no rewarded video shown", Engine.LogLines);
			// a duplicate in the menu scene goes with it; the kept manager stays
			var manager = MULAdControl2Manager.Instance;
			new GameObject("Ads").AddComponent<MULAdControl2Manager>();
			ToGameplay();
			Assert.Same(manager, MULAdControl2Manager.Instance);
		}

		[Fact]
		public void DebugEditorChangesAChosenTableThroughItsButtonsAndFields() {
			ToMenu(true);
			World.Do("click Debug", "frames 2");
			// 1280 px wide: table buttons 160 x 48 from (192, 96) every 164 px, bools 256 x 48 from (16, 204)
			// every 260 px (IMGUI y runs down, taps up)
			World.Do("tap 436 600", "tap 400 492");
			Assert.True(Content.SettingsTable.GetBool("SFXMuted").Value);
			Assert.False(Content.GlobalsTable.GetBool("critter_collection").Value);
			World.Do("tap 272 600", "tap 144 492");
			Assert.False(Content.GlobalsTable.GetBool("first_time_user_experience").Value);
			// the INTS page: the coins field (its middle at 156, 464) takes the keyboard; what does not parse is ignored
			World.Do("tap 436 548");
			Assert.Contains("  field at 156 464: 250", Commands.Screen());
			World.Do("tap 156 464", "type 5000", "type abc", "click Debug", "frames 1");
			Assert.Equal("Coins: 5000", Text("Coins"));
		}

		[Fact]
		public void SegmentFilesRoundTripThroughXml() {
			var tile = new SaveMapTile { index = 4 };
			tile.PrepareForSaving(new Vector3(2.7f, -0.5f, 3f), "ramp", 2);
			var file = new SegmentSaveFileFormat { editMode = 1, cameraMode = 2, segmentName = "Easy_01", width = 3, height = 40, mapData = new[] { tile } };
			var xml = new XmlSerializer(typeof(SegmentSaveFileFormat));
			var text = new StringWriter();
			xml.Serialize(text, file);
			var back = (SegmentSaveFileFormat)xml.Deserialize(new StringReader(text.ToString()));
			Assert.Equal((1, 2, "Easy_01", 3, 40), (back.editMode, back.cameraMode, back.segmentName, back.width, back.height));
			SaveMapTile t = Assert.Single(back.mapData);
			Assert.Equal(new[] { 2, -1, 3 }, t.xyz);
			Assert.Equal(("ramp", 4, 2), (t.id, t.index, t.size));
		}
	}
}
