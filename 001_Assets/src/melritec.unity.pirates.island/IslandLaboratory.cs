/*
 * Runs a laboratory window where the player picks a ship type's passive skill, sees its next
 * level's description, gold cost and learn time, and then starts or speeds up the upgrade through
 * server requests. Start wires the buttons and items, restores the selection from SkillUpgrader if
 * an upgrade is already running, and otherwise selects the first item. SelectSkill fills the panel
 * through UpdateSkillInfo, which reads the current level from the player character and the level
 * parameters from CharacterData. Buying sends a learn request. Its reply either starts the timer
 * through SetUpgradingState or opens a crystal confirm screen that is handed this same reply
 * handler. The flags m_SkillIsUpgrading and m_ShowLeftTime lock the selection and swap Buy for
 * FinishNow until OnLearningShipSkillReceived clears them.
 */
using melritec.unity.localnotifications;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.ui.island;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.playerData;
using melritec.unity.analytics;

namespace melritec.unity.pirates.island
{ 
   

	public class IslandLaboratory : DropDownWindow
	{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened laboratory window is the one reached
    /// through this field.
    /// </summary>
    public static IslandLaboratory Instance;
    public IslandConfirm ConfirmScreenPrefab;
    public UIButtonClick Close;
    public UIButtonClick Buy;
    public UIButtonClick FinishNow;

    public TextMeshPro Title;
    public UILabel SmallTitle;
    public UILabel SelectedSkillDescription;
    public UILabel SelectedShipName;
    public UILabel SelectedShipLevel;
    public UILabel TimeLabel;
		public UILabel CostLabel;
    public UILabel FinishNowLabel;

    public UISprite SelectedShipIcon;
		public UISprite TimeIcon;

    public UITexture AvatarTexture;

			public List<IslandLaboratoryItem> SkillsList = new List<IslandLaboratoryItem>();
		private IslandLaboratoryItem m_PrevLabItem;

		private ShipTypes m_SelectedShipType;
		/// <summary>
		/// Set when an upgrade starts or is restored, and cleared only in
		/// OnLearningShipSkillReceived; while true, SelectSkill will not change the selection.
		/// </summary>
		private bool m_SkillIsUpgrading;
		/// <summary>
		/// Decides whether selecting an item shows FinishNow instead of Buy; it is set and cleared
		/// together with m_SkillIsUpgrading.
		/// </summary>
		private bool m_ShowLeftTime;
		private int m_SelectedSkillLvl = 0;
		/// <summary>
		/// Gold cost of the selected skill's next level; it is left unchanged when a max-level
		/// skill is selected, and it is handed to the confirm screen when gold is short.
		/// </summary>
		private int m_Cost = 0;
		/// <summary>
		/// Once a skill reaches this level, the panel shows its final value as completed and hides
		/// buying.
		/// </summary>
		private const int m_MAX_SKILL_LEVEL = 5;
		private const string m_AVATAR_TEXTURE_RPATH = "Textures/Island/UI/avatar";


		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			SelectedSkillDescription.gameObject.SetActive(false);
			SelectedShipName.gameObject.SetActive(false);
			SelectedShipLevel.gameObject.SetActive(false);
			SelectedShipIcon.gameObject.SetActive(false);
			Buy.gameObject.SetActive(false);
			TimeIcon.gameObject.SetActive(false);
			TimeLabel.gameObject.SetActive(false);

			// The avatar texture loaded below is released again when the screen disappears.
			m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;

			AvatarTexture.mainTexture = Resources.Load(m_AVATAR_TEXTURE_RPATH) as Texture;

			Title.text = LocalizationManager.GetText("TitleLabolatory");
			SmallTitle.text = LocalizationManager.GetText("TitleSmallLabolatory");
			FinishNowLabel.text = LocalizationManager.GetText("FinishButtonText");
			Close.OnMouseUpClick += Close_OnMouseUpClick;
			FinishNow.AddCallback(OnFinishSkillUpgrade);
			Buy.AddCallback(OnSkillUpgrade);
			// If an upgrade is running, the matching item must be selected before
			// SetUpgradeStateWhenUpgrading runs, because SelectSkill returns early once
			// m_SkillIsUpgrading is true.
			foreach (var item in SkillsList)
			{
				item.Init();
				item.GetComponent<UIButtonClick>().AddCallback(SelectItem);

				if (SkillUpgrader.Instance.SkillIsUpgrading)
				{
					if (item.ShipType == SkillUpgrader.Instance.UpgradingShipType)
					{
						SelectSkill(item);
						SetUpgradeStateWhenUpgrading();
					}
				}
			}
			// Requires SkillsList to hold at least one item, or the index throws.
			if (!SkillUpgrader.Instance.SkillIsUpgrading)
			{
				SelectSkill(SkillsList[0]);
			}
		}

		private void m_Controller_OnScreenDisappeared(object sender)
		{
			Resources.UnloadAsset(AvatarTexture.mainTexture);
		}

