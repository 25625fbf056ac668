/*
 * Drives the core services through their public calls once CoreTests.ToMenu has brought the game
 * to the main menu. It checks results through what the services leave behind: Engine.LogLines for
 * reported errors, PlayerPrefs for saved values, and the AudioSource components on the
 * AudioManager for what plays. The facts work on shared singletons and Content assets, so changes
 * such as coin's playbackRule or the registered NightConfig stay visible to later code in the same
 * run. Frames are advanced with World.Do so clips can end, which ties the audio assertions to the
 * lengths of the content's clips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using IXTADOR.Core;
using IXTADOR.Core.Audio;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex;

namespace Game.Tests {
	/// <summary>The rules the core rests on: data tables, time formats, the audio manager, the globals hub.</summary>
	public class CoreRuleTests {
		/// <summary>
		/// A table keeps one object per var, so GetInts()[id] and GetInt(id) give the same
		/// instance. A missing id gives null and logs an error. Save writes only the vars that are
		/// saved, under keys made of table name, type and id, and Load reads back only those keys.
		/// </summary>
		[Fact]
		public void DataTablesLookUpSaveAndLoadOnlyTheirSavedVars() {
			CoreTests.ToMenu();
			DataTable t = Content.GlobalsTable;
			Assert.Same(t.GetInts()["coins"], t.GetInt("coins"));
			Assert.Null(t.GetInt("gems"));
			Assert.Contains("[Error] GetInt->gems Does NOT exist", Engine.LogLines);
			Assert.Null(t.GetFloat("coins", false));	// each type has its own ids
			Assert.Equal("cost_per_prize_machine_play", t.FindIntFromPrefix("cost_").name);
			Assert.Null(t.FindIntFromPrefix("gem"));
			Assert.Same(t.GetBool("helmet_on"), t.FindBoolFromName("helmet_on"));
			Assert.Same(Content.GlobalsTable, DataManager.Instance.GetTableByName("Nope"));	// the first table, and an error
			Assert.Contains("[Error] Cannot Find DataTable:Nope", Engine.LogLines);

			// told counts OnChanged calls on coins: the 777 assignment makes it 1, the later Value
			// = 1 makes it 2, and Save and Load must leave it there.
			int told = 0;
			t.GetInt("coins").OnChanged += v => told++;
			t.GetInt("coins").Value = 777;
			t.GetInt("lives").Value = 5;
			t.GetBool("first_time_user_experience").Value = false;
			t.GetFloat("best_distance").Value = 12.5f;
			t.Save();
			Assert.Equal(1, told);
			Assert.Equal(777, PlayerPrefs.GetInt("GameGlobalsTable.INT.coins"));
			// Bools are stored through the int calls, with false written as 0.
			Assert.Equal(0, PlayerPrefs.GetInt("GameGlobalsTable.BOOL.first_time_user_experience"));
			Assert.Equal(12.5f, PlayerPrefs.GetFloat("GameGlobalsTable.FLOAT.best_distance"));
			// lives was set to 5, yet no key was written, so it is not a saved var.
			Assert.False(PlayerPrefs.HasKey("GameGlobalsTable.INT.lives"));

			PlayerPrefs.SetInt("GameGlobalsTable.BOOL.first_time_user_experience", 2);	// any non-zero reads true
			// With its key gone, Load leaves best_distance at the 3 set below instead of resetting
			// it.
			PlayerPrefs.DeleteKey("GameGlobalsTable.FLOAT.best_distance");
			PlayerPrefs.SetInt("GameGlobalsTable.INT.lives", 3);	// a key of a var that is not saved is left alone
			t.GetInt("coins").Value = 1;
			t.GetInt("lives").Value = 9;
			t.GetFloat("best_distance").Value = 3f;
			t.Load();
			// Traced: coins goes from 1 back to 777 from its key, lives keeps 9, the stored 2
			// reads as true, and best_distance keeps 3.
			Assert.Equal((777, 9, true, 3f), (t.GetInt("coins").Value, t.GetInt("lives").Value,
				t.GetBool("first_time_user_experience").Value, t.GetFloat("best_distance").Value));
			Assert.Equal(2, told);	// loading sets without telling the listeners
		}

		/// <summary>
		/// 5400000 ms is 90 minutes, so 1h 30m; 3723000 is 3600000 + 120000 + 3000, so 1h 2m 3s.
		/// </summary>
		[Fact]
		public void ToolsFormatMillisecondsWrappingHoursAtADay() {
			Assert.Equal("1h 30m", Tools.GetHoursMinutesTimer(5400000));
			Assert.Equal("1h 2m 3s", Tools.GetHoursMinutesSecondsTimer(3723000));
			// 25 * 3600000 is 90000000 ms, and hours wrap at 24, so 25 hours show as 1h.
			Assert.Equal("1h 0m 0s", Tools.GetHoursMinutesSecondsTimer(25 * 3600000));
			// 999 ms is under a second and is cut down to 0s.
			Assert.Equal("0h 0m 0s", Tools.GetHoursMinutesSecondsTimer(999));
			Assert.Equal(5400000, Tools.HoursMinutesToMiliseconds(1, 30));
		}

		[Fact]
		public void AudioPicksClipsByRuleAndKeepsToItsChannels() {
			CoreTests.ToMenu();
			AudioManager audio = AudioManager.Instance;
			AudioSource[] src = audio.GetComponents<AudioSource>();
			AudioEvent coin = Content.AudioEvents.First(e => e.id == "AUDIO_SFX_Pickup_Coin");
			// Each pick lands on src[0], because the 20 frames after the previous pick let that
			// clip end and free the first channel. A pick records the clip's index in
			// coin.audioClips.
			List<int> Picks(int n) {
				var picks = new List<int>();
				for (int i = 0; i < n; i++) {
					audio.TriggerOneShot(coin.id);
					picks.Add(Array.IndexOf(coin.audioClips, src[0].clip));
					World.Do("frames 20");	// the 0.3 s clip ends and frees its channel
				}
				return picks;
			}
			List<int> noRepeat = Picks(30);
			// Thirty picks under the shown rule use all three clips and never play the same clip
			// twice in a row.
			Assert.Equal(3, noRepeat.Distinct().Count());
			Assert.All(noRepeat.Zip(noRepeat.Skip(1)), p => Assert.NotEqual(p.First, p.Second));
			coin.playbackRule = eRandomType.Sequentially;
			List<int> sequence = Picks(6);
			// Sequential play steps the index by one and wraps after the last clip, for example 1,
			// 2, 0, 1.
			Assert.All(sequence.Zip(sequence.Skip(1)), p => Assert.Equal((p.First + 1) % 3, p.Second));

			// the avatar's own voice when the event exists, the plain event otherwise
			audio.TriggerOneShot("AUDIO_SFX_Crashed", "_Comic");
			audio.TriggerOneShot("AUDIO_SFX_Crashed", "_Pixel");
			// The _Pixel request falls back to the plain event and lands on src[1], because the
			// Comic clip still holds src[0].
			Assert.Equal(("AUDIO_SFX_Crashed_Comic", "AUDIO_SFX_Crashed"), (src[0].clip.name, src[1].clip.name));
			// sixteen one-shot channels: the rest are dropped; one-shots never loop
			for (int i = 0; i < 20; i++) audio.TriggerOneShot("AUDIO_SFX_Engine_Loop");
			// The two crash clips hold two of the sixteen channels, so only 14 of the 20 requests
			// find a free channel and 6 are dropped. None of them loops, although the clip is the
			// loop sound.
			Assert.Equal(14, src.Take(16).Count(s => s.isPlaying && s.clip.name == "AUDIO_SFX_Engine_Loop" && !s.loop));
			// A full pool drops new sounds rather than taking over a busy channel.
			Assert.Equal("AUDIO_SFX_Crashed_Comic", src[0].clip.name);
			// two loop channels
			AudioSource a = audio.TriggerLoopedSFX("AUDIO_SFX_Engine_Loop", null), b = audio.TriggerLoopedSFX("AUDIO_SFX_Engine_Loop", null);
			Assert.True(a != null && b != null && a != b && a.loop && b.loop);
			// Only two loop channels exist, so a third request gets null. Once a is stopped, that
			// same source is handed out again.
			Assert.Null(audio.TriggerLoopedSFX("AUDIO_SFX_Engine_Loop", null));
			a.Stop();
			Assert.Same(a, audio.TriggerLoopedSFX("AUDIO_SFX_Engine_Loop", null));

			// muted effects: loops pause, nothing new plays
			World.Do("frames 130");	// the 2 s one-shots end, the loops go on
			Assert.True(a.isPlaying && b.isPlaying);
			Content.SettingsTable.GetBool("SFXMuted").Value = true;
			// The loops pause as soon as the setting changes, with no frame stepped.
			Assert.False(a.isPlaying || b.isPlaying);
			audio.TriggerOneShot("AUDIO_SFX_Nitro");
			// The nitro one-shot is refused while muted, so none of the sixteen one-shot channels
			// plays.
			Assert.DoesNotContain(src.Take(16), s => s.isPlaying);
			Content.SettingsTable.GetBool("SFXMuted").Value = false;
			Assert.True(a.isPlaying && b.isPlaying);
		}

		/// <summary>
		/// Scene ids map through the active config's scenes list, and an unknown id gives an empty
		/// name and logs an error. The config index wraps around the number of available
		/// configurations.
		/// </summary>
		[Fact]
		public void GameGlobalsMapsScenesOfTheActiveConfigAndWrapsItsIndex() {
			CoreTests.ToMenu();
			GameGlobals globals = GameGlobals.Instance;
			Assert.Equal("Gameplay", globals.GetSceneFilenameFromId("Gameplay"));
			Assert.Equal("", globals.GetSceneFilenameFromId("Credits"));
			Assert.Contains("[Error] Unknown Scene Key:Credits", Engine.LogLines);

			var night = ScriptableObject.CreateInstance<GameConfig>();
			night.name = "NightConfig";
			night.descriptionShort = "Night ride";
			night.controlConfiguration = Content.Controls;
			night.scenes = new[] { new GameConfig.SceneMapper { id = "MainMenu", sceneTarget = "NightMenu" } };
			Engine.RegisterResource(night.name, night);
			globals.availableGameConfigurations = new[] { Content.Config, night };
			// With two configs, index 3 wraps to 3 % 2 = 1, which is NightConfig.
			globals.SetActiveGameplayConfig(3);
			Assert.Equal("Night ride", globals.activeGameConfig.descriptionShort);
			Assert.NotSame(night, globals.activeGameConfig);	// a copy: play leaves the asset alone
			Assert.Equal("NightMenu", globals.GetSceneFilenameFromId("MainMenu"));
			// NightConfig maps only MainMenu, so Gameplay has no entry there.
			Assert.Equal("", globals.GetSceneFilenameFromId("Gameplay"));
			// 4 % 2 = 0 gives back Content.Config, the Endless ride.
			globals.SetActiveGameplayConfig(4);
			Assert.Equal("Endless ride", globals.activeGameConfig.descriptionShort);
			Assert.Equal("Gameplay", globals.GetSceneFilenameFromId("Gameplay"));
		}
	}
}
