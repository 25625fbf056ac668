using System.Collections;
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

		// The additive loads complete on the next frame, so the listeners are told then.
		StartCoroutine (NotifyListeners ());
	}

	private IEnumerator NotifyListeners() {
		yield return null;
		// A copy, so a listener may add or remove itself inside onScenesLoaded.
		foreach (SceneLoaderListener listener in listeners.ToArray ()) {
			listener.onScenesLoaded ();
		}
	}

	private void Update() {
	}
}
