/*
 * Drives the quest banner from QuestManager state, checked again every frame. A completed quest
 * shows a collect prompt, and an active one shows its description with counter progress. Otherwise
 * the banner shows the cooldown_next_quest countdown or, once that is over, asks QuestManager to
 * activate the next quest. Clicking acts only on a completed quest: AwardCoins credits a random
 * amount, the quest advances, and the container swaps the quest banner for a prize offer. The
 * banner then reloads its params from the new quest and restarts the cooldown from them.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core.Data;
using IXTADOR.Core.Game;
using IXTADOR.Core;
using IXTADOR.Lanrirex.GameItems;
using IXTADOR.Lanrirex.Menus;

namespace IXTADOR.Lanrirex.Banners
{
    public class BannerItemUIQuest : GameItemUI
    {
        DataVar<int> counter;
        DataVar<int> target;

        DataVar<int> cooldownTimer;

        string questDescription;
        DataTable pDataTable;


        public override bool IsCoolingDown()
        {
            if (cooldownTimer != null && cooldownTimer.Value > 0)
            {
                return true;
            }
            return false;
        }

        public override void ConfigureDisplayElements(GameItemConfig gameItemConfig)
        {
            gameItemConfigRef = gameItemConfig;
            pDataTable = gameItemConfigRef.customParams;

            SetImageField(m_pImageIcon, gameItemConfig.uiSprite);
            SetImageField(m_pImageIconShadow, gameItemConfig.uiSprite);
            SetImageFieldColor(m_pBGImage, gameItemConfig.customTint);

			cooldownTimer = GameTimers.GetInt("cooldown_next_quest", true);

			if (QuestManager.Instance.IsCompleted())
			{
				SetupQuestPrizeCollectConfig();
			}
			else if (QuestManager.Instance.HasActiveQuest())
			{
				SetupQuestInfoConfig();
                // cooldown_quest_info is set from (null, 0, 1) when a quest is active and from
                // (null, 0, 3) when none is; a completed quest leaves it unchanged.
                GameTimers.GetInt("cooldown_quest_info",true).Value = GetCooldownTimerFromDataTable(null, 0, 1);
			}
			else
			{
				SetupQuestCooldownConfig();
                GameTimers.GetInt("cooldown_quest_info",true).Value = GetCooldownTimerFromDataTable(null, 0, 3);
			}
		}

		void Update()
		{
			if (QuestManager.Instance.IsCompleted())
			{
				SetupQuestPrizeCollectConfig();
			}
			else if (QuestManager.Instance.HasActiveQuest())
			{
				SetupQuestInfoConfig();
			}
			else if (IsCoolingDown())
			{
				SetupQuestCooldownConfig();
			}
			else
			{
				// Reached only when no quest is completed or active and the cooldown is over.
				QuestManager.Instance.ActivateNextQuest();
			}
		}
		void SetupQuestPrizeCollectConfig()
		{
			questDescription = "COLLECT\nQUEST PRIZE";

			SetTextField(m_pTextDescription, questDescription);
		}


		void SetupQuestCooldownConfig()
		{
			// Clears UI_QuestDescription, which SetupQuestInfoConfig fills while a quest is
			// active. The lookup is dereferenced without a check, so the UI table must already
			// hold that entry.
			UIDataTable.GetString("UI_QuestDescription", false).Value = string.Empty;
			questDescription = pDataTable.GetString("cooldown_description", true).Value;

			questDescription = questDescription + "\n" + Core.Tools.GetHoursMinutesSecondsTimer(cooldownTimer.Value);

			SetImageFieldColor(m_pImageIcon, Color.gray);
			SetTextField(m_pTextDescription, questDescription);
		}

		void SetupQuestInfoConfig()
		{
			UIDataTable.GetString("UI_QuestDescription", false).Value = pDataTable.GetString("active_description", true).Value;

			// The params entry only supplies the name; the progress shown comes from the GameStats
			// variable of that name, for example 3 of 10 with a target of 10.
			counter = pDataTable.FindIntFromPrefix("counter_");
			counter = GameStats.GetInt(counter.name, true);
			target = pDataTable.FindIntFromPrefix("target_");
			questDescription = pDataTable.GetString("active_description", true).Value;
			questDescription += "\n" + counter.Value.ToString() + " of " + target.Value.ToString();

			SetImageFieldColor(m_pImageIcon, Color.gray);
			SetTextField(m_pTextDescription, questDescription);
		}

		void DestroyBanner()
		{
			containerRef.RemoveBanner(gameObject);
			Destroy(this.gameObject);
		}

		public override void OnBannerClicked()
		{
			if (QuestManager.Instance.IsCompleted())
			{
				AwardCoins();

				QuestManager.Instance.AdvanceQuest();

				containerRef.RemoveQuestBanner();
				containerRef.AddPrizeOfferBanner();

				// questIndex is read after AdvanceQuest, so the banner switches to the new quest's
				// params before its cooldown is set.
				int tIndex = QuestManager.Instance.questIndex;
				gameItemConfigRef.customParams = QuestManager.Instance.availableQuests[tIndex];
				pDataTable = gameItemConfigRef.customParams;

                cooldownTimer.Value = GetCooldownTimerFromDataTable(pDataTable, 0, 1);

				Oblebex.MULFlurry.LogEvent(string.Format("{0}BannerClicked", gameItemConfigRef.id));
			}
		}
		void AwardCoins()
		{
			DataVar<int> min = pDataTable.FindIntFromPrefix("award_");
			DataVar<int> max = pDataTable.FindIntFromPrefix("max_award_");

			// Coins go to the global variable that shares the award_ entry's name.
			var coin_var = GameGlobals.Instance.GameGlobalTable.GetInt(min.name, true);

			if (coin_var != null)
			{
				// Integer Random.Range excludes its maximum, so a min of 100 and a max of 200 give
				// 100 to 199.
				int rand_val = Random.Range(min.Value, max.Value);
				coin_var.Value += rand_val;

				GameGlobals.Instance.GameGlobalTable.GetInt("coinget_anim_coins", true).Value = rand_val;

				// The timer is set after the quest moves on, so this tests the next quest's cooldown.
				DataTable nextQuest = QuestManager.Instance.availableQuests[(QuestManager.Instance.questIndex + 1) % QuestManager.Instance.availableQuests.Length];
				// The index wraps around, so with 5 quests and questIndex 4 the next quest is
				// index 0.
				bool wasLongCooldown = GetCooldownTimerFromDataTable(nextQuest, 0, 1)/1000 > 3599;

				MenuManager.Instance.AwardUserCoinsWithAnimation(wasLongCooldown ?
						new System.Action(EBExternalGameServices.Instance.NotificationsManager.RequestNotificationsPermission) : null
						, rand_val);
			}
		}
    }
}
