/*
 * Shows a banner for one avatar in one of two modes, chosen by whether customParams holds a
 * purchase_promo entry: a purchase promo or a test drive offer. On the purchase side, an award_
 * entry gives a bonus-coins offer tied to the test drive counter. Without that entry it is a
 * promoted character gated by the cooldown_character_sale timer. OnBannerWillDisplay and the click
 * handlers branch the same way to log events, and a purchase goes through IAPManager with
 * PurchaseCompleted as its callback. The counter field carries the award_ entry between these
 * steps until ClickedOnTestDrive replaces it with a counter_ entry.
 */
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex.GameItems;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Lanrirex.Menus;
using IXTADOR.Lanrirex.IAPSystem;

namespace IXTADOR.Lanrirex.Banners
{
    public class BannerItemUIAvatar : GameItemUI
    {
        public Text m_pTextName;
        public Text m_pTextPrice;
        public RawImage m_pRawImage;
        public Image m_pChancesImage;
        public Text m_pTestDriveText;
        /// <summary>
        /// Indexed by the number of test drives left; a count at or beyond the array length leaves
        /// the chances image as it was.
        /// </summary>
        public Sprite[] chancesLeftSprites;

        AvatarConfig avatar;
        DataVar<int> counter;
        DataVar<int> cooldownTimer;
        DataTable pDataTable;
        DataVar<bool> isPurchase;
        string specificDescription;
        public override void ConfigureDisplayElements(GameItemConfig gameItemConfig)
        {
            var timer_table = DataManager.Instance.GetTableByName("GameTimers");
            cooldownTimer = timer_table.GetInt("cooldown_character_sale", true);

            gameItemConfigRef = gameItemConfig;
            avatar = gameItemConfigRef.objRef as AvatarConfig;
            pDataTable = gameItemConfigRef.customParams;
            // Only the entry's presence matters. isPurchase is compared with null and its value is
            // never read, so a purchase_promo of false still selects the purchase mode.
            isPurchase = pDataTable.GetBool("purchase_promo", false);

            if (isPurchase != null)
            {
                PurchasePromoConfigure();
            }
            else
            {
                TestDriveConfigure();
            }
        }
        void PurchasePromoConfigure()
        {

            if (avatar != null)
            {
                // An avatar that is already unlocked gets no purchase banner; the banner is
                // removed and nothing is drawn.
                if (avatar.locked == false)
                {
                    DestroyBanner();
                    return;
                }

                specificDescription = "PURCHASE BONUS";
                counter = pDataTable.FindIntFromPrefix("award_");
                if (counter != null)
                {
                    // For example, an award_ entry of 200 makes the text 200 bonus coins.
                    specificDescription = counter.Value.ToString();
                    specificDescription += " bonus coins";
                }
                else
                {
                    // The promoted character shows at most once per cooldown. A running timer
                    // removes the banner, while an expired one lets it show and restarts the timer
                    // from GetCooldownTimerFromDataTable(pDataTable, 8, 0).
                    if (cooldownTimer.Value > 0)
                    {
                        DestroyBanner();
                        return;
                    }

                    var num_seconds_cooldown = GetCooldownTimerFromDataTable(pDataTable, 8, 0);

                    if (cooldownTimer != null)
                    {
                        cooldownTimer.Value = num_seconds_cooldown;
                    }
                }

                SetTextField(m_pTextDescription, specificDescription);
                SetTextField(m_pTextName, avatar.descriptionShort);
                SetImageField(m_pImageIcon, gameItemConfigRef.uiSprite);
                SetImageField(m_pImageIconShadow, gameItemConfigRef.uiSprite);
                SetImageFieldColor(m_pBGImage, gameItemConfigRef.customTint);
                SetRawImageTextureField(m_pRawImage, gameItemConfigRef.uiTexture);
                SetTextField(m_pTextPrice, getAvatarCostString());

                // The chances image and the test drive label belong to the bonus-coins offer only;
                // the promoted character hides both.
                if (counter != null)
                {
                    var table_stats = DataManager.Instance.GetTableByName("GameStats");
                    int num_drives_left = table_stats.GetInt("counter_test_drives", true).Value;

                    SetTextField(m_pTextName, avatar.descriptionShort);

                // With three sprites, 2 drives left shows chancesLeftSprites[2], while 3 or more
                // leaves the image untouched.
                if (m_pChancesImage != null && num_drives_left < chancesLeftSprites.Length)
                    {
                        m_pChancesImage.gameObject.SetActive(true);
                        SetImageField(m_pChancesImage, chancesLeftSprites[num_drives_left]);
                    }

                    if (m_pTestDriveText != null)
                    {
                        m_pTestDriveText.gameObject.SetActive(true);

                        // 0 drives left reads Last Chance; any other count reads Test Driving.
                        SetTextField(m_pTestDriveText, (num_drives_left == 0) ? "Last Chance" : "Test Driving");
                    }
                }
                else
                {
                    if (m_pChancesImage != null)
                    {
                        m_pChancesImage.gameObject.SetActive(false);
                    }

                    if (m_pTestDriveText != null)
                    {
                        m_pTestDriveText.gameObject.SetActive(false);
                    }
                }
            }
        }
        void TestDriveConfigure()
        {
            // A null objRef, or one that is not an AvatarConfig, leaves the banner unfilled.
            avatar = gameItemConfigRef.objRef as AvatarConfig;

            if (avatar != null)
            {
                SetTextField(m_pTextDescription, "TEST DRIVE");
                SetTextField(m_pTextName, avatar.descriptionShort);
                SetImageField(m_pImageIcon, gameItemConfigRef.uiSprite);
                SetImageField(m_pImageIconShadow, gameItemConfigRef.uiSprite);
                SetImageFieldColor(m_pBGImage, gameItemConfigRef.customTint);
                SetRawImageTextureField(m_pRawImage, gameItemConfigRef.uiTexture);
            }
        }

