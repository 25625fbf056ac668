using UnityEngine;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex.Menus {
	public class MainMenu : MonoBehaviour {
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
		
		// Used as a callback for a button press to load the gameplay level
		public void OnPlayClicked() {
			// The level is loaded by its id string, so this must match the id the loader knows.
			Loading.Instance.LoadLevelById("Gameplay");
		}
		
		// Used as a callback for a button press
		public void OnBackClicked() {
		}
	}
}
