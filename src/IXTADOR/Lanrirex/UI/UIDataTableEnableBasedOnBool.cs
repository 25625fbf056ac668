/*
 * Shows or hides ObjectToControl every frame and on enable, following a boolean data variable,
 * optionally inverted.
 */
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableEnableBasedOnBool : MonoBehaviour
	{
		public GameObject ObjectToControl;
		public bool InvertValueOfDataVar;

		public string refId;
		public DataTable refTable;
		DataVar<bool> dataVar;

		void OnEnable()
		{
			CheckVarAndEnableOrDisableGameObject();
		}

		void Update()
		{
			CheckVarAndEnableOrDisableGameObject();
		}

		void CheckVarAndEnableOrDisableGameObject()
		{
			// An unresolved variable reads as false, so the object is hidden unless
			// InvertValueOfDataVar is set.
			bool retVal = InvertValueOfDataVar ? !GetVar() : GetVar();
			ObjectToControl.SetActive( retVal );
		}

		/// <summary>
		/// Resolves once and caches, preferring refTable over the global table.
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
							dataVar = refTable.GetBool(refId, false);
						}
						else
						{
							dataVar = GameGlobals.Instance.GameGlobalTable.GetBool(refId, false);
						}
					}
				}
			}
		}

		bool GetVar()
		{
			GetDataVar();

			if(dataVar != null)
			{
				return( dataVar.Value );
			}
			return false;
		}
	}
}
