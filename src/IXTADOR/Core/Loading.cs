using System.Collections;
using IXTADOR.Core.Audio;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace IXTADOR.Core {
	
	/// <summary>
	/// Shows the loading scene, waits for the SceneLoader (if any) and a minimum
	/// display time, then loads the main menu scene asynchronously.
	/// </summary>

	public class Loading : MonoBehaviour, SceneLoaderListener
	{
		/// <summary>
		/// The singleton.
		/// </summary>
		static Loading _instance;

		/// <summary>
		/// The current loading state.
		/// </summary>
		LoadingState state;


		/// <summary>
		/// Have we loaded Scenes via SceneLoader yet?
		/// </summary>
		bool LoadingScenesViaSceneLoader = false;

		/// <summary>
		/// How long to display the loading screen (in seconds)
		/// </summary>
		float LoadingTime = 1.0f;

		/// <summary>
		/// Singleton getter.
		/// </summary>
		/// <value>The instance.</value>
		public static Loading Instance
		{
			get
			{
				if (_instance == null)
				{
					// look for existing instance; if none is found,
					// create one based on the assets in Resources folder

					_instance = (Loading)FindObjectOfType(typeof(Loading));
					if (_instance == null)
					{
						Object prefab = Resources.Load("_Loading", typeof(GameObject));
						GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
						_instance = obj.GetComponent<Loading>();
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// DontDestroyOnLoad keeps this object alive through the scene change made in the INIT
		/// state; without it Update would stop before the main menu is ever loaded. LoadingTime
		/// restarts at 2 seconds here, replacing the field default.
		/// </summary>
		void Start()
		{
			DontDestroyOnLoad(gameObject);
			state = LoadingState.INIT;
			LoadingTime = 2.0f;
		}

		void Update()
		{
			// The timer counts down from the first frame, so time spent in the scene loader counts
			// toward the minimum display time. It keeps going below zero after DONE.
			LoadingTime -= Time.deltaTime;

			switch(state)
			{
			// INIT runs once. The next frame moves on to SCENELOADER whether or not the loading
			// scene has finished appearing.
			case LoadingState.INIT:
				// load the loading scene

				SceneManager.LoadScene("Loading");
				state = LoadingState.SCENELOADER;
				break;

			case LoadingState.SCENELOADER:
				// The flag makes sure LoadScenes is started only once. The state then stays here
				// until onScenesLoaded moves it to LOADING_WAIT.
				if (!LoadingScenesViaSceneLoader)
				{
					SceneLoader sceneLoader = GetComponent<SceneLoader>();
					if (sceneLoader != null)
					{
						// The listener is added before LoadScenes is called, so a loader that
						// finishes at once still reaches onScenesLoaded.
						sceneLoader.AddListener (this);
						LoadingScenesViaSceneLoader = true;
						sceneLoader.LoadScenes();
					}
					else	// no SceneLoader, just skip it
					{
						state = LoadingState.LOADING_WAIT;
					}
				}
				break;

			case LoadingState.LOADING_WAIT:
				if (LoadingTime <= 0.0f)
				{
					state = LoadingState.GAME;
				}
				break;

			// GAME runs for one frame only. Moving straight to DONE stops a second async load of
			// the main menu on the next frame.
			case LoadingState.GAME:
				string level = GameGlobals.Instance.GetSceneFilenameFromId("MainMenu");

				StartCoroutine(LoadLevelByNameAsync(level));
				
				state = LoadingState.DONE;
				break;
			
			case LoadingState.DONE:		// do nothing
			default:
				break;
			}
		}

		/// <summary>
		/// This goes through Instance and not this, so a call on any copy loads on the singleton.
		/// </summary>
		public void LoadLevelById(string id)
		{
			Instance.LoadLevelByName (GameGlobals.Instance.GetSceneFilenameFromId(id));
		}

		void LoadLevelByName(string tgtScene)
		{
			SceneManager.LoadScene(tgtScene, LoadSceneMode.Single);
		}

		IEnumerator LoadLevelByNameAsync(string tgtScene)
		{
			AsyncOperation asyncLoader = SceneManager.LoadSceneAsync(tgtScene, LoadSceneMode.Single);
			while (!asyncLoader.isDone)
				yield return null;
		}

		/// <summary>
		/// Callback from SceneLoader. The main menu load can still wait for the remaining
		/// LoadingTime.
		/// </summary>
		public void onScenesLoaded()
		{
			state = LoadingState.LOADING_WAIT;
		}
	}
}
