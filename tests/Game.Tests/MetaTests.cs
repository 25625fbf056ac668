using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Xunit;
using Oblebex;
using Prime31;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex;

namespace Game.Tests {
	/// <summary>Riders, prizes, banners, quests, sharing and the game services.</summary>
	public class MetaTests {
		static GameObject Obj(string name) => Engine.LiveObjects().FirstOrDefault(g => g.name == name);
		static bool Shown(string name) => CoreTests.Shown(name);
		static string Text(string name) => CoreTests.Text(name);
		static DataVar<int> Int(DataTable table, string id) => table.GetInt(id);
		static bool Logged(string source, string line) => World.Logged(source).Contains("[" + source + "] " + line);

		/// <summary>A returning player with that many coins, at the gameplay scene's start panel.</summary>
		static void ToGameplay(int coins = 250) => Ride.ToStartPanel(coins: coins);

		/// <summary>Waits for a (re)loaded scene's object, then lets its Start run.</summary>
		static void Loaded(string name) {
			World.StepUntil(() => Shown(name), 300, name);
			World.Do("frames 3");
		}

		/// <summary>Clicks the banner and waits until the coins it shows are in the wallet; returns them.</summary>
		static int Collect(string banner) {
			DataVar<int> coins = Content.GlobalsTable.GetInt("coins");
			int before = coins.Value;
			World.Do("click " + banner, "frames 2");
			int award = Content.GlobalsTable.GetInt("coinget_anim_coins").Value;
			Assert.Equal("+" + award + " coins", Text("CoinsWon"));
			World.StepUntil(() => coins.Value == before + award, 600, banner + " coins in the wallet");
			return award;
		}

		/// <summary>Rides without steering until the crash ends the run.</summary>
		static void RideToGameOver(bool banners = false) {
			World.Do("click Ride");
			World.StepUntil(() => Shown("Panel_GAME_OVER"), 3000, "game over");
			if (!banners) return;
			World.StepUntil(() => Shown("Banner_FREE_GIFT"), 120, "banners");
			World.Do("frames 2");
		}

		[Fact]
		public void CharacterSelectBrowsesSelectsAndSellsNothingUnpaid() {
			ToGameplay();
			Content.GlobalsTable.GetBool("avatar_locked_ID_AVATAR_04").Value = false;	// Double Vision was won before
			World.Do("click Riders", "frames 2");
			Assert.Equal("Rookie", Text("SelectName"));
			Assert.Equal("Riders: 2", Text("RidersCollected"));
			Assert.True(Shown("SelectRider"));
			Assert.False(Shown("BuyRider"));

			World.Do("swipe left", "frames 2");
			Assert.Equal("Comic Kid", Text("SelectName"));
			Assert.Equal("LOCKED!", Text("SelectStatus"));
			Assert.Equal("$0.99", Text("BuyRiderLabel"));
			Assert.False(Shown("SelectRider"));

			// the store answers unpaid: an error, nothing unlocked, the menu usable again
			World.Do("click BuyRider", "frames 2");
			Assert.Equal(new[] { "[Store] purchase rider_02: not paid" }, World.Logged("Store"));
			Assert.Equal("Purchase Failed", Text("PopupTitle"));
			Assert.True(World.Find<Button>("CharacterBack").interactable);
			World.Do("click PopupOk", "click RestorePurchases", "frames 2");
			Assert.Equal("[Store] restore: nothing", World.Logged("Store").Last());
			Assert.False(Shown("Overlay_LOADING"));
			Assert.Equal("LOCKED!", Text("SelectStatus"));
			Assert.True(GameGlobals.Instance.avatars[1].locked);
			Assert.Equal(1, PlayerPrefs.GetInt("GameGlobalsTable.BOOL.avatar_locked_ID_AVATAR_02"));
			Assert.DoesNotContain(World.Logged("Flurry"), l => l.Contains("CharacterPurchased"));
			Assert.Equal(0, Int(Content.SettingsTable, "AvatarSelection").Value);

			// Back leaves the name of the rider who rides, not of the one browsed to
			World.Do("click CharacterBack");
			Loaded("Panel_START");
			Assert.Equal("Rookie", Text("RiderName"));
			World.Do("click Riders", "frames 2", "swipe left", "frames 2", "swipe left", "frames 2");
			Assert.Equal("Double Vision", Text("SelectName"));
			World.Do("click SelectRider");
			Loaded("Panel_START");
			Assert.Equal(2, Int(Content.SettingsTable, "AvatarSelection").Value);
			Assert.Contains(Engine.LiveObjects(), g => g.name.StartsWith("Rider_ID_AVATAR_04"));
		}

