/*
 * Keeps one persistent component that holds game-wide state. That state is the gameplay variation
 * copied from a list of choices, a scene id-to-filename map built from it, a copy of its controls,
 * per-session avatar clones, and progress values (coins, lives, distances) kept in data tables.
 * Awake keeps the instance that the static Instance accessor resolves, marks it to survive scene
 * loads and destroys any other copy before running setup. Setup selects variation 0, which copies
 * the config and its controls and builds the scene map, and each frame Update pushes the config's
 * curve and scale values to global shader floats. Static helpers pause and resume a registered
 * list of GameObjects, saving rigidbody velocities on suspend, and switch scene lights and the
 * main camera.
 */
using AdvancedInspector;
using IXTADOR.Lanrirex;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using IXTADOR.Core.Data;

namespace IXTADOR.Core
{
    public class GameGlobals : MonoBehaviour 
    {
        #region Common Properties

        /// <summary>
        /// Private copy of one entry of availableGameConfigurations, so runtime edits never alter
        /// the configured variations; it stays null until activeGameConfig or
        /// SetActiveGameplayConfig fills it.
        /// </summary>
        [Header("Active Gameplay Variation:")]
        IXTADOR.Lanrirex.GameConfig m_GameConfig;

        /// <summary>
        /// Maps scene ids to scene targets for the active config and is rebuilt whenever the config
        /// changes; GetSceneFilenameFromId needs it built first, otherwise the ContainsKey call
        /// hits a null dictionary.
        /// </summary>
        Dictionary<string, string> sceneMapper;


        [Header("Possible Gameplay Variations:")]
        public IXTADOR.Lanrirex.GameConfig[] availableGameConfigurations;

        [Header("Game (Common) Properties:")]
        private DataTable m_GameGlobalsTable;
                
        /// <summary>
        /// Clones of AvatarsRef made on first use of avatars, so lock and selection changes during
        /// a session land on the clones and not on the referenced assets.
        /// </summary>
        [Header("Avatar Collection")] 
        private AvatarConfig[] m_Avatars;
        public AvatarConfig[] AvatarsRef;

        #endregion

        #region Game Specific Properties

        [Header("Game (Specific) Properties:")]
        private float m_Distance;
        private float m_totalDistance;
        /// <summary>
        /// Cached handle to the best_distance entry, fetched once on the first get or set of
        /// bestDistance.
        /// </summary>
        private DataVar<float> bestDistanceVar;
        public float lastJumpDistance;
        public float speed;
                

        [Header("Game Camera:")]
        public int cameraIndex;

        #endregion

        #region Controls Property

        [Header("Controls Config")]
        IXTADOR.Lanrirex.ControlsConfig m_ActiveControls;

        #endregion



        [Header("Show or Hide Art:")]
        public bool showArtPrefabs;
        public int gameVariation;

 
        /// <summary>
        /// Static and null until AppAwake creates an empty list on the kept instance.
        /// </summary>
        public static List<string> TrackSegmentList = null;
        /// <summary>
        /// Flipped by TogglePause and reset to false on each surviving Awake.
        /// </summary>
        public static bool isPaused;

        #region Lighting and Camera Settings

        /// <summary>
        /// Ambient intensities that ChangeLightAndCamera applies: gameAmbientLight for normal play,
        /// characterAmbientLight when only the character light is on.
        /// </summary>
        public static float gameAmbientLight = 0.2f;
        public static float characterAmbientLight = 0.3f;

        #endregion

        #region Accessors
 
        [Inspect]
        public GameConfig activeGameConfig
        {
            get {
                // Lazy fallback for reads that come before SetActiveGameplayConfig: it copies
                // variation 0 and builds the scene map, so availableGameConfigurations must hold
                // at least one entry.
                if (m_GameConfig == null) {
                    m_GameConfig = availableGameConfigurations[0].Copy();
                    MakeSceneMap();
                }
                return m_GameConfig;
            }
        }        

