// Stand-in for the TextMesh Pro UI text component (TMPro): a uGUI text that holds its string; drawing is the host's.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
	public class TextMeshProUGUI : Graphic {
		[SerializeField] string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
}
