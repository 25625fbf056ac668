using UnityEngine;
using UnityEngine.UI;
using TMPro;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;
using IXTADOR.Lanrirex;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableIndexImage : UIDataTableGetInt
	{
		public Sprite[] displayOptions;

		protected Image m_pImage;

		protected override void Start()
		{
			base.Start();
			m_pImage = GetComponent<Image>();
		}

		protected override void Update() 
		{
			if(m_pImage && displayOptions != null)
			{
				// Wraps the value into the sprite list. For example, 5 with 3 sprites picks index
				// 2, and a negative value such as the -1 default wraps from the end.
				int index = (GetVar() % displayOptions.Length + displayOptions.Length) % displayOptions.Length;
				m_pImage.sprite = displayOptions[index];
			}
		}
	}
}
