/*
 * Base component for banner items: it fills a banner's text, icons and background tint from a
 * GameItemConfig and gives subclasses lazily loaded data tables and a cooldown helper. Subclasses
 * override ConfigureDisplayElements and OnBannerClicked; ConfigureDisplayElements stores the
 * config that OnBannerWillDisplay later reads, so it has to run first. Every UI setter ignores a
 * null element, so a slot left empty in the Inspector is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core.Data;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex.Banners
{
	public class GameItemUI : MonoBehaviour
	{
		/// <summary>
		/// Owning container; subclasses use it to remove this banner or add others.
		/// </summary>
		public BannerContainer containerRef;

		DataTable m_UIDataTable;//Used to access data for this UI object
		DataTable m_GameTimersDataTable;
		DataTable m_GameStatsDataTable;
		DataTable m_GameGlobalsDataTable;

		[Header("BG")]
		public Image m_pBGImage;

		[Space(10)]
		[Header("Description")]
		public Text m_pTextDescription;

		[Space(10)]
		[Header("Main Icon")]
		public Image m_pImageIcon;
		public Image m_pImageIconShadow;

    protected IXTADOR.Lanrirex.GameItems.GameItemConfig gameItemConfigRef;

    void Start()
		{
		}

		#region Display Timer Logic

		/// <summary>
		/// Base banners never cool down; a subclass has to override this to report one.
		/// </summary>
		public virtual bool IsCoolingDown()
		{
			return false;
		}

		#endregion

		#region UI Data Setting

		/// <summary>
		/// A null or empty value shows the "-UNDEFINED-" placeholder instead of blank text.
		/// </summary>
		protected void SetTextField(Text pUIElement, string value)
		{
			if (pUIElement != null)
			{
				if (!string.IsNullOrEmpty(value))
				{
					pUIElement.text = value;
				}
				else
				{
					pUIElement.text = "-UNDEFINED-";
				}
			}
		}

		protected void ShowTextField(Text pUIElement, bool bEnabled = true)
		{
			if (pUIElement != null)
			{
				pUIElement.enabled = bEnabled;
			}
		}

		protected void SetImageFieldColor(Image pUIElement, Color value)
		{
			if (pUIElement != null)
			{
				pUIElement.color = value;
			}
		}

		protected void SetImageField(Image pUIElement, Sprite value)
		{
			if (pUIElement != null)
			{
				pUIElement.sprite = value;
			}
		}

		protected void ShowImageField(Image pUIElement, bool bEnabled = true)
		{
			if (pUIElement != null)
			{
				pUIElement.enabled = bEnabled;
			}
		}

		protected void SetRawImageTextureField(RawImage pUIElement, Texture value)
		{
			if (pUIElement != null)
			{
				pUIElement.texture = value;
			}
		}

		protected void ShowRawImageField(RawImage pUIElement, bool bEnabled = true)
		{
			if (pUIElement != null)
			{
				pUIElement.enabled = bEnabled;
			}
		}

		#endregion

		#region Core/Utils

		/// <summary>
		/// Each table property looks its table up by name on first access and caches it; a null
		/// lookup is not cached, so it is retried on the next access.
		/// </summary>
		public DataTable UIDataTable
		{
			get
			{
				if (m_UIDataTable == null)
				{
					m_UIDataTable = DataManager.Instance.GetTableByName("UIDisplayTable");
				}
				return m_UIDataTable;
			}
		}

		public DataTable GameTimers
		{
			get
			{
				if (m_GameTimersDataTable == null)
				{
					m_GameTimersDataTable = DataManager.Instance.GetTableByName("GameTimers");
				}
				return m_GameTimersDataTable;
			}
		}

		public DataTable GameStats
		{
			get
			{
				if (m_GameStatsDataTable == null)
				{
					m_GameStatsDataTable = DataManager.Instance.GetTableByName("GameStats");
				}
				return m_GameStatsDataTable;
			}
		}

		public DataTable GameGlobalsTable
		{
			get
			{
				if (m_GameGlobalsDataTable == null)
				{
					m_GameGlobalsDataTable = DataManager.Instance.GetTableByName("GameGlobalsTable");
				}
				return m_GameGlobalsDataTable;
			}
		}

		/// <summary>
		/// Values found in the table replace the hours and mins arguments one by one, and a lookup
		/// that returns null keeps the argument. With cooldown_hours 2, no cooldown_mins and
		/// arguments (table, 0, 30), the result comes from 2 hours and 30 minutes.
		/// </summary>
		protected int GetCooldownTimerFromDataTable(DataTable dataTable, int hours, int mins)
		{
			if (dataTable != null)
			{
				DataVar<int> coolDownTimerHrsDataVar = dataTable.GetInt("cooldown_hours", false);
				DataVar<int> coolDownTimerMinsDataVar = dataTable.GetInt("cooldown_mins", false);

				if (coolDownTimerHrsDataVar != null)
				{
					hours = coolDownTimerHrsDataVar.Value;
				}
				if (coolDownTimerMinsDataVar != null)
				{
					mins = coolDownTimerMinsDataVar.Value;
				}
			}

			return Core.Tools.HoursMinutesToMiliseconds(hours, mins);
		}

		#endregion

		#region Abstracts
		public virtual void ConfigureDisplayElements(IXTADOR.Lanrirex.GameItems.GameItemConfig gameItemConfig)
    {
      gameItemConfigRef = gameItemConfig;

      SetTextField(m_pTextDescription, gameItemConfig.description);
			SetImageField(m_pImageIcon, gameItemConfig.uiSprite);
			SetImageField(m_pImageIconShadow, gameItemConfig.uiSprite);
			SetImageFieldColor(m_pBGImage, gameItemConfig.customTint);
    }

    public virtual void OnBannerClicked()
    {
    }

    /// <summary>
    /// The event name is the item id followed by BannerPresented, so id Video gives
    /// VideoBannerPresented.
    /// </summary>
    public virtual void OnBannerWillDisplay()
    {
      Oblebex.MULFlurry.LogEvent(
        string.Format("{0}BannerPresented", gameItemConfigRef.id)
      );
    }
    #endregion
  }
}
