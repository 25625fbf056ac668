// Stand-in for the Unity engine (UnityEngine): rendering state without a renderer — Camera (main, Render into
// a target texture), Light, RenderSettings, Shader globals, Material, Mesh, MeshFilter and the renderers.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		/// <summary>Unity's default background colour, which Render clears to.</summary>
		static readonly Color BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] RenderTexture m_TargetTexture;

		public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = Mathf.Clamp(value, 1e-5f, 179f); }
		public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

		/// <summary>The enabled camera on an active object tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (Camera c in Engine.FindAll(typeof(Camera))) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		/// <summary>Renders into the target texture: with no scene drawing here, that is the cleared background.</summary>
		public void Render() { if (m_TargetTexture != null) m_TargetTexture.Fill(BackgroundColor); }
	}

	public class Light : Behaviour {
		[SerializeField] float m_Intensity = 1f;
		[SerializeField] Color m_Color = Color.white;
		public float intensity { get => m_Intensity; set => m_Intensity = value; }
		public Color color { get => m_Color; set => m_Color = value; }
	}

	/// <summary>Only its type is used (to leave it out of a component copy); a lens-flare layer draws nothing here.</summary>
	public class FlareLayer : Behaviour { }
	/// <summary>Only its type is used (to leave it out of a component copy).</summary>
	public class GUILayer : Behaviour { }

	public static class RenderSettings {
		public static float ambientIntensity { get; set; } = 1f;
	}

	public class Shader : Object {
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>Nothing is drawn, so no shader reads it.</summary>
		public static void SetGlobalFloat(string name, float value) { }
		/// <summary>The shader of that name (one object per name).</summary>
		public static Shader Find(string name) {
			if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}

		internal static void Clear() { s_Shaders.Clear(); RenderSettings.ambientIntensity = 1f; RenderTexture.active = null; }
	}

	public class Material : Object {
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public void SetTexture(string name, Texture value) => m_Textures[name] = value;
	}

	public class Mesh : Object {
		Vector3[] m_Vertices = new Vector3[0];
		public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		public int vertexCount => m_Vertices.Length;
	}

	public class MeshFilter : Component {
		[SerializeField] Mesh m_Mesh;
		[NonSerialized] bool m_Instanced;

		public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Instanced = false; } }
		/// <summary>This filter's own copy of the shared mesh, made on first use as in Unity.</summary>
		public Mesh mesh {
			get {
				if (!m_Instanced && m_Mesh != null) { m_Mesh = new Mesh { name = m_Mesh.name + " Instance", vertices = m_Mesh.vertices }; m_Instanced = true; }
				return m_Mesh;
			}
			set => sharedMesh = value;
		}
	}

	public class Renderer : Component {
		[SerializeField] bool m_IsEnabled = true;
		[SerializeField] Material m_Material;

		public bool enabled { get => m_IsEnabled; set => m_IsEnabled = value; }
		public Material sharedMaterial { get => m_Material; set => m_Material = value; }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
}
