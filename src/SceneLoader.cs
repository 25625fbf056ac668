using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader: MonoBehaviour {
	public List<SceneLoaderListener> listeners;

	[Header ("Must Load Scenes")]
	public string[] MustLoadScenes;
	[Header ("Conditional Scenes")]
	public ConditionalScene[] ConditionalScenes;

	public ConditionalScene[] AdControlConditionalScenes;

	private void Awake() {
		// Replaces the serialized list, so listeners set in the inspector or added before Awake
		// are dropped.
		listeners = new List<SceneLoaderListener>();
	}

	public void AddListener( SceneLoaderListener l ) {
		listeners.Add (l);
	}

	public void RemoveListener( SceneLoaderListener l ) {
		listeners.Remove (l );
	}

	public void LoadScenes() {
		// For each string name in MustLoadScenes: Load
		for (int i=0; i < MustLoadScenes.Length; i++) {
			SceneManager.LoadScene (MustLoadScenes[i], LoadSceneMode.Additive);
		}

		// For each ConditionalScene: Load if enabled
		for (int i=0; i < ConditionalScenes.Length; i++) {
			ConditionalScene c = ConditionalScenes [i];
			// Empty array slots are skipped.
			if (c != null) {
				if (c.SceneEnabled == true) {
					SceneManager.LoadScene (c.SceneName, LoadSceneMode.Additive);
				}
			}
		}

		// Adding or removing a listener from inside onScenesLoaded changes the list mid-loop and
		// throws.
		foreach (SceneLoaderListener listener in listeners) {
			listener.onScenesLoaded ();
		}
	}

	private void Update() {
	}
}
