// Stand-in for the Unity engine (UnityEngine): Transform, the position, rotation and scale hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable {
		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

		public Vector3 position {
			get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => m_LocalRotation = (m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value).normalized;
		}
		/// <summary>
		/// Scales are multiplied axis by axis and rotation is ignored here, unlike Unity, which
		/// derives lossyScale from the world matrix, so a rotated child of a non-uniformly scaled
		/// parent gets a different value there.
		/// </summary>
		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p) {
			return Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
		}
		/// <summary>Component-wise a / b, 0 where b is 0.</summary>
		static Vector3 Divide(Vector3 a, Vector3 b) =>
			new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}

		// --- hierarchy
		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }

		public void SetParent(Transform p) => SetParent(p, true);
		/// <summary>Re-parents; a root keeps its scene, a child takes its new root's scene (none under a prefab).</summary>
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == m_Parent || m_Destroyed) return;
			if (p != null && p.IsChildOf(this)) throw new InvalidOperationException("Cannot parent a transform under its own child");
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			SceneData oldScene = m_GameObject.Root.m_Scene;
			bool wasLive = m_GameObject.IsLive;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else m_GameObject.m_Scene?.roots.Remove(this.m_GameObject);
			m_GameObject.m_Scene = null;
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else { m_GameObject.m_Scene = oldScene; oldScene?.roots.Add(m_GameObject); }
			if (worldPositionStays) {
				position = pos; rotation = rot;
				m_LocalScale = Divide(scale, p == null ? Vector3.one : p.lossyScale);
			}
			if (wasLive || m_GameObject.IsLive) Engine.Refresh(m_GameObject);
		}

		/// <summary>The child at this path ("a/b") below this transform, active or not.</summary>
		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.m_Children) if (c.m_GameObject.m_Name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) => Find(path);
	}
}