		private void Close_OnMouseUpClick(System.Object sender)
		{
			Hide();
    }

    private void SelectItem(System.Object sender)
		{
			// UIButtonClick.ClickValue is used as an index into SkillsList, so each item's click
			// value must equal its position in the list.
			if (SkillsList[UIButtonClick.ClickValue].SkillIsOpen)
			{
				SelectSkill(SkillsList[UIButtonClick.ClickValue]);
			}
			else
			{
				IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.LabRequest);
			}
		}

		public void SelectSkill(IslandLaboratoryItem item)
		{
			// While upgrading, clicking the upgrading ship's own item silently does nothing; any
			// other item shows the upgrading message.
			if (m_SkillIsUpgrading)
			{
				if (item.ShipType != SkillUpgrader.Instance.UpgradingShipType)
				{
					IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.SkillUpgrading);
				}
				return;
			}

			SelectedSkillDescription.gameObject.SetActive(true);
			SelectedShipName.gameObject.SetActive(true);
			SelectedShipLevel.gameObject.SetActive(true);
			SelectedShipIcon.gameObject.SetActive(true);
			SelectedShipIcon.spriteName = item.Icon.spriteName;
			TimeIcon.gameObject.SetActive(true);
			TimeLabel.gameObject.SetActive(true);

			// The previous item is reset to blue and the new one turned green, so only one item is
			// highlighted.
			if (m_PrevLabItem != null)
			{
				m_PrevLabItem.IconBG.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewBlue);
			}
			m_PrevLabItem = item;
			item.IconBG.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGreen);
			
			if (m_ShowLeftTime)
			{
				Buy.gameObject.SetActive(false);
				FinishNow.gameObject.SetActive(true);
			}
			else
			{
				Buy.gameObject.SetActive(true);
			}

			UpdateSkillInfo(item);
		}

		private void UpdateSkillInfo(IslandLaboratoryItem item)
		{
			m_SelectedShipType = item.ShipType;

			m_SelectedSkillLvl = GameSettings.Instance.Player.PlayerCharacter.GetPassiveSkillLvl(item.ShipType);
			// The panel describes the next level: a skill at level 2 shows level 3's value, cost
			// and learn time.
			int nextLvl = m_SelectedSkillLvl + 1;

			// For example, level 5 gives nextLvl 6, which exceeds 5, so the level-5 value is shown
			// with the completed text and the time and Buy are hidden.
			if (nextLvl > m_MAX_SKILL_LEVEL)//скилл полностью выполнен
			{
				var parameters = CharacterData.GetPassiveSkillParam(m_SelectedShipType, (int)m_SelectedSkillLvl);
				TimeIcon.gameObject.SetActive(false);
				TimeLabel.gameObject.SetActive(false);
				Buy.gameObject.SetActive(false);
				SelectedShipName.text = LocalizationManager.GetText(m_SelectedShipType.ToString());
				SelectedShipLevel.text = LocalizationManager.GetText("Level") + " " +  m_SelectedSkillLvl.ToString();
				SelectedSkillDescription.text = LocalizationManager.GetText("ShipSkillComplete") + "\n" + string.Format(LocalizationManager.GetText("ShipSkill" + m_SelectedShipType), parameters.SkillValue);
			}
			else
			{
				var parameters = CharacterData.GetPassiveSkillParam(m_SelectedShipType, (int)nextLvl);
				m_Cost = parameters.GoldCost;

				

				SelectedShipName.text = LocalizationManager.GetText(m_SelectedShipType.ToString());
				SelectedSkillDescription.text = string.Format(LocalizationManager.GetText("ShipSkill" + m_SelectedShipType), parameters.SkillValue);
				SelectedShipLevel.text = LocalizationManager.GetText("Level") + " " + nextLvl.ToString();
				TimeLabel.text = parameters.LearnTimeSeconds.TimeToStringDays();

				// Buy is brought back after a completed upgrade, but not while the remaining time
				// is on display.
				if (!Buy.gameObject.activeSelf && !m_ShowLeftTime)
				{
					Buy.gameObject.SetActive(true);
				}
				CostLabel.text = m_Cost.ToString();

				// The cost is only coloured red when gold is short; buying stays possible, and the
				// server reply decides whether to offer crystals instead.
				if (m_Cost > GameSettings.Instance.Player.PlayerResources.Gold)
				{
					CostLabel.color = Color.red;
				}
				else
				{
					CostLabel.color = Color.white;
				}
			}
		}
		private void SetUpgradingState(int time, ShipTypes shipType)
		{
			// The timer and ship type are stored on SkillUpgrader, which Start reads to restore
			// this state when the window opens again.
			SkillUpgrader.Instance.StartTimer(time, TimeLabel);
			SkillUpgrader.Instance.UpgradingShipType = shipType;

			FinishNow.gameObject.SetActive(true);
			Buy.gameObject.SetActive(false);

			Laboratory.Instance.CheckSkillState();

			m_SkillIsUpgrading = true;
			m_ShowLeftTime = true;
		}
		private void SetUpgradeStateWhenUpgrading()
		{
			FinishNow.gameObject.SetActive(true);
			Buy.gameObject.SetActive(false);

			m_SkillIsUpgrading = true;
			m_ShowLeftTime = true;

			TimeLabel.text = SkillUpgrader.Instance.SkillLeftTime.TimeToStringDays();
			// Rebinds the running timer to this window's label so the countdown keeps showing
			// here.
			SkillUpgrader.Instance.TimerLabel = TimeLabel;
		}
		public void OnLearningShipSkillReceived()
		{
			// Called when learning ends; it clears both flags and refreshes the selected item,
			// which now reads the raised level.
			if (FinishNow.gameObject.activeSelf)
			{
				FinishNow.gameObject.SetActive(false);
			}

			m_SkillIsUpgrading = false;
			m_ShowLeftTime = false;
			foreach (var item in SkillsList)
			{
				if (item.ShipType == m_SelectedShipType)
				{
					UpdateSkillInfo(item);
					break;
				}
			}
		}

		private void OnFinishSkillUpgrade(object sender)
		{
			// Requests a crystal price for the remaining time, taken as SkillLeftTime minus
			// SkillCurTime; the reply opens a confirm screen.
			GameSettings.Instance.Player.RequestConvertResToCrystal(FinishSkillUpgradeReceived, ResourceTypes.Time, SkillUpgrader.Instance.SkillLeftTime - SkillUpgrader.Instance.SkillCurTime);
		}

		private void OnSkillUpgrade(object sender)
		{
			Debug.Log("UPGRADE SKILL " + m_SelectedShipType);
			GameSettings.Instance.Player.RequestLearnShipSkill(LearnShipSkillReceived, m_SelectedShipType.ToString(), ResourceTypes.Gold);
		}

		private void LearnShipSkillReceived(SFSObject data)
		{
			Debug.Log("Responce dump \n " + data.GetDump());

			ResourceTypes resourceType = (ResourceTypes)data.GetInt("currency");

			// A "NoResources" key marks a refused purchase and leads to the crystal offer below.
			if (!data.ContainsKey("NoResources"))
			{
				ShipTypes shipType = (ShipTypes)System.Enum.Parse(typeof(ShipTypes), data.GetUtfString("shipType"));
				int time = data.GetInt("learnTimeSeconds");
				// The level has not been raised yet, so the total time comes from current level
				// plus one, the level being learned.
				SkillUpgrader.Instance.SkillTotalTime = CharacterData.GetPassiveSkillParam(shipType, GameSettings.Instance.Player.PlayerCharacter.GetPassiveSkillLvl(shipType) + 1).LearnTimeSeconds;
				SetUpgradingState(time, shipType);

				//analytics
				int curCystalMoney = GameSettings.Instance.Player.PlayerResources.CrystalMoney - data.GetInt("crystals");
				int curGold = GameSettings.Instance.Player.PlayerResources.Gold;
				// Gold is always taken from the reply, but crystals only when the purchase was
				// paid in crystals.
				GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
				if (resourceType == ResourceTypes.Crystals)
				{
					GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
					// Tracks the gold shortfall bought with crystals; for example, a cost of 500
					// with 300 gold tracks 200.
					Analytics.TrackCurrencyAccrualAnalytics(m_Cost - curGold, "gold", Analytics.AccuralTypes.Purchased);
				}
				if (resourceType == ResourceTypes.Crystals)
				{
					Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.SkillUpgradeBuyGold), curCystalMoney.ToString(), GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString(), shipType.ToString());
				}
				//analytics

				IslandUIManager.Instance.UpdateUIResources();
				// Schedules a local notification to fire after the learn time, keyed by the ship
				// type's integer value.
				LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.EndPassiveSkillUpgrade, string.Empty, string.Empty, time, (int)shipType);
			}
			else
			{
				IslandConfirm conf = IslandUIManager.Instance.ShowConfirmScreen();
				// This handler is passed back in, so the crystal purchase reply comes here again
				// with currency set to crystals.
				conf.BuySkillForPremiumCurrency(data.GetInt("crystalCost"), m_Cost, LearnShipSkillReceived, m_SelectedShipType, ResourceTypes.Crystals);
				conf.Show();
			}
		}

		private void FinishSkillUpgradeReceived(SFSObject data)
		{
			IslandConfirm conf = IslandUIManager.Instance.ShowConfirmScreen();
			// Shows the crystal price from convertResult; confirming is handled by SkillUpgrader
			// rather than by this window.
			conf.SpeedUpSkill(SkillUpgrader.Instance.LearningShipSkillReceived, data.GetInt("convertResult"));
			conf.Show();
		}

	}
}
