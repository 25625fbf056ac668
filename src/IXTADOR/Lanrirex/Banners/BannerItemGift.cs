/*
 * Runs a free-gift banner that switches between a promo state and a countdown state, driven by the
 * shared cooldown_free_gift timer. ConfigureDisplayElements stores the item config and the timer,
 * and SetupCustomConfig picks the state. Update rebuilds the countdown text every frame and calls
 * SetupCustomConfig once when the timer reaches zero. A click outside the cooldown runs
 * ClickedGift, which picks a cooldown from the number of gifts claimed, adds a random coin award
 * to the global table and restarts the timer. The banner then redraws and asks its container for a
 * prize offer banner.
 */
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex.GameItems;
using IXTADOR.Lanrirex.Menus;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IXTADOR.Lanrirex.Banners
{
    public class BannerItemGift : GameItemUI
    {
        DataVar<int> counter;
        DataVar<int> target;

        DataVar<int> jackpotMin;
        DataVar<int> jackpotMax;

        string specificDescription;
        DataTable pDataTable;
        DataVar<int> cooldownTimer;

        bool cooldownWasActive = false; // used to detect when need to re-display the prize text

        /// <summary>
        /// The banner counts as cooling down only while the timer exists and holds a positive
        /// value, so a missing timer counts as ready.
        /// </summary>
        public override bool IsCoolingDown()
        {
            if (cooldownTimer != null && cooldownTimer.Value > 0)
            {
                return true;
            }

            return false;
        }

        void Update()
        {
            // While the timer runs, the text is rebuilt each frame so the countdown ticks. The
            // flag lets the else branch fire a single SetupCustomConfig when the timer hits zero,
            // and that call clears the flag again.
            if (IsCoolingDown())
            {
                ShowGiftCooldown();
                SetTextField(m_pTextDescription, specificDescription);
                cooldownWasActive = true;
            }
            else if (cooldownWasActive)
            {
                SetupCustomConfig();
            }
        }

        public override void ConfigureDisplayElements(GameItemConfig gameItemConfig)
        {
            // Fetched before SetupCustomConfig, because IsCoolingDown reads it to choose the
            // starting state.
            cooldownTimer = GameTimers.GetInt("cooldown_free_gift", true);

            gameItemConfigRef = gameItemConfig;
            var table_gift_info = GameTimers.GetInt("cooldown_gift_info", true);

            // Every configure call resets cooldown_gift_info to HoursMinutesToMiliseconds(0, 3);
            // nothing in this class reads that timer afterwards.
            table_gift_info.Value = Core.Tools.HoursMinutesToMiliseconds(0, 3);

            SetupCustomConfig();
        }

        void SetupCustomConfig()
        {

            if (IsCoolingDown())
            {
                ShowGiftCooldown();
                SetImageFieldColor(m_pImageIcon, Color.gray);
            }
            else
            {
                cooldownWasActive = false;
                ShowGiftPromo();
                SetImageFieldColor(m_pImageIcon, Color.white);
            }

            SetTextField(m_pTextDescription, specificDescription);
            SetImageField(m_pImageIcon, gameItemConfigRef.uiSprite);
            SetImageField(m_pImageIconShadow, gameItemConfigRef.uiSprite);
            SetImageFieldColor(m_pBGImage, gameItemConfigRef.customTint);
        }

        void ShowGiftCooldown()
        {
            specificDescription = "Next Gift In\n" +
                                  Core.Tools.GetHoursMinutesSecondsTimer(cooldownTimer.Value);
        }
        void ShowGiftPromo()
        {
            // Also fills counter, target and the jackpot range that ClickedGift uses, so a click
            // relies on this having run with non-null customParams. Without customParams only the
            // config description is shown.
            pDataTable = gameItemConfigRef.customParams;
            specificDescription = gameItemConfigRef.description;
            if (pDataTable != null)
            {
                specificDescription = pDataTable.GetString("description", true).Value;

                counter = pDataTable.FindIntFromPrefix("award_");
                target = pDataTable.FindIntFromPrefix("max_award_");

                jackpotMin = pDataTable.GetInt("jackpot_award_coins_min", true);
                jackpotMax = pDataTable.GetInt("jackpot_award_coins_max", true);
            }
        }

        void DestroyBanner()
        {
            containerRef.RemoveBanner(gameObject);
            Destroy(this.gameObject);
        }


        public override void OnBannerClicked()
        {
            // The event is logged before the cooldown check, so clicks on the countdown are
            // counted too.
            Oblebex.MULFlurry.LogEvent(string.Format("{0}BannerClicked", gameItemConfigRef.id));

            if (IsCoolingDown())
            {
                return;
            }

            ClickedGift();
            // Redraws straight after ClickedGift so that the newly set cooldown turns the icon
            // gray at once.
            SetupCustomConfig();

            containerRef.AddPrizeOfferBanner();
        }

        void ClickedGift()
        {
            int num_seconds_cooldown;
            var num_gifts = GameStats.GetInt("counter_free_gifts", true);
            // Promo countdown first is 0:3 min, then 0:10, then 1:00, 3:00, then everything else 6:00
            switch (num_gifts.Value)
            {
                case 0:
                    num_seconds_cooldown = GetCooldownTimerFromDataTable(null, 0, 3);
                    break;
                case 1:
                    num_seconds_cooldown = GetCooldownTimerFromDataTable(null, 0, 10);
                    break;
                case 2:
                    num_seconds_cooldown = GetCooldownTimerFromDataTable(null, 1, 0);
                    break;
                case 3:
                    num_seconds_cooldown = GetCooldownTimerFromDataTable(null, 3, 0);
                    break;
                default:
                    num_seconds_cooldown = GetCooldownTimerFromDataTable(null, 6, 0);
                    break;
            }
            // Incremented after the switch, so the first claim (count 0) takes the first case and
            // every claim from the fifth on (count 4 or more) falls to the default.
            num_gifts.Value++;

            // The global coin variable is looked up by the award entry's own name, so the params
            // key decides which currency is credited.
            var coins = GameGlobals.Instance.GameGlobalTable.GetInt(counter.name, true);

            if (coins != null)
            {
                int randomValue;
                // Unity's integer Random.Range excludes its maximum, so this draws 0 to 98 and the
                // jackpot branch takes 91 to 98, which is 8 of 99 draws or about 8%. The normal
                // award likewise runs from counter up to target minus one.
                if (UnityEngine.Random.Range(0, 99) > 90)
                {
                    randomValue = UnityEngine.Random.Range(jackpotMin.Value, jackpotMax.Value);
                }
                else
                {
                    randomValue = UnityEngine.Random.Range(counter.Value, target.Value);
                }

                coins.Value += randomValue;

                // The timer still holds the cooldown that just ended, so this tests the new one;
                // 3,600,000 ms (one hour) or more counts as long.
                bool wasLongCooldown = num_seconds_cooldown / 1000 > 3599;

                MenuManager.Instance.AwardUserCoinsWithAnimation(wasLongCooldown ?
                    new Action(EBExternalGameServices.Instance.NotificationsManager.RequestNotificationsPermission) : null
                    , randomValue);

                // The cooldown restarts only when a coin variable was found, so a failed lookup
                // leaves the gift claimable.
                if (cooldownTimer != null)
                {
                    cooldownTimer.Value = num_seconds_cooldown;
                }
            }
        }
    }
}
