/*
 * Steps an integer data variable by a button-supplied delta, optionally clamping or wrapping it
 * between minimum and maximum. The variable is looked up lazily on each access until found.
 */
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;

using Debugs = IXTADOR.Core.Debugging.Debug;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableAdjustInt : MonoBehaviour
	{
		public string refId;
		public DataTable refTable;
		DataVar<int> dataVar;

		public bool bWrap;
		public bool bUseContraints;
		public int minimum;
		public int maximum;

		void Start()
		{
		}

		/// <summary>
		/// Resolves once and caches: refTable wins when set, otherwise the global table is used;
		/// with no refId, nothing resolves.
		/// </summary>
		void GetDataVar()
		{
			if(dataVar == null)
			{
				if(string.IsNullOrEmpty(refId) == false)
				{
					if (GameGlobals.Instance.GameGlobalTable != null || refTable != null)
					{
						if(refTable != null)
						{
							dataVar = refTable.GetInt(refId, false);
						}
						else
						{
							dataVar = GameGlobals.Instance.GameGlobalTable.GetInt(refId, false);
						}
					}
				}
			}
		}

		bool SetVar(int val)
		{
			GetDataVar();

			if(dataVar != null)
			{
				dataVar.Value = val;
				return true;
			}
			return false;
		}

		int GetVar(int varDefault)
		{
			GetDataVar();

			if(dataVar != null)
			{
				return( dataVar.Value );
			}
			return varDefault;
		}

		public void OnClickAdjust(int varDelta)
		{
			// An unresolved variable reads as -1 and the later SetVar writes nothing.
			int val = GetVar(-1);

			val += varDelta;

			if( bUseContraints )
			{
				// Wrapping jumps to the opposite end whatever the overshoot: with 0 to 3, 3 + 1
				// gives 0, 0 - 1 gives 3, and 3 + 5 also gives 0. Without wrapping, 4 clamps to 3.
				if( bWrap )
				{
					if( val < minimum)
					{
						val = maximum;
					}
					if( val > maximum)
					{
						val = minimum;
					}
				}
				else
				{
					if( val < minimum)
					{
						val = minimum;
					}
					if( val > maximum)
					{
						val = maximum;
					}
				}
			}

			SetVar(val);
		}

	}
}
