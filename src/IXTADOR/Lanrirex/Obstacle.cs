using Oblebex;
using UnityEngine;

namespace IXTADOR.Lanrirex
{
	/// <summary>
	/// Something the rider crashes into. One with a Rigidbody (a cone) is knocked away instead: it
	/// flies for the ImpactEvent time, then comes to rest and rides on with its piece.
	/// </summary>
	public class Obstacle : Trigger
	{
		public eCollisionFlags collisionFlags;

		Rigidbody m_Body;
		bool m_Recorded;
		bool m_RestKinematic;
		Vector3 m_RestPosition;
		Quaternion m_RestRotation;

		void Awake()
		{
			RecordRest();
		}

		void RecordRest()
		{
			if (m_Recorded)
				return;
			m_Recorded = true;
			m_Body = GetComponent<Rigidbody>();
			if (m_Body != null)
				m_RestKinematic = m_Body.isKinematic;
			m_RestPosition = transform.localPosition;
			m_RestRotation = transform.localRotation;
		}

		/// <summary>
		/// Shows the impact effect here and returns it (null without one).
		/// </summary>
		public GameObject ImpactVfx()
		{
			return SpawnVfx();
		}

		/// <summary>
		/// The knock lasts the given seconds; then the body stops and is kinematic again.
		/// </summary>
		public void ImpactEvent(float seconds)
		{
			StopAllCoroutines();
			StartCoroutine(GeneralUtil.ExecuteActionAfterTime(seconds, () => Still(true)));
		}

		void Still(bool kinematic)
		{
			if (m_Body != null)
			{
				m_Body.velocity = Vector3.zero;
				m_Body.angularVelocity = Vector3.zero;
				m_Body.isKinematic = kinematic;
			}
		}

		/// <summary>
		/// A knocked part goes back to where it sat in its piece (the piece's own root is placed by
		/// GameTrack).
		/// </summary>
		public override void ResetTrigger()
		{
			base.ResetTrigger();
			RecordRest();
			StopAllCoroutines();
			if (GetComponent<SceneObstacle>() == null)
			{
				transform.localPosition = m_RestPosition;
				transform.localRotation = m_RestRotation;
			}
			Still(m_RestKinematic);
		}
	}
}
