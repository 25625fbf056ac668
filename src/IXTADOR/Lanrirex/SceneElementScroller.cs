using UnityEngine;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex
{
	/// <summary>
	/// Scrolls a pooled effect (the skid marks) along -x with the track like VFXScroller, and hands
	/// it back to the pool once past the track's removeLocation.
	/// </summary>
	public class SceneElementScroller : MonoBehaviour
	{
		public GameTrack gameTrack;

		void FixedUpdate()
		{
			if (gameTrack == null)
				return;

			Vector3 pos = transform.position;
			pos.x -= gameTrack.timeAdjustedDelta * GameGlobals.Instance.activeGameConfig.speedFactorStaticPlacements;
			transform.position = pos;

			if (pos.x < gameTrack.removeLocation)
			{
				gameTrack = null;
				PoolManager.Instance.Release(gameObject, null);
			}
		}
	}
}
