/*
 * Displays a string data variable in this object's legacy Text every frame, resolving the variable
 * lazily from refTable or else the global table.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableGetString : MonoBehaviour
	{
		protected Text m_pText;

		public string refId;
		public DataTable refTable;

		protected DataVar<string> dataVar;

		protected virtual void Start()
		{
			m_pText = GetComponent<Text>();
		}

		protected void GetDataVar()
		{
			if(dataVar == null)
			{
				if(string.IsNullOrEmpty(refId) == false)
				{
					if (GameGlobals.Instance.GameGlobalTable != null || refTable != null)
					{
						if(refTable != null)
						{
							dataVar = refTable.GetString(refId, false);
						}
						else
						{
							dataVar = GameGlobals.Instance.GameGlobalTable.GetString(refId, false);
						}
					}
				}
			}
		}

		protected string GetVar()
		{
			GetDataVar();

			if(dataVar != null)
			{
				return( dataVar.Value );
			}
			// Placeholder text shown while the variable cannot be resolved.
			return "<undefined>";
		}

		public virtual void Update() 
		{
			if(m_pText)
			{
				m_pText.text = GetVar();
			}
		}
	}
}
