/*
 * Shows the GameGlobals distance each frame with two decimals and group separators, for example
 * 1234.5 as 1,234.50 in an en-US culture.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex.UI
{
	public class DistanceCounter : MonoBehaviour
	{
		public Text m_pText;

		void Start()
		{
			m_pText = GetComponent<Text>();
		}

		void Update()
		{
			if( m_pText )
			{
				m_pText.text = GameGlobals.Instance.distance.ToString("N2");
			}
		}
	}
}
