namespace IXTADOR.Core {
	public enum eGameState {
		Init,
		Menus,
		Normal,
		Wipeout,
		GameOver
	}

	public enum LoadingState {
		INIT,
		SCENELOADER,
		LOADING_WAIT,
		GAME,
		DONE
	}

	/// <summary>
	/// One bit per screen-space button (see ControlsConfig.buttons: fewer than 16 buttons).
	/// </summary>
	[System.Flags]
	public enum eButtonFlags {
		None = 0,
		Action01 = 1 << 0,
		Up = 1 << 1,
		Down = 1 << 2
	}
}
