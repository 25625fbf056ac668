/*
 * Holds named bool, int, float and string variables defined in the inspector and hands them out at
 * runtime as DataVar objects looked up by id. Each type's dictionary is built from its definition
 * array on first access; after that, the DataVar objects hold the live values, not the arrays.
 * Load and Save copy the vars flagged bSave to and from PlayerPrefs, under keys built from the
 * asset name, the type and the var name. DataVar raises OnChanged on every Value assignment, while
 * Set notifies only when asked to.
 */
using UnityEngine;
using System;
using AdvancedInspector;
using System.Collections.Generic;

namespace IXTADOR.Core.Data
{
	[Serializable]
	public class DataTable : ScriptableObject
	{
		/// <summary>
		/// id appears only in GetBool's error message; the persistence keys and DataManager lookups
		/// use the asset name instead.
		/// </summary>
		[UnityEngine.Header("DataTable NAME:")]
		public string id;

		[Serializable]
		public class VarDef
		{
			public string id;
			public bool bSave;
			public bool bTrack;
		};

		[Serializable]
		public class IntDef: VarDef
		{
			public int value;
		};

		[Serializable]
		public class FloatDef: VarDef
		{
			public float value;
		};

		[Serializable]
		public class BoolDef: VarDef
		{
			public bool value;
		};

		[Serializable]
		public class StringDef: VarDef
		{
			public string value;
		};


		[Descriptor("Bools", "Collection of boolean vars accessible by id...")]
		public BoolDef[] BoolVars;
		public IntDef[] IntVars;
		public FloatDef[] FloatVars;
		public StringDef[] StringVars;
		
		private Dictionary<string, DataVar<bool> > BoolDict;
		private Dictionary<string, DataVar<int> > IntDict;
		private Dictionary<string, DataVar<float> > FloatDict;
		private Dictionary<string, DataVar<string> > StringDict;
		
		/// <summary>
		/// Each getter builds its dictionary on the first call and returns the live dictionary, so
		/// changing a DataVar's Value changes the table's state.
		/// </summary>
		public Dictionary<string, DataVar<bool>> GetBools(){ if( BoolDict == null){ BuildBoolVarDictionary(); } return BoolDict; }
		public Dictionary<string, DataVar<int>> GetInts(){ if( IntDict == null){ BuildIntVarDictionary(); } return IntDict; }
		public Dictionary<string, DataVar<float>> GetFloats(){ if( FloatDict == null){ BuildFloatVarDictionary(); } return FloatDict; }
		public Dictionary<string, DataVar<string>> GetStrings(){ if( StringDict == null){ BuildStringVarDictionary(); } return StringDict; }

		/// <summary>
		/// Runs once; later calls return early. Ids must be unique within the array, because
		/// Dictionary.Add throws on a repeat.
		/// </summary>
		private void BuildBoolVarDictionary()
		{
			if( BoolDict != null )
				return;

			BoolDict = new Dictionary<string, DataVar<bool>>();
			
			for( int i = 0; i < BoolVars.Length; i++ )
			{
				BoolDict.Add( BoolVars[i].id, new DataVar<bool>( BoolVars[i].id, BoolVars[i].value, BoolVars[i].bSave, BoolVars[i].bTrack ) );
			}
		}
		
		private void BuildIntVarDictionary()
		{
			if( IntDict != null )
				return;
			
			IntDict = new Dictionary<string, DataVar<int>>();
			
			for( int i = 0; i < IntVars.Length; i++ )
			{
				IntDict.Add( IntVars[i].id, new DataVar<int>( IntVars[i].id, IntVars[i].value, IntVars[i].bSave, IntVars[i].bTrack ) );
			}
		}
		
		private void BuildFloatVarDictionary()
		{
			if( FloatDict != null )
				return;
			
			FloatDict = new Dictionary<string, DataVar<float>>();
			
			for( int i = 0; i < FloatVars.Length; i++ )
			{
				FloatDict.Add( FloatVars[i].id, new DataVar<float>( FloatVars[i].id, FloatVars[i].value, FloatVars[i].bSave, FloatVars[i].bTrack ) );
			}
		}
		
