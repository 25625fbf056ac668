using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Lanrirex.LevelData;

namespace IXTADOR.Lanrirex
{
	/// <summary>
	/// A piece on the track. Each physics step it moves along -x with the track, and once past the
	/// track's removeLocation it removes itself, going back to the pool to be reused.
	/// </summary>
	public class SceneObstacle : MonoBehaviour
	{
		public GameTrack gameTrack;
		public TrackSegment trackSegment;
		/// <summary>
		/// The prefab this piece is pooled under when removed; without one (and not made by the
		/// pool) it is destroyed.
		/// </summary>
		public GameObject prefab;
		public bool bIsPooled;
		/// <summary>
		/// Static placements (decor) move at the config's speedFactorStaticPlacements, others at
		/// speedFactorMovingObstacles.
		/// </summary>
		public bool bIsStaticInScene;
		public bool stacked;
		public eObstacleFlags m_LaneControl;

		// the fresh active state of every part, restored by Reuse
		Transform[] m_Parts;
		bool[] m_PartsActive;

		void Awake()
		{
			RecordParts();
		}

		void RecordParts()
		{
			if (m_Parts != null)
				return;
			m_Parts = GetComponentsInChildren<Transform>(true);
			m_PartsActive = new bool[m_Parts.Length];
			for (int i = 0; i < m_Parts.Length; i++)
				m_PartsActive[i] = m_Parts[i].gameObject.activeSelf;
		}

		/// <summary>
		/// Makes a reused piece fresh: active, with its parts as they were made and its triggers
		/// not consumed.
		/// </summary>
		public void Reuse()
		{
			RecordParts();
			for (int i = 0; i < m_Parts.Length; i++)
			{
				if (m_Parts[i] != null)
					m_Parts[i].gameObject.SetActive(m_PartsActive[i]);
			}
			gameObject.SetActive(true);

			foreach (Trigger trigger in GetComponentsInChildren<Trigger>(true))
				trigger.ResetTrigger();
		}

		/// <summary>
		/// Deactivates the piece and hands it back to the pool, or destroys it when it has no
		/// prefab to be pooled under.
		/// </summary>
		public void Remove()
		{
			PoolManager.Instance.Release(gameObject, prefab);
		}

		void FixedUpdate()
		{
			if (gameTrack == null)
				return;

			GameConfig config = GameGlobals.Instance.activeGameConfig;
			float factor = bIsStaticInScene ? config.speedFactorStaticPlacements : config.speedFactorMovingObstacles;

			Vector3 pos = transform.position;
			pos.x -= gameTrack.timeAdjustedDelta * factor;
			transform.position = pos;

			if (pos.x < gameTrack.removeLocation)
				Remove();
		}
	}
}
