/*
 * Shows the integer variable as an hours-minutes-seconds timer every frame instead of the plain
 * number. OnClickResetTimer writes 0 directly to the variable, which must already have been
 * resolved by an earlier GetVar.
 */
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableGetIntTimer : UIDataTableGetInt
	{
		protected override void Update() 
		{
			int time = GetVar();

			if(m_pText != null)
			{
				m_pText.text = Core.Tools.GetHoursMinutesSecondsTimer(time);
			}
			else if(m_puGUIText != null)
			{
				m_puGUIText.text = Core.Tools.GetHoursMinutesSecondsTimer(time);
			}
		}

		public void OnClickResetTimer()
		{
			dataVar.Value = 0;
		}
	}
}
