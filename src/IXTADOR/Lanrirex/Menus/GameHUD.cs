using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;

namespace IXTADOR.Lanrirex.Menus {
	public class GameHUD : MonoBehaviour {
		private DataTable globalTable;
		private DataVar<string> panelId;
		
		void Awake() {
			if (MenuManager.Instance == null) {
				return;
			}
		}
		
		// Use this for initialization
		void OnEnable () {
		
		}
		
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
			GameStateToUIState();
		}

		// Quick option for showing UI elements 
		private void GameStateToUIState() {
			// Runs every frame, so the prize button state tracks coin changes without any event
			// wiring; the table lookup is repeated each frame.
			DataVar<int> currentCoins = GameGlobals.Instance.GameGlobalTable.GetInt("coins");
			DataTable UITable = DataManager.Instance.GetTableByName("UIDisplayTable");
			DataVar<bool> showPrizeButton = null;

			// If the UI table or the flag is missing, the coin check still runs but nothing is
			// written.
			if(UITable != null)
				showPrizeButton = UITable.GetBool("UI_ShowPrizeButton");

			// Prize Button Only shows if reach a certain amount of coins
			if(currentCoins.Value >=
			   GameGlobals.Instance.GameGlobalTable.GetInt("cost_per_prize_machine_play").Value) {
				if(showPrizeButton != null)
					showPrizeButton.Value = true;
			}
			else {
				if(showPrizeButton != null)
					showPrizeButton.Value = false;
			}
		}
	}
}
