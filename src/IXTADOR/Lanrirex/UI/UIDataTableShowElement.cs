/*
 * Shows m_pUIObjRef and hides m_pUIObjRefFalse when a boolean data variable is true, and does the
 * reverse when it is false. The check runs on start, on enable and every frame, and ToggleBoolean
 * flips the variable.
 */
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableShowElement : MonoBehaviour
	{
		public GameObject m_pUIObjRef;
		public GameObject m_pUIObjRefFalse;

		public string refId;
		public DataTable refTable;
		DataVar<bool> dataVar;

		void Start()
		{
			// Defaults to this object. Once hidden, this object's Update no longer runs, so it
			// reappears only after being re-enabled.
			if(m_pUIObjRef == null)
			{
				m_pUIObjRef = gameObject;
			}

			UIDisplay();
		}

		void OnEnable()
		{
			UIDisplay();
		}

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

		bool SetVar(bool val)
		{
			GetDataVar();

			if(dataVar != null)
			{
				dataVar.Value = val;
				return true;
			}
			return false;
		}

		bool GetVar(bool bDefault)
		{
			GetDataVar();

			if(dataVar != null)
			{
				return( dataVar.Value );
			}
			return bDefault;
		}

		void Update() 
		{
			UIDisplay();
		}

		void UIDisplay()
		{
			// An unresolved variable reads as true, so the main object is shown by default.
			bool retVal = GetVar(true);

			if(retVal)
			{
				if (m_pUIObjRef != null)
				{
					m_pUIObjRef.SetActive(retVal);
				}
				if (m_pUIObjRefFalse != null)
				{
					m_pUIObjRefFalse.SetActive(!retVal);
				}
			}
			else
			{
				if (m_pUIObjRef != null)
				{
					m_pUIObjRef.SetActive(retVal);
				}
				if (m_pUIObjRefFalse != null)
				{
					m_pUIObjRefFalse.SetActive(!retVal);
				}
			}
		}

		public void ToggleBoolean()
		{
			// When the variable cannot be resolved, SetVar writes nothing and the toggle has no
			// effect.
			bool val = GetVar(true);

			SetVar(!val);
		}
	}
}
