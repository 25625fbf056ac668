using System;
using System.Collections.Generic;
using Excite;
using Oblebex;
using IXTADOR.Lanrirex;
using UnityEngine;
using System.Collections;

namespace IXTADOR.Core {
	/// <summary>
	/// A class to handle taking timely photos.
	/// 
	/// WARNING: It is recommended to update the Camera postion in LateUpdate
	/// Example: Put your camera on the body and copy the body's position in
	/// LateUpdate to maximize compatiblity with most snapshot scenarios
	/// </summary>
	public class KodakMoment : MonoBehaviour {

		/// <summary>
		/// Useful for sharing the last taken photo.
		/// </summary>
		public static Texture2D LastSavedSnapshot = null;

        // Targets the ragdoll position of this PlayerControl
        public PlayerControl FollowTarget = null;

		// Freezes the initial rotation of the camera
		public bool FreezeRotation = false;

        public Camera PlayerCamera = null;

        /// <summary>
        /// The second camera, used to render the snapshot.
        /// </summary>
        public Camera polaroid = null;
		
		// internal trigger for processing the polaroid
		bool bSavePolaroid = false;

		/// <summary>
		/// Don't copy over Defaultly Blacklisted MonoBehaviours.
		/// These can, if copied, cause weird behavior
		/// either in the secondary camera or in the scene.
		/// </summary>
		public List<Type> PlayerCameraMonoBehaviorTypeBlacklist = new List<Type> {
			typeof(Transform), 
			typeof(UnityEngine.Camera), 
			typeof(UnityEngine.AudioListener), 
			typeof(FlareLayer),
			typeof(GUILayer)
		};

		private Vector3 relativePositionInWorldSpace;
		private Quaternion initialRot;

		void Awake() {
			initialRot = gameObject.transform.rotation;
		    if ( FollowTarget != null && FollowTarget.RagdollTransform != null )
		    {
		        // The offset to the ragdoll is fixed at Awake. FollowTarget has to be set before
		        // then, or the camera's absolute position is used as the offset.
		        relativePositionInWorldSpace = gameObject.transform.position - FollowTarget.RagdollTransform.transform.position;
		    }
		    else
		    {
		        relativePositionInWorldSpace = gameObject.transform.position;
		    }
		    
		}

		// Use this for initialization
		void Start() {
		}

		public void TakeSnapshot()
		{
			// Started by name so StopCoroutine("Snapshot") can stop it.
			StartCoroutine("Snapshot");
		}
		
		IEnumerator Snapshot() 
		{
			polaroid.gameObject.SetActive(true);
            // Waiting one physics step lets the newly activated polaroid camera settle before
            // LateUpdate captures from it.
            yield return new WaitForFixedUpdate();

            bSavePolaroid = true;
        }

		// Update is called every frame, if the MonoBehaviour is enabled.
		void Update() {
		    if ( FollowTarget != null && FollowTarget.RagdollTransform != null)
		    {
                gameObject.transform.position = FollowTarget.RagdollTransform.transform.position + relativePositionInWorldSpace;
		    }
		}
		
		void LateUpdate() 
		{
			// Capture happens in LateUpdate so it runs after this frame's Update moves; camera
			// moves made later than that are not in the shot. Preview mode renders every frame.
			if(bSavePolaroid || PreviewMode)
			{
				if(FreezeRotation)
					gameObject.transform.rotation = initialRot;

				// Camera components are copied only for a real snapshot. Preview reuses the ones
				// already on the polaroid.
				if(bSavePolaroid)
					GeneralUtil.CopyAllActiveMonoBehaviors(PlayerCamera.gameObject, polaroid.gameObject,
						PlayerCameraMonoBehaviorTypeBlacklist);

                // Each capture makes a new Texture2D, so the earlier one is destroyed.
                if(LastSavedSnapshot != null)
                    Destroy(LastSavedSnapshot);
                LastSavedSnapshot = Tools.GetRTPixels(polaroid, polaroid.targetTexture);

				bSavePolaroid = false;

				if(!PreviewMode)
					polaroid.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// While true, the polaroid camera stays active after capture.
		/// </summary>
		public bool PreviewMode = false;
	}
}
