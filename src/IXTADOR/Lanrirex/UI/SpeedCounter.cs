/*
 * Writes GameGlobals' current speed into this object's Text every frame, using two decimal places.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex.UI
{
	public class SpeedCounter : MonoBehaviour
	{
		public Text m_pText;

		void Start()
		{
			m_pText = GetComponent<Text>();
		}

		void Update()
		{
			if(m_pText)
			{
				m_pText.text = GameGlobals.Instance.speed.ToString("N2");
			}
		}
	}
}
