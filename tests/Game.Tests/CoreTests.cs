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
	/// <summary>The jobs of the game's core: saved progress, audio, widgets, services, debug tools, file format.</summary>
	public class CoreTests {
		/// <summary>Launches and waits for the main menu.</summary>
		internal static void ToMenu() {
			World.Launch();
			World.StepUntil(() => World.Find<MainMenu>() != null, 600, "main menu");
			World.Do("frames 2");
		}

		/// <summary>From the main menu into the gameplay scene's start panel.</summary>
		internal static void ToGameplay() {
			World.Do("click Play");
			World.StepUntil(() => SceneManager.GetActiveScene().name == "Gameplay" && World.Find<MenuManager>() != null, 600, "gameplay");
			World.Do("frames 2");
		}

		/// <summary>The text the player sees on the object of that name, or null when it is not shown.</summary>
		internal static string Text(string name) {
			string line = Commands.Screen().FirstOrDefault(l => l.StartsWith("  " + name + ": "));
			return line?.Substring(name.Length + 4);
		}

		static AudioSource[] Sources => AudioManager.Instance.GetComponents<AudioSource>();
		static AudioSource Music => Sources[18];	// 16 one-shot channels, 2 loop channels, then music

		[Fact]
		public void ProgressIsSavedAndCooldownsRunAlsoWhileAway() {
			ToMenu();
			World.Do("click Settings", "slide MusicVolume 0.3", "click MusicMute", "frames 1");
			Content.TimersTable.GetInt("cooldown_free_gift").Value = 3600000;	// an hour
			Content.TimersTable.GetInt("cooldown_gift_info").Value = 300000;	// five minutes
			World.Do("frames 60");
			int left = Content.TimersTable.GetInt("cooldown_free_gift").Value;
			Assert.InRange(left, 3600000 - 1100, 3600000 - 900);
			World.Do("pause", "quit");

			// the player comes back ten minutes later
			PlayerPrefs.SetString("Common.SessionEndTime", DateTime.Now.AddMinutes(-10).ToBinary().ToString());
			PlayerPrefs.Save();
			World.Relaunch();
			World.StepUntil(() => World.Find<MainMenu>() != null, 600, "main menu");
			World.Do("click Settings", "frames 1");
			Assert.Equal("Music volume: 30 %", Text("MusicVolumeValue"));
			Assert.Equal("Music: off", Text("MusicMuteOn"));
			Assert.InRange(Content.TimersTable.GetInt("cooldown_free_gift").Value, left - 600000 - 10000, left - 600000);
			Assert.Equal(0, Content.TimersTable.GetInt("cooldown_gift_info").Value);
			Assert.Equal(0, Content.TimersTable.GetInt("cooldown_next_quest").Value);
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

			World.Do("click Settings", "slide MusicVolume 0.5", "frames 1");
			Assert.Equal(0.25f, Music.volume, 3);
			World.Do("click MusicMute", "frames 1");
			Assert.False(Music.isPlaying);
			World.Do("click MusicMute", "frames 1");
			Assert.True(Music.isPlaying);

			ToGameplay();
			Assert.Equal("AUDIO_MUSIC_Gameplay", Music.clip.name);
			World.Do("click Riders", "frames 2", "click SelectRider", "frames 6");
			Assert.Contains(Sources.Take(16), s => s.isPlaying && s.clip.name == "AUDIO_SFX_CharacterSelect_Select");
			Assert.Equal(0.075f, Music.volume, 3);	// ducked to 30 %
			World.Do("frames 60");
			Assert.Equal(0.25f, Music.volume, 3);
		}
	}
}
