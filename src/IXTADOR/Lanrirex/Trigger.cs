using UnityEngine;

namespace IXTADOR.Lanrirex
{
	/// <summary>
	/// Base of what the rider can touch on a track piece. A consumed trigger is ignored until its
	/// piece is reused.
	/// </summary>
	public class Trigger : MonoBehaviour
	{
		public bool bConsumed;
		/// <summary>
		/// The effect shown when the rider takes or hits this (from CFX_SpawnSystem).
		/// </summary>
		public GameObject vfxPrefab;

		/// <summary>
		/// Called by SceneObstacle.Reuse.
		/// </summary>
		public virtual void ResetTrigger()
		{
			bConsumed = false;
		}

		/// <summary>
		/// Removes the piece this trigger sits on through its SceneObstacle. A trigger on a part of
		/// a larger piece only hides that part until the piece is reused.
		/// </summary>
		public void Remove()
		{
			SceneObstacle sceneObstacle = GetComponent<SceneObstacle>();
			if (sceneObstacle != null)
				sceneObstacle.Remove();
			else
				gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows vfxPrefab here; an effect with a VFXScroller scrolls with this piece's track.
		/// </summary>
		protected GameObject SpawnVfx()
		{
			if (vfxPrefab == null)
				return null;

			GameObject vfx = CFX_SpawnSystem.GetNextObject(vfxPrefab, false);
			if (vfx == null)
				return null;
			vfx.transform.position = transform.position;
			vfx.SetActive(true);

			VFXScroller scroller = vfx.GetComponent<VFXScroller>();
			SceneObstacle sceneObstacle = GetComponentInParent<SceneObstacle>();
			if (scroller != null && sceneObstacle != null)
				scroller.gameTrack = sceneObstacle.gameTrack;
			return vfx;
		}
	}
}
