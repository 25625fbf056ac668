using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The player: `dotnet run --project example -- [--data DIR] [--seed N] [--debug]` builds the content,
/// loads the Boot scene and then plays the commands typed on standard input.
/// </summary>
public static class Program {
	/// <summary>The development start (--debug): only there does the main menu have the data-table editor.</summary>
	public static bool DebugStart;

	public static int Main(string[] args) {
		string data = "save";
		int seed = System.Environment.TickCount;
		bool debug = false;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], out seed)) i++;
			else if (args[i] == "--debug") debug = true;
			else {
				System.Console.Error.WriteLine("usage: dotnet run --project example -- [--data DIR] [--seed N] [--debug]");
				return 2;
			}
		}
		Start(data, seed, debug);
		Commands.Run(System.Console.In);
		return 0;
	}

	/// <summary>What the player does at launch: the data folder, the seed, the content, the Boot scene.</summary>
	public static void Start(string dataFolder, int seed, bool debug = false) {
		DebugStart = debug;
		Directory.CreateDirectory(dataFolder);
		Engine.SetDataPath(Path.GetFullPath(dataFolder));
		Random.InitState(seed);
		Content.Build();
		SceneManager.LoadScene("Boot");
	}
}