        /// <summary>
        /// Matches by reference against GameGlobals avatars and returns -1 when the avatar is not
        /// in the list. Callers store the index as the AvatarSelection value.
        /// </summary>
        int GetAvatarIndex(AvatarConfig tgtAvatar)
        {
            AvatarConfig[] avatars = GameGlobals.Instance.avatars;
            for (int i = 0; i < avatars.Length; ++i)
            {
                if (tgtAvatar == avatars[i])
                {
                    return i;
                }
            }
            return -1;

        }
        //BANNER HANDLERS
        public override void OnBannerClicked()
        {
            if (isPurchase != null)
            {
                ClickedOnPurchase();
            }
            else
            {
                ClickedOnTestDrive();
            }
        }
        public override void OnBannerWillDisplay()
        {
            if (isPurchase != null)
            {
                var table_stats = DataManager.Instance.GetTableByName("GameStats");
                int num_drives_left = table_stats.GetInt("counter_test_drives", true).Value;

                // The event name follows the purchase sub-mode. An award_ entry logs
                // TEST_DRIVE_PURCHASE with the bonus and the drives remaining; otherwise it logs
                // PROMOTED_CHARACTER.
                if (counter != null)
                {
                    Oblebex.MULFlurry.LogEvent(
                        string.Format("{0}BannerPresented", "TEST_DRIVE_PURCHASE"),
                        new Dictionary<string, string>
                        {
                                    {"Character", avatar.id },
                                    {"Cost", getAvatarCostString() },
                                    {"BonusCoins", counter!=null? counter.Value.ToString():"0"},
                                    {"OffersRemaining", num_drives_left.ToString() }
                        });
                }
                else
                {
                    Oblebex.MULFlurry.LogEvent(
                        string.Format("{0}BannerPresented", "PROMOTED_CHARACTER"),
                        new Dictionary<string, string>
                        {
                                    {"Character", avatar.id },
                                    {"Cost", getAvatarCostString() }
                        });
                }
            }
            else
            {
                Oblebex.MULFlurry.LogEvent(
                    string.Format("{0}BannerPresented", "TEST_DRIVE"),
                    new Dictionary<string, string> { { "Character", avatar.id } }
                );
            }
        }
        void ClickedOnPurchase()
        {

            if (counter != null)
            {
                var table_stats = DataManager.Instance.GetTableByName("GameStats");
                int num_drives_left = table_stats.GetInt("counter_test_drives", true).Value;

                // The location, and the cost string below, are stored in the global table before
                // the purchase so that PurchaseCompleted can read them back for its
                // CharacterPurchased event.
                GameGlobals.Instance.GameGlobalTable.GetString("last_avatar_puchase_location", true).Value = "TestDriveBanner";

                Oblebex.MULFlurry.LogEvent(
                    string.Format("{0}BannerClicked", "TEST_DRIVE_PURCHASE"),
                    new Dictionary<string, string>
                    {
                        {"Character", avatar.id },
                        {"Cost", getAvatarCostString() },
                        {"BonusCoins", counter!=null? counter.Value.ToString():"0"},
                        {"OffersRemaining", num_drives_left.ToString() }
                    }
                );
            }
            else
            {
                GameGlobals.Instance.GameGlobalTable.GetString("last_avatar_puchase_location", true).Value = "PromoBanner";
                Oblebex.MULFlurry.LogEvent(
                    string.Format("{0}BannerClicked", "PROMOTED_CHARACTER"),
                    new Dictionary<string, string>
                    {
                    {"Character", avatar.id },
                    {"Cost", getAvatarCostString() }
                    }
                );
            }
            Core.Audio.AudioManager.Instance.TriggerOneShot("AUDIO_SFX_CharacterSelect_BuyCharacterButton");

            GameGlobals.Instance.GameGlobalTable.GetString("last_avatar_puchase_cost", true).Value = getAvatarCostString();

            // PurchaseCompleted receives the outcome and closes the panel whether or not the
            // purchase succeeded.
            IAPManager.Instance.PurchaseAvatar(avatar.id, PurchaseCompleted);
        }
        void DestroyBanner()
        {
            containerRef.RemoveBanner(gameObject);
            Destroy(this.gameObject);
        }

