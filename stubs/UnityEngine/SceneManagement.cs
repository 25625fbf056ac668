// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built by the builders the host registers.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	internal sealed class SceneData {
		public readonly string name;
		public bool loaded;
		public readonly List<GameObject> roots = new List<GameObject>();
		public SceneData(string name) { this.name = name; }
	}

	/// <summary>A scene load; isDone turns true once the load has run on a later frame.</summary>
	public class AsyncOperation : YieldInstruction {
		internal string sceneName;
		internal LoadSceneMode mode;
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene {
		internal readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		public string name => data?.name;
		public static bool operator ==(Scene a, Scene b) => a.data == b.data;
		public static bool operator !=(Scene a, Scene b) => a.data != b.data;
		public override bool Equals(object o) => o is Scene s && s.data == data;
		public override int GetHashCode() => data?.GetHashCode() ?? 0;
	}

	public static class SceneManager {
		public static int sceneCount => Engine.scenes.Count;
		public static Scene GetSceneAt(int index) => new Scene(Engine.scenes[index]);
		public static Scene GetActiveScene() => new Scene(Engine.activeScene);
		/// <summary>Loads on the next frame, as Unity does.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
			Engine.QueueLoad(sceneName, mode);
	}
}
