// Stand-in for the Unity engine (UnityEngine): the copy that Object.Instantiate makes. Fields that Unity serializes
// (public or [SerializeField]; not [NonSerialized], static or readonly) are copied; [Serializable] objects, arrays and
// lists are deep-copied; references into the copied hierarchy point at the copies, other references are kept;
// delegates bound to a copied object are re-bound to its copy (only in [SerializeField] fields, e.g. UnityEvent's).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	internal static class Cloner {
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			if (!(original is GameObject) && !(original is Component)) {
				Object copy = (Object)New(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.m_Name = original.m_Name + "(Clone)";
				if (copy is ScriptableObject so) Engine.SendCreated(so);
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject root = CopyTree(source, null, map);
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
			root.m_Name = source.m_Name + "(Clone)";
			if (parent != null) root.transform.SetParent(parent, false);
			else root.MoveToScene(Engine.SceneForNewObjects);
			if (placed) { root.transform.position = position; root.transform.rotation = rotation; }
			Engine.Refresh(root);
			return map[original];
		}

		/// <summary>The objects and components of the hierarchy, in no scene and without messages yet.</summary>
		static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<Object, Object> map) {
			var go = new GameObject(src.m_Name, (SceneData)null) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			foreach (Component c in src.components) {
				if (c.m_Destroyed) continue;
				if (c is Transform) { map[c] = go.transform; continue; }
				var copy = (Component)New(c.GetType());
				copy.m_GameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			if (parent != null) { go.transform.m_Parent = parent.transform; parent.transform.m_Children.Add(go.transform); }
			foreach (Transform child in src.transform.m_Children)
				if (!child.m_Destroyed) CopyTree(child.m_GameObject, go, map);
			return go;
		}

		static object New(Type t) =>
			t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth) {
			foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
			Type t = v.GetType();
			if (Plain(t) || v is string) return v;
			if (v is Delegate d) return Rebind(d, map);
			if (depth > 10) return null;   // Unity's serialization depth limit
			if (t.IsArray) {
				var src = (Array)v;
				var arr = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			// A struct starts from the boxed original, so its fields that are not serialized keep
			// the original's values; Unity rebuilds a struct from its serialized fields only.
			object copy = t.IsValueType ? v : New(t);   // v is a boxed copy already
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		static Delegate Rebind(Delegate d, Dictionary<Object, Object> map) {
			Delegate result = null;
			foreach (Delegate call in d.GetInvocationList()) {
				Delegate n = call;
				if (call.Target is Object o && map.TryGetValue(o, out Object copy)) n = Delegate.CreateDelegate(call.GetType(), copy, call.Method);
				result = Delegate.Combine(result, n);
			}
			return result;
		}

		/// <summary>Primitives, enums and structs of those: copied as they are.</summary>
		static bool Plain(Type t) {
			if (t.IsPrimitive || t.IsEnum) return true;
			if (!t.IsValueType) return false;
			if (plainCache.TryGetValue(t, out bool p)) return p;
			plainCache[t] = true;   // guards against recursion
			p = true;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!Plain(f.FieldType)) { p = false; break; }
			return plainCache[t] = p;
		}

		internal static FieldInfo[] SerializedFields(Type type) {
			if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var l = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool explicitly = f.IsDefined(typeof(SerializeField), false);
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !(f.IsPublic || explicitly)) continue;
					if (Serializable(f.FieldType, explicitly)) l.Add(f);
				}
			return fieldCache[type] = l.ToArray();
		}

		static bool Serializable(Type t, bool explicitly) {
			// Any value-type field counts here, including a struct not marked [Serializable];
			// Unity does not serialize such a field, so its copy does not carry the value over.
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Unity does not serialize delegate fields even with [SerializeField], so its copy
			// does not carry them; here such fields are copied and re-bound.
			if (typeof(Delegate).IsAssignableFrom(t)) return explicitly;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), explicitly);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], explicitly);
			return !t.IsAbstract && !t.IsInterface && ((t.Attributes & TypeAttributes.Serializable) != 0 || explicitly)
				&& !(t.Namespace ?? "").StartsWith("System");
		}
	}
}
