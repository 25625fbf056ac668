/*
 * Builds the gameplay scene's UI in code: a MenuManager canvas whose children are panels named by
 * id, each filled with texts, buttons and data-bound widgets. Build must run first, because it
 * sets the static menus field that Panel, GoTo and the button callbacks use. The panel builders
 * then each add a child to that canvas, and only Panel_START starts active. Widgets read and write
 * Content's data tables by var id, so Content.Build must have run before this. Commands finds
 * buttons by exact name and takes the first match, so clickable names here are kept distinct, such
 * as Prize and PrizeMachine.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex.Banners;
using IXTADOR.Lanrirex.GameItems;
using IXTADOR.Lanrirex.Menus;
using IXTADOR.Lanrirex.UI;

/// <summary>
/// The gameplay scene's menus: the MenuManager canvas and its panels (each a child named by its id),
/// the loading overlay, the alert popup and the coin award animation.
/// </summary>
public static class GameplayMenus {
	/// <summary>
	/// Assigned at the start of each Build; every helper below reads it.
	/// </summary>
	static MenuManager menus;

	static Transform Panel(string id, bool active = false) {
		// Panels are direct children of the canvas, named by id, which is what GoToPanel navigates
		// by and what Screen lists.
		return Ui.Panel(menus.transform, id, active).transform;
	}

	/// <summary>
	/// Callers pass Content.UITable for UI_ ids and leave table null for GameGlobalsTable ids such
	/// as coins or session_coins. The component is returned so a caller can add more to the same
	/// object, as GameOver does with the wallet.
	/// </summary>
	internal static UIDataTableGetInt Int(Transform parent, string name, string refId, string format, DataTable table = null) {
		var show = Ui.Text(parent, name).gameObject.AddComponent<UIDataTableGetInt>();
		show.refId = refId;
		show.refTable = table;
		show.OptionalFormat = format;
		return show;
	}

	internal static void Float(Transform parent, string name, string refId, string prefix) {
		// Float builds a TextMeshPro text, while Int and Str build legacy Text; Screen reads both
		// kinds.
		var show = Ui.Tmp(parent, name).gameObject.AddComponent<UIDataTableGetFloat>();
		show.refId = refId;
		show.PrefixWith = prefix;
	}

	static void Str(Transform parent, string name, string refId) {
		// Str always binds to Content.UITable.
		var show = Ui.Text(parent, name).gameObject.AddComponent<UIDataTableGetString>();
		show.refId = refId;
		show.refTable = Content.UITable;
	}

	static Button GoTo(Transform parent, string name, string panel, string label) {
		// The lambda captures the panel name, so navigation happens by name when the button is
		// clicked.
		return Ui.Button(parent, name, () => menus.GoToPanel(panel), label);
	}

	/// <summary>Banner coins (award_coins) tick into the wallet.</summary>
	internal static void Award(GameObject wallet) {
		var award = wallet.AddComponent<UIDataTableAwardInt>();
		award.refId = "coins";
		award.refIdAward = "award_coins";
		award.awardTickTime = 0.05f;
	}

	static void ToMainMenu() {
		GameGlobals.Instance.QuitGameToMenus();
	}

	/// <summary>The prize machine's button, shown while the coins pay for a spin.</summary>
	static void PrizeButton(Transform parent, string name) {
		// The slot object stays in the hierarchy while its component shows or hides the child
		// button according to UI_ShowPrizeButton.
		var slot = Ui.Node(name + "Slot", parent).AddComponent<UIDataTableShowElement>();
		slot.refTable = Content.UITable;
		slot.refId = "UI_ShowPrizeButton";
		slot.m_pUIObjRef = GoTo(slot.transform, name, "Panel_PRIZE_SELECT", "Prize machine").gameObject;
	}

	/// <summary>A notice shown each time the flag is raised, for a moment.</summary>
	static Transform Alert(Transform parent, string name, string flag, string text) {
		// The trigger object stays active and watches the flag, while the alert below it starts
		// inactive. The alert is returned so a caller can fill it when text is null, as QuestAlert
		// does.
		var trigger = Ui.Node(name + "Trigger", parent).AddComponent<UIDataTableTriggerElement>();
		trigger.refTable = Content.UITable;
		trigger.refId = flag;
		var alert = Ui.Node(name, trigger.transform);
		alert.AddComponent<Animator>();
		var timed = alert.AddComponent<PanelTimedTransition>();
		timed.showTime = 2f;
		timed.exitTime = 0.5f;
		timed.exitAnimation = "Alert_Exit";
		if (text != null) Ui.Text(alert.transform, name + "Text", text);
		alert.SetActive(false);
		trigger.m_pUIObjRef = alert;
		return alert.transform;
	}

	public static void Build(KodakMoment kodak, RenderTexture riderPortrait) {
		var canvas = Ui.Node("Menus");
		// MenuManager and GameHUD sit on the same canvas object.
		menus = canvas.AddComponent<MenuManager>();
		canvas.AddComponent<GameHUD>();
		// a crash shows the wipeout notice first, which moves on to the game-over panel
		menus.gameOverPanel = "Panel_WIPEOUT";

		StartPanel(riderPortrait);
		Hud();
		Pause();
		// Each panel builder runs in turn, adding its panel as a canvas child; only StartPanel
		// passes active true.
		Transform ftue = Panel("Overlay_FTUE_SWIPE");
		Ui.Text(ftue, "SwipeHint", "Swipe up or down to change lanes!");
		Ui.Node("SwipeHand", ftue).AddComponent<Animator>();
		GameOver();
		Wipeout();
		Characters();
		Prizes();
		Share(kodak);
		Ui.Text(Panel("Overlay_LOADING"), "LoadingText", "Please wait...");
		Popup();
		CoinGet();
	}

	static void StartPanel(RenderTexture riderPortrait) {
		Transform p = Panel("Panel_START", true);
		Ui.Text(p, "StartTitle", "Ready to ride?");
		Ui.Node("RiderPortrait", p).AddComponent<RawImage>().texture = riderPortrait;
		Str(p, "RiderName", "UI_SelectionAvatarName");
		Str(p, "QuestInfo", "UI_QuestDescription");
		Int(p, "StartCoins", "coins", "Coins: ##");
		Float(p, "StartBest", "best_distance", "Best: ");
		// RIDE and the pause toggle call the MenuManager's own handlers.
		Ui.Button(p, "Ride", menus.OnPlayClicked, "RIDE");
		GoTo(p, "Riders", "Panel_CHARACTER_SELECT", "Riders");
		// The name "Prize" here and "PrizeMachine" on the game-over panel keep the two prize
		// buttons separate for name lookups.
		PrizeButton(p, "Prize");
		Ui.Button(p, "Home", ToMainMenu, "Menu");
	}

	static void Hud() {
		Transform p = Panel("Panel_HUD");
		Ui.Text(p, "Distance").gameObject.AddComponent<DistanceCounter>();
		Ui.Text(p, "Speed").gameObject.AddComponent<SpeedCounter>();
		Ui.Text(p, "GasCans").gameObject.AddComponent<CoinCounter>();
		Int(p, "RideCoins", "session_coins", "Coins: ##");

		// The boost button sits in a slot enabled by UI_DisplayBoostButton. The button has no
		// direct action; the listener added below sets BUTTON_Booster, a GameGlobalsTable var,
		// since no refTable is given.
		var boostSlot = Ui.Node("BoostSlot", p).AddComponent<UIDataTableEnableBasedOnBool>();
		boostSlot.refTable = Content.UITable;
		boostSlot.refId = "UI_DisplayBoostButton";
		Button boost = Ui.Button(boostSlot.transform, "Boost", null, "BOOST");
		var press = boost.gameObject.AddComponent<UIDataTableSetBool>();
		press.refId = "BUTTON_Booster";
		boost.onClick.AddListener(press.OnClicked);
		boostSlot.ObjectToControl = boost.gameObject;

		// Shows HelmetOn or HelmetOff depending on helmet_on, read without a table reference.
		var helmet = Ui.Node("HelmetSlot", p).AddComponent<UIDataTableShowElement>();
		helmet.refId = "helmet_on";
		helmet.m_pUIObjRef = Ui.Text(helmet.transform, "HelmetOn", "Helmet: on").gameObject;
		helmet.m_pUIObjRefFalse = Ui.Text(helmet.transform, "HelmetOff", "Helmet: none").gameObject;

		Alert(p, "NewBestAlert", "UI_DisplayBestDistance", "NEW BEST DISTANCE!");
		// QuestAlert is given no text, so it is filled below with the quest description, counter
		// and target.
		Transform quest = Alert(p, "QuestAlert", "UI_DisplayNotification", null);
		Str(quest, "QuestNote", "UI_QuestDescription");
		Int(quest, "QuestCount", "UI_QuestCounter", "Progress: ##", Content.UITable);
		Int(quest, "QuestGoal", "UI_QuestTarget", "of ##", Content.UITable);
		// Pause and the pause overlay's Resume both call OnPauseClicked.
		Ui.Button(p, "Pause", menus.OnPauseClicked, "II");
	}

	static void Pause() {
		Transform p = Panel("Overlay_PAUSE");
		Ui.Text(p, "PausedTitle", "Paused");
		Str(p, "PauseQuest", "UI_QuestDescription");
		Ui.Button(p, "Resume", menus.OnPauseClicked, "Resume");
		Ui.Button(p, "QuitRide", ToMainMenu, "Quit");
	}

	static void GameOver() {
		Transform p = Panel("Panel_GAME_OVER");
		Ui.Text(p, "GameOverTitle", "Game over");
		Float(p, "RunDistance", "distance", "Distance: ");
		Float(p, "RunBest", "best_distance", "Best: ");
		Int(p, "RunCoins", "session_coins", "Coins collected: ##");
		// the wallet ticks up to the coins, and banner coins (award_coins) move into them
		GameObject wallet = Int(p, "Wallet", "UI_CoinsShown", "Coins: ##", Content.UITable).gameObject;
		// The wallet shows UI_CoinsShown, stepped toward coins every 0.02 s. Award then adds
		// award_coins to coins every 0.05 s, and the display follows.
		var tick = wallet.AddComponent<UIDataTableTargetInt>();
		tick.refTable = Content.UITable;
		tick.refId = "UI_CoinsShown";
		tick.refIdTarget = "coins";
		tick.tickTime = 0.02f;
		Award(wallet);
		// Shows the time left on cooldown_free_gift from TimersTable.
		var giftTimer = Ui.Text(p, "GiftTimer").gameObject.AddComponent<UIDataTableGetIntTimer>();
		giftTimer.refTable = Content.TimersTable;
		giftTimer.refId = "cooldown_free_gift";

		var banners = Ui.Node("Banners", p);
		// The banner container starts inactive; OverlayPanel activates it 0.5 s after the panel
		// appears.
		banners.SetActive(false);
		// Seven entries, each pairing a banner prefab type with its config from Content.
		banners.AddComponent<BannerContainer>().banners = new[] {
			Entry(Banner<BannerItemGift>("Gift"), Content.GiftBanner),
			Entry(Banner<BannerItemUIQuest>("Quest"), Content.QuestBanner),
			Entry(Banner<BannerItemUIVideo>("Video"), Content.VideoBanner),
			Entry(PrizeBanner(), Content.PrizeOfferBanner),
			Entry(Banner<BannerItemRateApp>("RateApp"), Content.RateAppBanner),
			Entry(AvatarBanner("TestDrive"), Content.TestDriveBanner),
			Entry(AvatarBanner("PurchasePromo"), Content.PurchasePromoBanner),
		};
		var later = p.gameObject.AddComponent<OverlayPanel>();
		later.inScenePanelRef = banners;
		later.activateDelayInSecs = 0.5f;

		Ui.Button(p, "Retry", menus.OnRetryClicked, "Ride again");
		GoTo(p, "Share", "Panel_SHARE", "Share");
		PrizeButton(p, "PrizeMachine");
		Ui.Button(p, "GameOverHome", ToMainMenu, "Menu");
	}

	static BannerContainer.BannerEntry Entry(GameItemUI prefab, GameItemConfig config) {
		return new BannerContainer.BannerEntry { prefab = prefab, config = config };
	}

	/// <summary>A banner prefab: background, description, icon and its shadow.</summary>
	static T Banner<T>(string name, bool text = true) where T : GameItemUI {
		var go = Engine.CreatePrefab("Banner" + name);
		var banner = go.AddComponent<T>();
		banner.m_pBGImage = go.AddComponent<Image>();
		// The prize banner passes text false, because it sets a TextMeshPro description instead.
		if (text) banner.m_pTextDescription = Ui.Text(go.transform, name + "Text");
		banner.m_pImageIcon = Ui.Image(go.transform, name + "Icon");
		banner.m_pImageIconShadow = Ui.Image(go.transform, name + "IconShadow");
		return banner;
	}

	static GameItemUI PrizeBanner() {
		var banner = Banner<BannerItemPrize>("PrizeOffer", false);
		banner.m_TextMeshProDescription = Ui.Tmp(banner.transform, "PrizeOfferText");
		return banner;
	}

	static GameItemUI AvatarBanner(string name) {
		var banner = Banner<BannerItemUIAvatar>(name);
		Transform t = banner.transform;
		banner.m_pTextName = Ui.Text(t, name + "Rider");
		banner.m_pTextPrice = Ui.Text(t, name + "Price");
		banner.m_pRawImage = Ui.Node(name + "Picture", t).AddComponent<RawImage>();
		banner.m_pChancesImage = Ui.Image(t, name + "Chances");
		banner.m_pTestDriveText = Ui.Text(t, name + "Drives");
		// one picture for each count of test drives left (0 to 3)
		banner.chancesLeftSprites = new Sprite[4];
		for (int i = 0; i < 4; i++)
			banner.chancesLeftSprites[i] = Sprite.Create(new Texture2D(16, 16) { name = "chances" + i }, new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
		return banner;
	}

	static void Wipeout() {
		Transform p = Panel("Panel_WIPEOUT");
		Ui.Text(p, "WipeoutTitle", "WIPEOUT!");
		Float(p, "WipeoutDistance", "distance", "You rode ");
		p.gameObject.AddComponent<Animator>();
		var timed = p.gameObject.AddComponent<PanelTimedTransition>();
		// After 1.5 s shown and a 0.5 s exit, the wipeout panel moves on to Panel_GAME_OVER.
		timed.targetPanel = "Panel_GAME_OVER";
		timed.showTime = 1.5f;
		timed.exitTime = 0.5f;
		timed.exitAnimation = "Wipeout_Exit";
		// once a session: later crashes go straight to the game-over panel
		timed.dataTableRef = Content.UITable;
		timed.skipIfTrue = "UI_GameOverIntroSeen";
		timed.showOncePerSession = true;
	}

	static void Characters() {
		// the avatars stand in a row away from the track, seen by their own camera
		var stage = Ui.Node("CharacterSelect3D");
		// The stage sits 100 units below the origin, and the camera ends up at world y −103.4. It
		// renders into a 512 target that CharacterView shows.
		stage.transform.position = new Vector3(0f, -100f, 0f);
		var view = Ui.Node("CharacterCamera", stage.transform);
		view.transform.localPosition = new Vector3(0f, -3.4f, 0f);
		RenderTexture picture = GameplayScene.Target(view.AddComponent<Camera>(), 512);
		stage.SetActive(false);

		Transform p = Panel("Panel_CHARACTER_SELECT");
		var select = p.gameObject.AddComponent<CharacterSelect>();
		select.container3D = stage;
		select.rttObject = Ui.Node("CharacterView", p);
		select.rttObject.AddComponent<RawImage>().texture = picture;
		select.rttObject.SetActive(false);
		select.padlockPrefab = Tiles.Padlock;
		select.shadowPrefab = Tiles.Shadow;
		select.lockedMtl = new Material(Shader.Find("Unlit/Locked")) { name = "Locked" };

		Str(p, "SelectName", "UI_SelectionAvatarName");
		Str(p, "SelectStatus", "UI_SelectionAvatarStatus");
		int count = Content.Avatars.Length;
		var names = Ui.Tmp(p, "SelectIndexName").gameObject.AddComponent<UIDataTableIndexString>();
		var faces = Ui.Image(p, "SelectPortrait").gameObject.AddComponent<UIDataTableIndexImage>();
		// Both widgets are indexed by UI_AvatarSelection and hold one option per avatar, so the
		// index must lie between 0 and count − 1.
		names.refTable = faces.refTable = Content.UITable;
		names.refId = faces.refId = "UI_AvatarSelection";
		names.displayOptions = new string[count];
		faces.displayOptions = new Sprite[count];
		for (int i = 0; i < count; i++) {
			// uiTexture is a Texture2D created 8×8 in Content, so each sprite covers the rect 0,
			// 0, 8, 8.
			var texture = (Texture2D)Content.Avatars[i].uiTexture;
			names.displayOptions[i] = Content.Avatars[i].descriptionShort;
			faces.displayOptions[i] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
		Int(p, "RidersCollected", "counter_avatars_collected", "Riders: ##");
		Int(p, "RidersTotal", "target_avatars_collected", "of ##");

		select.selectButton = Ui.Button(p, "SelectRider", select.BUTTON_Select, "Ride this one").gameObject;
		Button buy = Ui.Button(p, "BuyRider", null, "Buy");
		// Listeners run in the order they were added, so the purchase location "CharacterSelect"
		// is recorded before BUTTON_Buy runs.
		var source = buy.gameObject.AddComponent<UIButtonDataTableSetString>();
		source.refId = "last_avatar_puchase_location";
		buy.onClick.AddListener(() => source.OnButtonClicked("CharacterSelect"));
		buy.onClick.AddListener(select.BUTTON_Buy);
		select.buyButton = buy.gameObject;
		Ui.Button(p, "RestorePurchases", select.BUTTON_Restore, "Restore purchases");
		// like the select button, Back rebuilds the selected rider, which names it again
		select.backButton = Ui.Button(p, "CharacterBack", menus.OnRetryClicked, "Back").gameObject;
	}

	static void Prizes() {
		var stage = Ui.Node("PrizeStage");
		// The prize stage sits 200 units down, with its three slots at local x 0, 20 and 40. Each
		// slot has a 256 camera target shown by its RawImage.
		stage.transform.position = new Vector3(0f, -200f, 0f);

		Transform p = Panel("Panel_PRIZE_SELECT");
		var prize = p.gameObject.AddComponent<PrizeSelect>();
		prize.prizeSlotDelay = 0.15f;
		prize.shadowPrefab = Tiles.Shadow;
		prize.prizeMarkers = new GameObject[3];
		prize.prizeContents = new GameObject[3];
		prize.spriteRTT3D = new GameObject[3];
		prize.spriteRTT = new Texture[3];
		for (int i = 0; i < 3; i++) {
			// each slot's avatar stands under its own camera, whose picture the slot shows
			var slot3D = Ui.Node("PrizeStage" + i, stage.transform);
			slot3D.transform.localPosition = new Vector3(i * 20f, 0f, 0f);
			prize.spriteRTT[i] = GameplayScene.Target(Ui.Node("PrizeCamera" + i, slot3D.transform).AddComponent<Camera>(), 256);
			slot3D.SetActive(false);
			prize.spriteRTT3D[i] = slot3D;

			var slot = Ui.Node("PrizeSlot" + i, p);
			slot.AddComponent<RawImage>().texture = prize.spriteRTT[i];
			Ui.Text(slot.transform, "Text_AvatarName");
			Ui.Text(slot.transform, "Text_AlreadyHave", "Already yours!").gameObject.SetActive(false);
			prize.prizeContents[i] = slot;
			prize.prizeMarkers[i] = Ui.Text(p, "PrizeArrow" + i, "^ " + (i + 1)).gameObject;
		}
		prize.phase = new[] {
			Ui.Text(p, "PhaseSpin", "Spin to win a rider!").gameObject,
			Ui.Text(p, "PhaseReveal", "And the prize is...").gameObject,
			Ui.Text(p, "PhaseWon", "Enjoy your new rider!").gameObject };
		Int(p, "PrizeCoins", "coins", "Coins: ##");
		Int(p, "PrizeCost", "cost_per_prize_machine_play", "One spin: ## coins");

		var box = Ui.Node("PrizeBox", p);
		prize.prizeAnimator = box.AddComponent<Animator>();
		box.AddComponent<PrizeSelectAnimatorActions>();
		// Each reveal clip fires events at 0.3, 1.0 and 1.6 s. Animation events call methods by
		// name on the animator's object, where PrizeSelectAnimatorActions is added.
		foreach (string reveal in new[] { "Prize_RevealLeft", "Prize_RevealCenter", "Prize_RevealRight" }) {
			Engine.AddAnimationEvent(prize.prizeAnimator, reveal, 0.3f, "ANIMATOR_BoxShake");
			Engine.AddAnimationEvent(prize.prizeAnimator, reveal, 1.0f, "ANIMATOR_CharacterAppears");
			Engine.AddAnimationEvent(prize.prizeAnimator, reveal, 1.6f, "ANIMATOR_Finishing");
		}

		// Back first lets PrizeSelect handle it, then rebuilds the selected rider through
		// OnRetryClicked.
		prize.buttonBack = Ui.Button(p, "PrizeBack", () => { prize.OnBackButtonClicked(); menus.OnRetryClicked(); }, "Back").gameObject;
		prize.buttonSpin = Ui.Button(p, "Spin", prize.OnPlayPrizeMachineClicked, "Spin").gameObject;
		prize.buttonPlay = Ui.Button(p, "RidePrize", prize.OnPlayButtonClicked, "Ride it").gameObject;
		prize.buttonPlayOrSpinAgain = Ui.Node("PlayOrSpinAgain", p);
		Ui.Button(prize.buttonPlayOrSpinAgain.transform, "RidePrizeNow", prize.OnPlayButtonClicked, "Ride it");
		Ui.Button(prize.buttonPlayOrSpinAgain.transform, "SpinAgain", prize.OnPlayPrizeMachinePlayAgain, "Spin again");
		// Play and PlayOrSpinAgain start hidden, leaving Spin and Back as the first choices.
		prize.buttonPlay.SetActive(false);
		prize.buttonPlayOrSpinAgain.SetActive(false);
	}

	static void Share(KodakMoment kodak) {
		Transform p = Panel("Panel_SHARE");
		var shot = p.gameObject.AddComponent<ShareCompositedScreenshot>();
		shot.KodakMoment = kodak;
		// the card that is shared: the crash polaroid and the distance
		shot.ShareImageCanvas = Ui.Node("ShareImageCanvas", p);
		shot.RawImage = Ui.Node("Snapshot", shot.ShareImageCanvas.transform).AddComponent<RawImage>();
		Float(shot.ShareImageCanvas.transform, "ShareDistance", "distance", "I rode ");
		shot.ShareImageCanvas.SetActive(false);
		// The final camera renders into a 512 target that matches imageWidth and imageHeight, and
		// starts inactive.
		shot.FinalCamera = Ui.Node("ShareCamera", p).AddComponent<Camera>();
		GameplayScene.Target(shot.FinalCamera, 512);
		shot.FinalCamera.gameObject.SetActive(false);
		shot.FinalOutput = Ui.Node("ShareOutput", p).AddComponent<RawImage>();
		shot.imageWidth = shot.imageHeight = 512;

		var dialog = p.gameObject.AddComponent<ShareDialog>();
		dialog.ShareCompositedScreenshot = shot;
		dialog.ModalBackground = p.GetComponent<Image>();
		// Two listeners run in order: the screenshot is shared first, then OnShareButtonClicked
		// reacts.
		Button send = Ui.Button(p, "ShareNow", shot.ShareScreenshot, "Share it");
		send.onClick.AddListener(send.gameObject.AddComponent<OnShareButtonClicked>().OnClicked);
		// Close releases the screenshot before returning to the game-over panel.
		dialog.CloseButton = Ui.Button(p, "CloseShare", () => { shot.DoneWithScreenshot(); menus.GoToPanel("Panel_GAME_OVER"); }, "Close").gameObject;
		Ui.Text(p, "BackHint", "Back closes this").gameObject.AddComponent<OnlyOnAndroidBuilds>();
	}

	static void Popup() {
		Transform p = Panel("Popup_ALERT");
		menus.popupTitle = Ui.Text(p, "PopupTitle");
		menus.popupDescription = Ui.Text(p, "PopupText");
		menus.popupAcceptButton = Ui.Button(p, "PopupOk", null, "Ok");
		// includeInactive true finds the button's label even while the popup is inactive.
		menus.popupAcceptTitle = menus.popupAcceptButton.GetComponentInChildren<Text>(true);
	}

	static SparkleManager Sparkles(Transform parent, string name) {
		var sparkles = Ui.Node(name, parent).AddComponent<SparkleManager>();
		// Four sparkle images, all starting inactive.
		sparkles.sparkles = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			sparkles.sparkles[i] = Ui.Image(sparkles.transform, name + i).gameObject;
			sparkles.sparkles[i].SetActive(false);
		}
		return sparkles;
	}

	/// <summary>The coin award: a starburst, sparkles, the amount, and coins flying up to the wallet.</summary>
	static void CoinGet() {
		var go = Ui.Node("CoinGet", menus.transform);
		var coins = go.AddComponent<CoinGet>();
		Transform t = go.transform;
		coins.BG = Ui.Image(t, "CoinGetBackground").gameObject;
		coins.Starburst = Ui.Image(t, "Starburst").gameObject;
		coins.StarburstCanvasGroup = coins.Starburst.AddComponent<CanvasGroup>();
		coins.SparkleAManager = Sparkles(t, "SparklesA");
		coins.SparkleBManager = Sparkles(t, "SparklesB");
		var flyUp = Ui.Node("CoinFlyUp", t).AddComponent<CoinFlyUpManager>();
		flyUp.coins = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			flyUp.coins[i] = Ui.Image(flyUp.transform, "FlyingCoin" + i).gameObject;
			// (i − 2) × 40 spreads the five coins across x −80, −40, 0, 40 and 80, centred on the
			// fly-up node.
			flyUp.coins[i].transform.localPosition = new Vector3((i - 2) * 40f, 0f, 0f);
			flyUp.coins[i].SetActive(false);
		}
		coins.CoinFlyUp = flyUp;
		coins.CoinsTextGroup = Ui.Node("CoinsTextGroup", t);
		coins.CoinsTextCanvasGroup = coins.CoinsTextGroup.AddComponent<CanvasGroup>();
		coins.CoinsText = Ui.Tmp(coins.CoinsTextGroup.transform, "CoinsWon");
		var amount = coins.CoinsText.gameObject.AddComponent<UIDataTableGetInt>();
		// coinget_anim_coins is a GameGlobalsTable var; no refTable is set.
		amount.refId = "coinget_anim_coins";
		amount.OptionalFormat = "+## coins";
		coins.CoinsImage = Ui.Image(coins.CoinsTextGroup.transform, "CoinsIcon");
		coins.CoinsTextGlow = Ui.Node("CoinsGlow", coins.CoinsTextGroup.transform).AddComponent<RawImage>();
		// The award starts hidden and is handed to the MenuManager as coinGet.
		go.SetActive(false);
		menus.coinGet = coins;
	}
}
