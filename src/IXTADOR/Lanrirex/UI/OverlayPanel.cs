using UnityEngine;
using System.Collections;

// Can turn on/off inscene panels.
// Mostly used in Menu scenes that pop out from time to time

namespace IXTADOR.Lanrirex.UI {
	public class OverlayPanel:MonoBehaviour {
		public float activateDelayInSecs;
		public GameObject inScenePanelRef;
		private Coroutine activateRoutine;

		void OnEnable() {
			// possible errors in Turning Off Controls if Panel Just Loaded
			SubpanelOff();

			// Kept so OnDisable can stop it; otherwise a pending activation would switch the panel
			// on after this object was disabled.
			activateRoutine = StartCoroutine(DelayedPanelActivate());
		}

		IEnumerator DelayedPanelActivate() {
			yield return new WaitForSeconds(activateDelayInSecs);
			SubpanelOn();
			yield break;
		}

		void OnDisable() {
			if(activateRoutine != null)
				StopCoroutine(activateRoutine);
			activateRoutine = null;
			// Leaves the panel off so the next enable restarts the delay from a hidden state.
			SubpanelOff();
		}

		private void SubpanelOn() {
			if(inScenePanelRef != null)
				inScenePanelRef.SetActive(true);
		}
		
		private void SubpanelOff() {
			if(inScenePanelRef != null)
				inScenePanelRef.SetActive(false);
		}
	}
}
