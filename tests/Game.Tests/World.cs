using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
	/// <summary>
	/// The world every test starts from: the engine cleared, the game's static state back at its
	/// start values, a fresh data folder, a fixed seed; then the start's own launch.
	/// </summary>
	public static class World {
		static List<(FieldInfo field, object value)> statics;
		public static string DataFolder;

		/// <summary>Clears everything and launches the game as the start does (Boot scene loaded); debug: the development start.</summary>
		public static void Launch(int seed = 1, string dataFolder = null, bool debug = false) {
			Clear();
			DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Program.Start(DataFolder, seed, debug);
		}

		/// <summary>Launches again on the same data folder, as a later run of the app would.</summary>
		public static void Relaunch(int seed = 1) => Launch(seed, DataFolder);

		/// <summary>The engine and the game's statics back to their start values.</summary>
		public static void Clear() {
			Commands.Out = TextWriter.Null;
			Engine.Reset();
			statics ??= Statics().Select(f => (f, f.GetValue(null))).ToList();
			foreach (var (field, value) in statics) {
				if (value is IList list) list.Clear();
				else if (value is IDictionary map) map.Clear();
				field.SetValue(null, value);
			}
		}

		static IEnumerable<FieldInfo> Statics() {
			var types = new List<Type>();
			foreach (Assembly a in new[] { typeof(IXTADOR.Core.GameGlobals).Assembly, typeof(Content).Assembly })
				foreach (Type t in a.GetTypes()) {
					if (!t.ContainsGenericParameters) types.Add(t);
					Type b = t.BaseType;
					if (b != null && b.IsGenericType && !b.ContainsGenericParameters && b.Assembly == a) types.Add(b);
				}
			return types.Distinct().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral && !f.IsInitOnly);
		}

		/// <summary>Runs frames until the condition holds; fails past the limit.</summary>
		public static void StepUntil(Func<bool> condition, int maxFrames = 3000, string what = "condition") {
			for (int i = 0; i < maxFrames; i++) {
				if (condition()) return;
				Engine.Step();
			}
			Assert.True(condition(), what + " not reached in " + maxFrames + " frames");
		}

		/// <summary>Runs one console command line, as the player types it.</summary>
		public static void Do(params string[] lines) {
			foreach (string l in lines) Commands.Execute(l);
		}

		/// <summary>The log lines printed under a source ("[source] ...").</summary>
		public static List<string> Logged(string source) =>
			Engine.LogLines.Where(l => l.StartsWith("[" + source + "]")).ToList();

		public static T Find<T>(string name = null) where T : Component =>
			UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => name == null || c.gameObject.name == name);
	}
}
