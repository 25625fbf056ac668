/*
 * Adds its GameObject to the GameGlobals pause list on Start and removes it when destroyed.
 */
using UnityEngine;

namespace IXTADOR.Core {
	public class ObjectShouldPause : MonoBehaviour {
		// Use this for initialization
		void Start () {
			GameGlobals.AddToPauseList(this.gameObject);
		}

		void OnEnable() {
		}

		void OnDestroy() {
			GameGlobals.RemoveFromPauseList(this.gameObject);
		}
	}
}