		[Fact]
		public void PrizeMachineSpendsCoinsAndUnlocksTheRiderItReveals() {
			ToGameplay(600);
			World.Do("click Prize", "frames 20");
			Assert.True(Shown("PhaseSpin"));
			World.Do("click Spin", "frames 2");
			Assert.Equal(100, Int(Content.GlobalsTable, "coins").Value);
			int slot = Enumerable.Range(0, 3).Single(i => Shown("PrizeArrow" + i));
			string name = Obj("PrizeSlot" + slot).GetComponentsInChildren<Text>(true).First(t => t.name == "Text_AvatarName").text;
			AvatarConfig won = GameGlobals.Instance.avatars.Single(a => a.descriptionShort == name);
			Assert.False(won.locked);
			Assert.Equal(4, GameGlobals.Instance.GetLockedAvatars().Count);
			Assert.Equal(0, PlayerPrefs.GetInt("GameGlobalsTable.BOOL." + won.unlockedKey, 1));
			Assert.Equal(100, PlayerPrefs.GetInt("GameGlobalsTable.INT.coins"));
			Assert.True(Logged("Flurry", "event GatchaUsed {CoinsSpent=500, AvatarGained=" + name + ", NewOrRepeat=New}"));

			// the reveal's animation events end it; only then may the prize be ridden
			World.Do("frames 80");
			Assert.False(Shown("RidePrize"));
			World.StepUntil(() => Shown("RidePrize"), 40, "end of the reveal");
			Assert.False(Shown("SpinAgain"));	// 100 coins do not pay another spin
			Assert.Equal(2, Int(Content.GlobalsTable, "counter_avatars_collected").Value);
			World.Do("click RidePrize");
			Loaded("Panel_START");
			Assert.Equal(Array.IndexOf(GameGlobals.Instance.avatars, won), Int(Content.SettingsTable, "AvatarSelection").Value);
		}

