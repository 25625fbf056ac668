using UnityEngine;

namespace IXTADOR.Core {
	/// <summary>
	/// Follows the local position of refTransform each frame, raised by yOffset along y. Both
	/// transforms should share a parent for the local positions to line up.
	/// </summary>
	public class TrackTransform : MonoBehaviour 
	{
		public Transform refTransform;
		public float yOffset;

		// Use this for initialization
		void Start () 
		{
		}
		
		// Update is called once per frame
		void Update () 
		{
			if (refTransform == null)
					return;

			Vector3 myPos = refTransform.localPosition;
			myPos.y += yOffset;

			gameObject.transform.localPosition = myPos;
		}

		void OnEnable() 
		{
		}

		/// <summary>
		/// Disabling drops the reference, so it has to be set again after re-enabling or tracking
		/// stays off.
		/// </summary>
		void OnDisable()
		{
			refTransform = null;
		}
	}
}