        public DataTable GameGlobalTable
        {
            // The table is looked up by name once and cached; if the lookup returns null, the next
            // access tries again.
            get{ if (m_GameGlobalsTable == null){
                    m_GameGlobalsTable = DataManager.Instance.GetTableByName("GameGlobalsTable");
                }
                return m_GameGlobalsTable;
            }
        }

        public int coins
        {
            // Unlike bestDistance, coins and lives fetch their entry from the first data table on
            // every get and set instead of caching it.
            get{ DataVar<int> coins = DataManager.Instance.dataTables[0].GetInt("coins", true);
                return coins.Value; }

            set{ DataVar<int> coins = DataManager.Instance.dataTables[0].GetInt("coins", true); 
                   coins.Value = value; }

        }

        public int lives
        {
            get{ DataVar<int> lives = DataManager.Instance.dataTables[0].GetInt("lives", true);
                return lives.Value; }

            set{ DataVar<int> lives = DataManager.Instance.dataTables[0].GetInt("lives", true); 
                    lives.Value = value; }
        }

        public AvatarConfig[] avatars
        {
            get{ // if Avatars have not been cloned for this session, clone
                   // Cloning happens once for the life of this component, so later reads all
                   // return the same clones.
                   if (m_Avatars == null)
                   {
                     m_Avatars = new AvatarConfig[AvatarsRef.Length];
                    for (int i = 0; i < AvatarsRef.Length; i++)
                    {
                        m_Avatars[i] = Object.Instantiate(AvatarsRef[i]);
                    } 
                   }
 
                return m_Avatars;}
        }

        public List<AvatarConfig> GetLockedAvatars()
        {
            List<AvatarConfig> lockedAvatars = new List<AvatarConfig>();

            foreach (AvatarConfig config in avatars)
            {
                // Locked here means not selectable for play, while GetUnlockedCharacters and
                // GetCharactersUnlockedCount test the locked flag, so the two lists are not
                // guaranteed to be complements.
                if (config.isSelectableForPlay())
                {
                    continue;
                }
                
                lockedAvatars.Add (config);
            }

            return lockedAvatars;
        }

     

        public List<AvatarConfig> GetUnlockedCharacters()
        {
            List<AvatarConfig> unlockedCharacters = new List<AvatarConfig>();

            for (int i = 0; i < avatars.Length; i++)
            {
                if (avatars[i].locked == false){unlockedCharacters.Add(avatars[i]);}
            }
            return unlockedCharacters;
        }

        public int GetCharactersUnlockedCount()
        {
            int unlockedCharacters = 0;

            for (int i = 0; i < avatars.Length; i++)
            {
                if (avatars[i].locked == false){unlockedCharacters++;}
            }
            return unlockedCharacters;
        }

        // typically for Prizes, but will check that all avatars are unlocked 
        public bool AllAvatarsUnlocked()
        {
            foreach (AvatarConfig config in avatars)
            {
                if (config.locked)
                {
                    return false;
                }
            }
            return true;
        } 

        /// <summary>
        /// Compares by reference against the session clones, so passing an element of AvatarsRef
        /// rather than of avatars returns -1.
        /// </summary>
        public int GetAvatarIndex(AvatarConfig avatarTgt){
            int retVal = -1;
            for (int i = 0; i < avatars.Length; i++)
            {
                if (avatarTgt == avatars[i]){
                    retVal = i;
                    break;
                }
            }
            return retVal;
        }
        #endregion


        /// <summary>
        /// The setter keeps the value in a field and mirrors it to the distance table entry, but
        /// the getter returns the field, so a table change made elsewhere is not seen here.
        /// </summary>
        public float distance
        {
            get { return m_Distance; }
            set
            {
                m_Distance = value;
                DataVar<float> distanceData = GameGlobalTable.GetFloat("distance", true);
                distanceData.Value = m_Distance;
            }
        }

        public float totalDistance
        {
            // Unlike distance, the getter reads the table entry directly, so m_totalDistance only
            // holds the last value written through this property.
            get { return GameGlobalTable.GetFloat("total_distance", true).Value; }
            set
            {
                m_totalDistance = value;
                DataVar<float> distanceData = GameGlobalTable.GetFloat("total_distance", true);
                distanceData.Value = m_totalDistance;
            }
        }