		[Fact]
		public void GameOverBannersGiveGiftsApologizeRateTestDriveAndOfferPrizes() {
			ToGameplay(1000);
			RideToGameOver(true);
			DataVar<int> coins = Int(Content.GlobalsTable, "coins"), gifts = Int(Content.StatsTable, "counter_free_gifts");
			DataVar<int> giftCooldown = Int(Content.TimersTable, "cooldown_free_gift");
			int award = Collect("Banner_FREE_GIFT"), wallet = coins.Value;
			Assert.True(award >= 50 && award <= 150 || award >= 500 && award <= 1000, "gift " + award);
			Assert.InRange(giftCooldown.Value, 170000, 180000);	// 3 minutes for the first gift
			Assert.StartsWith("Next Gift In / ", Text("GiftText"));
			World.Do("click Banner_FREE_GIFT", "frames 2");		// cooling down: nothing
			Assert.Equal(1, gifts.Value);
			Assert.Equal(wallet, coins.Value);
			giftCooldown.Value = 1;		// ... the three minutes are over
			World.Do("frames 2", "click Banner_FREE_GIFT", "frames 2");
			Assert.Equal(2, gifts.Value);
			Assert.InRange(giftCooldown.Value, 590000, 600000);	// 10 minutes for the second

			// no video ad: one apology, and the promo waits three minutes
			World.Do("click Banner_VIDEO_PROMO", "frames 2");
			Assert.True(Shown("Overlay_LOADING"));
			World.Do("frames 400");
			Assert.Equal("We're sorry! No videos are available at this time.", Text("PopupText"));
			Assert.False(Shown("Overlay_LOADING"));
			Assert.False(Shown("Banner_VIDEO_PROMO"));
			Assert.Single(World.Logged("Flurry"), l => l == "[Flurry] event IVAFailed");
			Assert.InRange(Int(Content.TimersTable, "cooldown_video_promo").Value, 160000, 180000);

			World.Do("click PopupOk", "click Banner_RATE_APP", "frames 2");
			Assert.Single(World.Logged("URL"));
			Assert.True(Content.StatsTable.GetBool("user_rated_app").Value);

			Assert.Empty(World.Logged("Notifications"));
			// the third gift waits an hour and asks to allow reminders; the panel left and shown again
			// while its coins tick, they all arrive and the wallet shows them
			giftCooldown.Value = 1;
			World.Do("frames 2", "click Banner_FREE_GIFT", "frames 10", "click Share", "click CloseShare");
			int total = coins.Value + Int(Content.GlobalsTable, "award_coins").Value;
			World.StepUntil(() => coins.Value == total && Text("Wallet") == "Coins: " + total, 600, "third gift in the wallet");
			World.StepUntil(() => Logged("Notifications", "permission requested: granted"), 300, "reminders asked");

			// the test drive lends Pixel Pete for three rides and closes the banners
			World.Do("click Banner_TEST_DRIVE", "frames 2");
			Assert.False(Shown("Banner_FREE_GIFT"));
			Assert.Equal(3, Int(Content.SettingsTable, "AvatarSelection").Value);
			Assert.Equal(0, Int(Content.SettingsTable, "SavedAvatarSelection").Value);
			Assert.Equal(3, Int(Content.StatsTable, "counter_test_drives").Value);
			Assert.Equal("ID_AVATAR_06", Content.StatsTable.GetString("id_test_drive").Value);
			AvatarConfig pete = GameGlobals.Instance.avatars[3];
			Assert.True(pete.locked && pete.isSelectableForPlay());
			Assert.InRange(Int(Content.TimersTable, "cooldown_next_test_drive").Value, 86300000, 86400000);

			// shown again: the rated app asks no more, the video and the test drive wait out their
			// cooldowns, the promo counts Pete's drives, and the prize offer opens the prize machine
			World.Do("click Share", "click CloseShare");
			World.StepUntil(() => Shown("Banner_PRIZE_OFFER"), 120, "banners again");
			Assert.False(Shown("Banner_RATE_APP"));
			Assert.False(Shown("Banner_VIDEO_PROMO"));
			Assert.False(Shown("Banner_TEST_DRIVE"));
			Assert.Equal("Pixel Pete", Text("PurchasePromoRider"));
			Assert.Equal("Test Driving", Text("PurchasePromoDrives"));
			Int(Content.TimersTable, "cooldown_video_promo").Value = 0;
			Int(Content.TimersTable, "cooldown_next_test_drive").Value = 0;
			World.Do("click Share", "click CloseShare");
			World.StepUntil(() => Shown("Banner_PRIZE_OFFER"), 120, "banners again");
			Assert.True(Shown("Banner_VIDEO_PROMO") && Shown("Banner_TEST_DRIVE"));
			Assert.Equal("Play the prize machine! /  Award 1 rider", Text("PrizeOfferText"));
			World.Do("click Banner_PRIZE_OFFER", "frames 2");
			Assert.True(Shown("Panel_PRIZE_SELECT"));

			// the next ride is Pete's, and uses one of his drives
			World.Do("click PrizeBack");
			Loaded("Panel_START");
			World.Do("click Ride");
			Assert.True(Logged("Flurry", "event StartPlay {Coins=" + coins.Value + ", Character=Pixel Pete}"));
			Assert.Equal(2, Int(Content.StatsTable, "counter_test_drives").Value);
		}

