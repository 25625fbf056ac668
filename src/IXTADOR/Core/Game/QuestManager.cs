using IXTADOR.Core.Character;
using IXTADOR.Core.Data;
using UnityEngine;

namespace IXTADOR.Core.Game {

	/// <summary>
	/// The QuestManager handles all bootstrapping of the quest system. This
	/// does the following:
	/// 
	///     1. Manages what quest is up next
	///     2. Manages the UI notifications (icon and quest description in pause menu)
	/// 
	/// Quest data management is extremely simple. Here are the steps:
	/// 
	///    1. Maintain a serializable list of QuestTable items (ScriptableObjects)
	/// 
	///    2. Sequentially iterate over the list of quests and run through each
	///       quest based on the game's persistent quest index variable. The
	///       list is cycled through, starting over after the last quest.
	/// 
	///    3. Notifications are handled by polling the gameStats.quest_counter_x
	///       variable (Where X is the current quest bring completed). When the
	///       achievement takes place (Determined by the gameStats.quest_counter_x's
	///       counter being incremented), this class will enable a GUI notification
	/// 
	/// When a Quest is activated, the UIDisplayTable is populated with some
	/// QuestTable data. Quest data is still available outside of the
	/// UIDisplayTable, but may not be trivial to locate.
	///
	/// </summary>

    public class QuestManager : MonoBehaviour {
		// singleton instance
		static QuestManager _instance;

        /// <summary>
        /// The quest order follows this array. questIndex indexes into it and wraps to 0 after the
        /// last entry.
        /// </summary>
        public DataTable[] availableQuests;    // Source data

        private DataTable m_UIDataTable = null;
        private DataTable m_GameStats = null;
        private DataTable m_GameGlobals = null;
        /// <summary>
        /// Set in OnDestroy but never read here.
        /// </summary>
        private bool bDestroy;
        
        private DataVar<int> gameStatCounter;
        private DataVar<int> gameStatTarget;

        private DataTable questDataTable;

        /// <summary>
        /// A stored quest_index at or past availableQuests.Length (a shorter list) wraps around it.
        /// </summary>
        private DataTable GetDataTableFromTableIndex(int index)
        {
            return availableQuests[index % availableQuests.Length];
        }

        public static QuestManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (QuestManager)FindObjectOfType(typeof(QuestManager));
                    if (_instance == null)
                    {
                        GameObject obj = Resources.Load("_QuestManager", typeof(GameObject)) as GameObject;
                        _instance = (Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<QuestManager>();
                    }
                }

