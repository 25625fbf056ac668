/*
 * Takes a particle object from CFX_SpawnSystem each time this object is enabled and moves it to
 * this object's position every frame. On disable it only drops the reference, so the particle
 * stops following.
 */
using UnityEngine;
using IXTADOR.Core.Audio;

namespace IXTADOR.Lanrirex.VFX
{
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
                particleInst.transform.position = gameObject.transform.position;
			}
		}

        void OnEnable()
        {
            if (particleRef != null)
            {
                particleInst = CFX_SpawnSystem.GetNextObject(particleRef, true);
                particleInst.transform.position = gameObject.transform.position;
            }
        }

        void OnDisable()
        {
            particleInst = null;
        }
    }
}
