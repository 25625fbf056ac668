using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using IXTADOR.Lanrirex.Menus;

namespace Game.Tests {
	public class MetaProbeTests {
		static StreamWriter w;
		static void S(string tag) { w.WriteLine("==== " + tag + " frame " + Time.frameCount); foreach (var l in Commands.Screen()) w.WriteLine(l); w.Flush(); }
		static bool Panel(string p) { var m = MenuManager.Instance; return m != null && m.GetPanelById(p) != null && m.GetPanelById(p).activeSelf; }
		[Fact]
		public void Probe() {
			w = new StreamWriter("/tmp/tm/probe.txt");
			try {
			World.Launch();
			World.StepUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 600, "main menu");
			Content.GlobalsTable.GetInt("coins").Value = 1000; Content.GlobalsTable.GetBool("first_time_user_experience").Value = false;
			World.Do("click Play", "frames 5");
			S("gameplay");
			World.Do("click Ride");
			World.StepUntil(() => Panel("Panel_GAME_OVER"), 20000, "game over");
			S("gameover");
			World.Do("frames 60");
			S("gameover+60");
			World.Do("click Banner_FREE_GIFT", "frames 30");
			S("gift");
			World.Do("click Banner_FREE_GIFT", "frames 30");
			S("gift2");
			World.Do("click Banner_VIDEO_PROMO", "frames 400");
			S("video");
			World.Do("click PopupOk", "click Banner_RATE_APP", "frames 2");
			S("rate");
			World.Do("click Banner_TEST_DRIVE", "frames 2");
			S("testdrive");
			World.Do("click Share", "frames 2");
			S("share");
			World.Do("click ShareNow", "frames 2");
			S("sharenow");
			World.Do("key Escape", "frames 60");
			S("closed");
			World.Do("click Banner_PRIZE_OFFER", "frames 2");
			S("prize");
			World.Do("click Spin", "frames 200");
			S("spun");
			} finally {
			foreach (var l in Engine.LogLines) w.WriteLine("LOG " + l);
			w.Close();
			}
		}
	}
}
