using UnityEngine;

/// <summary>
/// The start-up scenes: Boot holds the _Loading object, Loading its screen, and the two scenes
/// that its SceneLoader adds (Services, with the quest manager, always; CrashReporting while enabled).
/// </summary>
public static class BootScenes {
	/// <summary>A prefab instance placed in the scene, under the prefab's own name.</summary>
	static GameObject Place(string prefab) {
		var go = (GameObject)Object.Instantiate(Resources.Load(prefab));
		go.name = prefab;
		return go;
	}

	public static void Boot() {
		Place("_Loading");
	}

	public static void Loading() {
		var canvas = Ui.Node("LoadingScreen");
		Ui.Text(canvas.transform, "LoadingTitle", "Loading...");
		Ui.Text(canvas.transform, "LoadingTip", "Tip: swipe up or down to change lanes");
	}

	public static void Services() {
		Ui.Node("Analytics").AddComponent<EBFlurryInit>();
		Place("_ExternalGameServices");
		Place("_QuestManager");
	}

	public static void CrashReporting() {
		Ui.Node("CrashReporting").AddComponent<EBCrashlyticsDataVarHooks>();
	}
}