                return _instance;
            }
        }

        public DataTable UIDataTable
        {
            get
            {

                if (m_UIDataTable == null)
                {
                    m_UIDataTable = DataManager.Instance.GetTableByName("UIDisplayTable");
                }

                return m_UIDataTable;
            }
        }

        public DataTable gameStats
        {
            get
            {
                if (m_GameStats == null)
                {
                    m_GameStats = DataManager.Instance.GetTableByName("GameStats");
                }

                return m_GameStats;
            }
        }

        public DataTable gameGlobals
        {
            get
            {
                if (m_GameGlobals == null)
                {
                    m_GameGlobals = DataManager.Instance.GetTableByName("GameGlobalsTable");
                }

                return m_GameGlobals;
            }
        }

        /// <summary>
        /// This runs on each enable, before Start, so a notification flag left set earlier does not
        /// show at launch.
        /// </summary>
        private void OnEnable()
        {
            // if this isn't done, the UI notification will trigger immediately
            UIDataTable.GetBool("UI_DisplayNotification", true).Value = false;
        }

        private void OnDisable()
        {
        }

        private void OnApplicationQuit()
        {
        }

        void OnDestroy()
        {
            bDestroy = true;
        }

        private void Awake()
        {
            // The first instance found is kept across scenes. Any duplicate destroys itself and
            // returns before doing anything else.
            if (Instance == this)
            {
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
                return;
            }
        }

        private void Start()
        {
            // Only a quest saved as active is restored. Otherwise nothing is loaded until
            // ActivateNextQuest is called.
            if (gameStats.GetBool("quest_config_active", true).Value == true)
            {
                RestoreActiveQuest();
            }
        }

        /// <summary>
        /// Restores the most recent active quest, but does not reset the
        /// collection counter to 0.
        /// </summary>
        private void RestoreActiveQuest()
        {
            questDataTable = GetDataTableFromTableIndex(questIndex);
            
            // false keeps the saved counter, so progress survives a restart.
            SetupQuestVars(false);
        }

        /// <summary>
        /// Stored in the persistent GameGlobalsTable, so the position in the cycle lasts across
        /// sessions.
        /// </summary>
        public int questIndex
        {
            get { return gameGlobals.GetInt("quest_index", true).Value; }
            set { gameGlobals.GetInt("quest_index", true).Value = value; }
        }

        /// <summary>
        /// Starts a quest. This is used by the MonoBehaviour Achieve_Quest in
        /// order to load new tables.
        /// </summary>
        public void ActivateNextQuest()
        {
            questDataTable = GetDataTableFromTableIndex(questIndex);
            
            gameStats.GetBool("quest_config_active", true).Value = true;
            gameStats.GetString("quest_config_name", true).Value = questDataTable.name;

            // true zeroes the counter, so every activation starts the new quest from nothing.
            SetupQuestVars(true);
            Oblebex.MULFlurry.LogEvent("QuestCreated", new System.Collections.Generic.Dictionary<string, string> { { "Type", questDataTable.name } });
        }

        /// <summary>
        /// Manages the quests' DataVars and triggering resets of the collection
        /// counter.
        /// </summary>
        /// <param name="bReset">Should we reset the counter?</param>
        private void SetupQuestVars(bool bReset)
        {
            // The quest table supplies the first int var named "target_*" as the goal and the
            // first "counter_*" var as the name of the GameStats counter to watch.
            gameStatTarget = questDataTable.FindIntFromPrefix("target_");

            DataVar<bool> debugQuests = gameGlobals.GetBool("debug_quests", false);

            DataVar<int> gameStatsCounterSource = questDataTable.FindIntFromPrefix("counter_");

            if (gameStatsCounterSource != null)
            {
                // The counter lives in gameStats under the same name as the quest table's var, so
                // progress is saved with the stats and not the quest asset.
                gameStatCounter = gameStats.GetInt(gameStatsCounterSource.name, true);
                if (bReset)
                {
                    gameStatCounter.Value = 0;
                }

                // now monitoring the GameStatsTable's Counter_0 variable, 
                // calling MonitorQuestState when it changes
                gameStatCounter.OnChanged += MonitorQuestState;

                bool criticalCollection = false;
                DataVar<bool> critter = questDataTable.FindBoolFromName("critter_collection");
                if(critter != null)
                {
                    criticalCollection = critter.Value;
                }

                // this is a config setting, but not one tied directly to the config
                // for a quest. this setting is supposed to be used across mutlitple
                // quests

                gameGlobals.GetBool("critter_collection", true).Value = criticalCollection;
            }
            else
            {
                MWLog.LogCritical("Unable to start QUEST - invalid DataTable config");
            }
            
            // ui feedback updated every quest start, even if old quest is doin' it
            UIDataTable.GetString("UI_QuestDescription", false).Value = questDataTable.GetString("active_description", true).Value;
        }

        public bool HasActiveQuest()
        {
            if (questDataTable != null)
            {
                return true;
            }
            return false;
        }

        public bool IsCompleted()
        {
            // No quest is loaded. gameStatTarget is assumed non-null once a counter exists.
            if (gameStatCounter == null)
            {
                return false;
            }

            if(gameStatCounter.Value >= gameStatTarget.Value)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when a quest finishes. Advances the stored quest index.
        /// </summary>
        public void AdvanceQuest()
        {
            Oblebex.MULFlurry.LogEvent("QuestCompleted", new System.Collections.Generic.Dictionary<string, string> { { "Type", questDataTable.name } });
            // stop monitoring the original variable
            gameStatCounter.OnChanged -= MonitorQuestState;
            
            // turn the quest activity boolean off
            gameStats.GetBool("quest_config_active", true).Value = false;
            gameStatCounter = null;

            // reset our local table so we know we don't have a valid table loaded
            // if this app quits between now and the next quest being generated
            questDataTable = null;
            // Wraps to 0. With 3 quests the indices run 0, 1, 2, 0.
            questIndex++;

            // cycle through them
            if (questIndex >= availableQuests.Length)
            {
                questIndex = 0;
            }

            // reset per-quest config settings 
            gameGlobals.GetBool("critter_collection", true).Value = false;
        }

        /// <summary>
        /// DataVar<int> callback method for monitoring Counter_0 (or whatever is
        /// plugged into gameStatsCounterSource).
        /// </summary>
        /// <param name="dataVar">The Dirty Data Variable that just got changed</param>
        public void MonitorQuestState(DataVar<int> dataVar)
        {
            UpdateQuestStateAndShow();
        }

        private void UpdateQuestStateAndShow()
        {
            if (gameStatCounter == null)
            {
                return;
            }

            bool showNotification = false;
            int counter = gameStatCounter.Value;
            int target = gameStatTarget.Value;
            
            // counter can't take us beyond the target
            if(counter <= target)
            {
                showNotification = true;

                // Sound and "Quest Completed!" fire only when the counter hits the target exactly.
                // A jump straight past it skips both.
                if (counter == target)
                {
                    IXTADOR.Core.Audio.AudioManager.Instance.TriggerOneShot("AUDIO_SFX_Quest_Finished");
                    UIDataTable.GetString("UI_QuestDescription", true).Value = "Quest Completed!";
                    counter = gameStatTarget.Value;
                }

                UIDataTable.GetInt("UI_QuestCounter", true).Value = counter;
                UIDataTable.GetInt("UI_QuestTarget", true).Value = target;

                UIDataTable.GetBool("UI_DisplayNotification", true).Value = showNotification;
            }
        }

    }
}
