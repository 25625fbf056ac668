using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Game;
using IXTADOR.Lanrirex.GameItems;

namespace IXTADOR.Lanrirex.Banners
{
	/// <summary>
	/// The banner list of the game-over screen. Each time it is shown it makes a banner from each
	/// entry but the video and test-drive banners while their cooldowns run; a banner that removes
	/// itself while being configured is not presented.
	/// </summary>
	public class BannerContainer : MonoBehaviour
	{
		[Serializable]
		public class BannerEntry
		{
			public GameItemUI prefab;
			public GameItemConfig config;
		}

		public BannerEntry[] banners;

		List<GameItemUI> shown = new List<GameItemUI>();

		void OnEnable()
		{
			ClearBanners();
			if (banners == null)
			{
				return;
			}
			foreach (BannerEntry entry in banners)
			{
				MakeBanner(entry);
			}
		}

		void OnDisable()
		{
			ClearBanners();
		}

		void MakeBanner(BannerEntry entry)
		{
			if (IsCoolingDown(entry))
			{
				return;
			}
			GameObject go = (GameObject)Instantiate(entry.prefab.gameObject, transform);
			go.name = "Banner_" + entry.config.id;
			GameItemUI banner = go.GetComponent<GameItemUI>();
			banner.containerRef = this;
			shown.Add(banner);

			GameItemConfig config = entry.config;
			AvatarConfig avatar = config.objRef as AvatarConfig;
			if (avatar != null)
			{
				// A character banner works on this session's copy of its avatar.
				config = Instantiate(config);
				config.objRef = Array.Find(GameGlobals.Instance.avatars, a => a.id == avatar.id);
			}
			if (banner is BannerItemUIQuest)
			{
				// The quest banner works on the table of the current quest.
				config = Instantiate(config);
				config.customParams = QuestManager.Instance.availableQuests[QuestManager.Instance.questIndex];
			}
			banner.ConfigureDisplayElements(config);
			if (!shown.Contains(banner))
			{
				return;		// it removed itself
			}
			banner.OnBannerWillDisplay();

			Button button = go.GetComponent<Button>();
			if (button == null)
			{
				button = go.AddComponent<Button>();
			}
			button.onClick.AddListener(banner.OnBannerClicked);
		}

		/// <summary>
		/// Whether the entry waits out its cooldown: the video banner's, or the test drive's (an
		/// avatar banner without "purchase_promo").
		/// </summary>
		static bool IsCoolingDown(BannerEntry entry)
		{
			DataTable timers = DataManager.Instance.GetTableByName("GameTimers");
			if (entry.prefab is BannerItemUIVideo)
			{
				return timers.GetInt("cooldown_video_promo", true).Value > 0;
			}
			bool testDrive = entry.prefab is BannerItemUIAvatar && entry.config.customParams.GetBool("purchase_promo", false) == null;
			return testDrive && timers.GetInt("cooldown_next_test_drive", true).Value > 0;
		}

		void ClearBanners()
		{
			foreach (GameItemUI banner in shown)
			{
				if (banner != null)
				{
					Destroy(banner.gameObject);
				}
			}
			shown.Clear();
		}

		/// <summary>
		/// Forgets a banner; the banner destroys itself.
		/// </summary>
		public void RemoveBanner(GameObject go)
		{
			shown.RemoveAll(b => b == null || b.gameObject == go);
		}

		public void RemoveQuestBanner()
		{
			RemoveBannersOfKind<BannerItemUIQuest>();
		}

		public void RemoveVideoPromoBanner()
		{
			RemoveBannersOfKind<BannerItemUIVideo>();
		}

		void RemoveBannersOfKind<T>() where T : GameItemUI
		{
			foreach (GameItemUI banner in shown.ToArray())
			{
				if (banner is T)
				{
					shown.Remove(banner);
					Destroy(banner.gameObject);
				}
			}
		}

		/// <summary>
		/// Adds the prize offer banner (the entry whose prefab is a BannerItemPrize) unless one is shown.
		/// </summary>
		public void AddPrizeOfferBanner()
		{
			foreach (GameItemUI banner in shown)
			{
				if (banner is BannerItemPrize)
				{
					return;
				}
			}
			if (banners == null)
			{
				return;
			}
			foreach (BannerEntry entry in banners)
			{
				if (entry != null && entry.prefab is BannerItemPrize)
				{
					MakeBanner(entry);
					return;
				}
			}
		}

		/// <summary>
		/// Closes the panel that holds the banners.
		/// </summary>
		public void ClosePanel()
		{
			gameObject.SetActive(false);
		}
	}
}