		[Fact]
		public void QuestActivatesCountsCompletesPaysAndTheNextFollowsItsCooldown() {
			ToGameplay();
			RideToGameOver(true);
			Assert.Equal("Collect 3 helmets / 0 of 3", Text("QuestText"));
			Assert.True(Logged("Flurry", "event QuestCreated {Type=Quest_Helmets}"));

			// helmets picked up are counted in GameStats, which the quest watches
			DataVar<int> helmets = Int(Content.StatsTable, "counter_helmets_collected");
			helmets.Value++;
			World.Do("frames 2");
			Assert.Equal("Collect 3 helmets / 1 of 3", Text("QuestText"));
			Assert.Equal(1, Int(Content.UITable, "UI_QuestCounter").Value);
			Assert.True(Content.UITable.GetBool("UI_DisplayNotification").Value);
			helmets.Value++;
			helmets.Value++;
			World.Do("frames 2");
			Assert.Equal("Quest Completed!", Content.UITable.GetString("UI_QuestDescription").Value);
			Assert.Equal("COLLECT / QUEST PRIZE", Text("QuestText"));

			Content.Quests[1].GetInt("cooldown_mins").Value = 60;	// the next quest waits an hour: reminders are asked for
			Assert.InRange(Collect("Banner_QUEST"), 100, 200);
			Assert.False(Shown("Banner_QUEST"));
			Assert.Equal(1, Int(Content.GlobalsTable, "quest_index").Value);
			Assert.False(Content.StatsTable.GetBool("quest_config_active").Value);
			DataVar<int> cooldown = Int(Content.TimersTable, "cooldown_next_quest");
			Assert.InRange(cooldown.Value, 3590000, 3600000);	// the next quest's own hour
			World.StepUntil(() => Logged("Notifications", "permission requested: granted"), 300, "reminders asked");

			World.Do("click Share", "click CloseShare");
			World.StepUntil(() => Shown("Banner_QUEST"), 120, "banners again");
			Assert.StartsWith("Next quest in / ", Text("QuestText"));
			cooldown.Value = 100;	// ... the hour is nearly over
			World.StepUntil(() => Text("QuestText") == "Jump 5 ramps / 0 of 5", 30, "next quest");
			Assert.Equal("Quest_Ramps", Content.StatsTable.GetString("quest_config_name").Value);

			// a later session: its first ride counts the quest, and the banner shows that quest
			World.Do("quit");
			World.Relaunch();
			World.StepUntil(() => World.Find<IXTADOR.Lanrirex.Menus.MainMenu>() != null, 600, "main menu");
			CoreTests.ToGameplay();
			Assert.Equal("Jump 5 ramps", Text("QuestInfo"));
			World.Do("click Ride");
			Int(Content.StatsTable, "counter_ramps_taken").Value++;
			World.Do("frames 2");
			Assert.Equal("Progress: 1", Text("QuestCount"));
			World.StepUntil(() => Shown("Panel_GAME_OVER"), 3000, "game over");
			World.StepUntil(() => Shown("Banner_QUEST"), 120, "banners");
			World.Do("frames 2");
			Assert.Equal("Jump 5 ramps / 1 of 5", Text("QuestText"));
		}

		[Fact]
		public void ShareWritesTheCrashCardAsPngForTheShareSheet() {
			ToGameplay();
			Assert.Null(KodakMoment.LastSavedSnapshot);
			RideToGameOver();
			World.StepUntil(() => KodakMoment.LastSavedSnapshot != null, 240, "crash snapshot");
			World.Do("click Share", "frames 2");
			Assert.True(Shown("ShareImageCanvas"));
			Assert.Same(KodakMoment.LastSavedSnapshot, Obj("Snapshot").GetComponent<RawImage>().texture);

			World.Do("click ShareNow", "frames 2");
			string png = Application.persistentDataPath + "/shareScreenshot.png";
			byte[] bytes = File.ReadAllBytes(png);
			Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, bytes.Take(8));
			Assert.Equal(new byte[] { 0, 0, 2, 0, 0, 0, 2, 0 }, bytes.Skip(16).Take(8));	// 512 x 512
			int distance = Mathf.RoundToInt(GameGlobals.Instance.distance);
			Assert.Equal("[Share] text \"I just scored " + distance + " in Excite Bear. My top score is " + distance
				+ "! #PrideDex http://store.example/share\", url , subject \"Excite Bear!!\", image " + png + " (exists)",
				World.Logged("Share").Single());
			Assert.True(Logged("Flurry", "event ShareButtonClicked"));

