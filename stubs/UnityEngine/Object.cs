// Stand-in for the Unity engine (UnityEngine): Object with Unity's null semantics, Instantiate, Destroy and Find,
// HideFlags and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object {
		[NonSerialized] internal string m_Name = "";
		[NonSerialized] internal bool m_Destroyed, m_Dying;   // m_Dying: Destroy called, taking effect at the end of the frame
		[NonSerialized] public HideFlags hideFlags;

		public string name {
			get => this is Component c ? c.gameObject?.m_Name : m_Name;
			set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
		}

		static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override string ToString() => $"{name} ({GetType().FullName})";

		// --- Instantiate: a copy of the whole hierarchy (see Clone.cs)
		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Cloner.Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, default, default);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

		/// <summary>Destroys at the end of the frame: OnDisable and OnDestroy (children too).</summary>
		public static void Destroy(Object obj) {
			if (IsNull(obj) || obj.m_Dying) return;
			obj.m_Dying = true;
			Engine.pendingDestroy.Add(obj);
		}

		/// <summary>Moves the object's root into the DontDestroyOnLoad scene, which no Single load unloads.</summary>
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			if (go.transform.parent != null) {
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.MoveToScene(Engine.dontDestroyScene);
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) {
			foreach (Object o in Engine.FindAll(type)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
		/// <summary>Components (or GameObjects) of the type on active objects of the loaded scenes; the array's element type is `type`.</summary>
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = Engine.FindAll(type);
			var arr = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < arr.Length; i++) arr[i] = found[i];
			return arr;
		}
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.SendCreated(so);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}
}
