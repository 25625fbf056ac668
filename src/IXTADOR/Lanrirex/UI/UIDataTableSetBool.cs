/*
 * Click handler that sets a boolean data variable to true, resolving it from refTable or else the
 * global table.
 */
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableSetBool : MonoBehaviour
	{
		public string refId;
		public DataTable refTable;
		DataVar<bool> dataVar;

		void SetVar(bool bVal)
		{
			if (dataVar != null)
			{
				dataVar.Value = bVal;
			}

			// Unlike the other bindings, the lookup is repeated on every call, and both the
			// earlier and the fresh reference receive the value.
			if(string.IsNullOrEmpty(refId) == false)
			{
				if (GameGlobals.Instance.GameGlobalTable != null || refTable != null)
				{
					if (refTable != null)
					{
						dataVar = refTable.GetBool(refId, false);
					}
					else
					{
						dataVar = GameGlobals.Instance.GameGlobalTable.GetBool(refId, false);
					}

					if (dataVar != null)
					{
						dataVar.Value = bVal;
					}
				}
			}
		}

		// Called on click
		public void OnClicked()
		{
			SetVar(true);
		}
	}
}
