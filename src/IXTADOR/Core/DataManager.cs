using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;

namespace IXTADOR.Core
{
	/// <summary>
	/// Persistent owner of every DataTable and of the session end time that feeds offline
	/// cooldowns.
	/// </summary>
	public class DataManager : MonoBehaviour
	{
		private static DataManager _instance;

		public static DataManager Instance
		{
			get {
				if(_instance == null)
				{
					_instance = (DataManager)FindObjectOfType(typeof(DataManager));
					if(_instance == null)
					{
						GameObject obj = Resources.Load("_DataManager", typeof(GameObject)) as GameObject;
						GameObject inst = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
						_instance = inst.GetComponent<DataManager>();
					}
				}
				
				return _instance;
			}
		}
		
		private bool bDestroy = false;
		private System.DateTime currentDateTime;
		private System.DateTime oldDateTime;
		
		private static string SESSION_END_TIME = "Common.SessionEndTime";

		//do NOT add things to this array,
		// you must make a new file or folder for compartmentalized data,
		// this is a master list of all data
		public DataTable[] dataTables;
		
		void OnDisable()
		{
		}
		
		void OnApplicationQuit()
		{
		}
		
		/// <summary>
		/// Saving here also covers the duplicate destroyed in Awake, which writes its tables too.
		/// </summary>
		void OnDestroy()
		{
			bDestroy = true;
			Save ();
		}

		
		void Awake()
		{
			if( Instance == this )
			{
				DontDestroyOnLoad( gameObject );
				currentDateTime = System.DateTime.Now;
			}
			else
			{
				Destroy( gameObject );
				return;
			}
		}
		
		void OnEnable()
		{
			// A duplicate destroyed in Awake loads nothing over the session's tables.
			if( Instance == this )
			{
				Load();
			}
		}
		
		/// <summary>
		/// Pausing saves and resuming reloads, so the time away is charged to the cooldowns.
		/// </summary>
		void OnApplicationPause( bool bPause )
		{
			if( bPause )
			{
				Save();
			}
			else
			{
				Load ();
			}
		}
		
		public void Load()
		{
			// GET HOW MUCH TIME HAS PASSED SINCE LAST UPDATE
			if( PlayerPrefs.HasKey(SESSION_END_TIME) )
			{
				oldDateTime = System.DateTime.FromBinary( System.Convert.ToInt64( PlayerPrefs.GetString( SESSION_END_TIME ) ) );
				currentDateTime = System.DateTime.Now;
			}
			else
			{
				currentDateTime = System.DateTime.Now;
				oldDateTime = currentDateTime;
			}

			// Elapsed wall time since the last Save. It is zero on first run, and it is cut to int
			// milliseconds below, at most int.MaxValue (about 24 days).
			System.TimeSpan duration = System.TimeSpan.FromMilliseconds(currentDateTime.Subtract( oldDateTime ).TotalMilliseconds);

			for( int i = 0; i < dataTables.Length; i++ )
			{
				if( dataTables[i] == null )
					continue;
				
				dataTables[i].Load();
			}

			CooldownTimers ct = GetComponent<CooldownTimers>();
			if( ct != null )
			{
				ct.Adjust((int)System.Math.Min(duration.TotalMilliseconds, int.MaxValue));
			}
		}
		
		public void Save()
		{
			for( int i = 0; i < dataTables.Length; i++ )
			{
				if( dataTables[i] == null )
					continue;

				dataTables[i].Save();
			}

			//update last save time
			PlayerPrefs.SetString (SESSION_END_TIME, System.DateTime.Now.ToBinary().ToString ());

			//store
			PlayerPrefs.Save ();
		}

		public DataTable GetTableByName( string tgtId )
		{
			for( int i = 0; i < dataTables.Length; i++ )
			{
				if( dataTables[i] == null )
					continue;
				
				if( dataTables[i].name != tgtId )
					continue;
				
				return dataTables[i];
			}
			
			MWLog.LogError("Cannot Find DataTable:"+tgtId);
			// An unknown name logs and returns the first table instead of null, so the caller gets
			// the wrong table silently.
			return dataTables[0];
		}
	}
}
