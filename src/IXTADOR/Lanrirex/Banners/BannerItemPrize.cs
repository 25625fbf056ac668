/*
 * Shows a prize banner that compares a currency balance with a configured cost. Below the cost it
 * shows how much more is needed and keeps resetting a short info timer. At or above the cost it
 * shows the award text, and a click removes the banner and opens the prize select panel. Update
 * calls SetupCustomConfig every frame, so the text follows the balance live. IsAvailable both
 * decides the state and leaves the shortfall in balanceDue for ShowUnavailable.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core.Data;
using IXTADOR.Core;
using IXTADOR.Core.Game;
using IXTADOR.Lanrirex.GameItems;
using IXTADOR.Lanrirex.Menus;
using TMPro;

namespace IXTADOR.Lanrirex.Banners
{
    public class BannerItemPrize : GameItemUI
    {
        public TextMeshProUGUI m_TextMeshProDescription;
        DataVar<int> counter;
        string specificDescription;
        DataTable pDataTable;
        DataVar<int> cooldownTimer;

        public override void ConfigureDisplayElements(GameItemConfig gameItemConfig)
        {
            gameItemConfigRef = gameItemConfig;
            pDataTable = gameItemConfigRef.customParams;

            SetupCustomConfig();
        }
        void Update()
        {
            if (pDataTable != null)
            {
                SetupCustomConfig();
            }
        }

        void SetupCustomConfig()
        {
            if (IsAvailable() == false)
            {
                ShowUnavailable();
                SetImageFieldColor(m_pImageIcon, Color.grey);


                // This runs on every unavailable frame, so cooldown_prize_info is held at its
                // (null, 0, 2) value until the prize becomes affordable.
                cooldownTimer = GameTimers.GetInt("cooldown_prize_info", true);

                cooldownTimer.Value = GetCooldownTimerFromDataTable(null, 0, 2);
            }
            else
            {
                ShowAvailable();
                SetImageFieldColor(m_pImageIcon, Color.white);

            }

            // Written to the TextMeshPro field, which renders the sprite tag built in
            // ShowUnavailable.
            m_TextMeshProDescription.text = specificDescription;
            SetImageField(m_pImageIcon, gameItemConfigRef.uiSprite);
            SetImageField(m_pImageIconShadow, gameItemConfigRef.uiSprite);
            SetImageFieldColor(m_pBGImage, gameItemConfigRef.customTint);
        }
        int balanceDue;
        /// <summary>
        /// currency_name names a global integer. For example, a cost of 500 and a balance of 320
        /// give false with balanceDue 180, shown as 180 more to win a prize. The lookups are
        /// dereferenced without checks, so customParams must hold both currency_name and cost.
        /// </summary>
        bool IsAvailable()
        {
            var currency_field = pDataTable.GetString("currency_name", false);
            var cost = pDataTable.GetInt("cost", false);
            var currency = GameGlobals.Instance.GameGlobalTable.GetInt(currency_field.Value, true);
            if (currency.Value >= cost.Value)
                return true;
            balanceDue = cost.Value - currency.Value;
            return false;
        }
        void ShowUnavailable()
        {
            specificDescription = "<sprite=\"iconCoin\" index=0>" + balanceDue.ToString() + " more\nto win a prize";
        }
        void ShowAvailable()
        {
            specificDescription = gameItemConfigRef.description;
            if (pDataTable != null)
            {
                specificDescription = pDataTable.GetString("description", true).Value;

                DataVar<string> item_name = pDataTable.GetString("award_item_name", false);
                // The name falls back to UNDEFINED when award_item_name is absent; an award of 50
                // named coins appends the line Award 50 coins.
                string name = "UNDEFINED";
                if(item_name!=null)
                    name = item_name.Value;

                counter = pDataTable.FindIntFromPrefix("award_");

                if (counter != null)
                {
                    specificDescription  += "\n Award " + counter.Value.ToString() +" "+name;
                }
            }
        }
        //BANNER HANDLERS
        public override void OnBannerClicked()
        {
            // Unlike the gift banner, this banner logs a click only when the prize is affordable.
            if (IsAvailable() == false)
            {
                return;
            }

            Oblebex.MULFlurry.LogEvent(string.Format("{0}BannerClicked", gameItemConfigRef.id));

            ClickedPrize();
        }
        void DestroyBanner()
        {
            containerRef.RemoveBanner(gameObject);
            Destroy(this.gameObject);
        }

        void ClickedPrize()
        {
            DestroyBanner();
            MenuManager.Instance.GoToPanel("Panel_PRIZE_SELECT");
        }
    }
}
