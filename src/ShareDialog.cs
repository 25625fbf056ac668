/*
 * Prepares the screenshot each time the dialog is enabled. While the close button is active in the
 * hierarchy, Escape sends it a submit event, as if the button were activated.
 */
using UnityEngine;
using UnityEngine.UI;

using IXTADOR.Core;

using UnityEngine.EventSystems;
using IXTADOR.Core.Audio;

public class ShareDialog : MonoBehaviour {

    public ShareCompositedScreenshot ShareCompositedScreenshot;
	public GameObject CloseButton;
    public Image ModalBackground;

	void OnEnable() {
		ShareCompositedScreenshot.AboutToShowScreenshot();
	}

	private void Update() {
	    if (Input.GetKeyDown(KeyCode.Escape) && CloseButton.activeInHierarchy) {
	        PointerEventData data = new PointerEventData(EventSystem.current);
	        ExecuteEvents.Execute(CloseButton.gameObject, data, ExecuteEvents.submitHandler);
	    }
	}
}
