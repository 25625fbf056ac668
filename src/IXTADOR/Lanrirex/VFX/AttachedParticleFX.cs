using UnityEngine;
using IXTADOR.Core.Audio;

namespace IXTADOR.Lanrirex.VFX
{
	/// <summary>
	/// Takes a pooled particle instance while enabled and keeps it at this object's position.
	/// </summary>
	public class AttachedParticleFX : MonoBehaviour
	{
		public GameObject particleRef;
		private GameObject particleInst;
		
		void Start ()
		{

		}
		
		void Update ()
		{
			if (particleInst != null)
			{
                // The local position is written as a world position, so the two match only when
                // the parent sits at the origin.
                particleInst.transform.position = gameObject.transform.localPosition;
			}
		}

        void OnEnable()
        {
            if (particleRef != null)
            {
                particleInst = CFX_SpawnSystem.GetNextObject(particleRef, true);
                particleInst.transform.position = gameObject.transform.localPosition;
            }
        }

        void OnDisable()
        {
            // The instance is only let go, never despawned; the spawn system owns it.
            particleInst = null;
        }
    }
}