        public float bestDistance
        {
            get{
                if (bestDistanceVar == null) {
                    bestDistanceVar = GameGlobalTable.GetFloat("best_distance", true);
                }
                return bestDistanceVar.Value;
            }
            set
            {
                if (bestDistanceVar == null) {
                    bestDistanceVar = GameGlobalTable.GetFloat("best_distance", true);
                }
                bestDistanceVar.Value = value;
            }
        }


        [Inspect]
        public ControlsConfig activeControls
        {
            get {
                // Copies the controls of the active config on first access; OnDisable clears the
                // copy so the next read makes a fresh one, and SetActiveGameplayConfig replaces
                // it.
                if (m_ActiveControls == null) {
                    m_ActiveControls = activeGameConfig.controlConfiguration.Copy();
                }
                return m_ActiveControls; }
        }





        /// <summary>
        /// Selecting the config first builds the scene map and controls before anything else can
        /// look them up.
        /// </summary>
        private void AppAwake() {
            SetActiveGameplayConfig(0);
            TrackSegmentList = new List<string> ();
        }

        private void OnDisable() {
            m_ActiveControls = null;
        }

        /// <summary>
        /// Reading activeGameConfig here also creates the config lazily if it has not been set yet.
        /// </summary>
        private void Update() {
            
            // update shader settings:
            Shader.SetGlobalFloat("_XCurve", activeGameConfig._XCurve);
            Shader.SetGlobalFloat("_YCurve", activeGameConfig._YCurve);
            Shader.SetGlobalFloat("_Scale", activeGameConfig._Scale);
        }


