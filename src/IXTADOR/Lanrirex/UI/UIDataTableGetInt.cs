/*
 * Displays an integer data variable in this object's TextMeshPro or legacy Text on start, on
 * enable and every frame. It serves as the base for timer and index-lookup displays, which reuse
 * its lazy lookup and GetVar.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;
using IXTADOR.Lanrirex;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableGetInt : MonoBehaviour
	{
		protected Text m_puGUIText;
		protected TextMeshProUGUI m_pText;

		public string refId;
		public DataTable refTable;
		public string OptionalFormat;

		protected DataVar<int> dataVar;

		// Use this for initialization
		protected virtual void Start()
		{
			m_puGUIText = GetComponent<Text>();
 			m_pText = GetComponent<TextMeshProUGUI>();
			
			UIDisplay();
		}

		protected void GetDataVar()
		{
			if( dataVar == null )
			{
				if(string.IsNullOrEmpty(refId) == false)
				{
					if (GameGlobals.Instance.GameGlobalTable != null || refTable != null)
					{
						if (refTable != null)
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

		void OnEnable()
		{
			UIDisplay();
		}

		protected int GetVar()
		{
			GetDataVar();

			if(dataVar != null)
			{
				return( dataVar.Value );
			}
			// -1 marks an unresolved variable, and subclasses receive it too.
			return -1;
		}

		protected virtual void Update() 
		{
			UIDisplay();
		}

		void UIDisplay()
		{
			if(m_pText != null)
			{
				// TextMeshPro takes priority over legacy Text. When OptionalFormat is set, every
				// ## is replaced by the value, so "x##" with 7 shows "x7"; otherwise the plain
				// integer is shown.
				if( OptionalFormat != null && OptionalFormat != string.Empty )
				{
					m_pText.text = OptionalFormat.Replace("##",GetVar().ToString("D"));
				}
				else
				{
					m_pText.text = GetVar().ToString("D");
				}
			}
			else if(m_puGUIText != null)
			{
				if( OptionalFormat != null && OptionalFormat != string.Empty )
				{
					m_puGUIText.text = OptionalFormat.Replace("##",GetVar().ToString("D"));
				}
				else
				{
					m_puGUIText.text = GetVar().ToString("D");
				}
			}
		}
	}
}