			World.Do("key Escape");		// back closes the dialog
			Assert.True(Shown("Panel_GAME_OVER"));
			Assert.False(Obj("ShareImageCanvas").activeSelf);
		}

		[Fact]
		public void CloudSaveCarriesUnlocksAndBestToAnotherDeviceAndTheServicesReport() {
			ToGameplay(600);
			RideToGameOver();
			int best = Mathf.CeilToInt(GameGlobals.Instance.bestDistance);
			Assert.True(Logged("PlayGames", "leaderboard best_distance score " + best + " (best " + best + ")"));
			Assert.Contains(World.Logged("PlayGames"), l => l.StartsWith("[PlayGames] achievement achievement_no_monkeying_around progress"));
			Assert.DoesNotContain(World.Logged("PlayGames"), l => l.Contains("saved"));	// off until the player enables it

			// the prize machine asks to keep the riders in the cloud; yes saves them with the best distance
			World.Do("click PrizeMachine", "frames 20", "click Spin");
			World.StepUntil(() => Shown("Popup_ALERT"), 200, "cloud save prompt");
			Assert.Equal("Cloud Save", Text("PopupTitle"));
			World.Do("click PopupOk");
			Assert.True(Logged("PlayGames", "achievement achievement_join_the_cub progress 40%"));
			string save = Path.Combine(World.DataFolder, "cloud-saves", "Save.sav");
			EBCloudData cloud = EBCloudData.FromByteArray(File.ReadAllBytes(save));
			bool[] owned = GameGlobals.Instance.avatars.Select(a => !a.locked).ToArray();
			Assert.Equal(2, owned.Count(o => o));
			Assert.Equal(owned, cloud.UnlockedCharacters);
			Assert.Equal(GameGlobals.Instance.bestDistance, cloud.BestDistance);

			// in the background the gift-less player is reminded in 12 hours, 3 and 7 days
			World.Do("pause");
			Assert.Equal(new[] { "2", "3", "4" }, LocalNotifications.Scheduled.Select(s => s.Split(' ')[0]));
			World.Do("resume");
			Assert.Empty(LocalNotifications.Scheduled);		// back: none stays pending
			World.Do("click PrizeBack");
			Loaded("Panel_START");
			World.Do("click Home");
			Loaded("Settings");
			World.Do("click Settings", "frames 2", "click Leaderboards", "click Notifications", "pause");
			Assert.True(Logged("PlayGames", "leaderboards screen: best_distance Local Player " + best));
			Assert.Empty(LocalNotifications.Scheduled);		// switched off: none scheduled

			// another device that has played (its riders saved locked) with cloud save on loads the riders
			// and the best, not the coins
			string other = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(other, "cloud-saves"));
			File.Copy(save, Path.Combine(other, "cloud-saves", "Save.sav"));
			World.Launch(1, other);
			World.Do("frames 10", "quit");
			World.Relaunch();
			PlayerPrefsUtil.SetBool(EBGooglePlayServices.CLOUD_SAVE_ENABLED_KEY, true);
			LocalNotifications.LaunchNotificationId = 3;	// opened from the three-day reminder
			World.StepUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 600, "main menu");
			Assert.Contains(World.Logged("PlayGames"), l => l.StartsWith("[PlayGames] loaded Save"));
			Assert.Equal(owned, GameGlobals.Instance.avatars.Select(a => !a.locked));
			Assert.Equal(cloud.BestDistance, GameGlobals.Instance.bestDistance);
			Assert.Equal(250, GameGlobals.Instance.coins);
			World.StepUntil(() => Logged("Flurry", "event NotificationLaunch {WhichNotification=3}"), 240, "launch notification event");
		}
	}
}
