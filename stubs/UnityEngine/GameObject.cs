// Stand-in for the Unity engine (UnityEngine): GameObject, a named, tagged, layered holder of components.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal SceneData m_Scene;   // meaningful for roots only; null: a prefab/asset in no scene
		[NonSerialized] readonly Transform m_Transform;
		/// <summary>
		/// Unity's tag is a property that rejects a tag not defined in the project, and its layer
		/// setter rejects values outside 0 to 31; here both are plain fields that take any value.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Engine.SceneForNewObjects) { }
		internal GameObject(string name, SceneData scene) {
			m_Name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			components.Add(m_Transform);
			m_Scene = scene;
			scene?.roots.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => m_Transform;
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy {
			get { for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false; return true; }
		}
		internal GameObject Root { get { Transform t = m_Transform; while (t.m_Parent != null) t = t.m_Parent; return t.m_GameObject; } }
		/// <summary>In a loaded scene (or DontDestroyOnLoad) and not destroyed: it gets messages.</summary>
		internal bool IsLive => !m_Destroyed && Root.m_Scene != null && Root.m_Scene.loaded;

		public void SetActive(bool value) {
			if (m_ActiveSelf == value || m_Destroyed) return;
			m_ActiveSelf = value;
			Engine.Refresh(this);
		}
		public bool CompareTag(string t) => tag == t;

		internal void MoveToScene(SceneData s) {
			if (m_Transform.m_Parent != null) return;
			m_Scene?.roots.Remove(this);
			m_Scene = s;
			s?.roots.Add(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (type == typeof(Transform)) return m_Transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			components.Add(c);
			Engine.RefreshComponent(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T t && !c.m_Destroyed) return t;
			return default;
		}
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() {
			var l = new List<T>();
			foreach (Component c in components) if (c is T t && !c.m_Destroyed) l.Add(t);
			return l.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var l = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(this, l, includeInactive);
			return l.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> l, bool includeInactive) {
			foreach (Component c in go.components) if (c is T t && !c.m_Destroyed) l.Add(t);
			foreach (Transform ch in go.m_Transform.m_Children)
				if (includeInactive || ch.m_GameObject.m_ActiveSelf) Collect(ch.m_GameObject, l, includeInactive);
		}
		public T GetComponentInParent<T>() {
			for (Transform t = m_Transform; t != null; t = t.m_Parent) {
				if (!t.m_GameObject.activeInHierarchy) continue;
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		/// <summary>Calls the method named methodName on every component of this (active) object.</summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (m_Destroyed || !activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (!c.m_Destroyed) received |= Engine.Invoke(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError($"SendMessage {methodName} has no receiver!");
		}

		/// <summary>The first active object with this name in the loaded scenes.</summary>
		public static GameObject Find(string name) {
			// Unity's Find also treats a name containing '/' as a path through the hierarchy; here
			// only whole names match.
			foreach (GameObject go in Engine.LiveObjects())
				if (go.m_Name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
