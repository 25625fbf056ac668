/*
 * Button that writes rather than displays: OnButtonClicked stores its string argument into the
 * referenced data variable. Update is overridden empty so the label is never refreshed from that
 * variable, and nothing happens if the variable cannot be resolved.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;

namespace IXTADOR.Lanrirex.UI
{
	public class UIButtonDataTableSetString : UIDataTableGetString
	{
		protected Button m_pButton;

		protected override void Start()
		{
			base.Start();
			m_pButton = GetComponent<Button>();
		}

		public override void Update()
		{

		}

		bool SetVar(string val)
		{
			GetDataVar();

			if(dataVar != null)
			{
				dataVar.Value = val;
				return true;
			}
			return false;
		}

		public void OnButtonClicked(string tgtString)
		{
			if( SetVar(tgtString) )
			{

			}
		}
	}
}