		private void BuildStringVarDictionary()
		{
			if( StringDict != null )
				return;
			
			StringDict = new Dictionary<string, DataVar<string>>();
			
			for( int i = 0; i < StringVars.Length; i++ )
			{
				StringDict.Add( StringVars[i].id, new DataVar<string>( StringVars[i].id, StringVars[i].value, StringVars[i].bSave, StringVars[i].bTrack ) );
			}
		}



		/// <summary>
		/// Returns the shared DataVar for key. For a missing key it returns null and logs an error
		/// unless errorOnNotExist is false. Whoever holds the result sees later changes and can
		/// subscribe to OnChanged.
		/// </summary>
		public DataVar<bool> GetBool( string key, bool errorOnNotExist = true )
		{
			BuildBoolVarDictionary();
			
			if( BoolDict.ContainsKey( key ) )
			{
				return BoolDict[key];
			}

			if( errorOnNotExist )
				MWLog.LogError( id + ".GetBool->"+key+" Does NOT exist" );
			return null;
		}

		public DataVar<int> GetInt( string key, bool errorOnNotExist = true )
		{
			BuildIntVarDictionary();
			
			if( IntDict.ContainsKey( key ) )
			{
				return IntDict[key];
			}
			
			if( errorOnNotExist )
				MWLog.LogError( "GetInt->"+key+" Does NOT exist" );
			return null;
		}

		public DataVar<float> GetFloat( string key, bool errorOnNotExist = true )
		{
			BuildFloatVarDictionary();
			
			if( FloatDict.ContainsKey( key ) )
			{
				return FloatDict[key];
			}

			if( errorOnNotExist )
				MWLog.LogError( "GetFloat->"+key+" Does NOT exist" );
			return null;
		}

		public DataVar<string> GetString( string key, bool errorOnNotExist = true )
		{
			BuildStringVarDictionary();
			
			if( StringDict.ContainsKey( key ) )
			{
				return StringDict[key];
			}
			
			if( errorOnNotExist )
				MWLog.LogError( "GetString->"+key+" Does NOT exist" );
			return null;
		}


		/// <summary>
		/// Overwrites each saved var whose key exists in PlayerPrefs, using Set without notify, so
		/// OnChanged listeners are not told about loaded values. Vars with no stored key keep their
		/// current value.
		/// </summary>
		public void Load()
		{
			BuildBoolVarDictionary();
			BuildIntVarDictionary();
			BuildFloatVarDictionary();
			BuildStringVarDictionary();
			
			if( BoolDict != null )
			{
				foreach( DataVar<bool> i in BoolDict.Values)
				{
					if( !i.bSave )
						continue;

					string tKey = MakeKey(i);
					
					if( PlayerPrefs.HasKey(tKey) )
					{
						// Bools are stored as ints, and any non-zero value reads as true.
						int isTrue = PlayerPrefs.GetInt(tKey);
						
						if( isTrue != 0 )
						{
							i.Set(true);
						}
						else
						{
							i.Set(false);
						}
					}
				}
			}
			
			if( IntDict != null )
			{
				foreach( DataVar<int> i in IntDict.Values)
				{
					if( !i.bSave )
						continue;
					
					string tKey = MakeKey(i);
					
					if( PlayerPrefs.HasKey(tKey) )
					{
						i.Set(PlayerPrefs.GetInt(tKey));
					}
				}
			}
			
			if( FloatDict != null )
			{
				foreach( DataVar<float> i in FloatDict.Values)
				{
					if( !i.bSave )
						continue;

					string tKey = MakeKey(i);
					
					if( PlayerPrefs.HasKey(tKey) )
					{
						i.Set(PlayerPrefs.GetFloat(tKey));
					}
				}
			}
			
			if( StringDict != null )
			{
				foreach( DataVar<string> i in StringDict.Values )
				{
					if( !i.bSave )
						continue;
					
					string tKey = MakeKey(i);

					if( PlayerPrefs.HasKey(tKey) )
					{
						i.Set(PlayerPrefs.GetString(tKey));
					}
				}
			}
		}

		/// <summary>
		/// Keys use the asset name, not id: a table named GameSettings with the bool var SFXMuted
		/// is stored under GameSettings.BOOL.SFXMuted, so renaming the asset loses its saved
		/// values.
		/// </summary>
		private string MakeKey( DataVar<bool> dataVar )
		{
			return name+".BOOL."+dataVar.name;
		}
		
