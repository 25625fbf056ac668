// Stand-in for the Unity engine (UnityEngine): the axis-aligned Bounds box and the Ray.
using System;

namespace UnityEngine {
	/// <summary>
	/// Unlike Unity's Bounds, this one has no extents property and no Contains, Encapsulate or
	/// Intersects.
	/// </summary>
	[Serializable]
	public struct Bounds {
		public Vector3 center;
		Vector3 m_Extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; m_Extents = size * 0.5f; }

		public Vector3 size => m_Extents * 2f;
		public Vector3 min => center - m_Extents;
		public Vector3 max => center + m_Extents;
		public override string ToString() => $"Center: {center}, Extents: {m_Extents}";
	}

	public struct Ray {
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get => m_Origin; set => m_Origin = value; }
		public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
		public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
	}
}
