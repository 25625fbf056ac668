/*
 * Shows the string from displayOptions picked by the integer variable, wrapping the value so it
 * always lands in range; -1 with three options picks index 2. Only TextMeshPro text is updated.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableIndexString : UIDataTableGetInt
	{
		public string[] displayOptions;

		protected override void Update() 
		{
			if(m_pText && displayOptions != null)
			{
				int index = (GetVar() % displayOptions.Length + displayOptions.Length) % displayOptions.Length;
				m_pText.text = displayOptions[index];
			}
		}
	}
}
