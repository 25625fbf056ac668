using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using IXTADOR.Core;
using IXTADOR.Lanrirex;
namespace Game.Tests {
	public class ZzScratchRideTests {
		[Fact]
		public void Dbg() {
			var w = new StringWriter();
			Ride.Start(firstTime: true);
			Commands.Out = w;
			for (int i = 0; i < 10; i++) {
				w.WriteLine("en=" + Ride.Player.isActiveAndEnabled + " paused=" + GameGlobals.isPaused + " fdt=" + Time.fixedDeltaTime + " ts=" + Time.timeScale + " d=" + Ride.Distance + " st=" + Ride.State + " sp=" + Ride.Speed + " pos=" + Ride.Player.transform.position + " t=" + Time.time + " fc=" + Time.frameCount);
				World.Do("frames 30");
			}
			World.Do("screen");
			File.WriteAllText("/tmp/tr/dbg.txt", w.ToString() + string.Join("\n", Engine.LogLines.Where(l => !l.Contains("key Distance"))));
		}
	}
}
