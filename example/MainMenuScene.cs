/*
 * Builds the main menu canvas in code and hands each control to a component that owns its
 * behavior. Play goes to MainMenu, and a settings panel starts hidden behind its opener. Toggle,
 * Opener and Volume each pair a UI element with a data-table component bound by refId to the
 * settings table or the UI table. The debug node and its opener exist only when Program.DebugStart
 * is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using IXTADOR.Core.Audio;
using IXTADOR.Lanrirex.Menus;
using IXTADOR.Lanrirex.Tools;
using IXTADOR.Lanrirex.UI;

/// <summary>
/// The main menu: play, coins and best distance, the settings panel and, in the development start, the debug tables.
/// </summary>
public static class MainMenuScene {
	/// <summary>A GameSettings bool shown as onText or offText; a click flips it (or runs click).</summary>
	static void Toggle(Transform parent, string name, string refId, string onText, string offText, UnityAction click = null) {
		// No listener here; the click target is chosen at the end, once the show component exists.
		Button b = Ui.Button(parent, name, null);
		var show = b.gameObject.AddComponent<UIDataTableShowElement>();
		show.refTable = Content.SettingsTable;
		show.refId = refId;
		show.m_pUIObjRef = Ui.Text(b.transform, name + "On", onText).gameObject;
		show.m_pUIObjRefFalse = Ui.Text(b.transform, name + "Off", offText).gameObject;
		// A given click replaces ToggleBoolean instead of joining it, so for Notifications this
		// button flips nothing itself and services.ToggleNotificationSetting does the work.
		b.onClick.AddListener(click ?? show.ToggleBoolean);
	}

	/// <summary>A button that flips a UIDisplayTable bool showing target while it is true.</summary>
	static void Opener(Transform parent, string name, string refId, GameObject target) {
		Button b = Ui.Button(parent, name, null);
		var show = b.gameObject.AddComponent<UIDataTableShowElement>();
		show.refTable = Content.UITable;
		show.refId = refId;
		show.m_pUIObjRef = target;
		b.onClick.AddListener(show.ToggleBoolean);
	}

	/// <summary>A volume slider bound to a GameSettings float, and its value shown as a percentage.</summary>
	static void Volume(Transform parent, string name, string refId, string label) {
		var slider = Ui.Slider(parent, name).gameObject.AddComponent<UIDataTableGetFloat>();
		slider.refTable = Content.SettingsTable;
		slider.refId = refId;
		// The readout is a separate sibling under the same parent, bound to the same refId, so the
		// slider and the text follow one value.
		var shown = Ui.Text(parent, name + "Value").gameObject.AddComponent<UIDataTableGetFloat>();
		shown.refTable = Content.SettingsTable;
		shown.refId = refId;
		shown.PrefixWith = label;
	}

	public static void Build() {
		var canvas = Ui.Node("MainMenuCanvas");
		Transform root = canvas.transform;
		var menu = canvas.AddComponent<MainMenu>();
		canvas.AddComponent<AudioControl>().audioEventRef = Content.MenuMusic;

		Ui.Text(root, "Title", "RIDE ON");
		Ui.Button(root, "Play", menu.OnPlayClicked);

		GameplayMenus.Award(GameplayMenus.Int(root, "Coins", "coins", "Coins: ##").gameObject);
		GameplayMenus.Float(root, "BestDistance", "best_distance", "Best distance: ");

		// The panel starts inactive, and its opener goes on root, not inside the panel, so the
		// button stays reachable while the panel is hidden.
		var settings = Ui.Panel(root, "SettingsPanel", false);
		Transform s = settings.transform;
		Opener(root, "Settings", "UI_ShowSettings", settings);
		Volume(s, "MusicVolume", "MUSICVolume", "Music volume: ");
		Volume(s, "SoundVolume", "SFXVolume", "Sound volume: ");
		// The stored bool is a mute flag, so true shows "Music: off", the reverse of the Shaders
		// toggle, where true shows "on".
		Toggle(s, "MusicMute", "MUSICMuted", "Music: off", "Music: on");
		Toggle(s, "SoundMute", "SFXMuted", "Sound: off", "Sound: on");
		Toggle(s, "Shaders", "SHADERS", "Shaders: on", "Shaders: off");

		// The services and support components sit on the panel and must exist before the buttons
		// below, whose listeners are their methods.
		var services = settings.AddComponent<EBExternalGameServicesButtonAdapter>();
		Toggle(s, "Notifications", "NOTIFICATIONS", "Notifications: on", "Notifications: off", services.ToggleNotificationSetting);
		Ui.Button(s, "SavedGames", services.ShowCloudSaveScreen);
		Ui.Button(s, "Achievements", services.ShowAchievementsScreen);
		Ui.Button(s, "Leaderboards", services.ShowLeaderboardsScreen);
		Ui.Button(s, "SignIn", services.ShowUserAuthScreen);

		var support = settings.AddComponent<EBCustomerSupportHelper>();
		support.UIDisplayDataTable = Content.UITable;
		Ui.Button(s, "Support", support.OnSupportButtonClicked);

		if (!Program.DebugStart) return;
		var debug = Ui.Node("DebugOptions", root);
		debug.AddComponent<DebugOptions>();
		debug.SetActive(false);
		Opener(root, "Debug", "UI_ShowDebug", debug);
	}
}