        public void SetActiveGameplayConfig(int gameTypeIndex)
        {
            // Wraps the index to the array length, for example index 5 with 3 variations selects
            // variation 2.
            gameTypeIndex = gameTypeIndex % availableGameConfigurations.Length;
            m_GameConfig = availableGameConfigurations[gameTypeIndex].Copy();
            
            // reset active controls:
            m_ActiveControls = m_GameConfig.controlConfiguration.Copy();

            MakeSceneMap();
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so every scene id within one config must be
        /// unique.
        /// </summary>
        private void MakeSceneMap(){
            sceneMapper = new Dictionary<string, string>();
            for (int i = 0; i < m_GameConfig.scenes.Length; i++)
            {
                sceneMapper.Add(m_GameConfig.scenes[i].id, m_GameConfig.scenes[i].sceneTarget);
            }
        }

        /// <summary>
        /// Exit callbacks run before the scene mapped to the MainMenu id is loaded, so subscribers
        /// still see the current scene.
        /// </summary>
        public void QuitGameToMenus()
        {
            ExitGame();
            SceneManager.LoadScene(GetSceneFilenameFromId("MainMenu"));
        }

        /// <summary>
        /// An unknown id logs an error and returns an empty string rather than throwing.
        /// </summary>
        public string GetSceneFilenameFromId(string id)
        {
            if (sceneMapper.ContainsKey(id))
                return sceneMapper[id];
            else
                MWLog.LogError("Unknown Scene Key:" + id);

            return string.Empty;
        }


        #region Singleton

        private static GameGlobals _instance;
        /// <summary>
        /// Resolution order: the cached instance, then any GameGlobals already in the scene, then a
        /// new instance from the _GameGlobals prefab in Resources.
        /// </summary>
        public static GameGlobals Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (GameGlobals)FindObjectOfType(typeof(GameGlobals));

                    if (_instance == null)
                    {
                        Object resourcePrefab = Resources.Load("_GameGlobals", typeof (GameObject));
                        GameObject obj = Instantiate(resourcePrefab, Vector3.zero, Quaternion.identity) as GameObject;

                        _instance = obj.GetComponent<GameGlobals>();
                    }
                }
                return _instance;
            }
        }


        #endregion

        #region Common Core



        public delegate void StartNewGameDelegate();
        [Header("Common Core:")]
        public StartNewGameDelegate OnStartNewGame;

        public delegate void ExitGameDelegate();
        public ExitGameDelegate OnGameExit;

        public eGameState state;

        // Use this for initialization
        private void Awake()
        {
            // Calling Instance here resolves the single kept instance; any other copy is destroyed
            // and returns before setup, so AppAwake runs only for the kept one.
            if (Instance == this)
            {
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // init
            isPaused = false;

            AppAwake();

            MWLog.SetFlagEnabled(263);
        }

        /// <summary>
        /// Runs the subscribed callbacks if there are any; with none subscribed it does nothing.
        /// </summary>
        public void StartNewGame() {
            if (OnStartNewGame != null) {
                OnStartNewGame();
            }
        }

        public void ExitGame() {
            if (OnGameExit != null) {
                OnGameExit();
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// With CharacterLight true, only lights named Character Light stay on; otherwise every
        /// light except those is on. The main camera is found by object name, and a missing camera
        /// or Camera component is skipped.
        /// </summary>
        public static void ChangeLightAndCamera(bool CharacterLight, bool enableCamera)
        {
            Light[] lights = FindObjectsOfType(typeof(Light)) as Light[];
            if (CharacterLight)
            {
                foreach (Light light in lights)
                {
                    if (light.name == "Character Light") { light.enabled = true; }
                    else { light.enabled = false; }
                }

                RenderSettings.ambientIntensity = characterAmbientLight;
            }
            else
            {
                foreach (Light light in lights)
                {
                    if (light.name != "Character Light") { light.enabled = true; }
                    else { light.enabled = false; }
                }

                RenderSettings.ambientIntensity = gameAmbientLight;
            }

            GameObject mainCamera = GameObject.Find("Main Camera");
            if (mainCamera != null)
            {
                Camera cam = mainCamera.GetComponent<Camera>();
                if (cam != null)
                {
                    cam.enabled = enableCamera;
                }
            }
        }


        
        /// <summary>
        /// Targets the first PlayerControl found in the scene and does nothing if none exists.
        /// </summary>
        public static void PlayEngineSound(bool play)
        {
             PlayerControl pc = Object.FindObjectOfType<PlayerControl>();
             if (pc != null) {
                    pc.PlayEngine(play);
             }
        }


        /// <summary>
        /// Snapshot of one GameObject's behaviours, animations, animators and rigidbodies, taken
        /// when Register is called; components added afterwards are not covered by Suspend or
        /// Resume.
        /// </summary>
        public class PausedObject
        {
            public GameObject gameObject;
            public Animation[] animation;
            public Animator[] animators;
            public Rigidbody[] rb;
            public Vector3[] velocity;
            public Vector3[] angularVelocity;
            public MonoBehaviour[] components;


            public PausedObject()
            {

            }

            public void Register(GameObject pObj)
            {
                gameObject = pObj;
                // GetComponentsInChildren without includeInactive skips inactive children, so
                // those are not captured.
                components = pObj.GetComponentsInChildren<MonoBehaviour>();
                animation = pObj.GetComponentsInChildren<Animation>();
                animators = pObj.GetComponentsInChildren<Animator>();
                rb = pObj.GetComponentsInChildren<Rigidbody>();

                // Velocity buffers are sized to the rigidbody count so index i always pairs with
                // rb[i].
                angularVelocity = new Vector3[rb.Length];
                velocity = new Vector3[rb.Length];
            }

            /// <summary>
            /// The type checks are exact GetType matches, so only ObjectShouldPause and GameGlobals
            /// themselves stay enabled and their subclasses are disabled. Velocities are saved
            /// before Sleep so that Resume can restore the motion.
            /// </summary>
            public void Suspend()
            {
                for (int i = 0; i < components.Length; i++)
                {
                    if (components[i].GetType() == typeof(ObjectShouldPause))
                        continue;
                    if (components[i].GetType() == typeof(GameGlobals))
                        continue;

                    components[i].enabled = false;
                }
                if (rb != null)
                {
                    for (int i = 0; i < rb.Length; i++)
                    {
                        angularVelocity[i] = rb[i].angularVelocity;
                        velocity[i] = rb[i].velocity;
                        rb[i].Sleep();
                    }
                }

                if (animation != null)
                {
                    for (int i = 0; i < animation.Length; ++i)
                    {
                        animation[i].enabled = false;
                    }
                }

                if (animators != null)
                {
                    for (int i = 0; i < animators.Length; ++i)
                    {
                        animators[i].enabled = false;
                    }
                }
            }

            /// <summary>
            /// Enables every captured behaviour except the two excluded types, including any that
            /// were already disabled before Suspend, then restores each saved velocity and wakes
            /// the body.
            /// </summary>
            public void Resume()
            {
                for (int i = 0; i < components.Length; i++)
                {
                    if (components[i].GetType() == typeof(ObjectShouldPause))
                        continue;
                    if (components[i].GetType() == typeof(GameGlobals))
                        continue;

                    components[i].enabled = true;
                }
                if (rb != null)
                {
                    for (int i = 0; i < rb.Length; i++)
                    {
                        rb[i].angularVelocity = angularVelocity[i];
                        rb[i].velocity = velocity[i];
                        rb[i].WakeUp();
                    }
                }

                if (animation != null)
                {
                    for (int i = 0; i < animation.Length; ++i)
                    {
                        animation[i].enabled = true;
                    }
                }

                if (animators != null)
                {
                    for (int i = 0; i < animators.Length; ++i)
                    {
                        animators[i].enabled = true;
                    }
                }
            }

            /// <summary>
            /// Drops the references held by this entry once it is removed from the pause list.
            /// </summary>
            public void Reset()
            {
                gameObject = null;
                for (int i = 0; i < components.Length; i++)
                {
                    components[i] = null;
                }
                for (int i = 0; i < rb.Length; i++)
                {
                    rb[i] = null;
                }
                for (int i = 0; i < animation.Length; ++i)
                {
                    animation[i] = null;
                }
            }
        }
        /// <summary>
        /// Shared by all instances and created on the first AddToPauseList call.
        /// </summary>
        static List<PausedObject> pausedObjs;
        


        public static void TogglePause()
        {
            // The flag flips even when no list exists. An object registered while paused is not
            // suspended, and the next toggle calls Resume on it.
            isPaused = !isPaused;
            if (pausedObjs == null)
                return;
            if (isPaused)
            {
                foreach (PausedObject pausedObj in pausedObjs)
                {
                    pausedObj.Suspend();
                }
            }
            else
            {
                foreach (PausedObject pausedObj in pausedObjs)
                {
                    pausedObj.Resume();
                }
            }
        }

        void OnDestoy() { pausedObjs = null;  }

        // some game globals
        // pausasable items
        public static void AddToPauseList(GameObject pObjArg)
        {
            // Registration is skipped for a GameObject that already has an entry, so each object
            // is captured at most once.
            if(pausedObjs == null)
                pausedObjs = new List<PausedObject>();

            foreach (PausedObject pausedObj in pausedObjs)
            {
                if (pausedObj.gameObject == pObjArg)
                    return;
            }
            PausedObject po = new PausedObject();
            po.Register(pObjArg);
            pausedObjs.Add(po);
        }

        /// <summary>
        /// Method removes a PauseObject (associated w/a GameObject from the list)
        /// </summary>
        /// <param name="pObjArg"></param>
        public static void RemoveFromPauseList(GameObject pObjArg)
        {
            // Returning right after Remove keeps the foreach from continuing over the changed
            // list; only the first matching entry is removed.
            if (pausedObjs == null)
                return;
            foreach (PausedObject pausedObj in pausedObjs)
            {
                if (pausedObj.gameObject != pObjArg)
                    continue;
                else
                {
                    pausedObjs.Remove(pausedObj);
                    pausedObj.Reset();
                    return;
                }
            }
        }

        #endregion Misc

    }
}
