/*
 * Shows a rate-the-app banner only while UniRate reports that a prompt is due, and syncs the
 * user_rated_app stat with UniRate's rated flag at setup and after a click. When no prompt is due,
 * SetupCustomConfig destroys the banner, which also stamps lastReminded for a user who has not
 * rated. Otherwise it shows the promo text and calls UniRateUserWantRemind. A click starts rating
 * and removes the banner without going through DestroyBanner.
 */
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex.GameItems;
using UnityEngine;
using UnityEngine.UI;


namespace IXTADOR.Lanrirex.Banners
{
    public class BannerItemRateApp : GameItemUI
    {
        DataVar<int> counter;
        DataVar<int> target;

        string specificDescription;
        DataTable pDataTable;
        DataVar<bool> ratedAppVar;
        public override void ConfigureDisplayElements(GameItemConfig gameItemConfig)
        {
            ratedAppVar = GameStats.GetBool("user_rated_app", true);
            if (ratedAppVar != null)
            {
                ratedAppVar.Value = UniRate.Instance.ratedThisVersion;
            }

            gameItemConfigRef = gameItemConfig;
            SetupCustomConfig();
        }

        void SetupCustomConfig()
        {
            if (UniRate.Instance.ShouldPromptForRating() == false)
            {
                DestroyBanner();
                return;
            }
            ShowPromo();
            
            // Called on every setup in which the banner stays shown.
            UniRate.Instance.UniRateUserWantRemind();

            SetImageFieldColor(m_pImageIcon, Color.white);
            SetTextField(m_pTextDescription, specificDescription);
            SetImageField(m_pImageIcon, gameItemConfigRef.uiSprite);
            SetImageField(m_pImageIconShadow, gameItemConfigRef.uiSprite);
            SetImageFieldColor(m_pBGImage, gameItemConfigRef.customTint);
        }
        
        void ShowPromo()
        {
            pDataTable = gameItemConfigRef.customParams;
            specificDescription = gameItemConfigRef.description;
            if (pDataTable != null)
            {
                specificDescription = pDataTable.GetString("description", true).Value;
            }
        }

        void DestroyBanner()
        {
            // Only a user who has not rated gets lastReminded moved to now. ratedAppVar is read
            // without a null check, so ConfigureDisplayElements must have set it first.
            if (ratedAppVar.Value == false)
            {
                UniRate.Instance.lastReminded = System.DateTime.Now;
            }

            containerRef.RemoveBanner(gameObject);
            Destroy(this.gameObject);
        }


        public override void OnBannerClicked()
        {
            Oblebex.MULFlurry.LogEvent(string.Format("{0}BannerClicked", gameItemConfigRef.id));

            ClickedRateApp();

            // Removes the banner directly instead of calling DestroyBanner, so a click leaves
            // lastReminded untouched.
            containerRef.RemoveBanner(gameObject);
            Destroy(this.gameObject);
        }

        void ClickedRateApp()
        {
            UniRate.Instance.RateIfNetworkAvailable();
            if (ratedAppVar != null)
            {
                ratedAppVar.Value = UniRate.Instance.ratedThisVersion;
            }
        }
    }
}
