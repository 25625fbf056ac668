using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using IXTADOR.Core;
using IXTADOR.Lanrirex;
namespace Game.Tests {
	public class ZzScratchRideTests {
		[Fact]
		public void Seeds() {
			var w = new StringWriter();
			for (int seed = 13; seed <= 40; seed++) {
				Ride.Start(obstacles: false, seed: seed);
				World.Do("frames 30", "key Space", "frames 360");
				Ride.Place("Barrel", 5f);
				World.StepUntil(() => Ride.State == eGameState.Wipeout, 120, "wipeout");
				int cam = (int)typeof(PlayerControl).GetField("camType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ride.Player);
				w.WriteLine(seed + " camType " + cam);
			}
			File.WriteAllText("/tmp/tr/seeds.txt", w.ToString());
		}
	}
}
