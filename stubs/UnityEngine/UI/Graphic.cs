// Stand-in for the Unity engine's UI (UnityEngine.UI): the graphics hold what they show (colour, text, sprite,
// texture); drawing is the host's. CanvasGroup (UnityEngine) holds a group alpha.
using System;

namespace UnityEngine {
	public class CanvasGroup : Behaviour {
		[SerializeField] float m_Alpha = 1f;
		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
	}
}

namespace UnityEngine.UI {
	public abstract class Graphic : MonoBehaviour {
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get => m_Color; set => m_Color = value; }
	}

	public class Text : Graphic {
		[SerializeField] string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Image : Graphic {
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
	}

	public class RawImage : Graphic {
		[SerializeField] Texture m_Texture;
		public Texture texture { get => m_Texture; set => m_Texture = value; }
	}
}
