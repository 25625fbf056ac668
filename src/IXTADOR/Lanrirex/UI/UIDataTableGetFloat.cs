/*
 * Binds a float data variable to this object's TextMeshPro or legacy Text and, when present, to a
 * Slider. Text is refreshed every frame, and the slider's value is written back into the variable
 * every frame, so the slider drives the variable after start.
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
	public class UIDataTableGetFloat : MonoBehaviour
	{
		protected Text m_puGUIText;
		protected TextMeshProUGUI m_pText;
		protected Slider m_pSlider;
		protected Button m_pButton;

		public string refId;
		public string PrefixWith;
		public DataTable refTable;
		DataVar<float> dataVar;

		void Start()
		{
			m_puGUIText = GetComponent<Text>();
 			m_pText = GetComponent<TextMeshProUGUI>();
			m_pSlider = GetComponent<Slider>();
			m_pButton = GetComponent<Button>();

			// The slider is loaded from the variable before the first SetComponents; otherwise
			// SetComponents would write the slider's initial value over the stored one.
			if (m_pSlider != null)
			{
				m_pSlider.value = GetVar();
			}

			SetComponents();
		}

		void OnEnable()
		{
			SetComponents();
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
							dataVar = refTable.GetFloat(refId, false);
						}
						else
						{
							dataVar = GameGlobals.Instance.GameGlobalTable.GetFloat(refId, false);
						}
					}
				}
			}
		}

		float GetVar()
		{
			GetDataVar();

			if(dataVar != null)
			{
				return( dataVar.Value );
			}
			return 0.0f;
		}

		bool SetVar(float val)
		{
			GetDataVar();

			if(dataVar != null)
			{
				dataVar.Value = val;
				return true;
			}
			return false;
		}

		void Update() 
		{
			SetComponents();
		}

		void SetComponents()
		{
			string prefix = (PrefixWith != null) ? PrefixWith : string.Empty;

			if (m_pText != null)
			{
				// TextMeshPro takes priority and shows a rounded whole number; legacy Text shows a
				// percentage. So 0.75 shows as 1 on TextMeshPro but as 75 with a percent sign on
				// legacy Text.
				m_pText.text = prefix + GetVar().ToString("N0");
			}
			else if (m_puGUIText != null)
			{
				m_puGUIText.text = prefix + GetVar().ToString("p0");
			}

			if (m_pSlider != null)
			{
				SetVar(m_pSlider.value);
			}
		}
	}
}