		private string MakeKey( DataVar<int> dataVar )
		{
			return name+".INT."+dataVar.name;
		}
		
		private string MakeKey( DataVar<float> dataVar )
		{
			return name+".FLOAT."+dataVar.name;
		}
		
		private string MakeKey( DataVar<string> dataVar )
		{
			return name+".STRING."+dataVar.name;
		}

		/// <summary>
		/// Writes each bSave var into PlayerPrefs but does not call PlayerPrefs.Save;
		/// DataManager.Save does that after all its tables.
		/// </summary>
		public void Save()
		{
			BuildBoolVarDictionary();
			BuildIntVarDictionary();
			BuildFloatVarDictionary();
			BuildStringVarDictionary();
			
			if( BoolDict != null )
			{
				foreach( DataVar<bool> i in BoolDict.Values)
				{
					if( i.bSave == false )
						continue;

					string tKey = MakeKey(i);
					
					PlayerPrefs.SetInt(tKey, i.Value ? 1 : 0);
				}
			}
			
			if( IntDict != null )
			{
				foreach( DataVar<int> i in IntDict.Values )
				{
					if( i.bSave == false )
						continue;

					string tKey = MakeKey(i);

					PlayerPrefs.SetInt(tKey, i.Value);
				}
			}
			
			if( FloatDict != null )
			{
				foreach( DataVar<float> i in FloatDict.Values)
				{
					if( i.bSave == false )
						continue;
					
					string tKey = MakeKey(i);

					PlayerPrefs.SetFloat(tKey, i.Value);
				}
			}
			
			if( StringDict != null )
			{
				foreach( DataVar<string> i in StringDict.Values )
				{
					if( i.bSave == false )
						continue;
					
					string tKey = MakeKey(i);
					
					PlayerPrefs.SetString(tKey,i.Value);
				}
			}
		}

		/// <summary>
		/// Returns the first int var whose name starts with prefix, in dictionary enumeration
		/// order, so with several matches the code does not fix which one is returned.
		/// </summary>
		public DataVar<int> FindIntFromPrefix( string prefix )
		{
			Dictionary<string, DataVar<int>> fromList = GetInts();
			
			foreach( DataVar<int> cVar in fromList.Values )
			{
				if( cVar.name.StartsWith(prefix) )
				{
					return cVar;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Does a linear scan by var name using culture-sensitive string.CompareTo, unlike the
		/// keyed lookup in GetBool, and logs nothing when no var matches.
		/// </summary>
		public DataVar<bool> FindBoolFromName( string name )
		{
			Dictionary<string, DataVar<bool>> fromList = GetBools();
			
			foreach( DataVar<bool> cVar in fromList.Values )
			{
				if( cVar.name.CompareTo(name) == 0 )
				{
					return cVar;
				}
			}
			
			return null;
		}

	};

	/// <summary>
	/// Wraps one value so that several holders share the same mutable var; name, bSave and bTrack
	/// are copied from the definition.
	/// </summary>
	[Serializable]
	public class DataVar<_T>
	{
		public delegate void OnValueChangedDelegate( DataVar<_T> var );
		public OnValueChangedDelegate OnChanged;

		[Inspect]
		private _T m_Value;
		public string name;
		public bool bSave;
		public bool bTrack;

		public DataVar( string id, _T val, bool bSaveArg, bool bTrackArg )
		{
			name = id;
			m_Value = val;
			bSave = bSaveArg;
			bTrack = bTrackArg;
		}

		/// <summary>
		/// Assigns without notifying unless bNotify is true; DataTable.Load relies on this default.
		/// </summary>
		public void Set( _T valArg, bool bNotify = false )
		{
			m_Value = valArg;

			if( OnChanged != null && bNotify == true )
			{
				OnChanged.Invoke( this );
			}
		}

		public _T Value{
			get {
				return m_Value;
			}
			// Every assignment notifies, even when the value is unchanged, so CooldownTimers
			// writing a running timer fires OnChanged every frame.
			set {
				m_Value = value;

				if( OnChanged != null )
				{
					OnChanged( this );
				}
			}
		}

	}
}