        void ClickedOnTestDrive()
        {
            // Replaces the award_ entry held in counter with the counter_ entry. Its value sets
            // the number of drives (3 when the entry is absent), and its name picks the GameStats
            // variable written below.
            counter = pDataTable.FindIntFromPrefix("counter_");

            int new_test_drives = 3;
            if (counter != null)
            {
                new_test_drives = counter.Value;
            }

            int avatar_index = GetAvatarIndex(avatar);
            if (avatar_index >= 0)
            {
                var table_settings = DataManager.Instance.GetTableByName("GameSettings");
                var table_stats = DataManager.Instance.GetTableByName("GameStats");
                var table_timer = DataManager.Instance.GetTableByName("GameTimers");
                if (table_settings != null)
                {
                    // The current selection is copied to SavedAvatarSelection before
                    // AvatarSelection and TestDriveAvatar are switched to the offered avatar's
                    // index.
                    table_settings.GetInt("SavedAvatarSelection", true).Value = table_settings.GetInt("AvatarSelection", true).Value;

                    table_settings.GetInt("AvatarSelection", true).Value = avatar_index;
                    table_settings.GetInt("TestDriveAvatar", true).Value = avatar_index;
                    table_stats.GetInt(counter.name, true).Value = new_test_drives;
                    table_stats.GetString("id_test_drive", true).Value = avatar.id;
                    avatar.bTimeLimitedFreePlay = true;

                    // Starts cooldown_next_test_drive from
                    // GetCooldownTimerFromDataTable(pDataTable, 24, 0).
                    int num_seconds_cooldown = GetCooldownTimerFromDataTable(pDataTable, 24, 0);

                    var cooldownVar = table_timer.GetInt("cooldown_next_test_drive", true);
                    if (cooldownVar != null)
                    {
                        cooldownVar.Value = num_seconds_cooldown;
                    }
                    else
                    {
                        cooldownVar.Value = 0;
                    }

                    Oblebex.MULFlurry.LogEvent("TestDriveChosen", new Dictionary<string, string> { { "Character", avatar.id } });
                }
                else
                {
                    Debug.LogError("Avatar TESTDRIVE - unable to access game settings...");
                }
            }

            // The panel closes even when the avatar was not in the list and nothing was changed.
            containerRef.ClosePanel();
        }
        public void PurchaseCompleted(bool didSucceed, string error)
        {
            containerRef.ClosePanel();

            // Failures are always logged. An error containing User cancelled shows no error panel;
            // any other error does.
            if (!didSucceed)
            {
                MWLog.LogError(error);
                if (!error.Contains("User cancelled"))
                {
                    MenuManager.Instance.PurchasingErrorPanel(error);
                }
            }
            else
            {
                avatar.Unlock();


                Oblebex.MULFlurry.LogEvent("CharacterPurchased", new Dictionary<string, string>
                {
                    {"Character",avatar.descriptionShort},
                    {"Cost",GameGlobals.Instance.GameGlobalTable.GetString("last_avatar_puchase_cost",true).Value},
                    {"Source",GameGlobals.Instance.GameGlobalTable.GetString("last_avatar_puchase_location",true).Value}
                }); 

                EBFlurry.SendAppropriateCharactersUnlockedEvent();

                // A bonus comes only from an award_coins entry and is added to the global coins
                // value before Save.
                var bonus = gameItemConfigRef.customParams.GetInt("award_coins", false);
                if (bonus != null)
                {
                    GameGlobals.Instance.GameGlobalTable.GetInt("coins", true).Value += bonus.Value;
                }
                DataManager.Instance.Save();

                DataManager.Instance.GetTableByName("GameSettings").GetInt("AvatarSelection", true).Value = GetAvatarIndex(avatar);
            }

            var table_stats = DataManager.Instance.GetTableByName("GameStats");
            int num_drives_left = table_stats.GetInt("counter_test_drives", true).Value;

            // Runs after success and failure alike; with the bonus-coins offer it logs
            // TestDrivePurcahseMade.
            if (counter != null)
            {
                Oblebex.MULFlurry.LogEvent("TestDrivePurcahseMade", new Dictionary<string, string>
                {
                    {"Character",avatar.id },
                    {"Cost",getAvatarCostString() },
                    {"BonusCoins", counter.Value.ToString() },
                    {"OffersRemaining", num_drives_left.ToString() }
                });

                EBFlurry.SendAppropriateCharactersUnlockedEvent();
            }

            // Reset to 0 whether the purchase succeeded or not.
            table_stats.GetInt("counter_test_drives", true).Value = 0;
        }
        string getAvatarCostString()
        {
            // cost is held in hundredths and formatted with the current culture's currency format,
            // so 499 becomes 4.99, shown as $4.99 under en-US.
            return ((float)gameItemConfigRef.cost / 100).ToString("C");
        }
    }


}
