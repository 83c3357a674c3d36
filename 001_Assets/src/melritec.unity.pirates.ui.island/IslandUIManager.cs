/*
 * Runs the island screen's heads-up display: the animated gold, rum and crystal counters and fill
 * bars, the shield and starter-pack countdowns, the badge counters on the report, achievement and
 * quest buttons, and the buttons that open the shop, settings, score, inventory, battle and guild
 * windows. Awake publishes the singleton and measures the bars, Start asks the server for its
 * clock and wires the buttons, and Update advances the resource animation that UpdateUIResources
 * arms. The server-time reply anchors StartGameServerTime, which tournament panel visibility,
 * starter-pack availability and guild bonus timers all read. Several boolean setters hide or show
 * overlapping sets of widgets and share one input flag.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.analytics;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui.island.playerInventory;
using melritec.unity.pirates.timer;

namespace melritec.unity.pirates.ui.island
{
public class IslandUIManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake. Server callbacks and other scripts reach the HUD through it.
	/// </summary>
	public static IslandUIManager Instance;

	/// <summary>
	/// Signature of the one-shot events raised when the UI is re-enabled through
	/// DisableInputAndAllUI or DisableInputForButtons.
	/// </summary>
	public delegate void OnUIEnabled();

	/// <summary>
	/// Receives the remaining starter-pack seconds on every tick of the starter-pack timer. It is
	/// raised only while something is subscribed.
	/// </summary>
	public System.Action<float> OnStarterPackTimerStep;

	/// <summary>
	/// Raised once when the starter-pack countdown reaches zero, after the pack is marked as
	/// unavailable.
	/// </summary>
	public System.Action OnStarterPackTimerElapsed;

	[Header("Buttons")]
	[Header(" - UI")]
	public UIButtonClick Shop;
	public UIButtonClick Settings;
	public UIButtonClick Report;
	public UIButtonClick Score;
	public UIButtonClick Attack;
	public UIButtonClick Achievements;
	public UIButtonClick Inventory;

	[Header(" - Add")]
	public UIButtonClick AddCrystals;
	public UIButtonClick AddShield;

	[Header(" - Events")]
	public UIButtonClick FacebookButton;
	public UIButtonClick DisableUIButton;
	public UIButtonClick StarterPackButton;

	public UIButtonClick QuestsButton;
	public UIButtonClick TournamentButton;
	public UIButtonClick PvPTournamentButton;

	[Header("Labels")]
	public UILabel MoneyCapacityLabelMax;
	public UILabel RumCapacityLabelMax;
	public UILabel MoneyLabel;
	public UILabel MoneyCapacityLabel;
	public UILabel RumLabel;
	public UILabel RomCapacityLabel;
	public UILabel CrystalMoneyLabel;
	public UILabel ShieldLabel;
	public UILabel TrophuCount;
	public UILabel ShopTitle;
	public UILabel BattleTitle;
	public UILabel TournamentLabel;
	public UILabel PvPTournamentLabel;

    [Header("Sprites")]
	public UISprite MoneyBar;
	public UISprite RumBar;

	[Header("Objects")]
	public GameObject Money;
	public GameObject Rum;
	public GameObject Crystal;
	public GameObject Shield;
	public GameObject Trophy;
	public GameObject ShopTitleParent;
	public GameObject AttackTitleParent;
	public GameObject UICharacterParent;
	public GameObject SelectMissionObj;
	public GameObject ShopObj;
	public GameObject SettingsObj;
	public GameObject ReportObj;
	public GameObject ScoreObj;
	public GameObject AchievementsObj;
	public GameObject LaboratoryObj;
	public GameObject CharacterWindowPrefab;
	public GameObject UICharacterBar;
	public GameObject TournamentParent;
	public GameObject PvPTournamentParent;
	public GameObject CanUpgradeStructurePrefab;

    [Header("Component Objects")]
    public UIDefenceUnitSelection DefenceUnitsSelection;
	public IslandConfirm ConfirmScreen;
	public IslandConfirm OverlayConfirmScreen;
    public IslandNotification NotificationObj;
    public Camera cam;
    public List<ReferenceBuildingIconAtals> RefereneToBuildingIcon = new List<ReferenceBuildingIconAtals>();
	public LevelUp HeroLevelUpAnimPrefab;
	public LevelUp HeroLevelUpLeagueAnimPrefab;
	public UIRoot ParentRoot;


	/// <summary>
	/// One-shot callback. OnInventory runs it after the inventory window opens and then clears it.
	/// </summary>
	public System.Action OnInventoryShowed;

	/// <summary>
	/// Targets of the resource animation. UpdateUIResources overwrites them before the animation is
	/// armed, so the initial 100 is not shown.
	/// </summary>
	private int m_EndMoney = 100;

	private int m_EndRum = 100;

	/// <summary>
	/// Bar widths in pixels. Cur is the sprite's width when the animation starts and New is the
	/// width for the new fill ratio.
	/// </summary>
	private int m_CurGoldState;
	private int m_NewGoldState;

	private int m_CurRumState;
	private int m_NewRumState;

	/// <summary>
	/// Set only by UpdateUIResources and cleared when the animation finishes. m_TotalTime makes the
	/// animation last one second.
	/// </summary>
	private bool m_UpdateResources;
	private float m_TotalTime = 1f;
	private bool m_RewardedVideoCached = false;
	private bool m_ResponceReceived = false;
    private bool m_VideoWasShowed = false;

	private bool m_LevelUpShowed = false;

	public bool LevelUpShowed
	{
		get { return m_LevelUpShowed; }
		set { m_LevelUpShowed = value; }
	}

	private bool m_RumIsFull = false;

	private int m_StartMoney;
	private int m_StartRum;
	private int m_StartMaxMoney;
	private int m_EndMaxMoney;
	private int m_StartMaxRum;
	private int m_EndMaxRum;
	private int m_StartCrystals;
	private int m_EndCrystals;
	private float m_Time;
	/// <summary>
	/// Whatever width and height MoneyBar has at Awake count as a full bar. Both bars, rum
	/// included, are scaled against these values.
	/// </summary>
	private float m_InitBarWidth;
	private int m_InitBarHeight;
	private bool m_disableInput;
	/// <summary>
	/// Backs DisableUIButtons only. The other disable setters share m_disableInput instead.
	/// </summary>
	private bool m_DisableUIButtons = false;

	private bool m_EnableResourcesUI = true;

	public event OnUIEnabled UIEnabledHandlerFBLogined;
	public event OnUIEnabled UIEnabledHandler;

	private GameObject m_characterObj;
	/// <summary>
	/// Timer component on this same GameObject, fetched in Awake and reused by every
	/// UpdateShieldInfo call.
	/// </summary>
	private Timer m_ShieldTimer;

    private IslandNotification m_QuestsNotification;
	private IslandNotification m_ReportsNotification;
	private IslandNotification m_AchivementNotification;

	/// <summary>
	/// A new Timer component is added for each StartStarterPackTimer call.
	/// </summary>
	private Timer m_StarterPackTimer;
    public UILabel StarterPackLabel;
    /// <summary>
    /// Server epoch milliseconds from the time reply. It stays 0 until the reply arrives.
    /// </summary>
    private long m_StartGameServerTime = 0;
	/// <summary>
	/// Time.time, truncated to whole seconds, at the moment the server time arrived.
	/// </summary>
	private int m_ServerTimeLocal = 0;
	/// <summary>
	/// Device UTC epoch milliseconds at the moment the server time arrived.
	/// </summary>
	private long m_StartGameLocalTotalMiliseconds = 0;

	public long StartGameServerTime
	{
		get
		{
			// Estimates the current server time by adding the seconds elapsed since the reply.
			// Example: the reply says 1,000,000 and arrives at Time.time 10.7, which is stored as
			// 10. At Time.time 25.3 the cast gives 15, so the result is 1,015,000. The estimate
			// only has whole-second resolution.
			return m_StartGameServerTime + (int)(Time.time - m_ServerTimeLocal) * 1000;
		}
	}

	public long StartGameLocalTotalMiliseconds
	{
		get
		{
			return m_StartGameLocalTotalMiliseconds;
		}
	}

	public Timer StarterPackTimer
	{
		get 
		{
			return m_StarterPackTimer;
		}
	}

	/// <summary>
	/// Runs before any Start, so other components can use Instance from their own Start. The
	/// starter-pack button stays hidden until the server reply shows the pack still has time left.
	/// </summary>
	private void Awake()
	{
        StarterPackButton.gameObject.SetActive(false);

		Instance = this;
		m_InitBarWidth = MoneyBar.localSize.x;
		m_InitBarHeight = (int)MoneyBar.localSize.y;
		m_ShieldTimer = GetComponent<Timer>();
	}

	/// <summary>
	/// The server-time request is asynchronous, and its answer arrives in
	/// ServerTimeReceivedHandler. The starter-pack button's callback is added there rather than
	/// here.
	/// </summary>
	private void Start()
	{
		GameSettings.Instance.Player.RequestServerTime(ServerTimeReceivedHandler);
		GameSettings.Instance.Player.SetStartTournamentHandler(StartTournamentHandler);
        Shop.AddCallback(OnShop);
		Settings.AddCallback(OnSettings);
		Report.AddCallback(OnReport);	
		Score.AddCallback(OnScore);
		AddCrystals.AddCallback(ShowTreasure);
		AddShield.AddCallback(ShowShield);
		Attack.AddCallback(ShowAttackScreen);
		Achievements.AddCallback(OnAchievements);
		Inventory.AddCallback(OnInventory);
		FacebookButton.AddCallback(FacebookHandler);
		QuestsButton.AddCallback(QuestsHandler);
		TournamentButton.AddCallback(TournamentHandler);
		PvPTournamentButton.AddCallback(PvPTournamentHandler);

		// Creates the character bar so m_characterObj exists before any disable setter touches its
		// collider.
		ShowCharacterInfo();

		// The quests button stays hidden until a disable setter is later set to false.
		QuestsButton.gameObject.SetActive(false);
		DisableUIButton.gameObject.SetActive(false);
		Localize();
	}

	private void Update()
	{
		UpdateResources();
    }

	/// <summary>
	/// Sets the shield label back to the no-shield text. A running shield timer writes the real
	/// time again on its next step.
	/// </summary>
	public void Localize()
	{
		MoneyCapacityLabelMax.text = LocalizationManager.GetText("MaxTitle");
		RumCapacityLabelMax.text = LocalizationManager.GetText("MaxTitle");
		ShieldLabel.text = LocalizationManager.GetText("ShieldNone");
		ShopTitle.text = LocalizationManager.GetText("ShopButtonTitle"); 
		BattleTitle.text = LocalizationManager.GetText("ToBattleButtonTitle");
	}

	/// <summary>
	/// Asks each building in the scene to refresh its upgrade indicator.
	/// </summary>
	public void ShowCanUpgradeState()
	{
		foreach (IslandBuilding building in IslandManager.Instance.BuildingsInScene.Values)
		{
			building.ShowCanUpgradeState();
		}
	}

	/// <summary>
	/// Affects only the money, rum and crystal panels. Shield and trophy visibility is handled by
	/// the disable setters.
	/// </summary>
	public bool EnableResourcesUI
	{
		get
		{
			return m_EnableResourcesUI;
		}
		set
		{
			m_EnableResourcesUI = value;
			Money.SetActive(value);
			Rum.SetActive(value);
			Crystal.SetActive(value);
		}
	}

	/// <summary>
	/// Example: the account was created at server ms 1,000,000 and the server time is now
	/// 4,600,000, so endTime is 3,600 seconds. With AvailableSeconds at 7,200, the remainder 3,600
	/// is positive, so the pack is available if the player has never paid and has finished the
	/// tutorial.
	/// </summary>
	public bool IsStarterPackAvailable
	{
		get
		{
			long endTime = (StartGameServerTime - GameSettings.Instance.Player.PlayerCharacter.CreateAccountDate) / 1000;
			return !GameSettings.Instance.Player.PlayerCharacter.IsPayment && GameSettings.Instance.Player.PlayerCharacter.IsTutorialPassed && (StartGameServerTime > 0) && (CrystallPacksData.GetCrystallPackData(CrystallPacksData.CrystalPackTypes.Android_Pack_Starter).AvailableSeconds - endTime > 0);
		}
	}

	/// <summary>
	/// Plain flag. It shares m_disableInput with DisableInputAndAllUI and DisableInputForButtons,
	/// so all three getters return the same value.
	/// </summary>
	public bool DisableInput
	{
		get
		{
			return m_disableInput;
		}
		set
		{
			m_disableInput = value;
		}
	}

	/// <summary>
	/// Blocks camera movement and hides almost the whole HUD when true, and restores it when false.
	/// </summary>
	public bool DisableInputAndAllUI
	{
		get
		{
			return m_disableInput;
		}
		set
		{
			CameraManager.BlockMoving = value;
			m_disableInput = value;

			// The resource panels change only when the window count is not exactly one and no shop
			// is open. Otherwise they keep their current state.
			if (WindowsController.Instance.UICount != 1)
			{
				if (IslandShopManager.Instance == null)
				{
					EnableResourcesUI = !value;
				}
			}
			Shield.SetActive(!value);
			Trophy.SetActive(!value);
			UICharacterParent.SetActive(!value);
			Shop.gameObject.SetActive(!value);
			AddCrystals.gameObject.SetActive(!value);
			Settings.gameObject.SetActive(!value);
			Report.gameObject.SetActive(!value);
			Score.gameObject.SetActive(!value);
			Achievements.gameObject.SetActive(!value);
			Inventory.gameObject.SetActive(!value);
			Attack.gameObject.SetActive(!value);

			ShopTitleParent.gameObject.SetActive(!value);
			AttackTitleParent.gameObject.SetActive(!value);
            ChatManager.Instance.DisableUI(!value);
			// Reappears only when enabling and the pack is still available, so an expired pack
			// stays hidden.
			StarterPackButton.gameObject.SetActive(!value && IsStarterPackAvailable);
			QuestsButton.gameObject.SetActive(!value);

			// Tournament panels change only while that tournament has time left. Once it has
			// ended, the panel is left as it is and is never shown again here.
			if (TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.TopGuilds, StartGameServerTime) > 0)
			{
				TournamentParent.gameObject.SetActive(!value);
			}
			if (TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.PvP, StartGameServerTime) > 0)
			{
				PvPTournamentParent.gameObject.SetActive(!value);
			}

			// Outside the tutorial, the one-shot handlers fire only on re-enable (value false) and
			// are then nulled. Each subscription therefore runs once, and anything subscribed
			// during the call is cleared with it.
			if (TutorialManager.Instance == null)
			{
				if (FacebookUtils.IsLoggedIn())
				{
					FacebookButton.gameObject.SetActive(false);
					if (UIEnabledHandlerFBLogined != null && value == false)
					{
						UIEnabledHandlerFBLogined();
						UIEnabledHandlerFBLogined = null;
					}
				}
				else
				{
					FacebookButton.gameObject.SetActive(!value);
				}
			
				if (UIEnabledHandler != null && value == false)
				{
					UIEnabledHandler();
					UIEnabledHandler = null;
				}
			}
			else
			{
				// During the tutorial the login button is always hidden, and no enabled handlers
				// fire.
				FacebookButton.gameObject.SetActive(false);
			}
		}
	}
		
	/// <summary>
	/// Same widget set as DisableInputAndAllUI except that the resource panels are left alone. Only
	/// the logged-in handler fires on re-enable. The Facebook login flow uses this setter.
	/// </summary>
	public bool DisableInputForButtons
	{
		get
		{
			return m_disableInput;
		}
		set
		{
			CameraManager.BlockMoving = value;
			m_disableInput = value;

			Trophy.SetActive(!value);
			UICharacterParent.SetActive(!value);
			Shop.gameObject.SetActive(!value);
			AddCrystals.gameObject.SetActive(!value);
			Settings.gameObject.SetActive(!value);
			Report.gameObject.SetActive(!value);
			Score.gameObject.SetActive(!value);
			Achievements.gameObject.SetActive(!value);
			Inventory.gameObject.SetActive(!value);
			Attack.gameObject.SetActive(!value);

            Shield.SetActive(!value);
            ShopTitleParent.gameObject.SetActive(!value);
            AttackTitleParent.gameObject.SetActive(!value);
            ChatManager.Instance.DisableUI(!value);

            StarterPackButton.gameObject.SetActive(!value && IsStarterPackAvailable);
            QuestsButton.gameObject.SetActive(!value);

			if (TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.TopGuilds, StartGameServerTime) > 0)
			{
				TournamentParent.gameObject.SetActive(!value);
			}
			if (TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.PvP, StartGameServerTime) > 0)
			{
				PvPTournamentParent.gameObject.SetActive(!value);
			}

            if (TutorialManager.Instance == null)
			{
				if (FacebookUtils.IsLoggedIn())
				{
					FacebookButton.gameObject.SetActive(false);

					if (UIEnabledHandlerFBLogined != null && value == false)
					{
						UIEnabledHandlerFBLogined();
						UIEnabledHandlerFBLogined = null;
					}
				}
				else
				{
					FacebookButton.gameObject.SetActive(!value);
				}
			}
			else
			{
				FacebookButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides the main buttons, including AddShield, but does not touch m_disableInput, the camera,
	/// the trophy, the shield or the character bar. It fires no handlers.
	/// </summary>
	public bool DisableUIButtons
	{
		get
		{
			return m_DisableUIButtons;
		}
		set
		{
			m_DisableUIButtons = value;

			Shop.gameObject.SetActive(!value);
			Settings.gameObject.SetActive(!value);
			Report.gameObject.SetActive(!value);
			Score.gameObject.SetActive(!value);
			Achievements.gameObject.SetActive(!value);
			Inventory.gameObject.SetActive(!value);
			Attack.gameObject.SetActive(!value);
			AddCrystals.gameObject.SetActive(!value);
            AddShield.gameObject.SetActive(!value);

            ShopTitleParent.gameObject.SetActive(!value);
            AttackTitleParent.gameObject.SetActive(!value);
            ChatManager.Instance.DisableUI(!value);

            StarterPackButton.gameObject.SetActive(!value && IsStarterPackAvailable);
            QuestsButton.gameObject.SetActive(!value);

			// ShowCharacterInfo creates the bar with its collider off. Setting this to false is
			// what makes the character bar clickable.
			if (m_characterObj != null)
			{
				m_characterObj.gameObject.GetComponent<Collider>().enabled = !value;
			}

			if (TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.TopGuilds, StartGameServerTime) > 0)
			{
				TournamentParent.gameObject.SetActive(!value);
			}
			if (TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.PvP, StartGameServerTime) > 0)
			{
				PvPTournamentParent.gameObject.SetActive(!value);
			}

			if (TutorialManager.Instance == null)
			{
				if (FacebookUtils.IsLoggedIn())
				{
					FacebookButton.gameObject.SetActive(false);
				}
				else
				{
					FacebookButton.gameObject.SetActive(!value);
				}
			}
			else
			{
				FacebookButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Write-only. The buttons stay visible but lose their colliders, which stops clicks on them.
	/// </summary>
	public bool DisableUIButtonColliders
	{
		set
		{
			Shop.gameObject.GetComponent<Collider>().enabled = !value;
			Settings.gameObject.GetComponent<Collider>().enabled = !value;
			Report.gameObject.GetComponent<Collider>().enabled = !value;
			Score.gameObject.GetComponent<Collider>().enabled = !value;
			Achievements.gameObject.GetComponent<Collider>().enabled = !value;
			Inventory.gameObject.GetComponent<Collider>().enabled = !value;
			Attack.gameObject.GetComponent<Collider>().enabled = !value;
			AddCrystals.gameObject.GetComponent<Collider>().enabled = !value;
			AddShield.gameObject.GetComponent<Collider>().enabled = !value;
            // The starter-pack collider is toggled even while that button is hidden.
            StarterPackButton.gameObject.GetComponent<Collider>().enabled = !value;
			ChatManager.Instance.EnableUICollider(!value);
			QuestsButton.gameObject.GetComponent<Collider>().enabled = !value;

			if (m_characterObj != null)
			{
				m_characterObj.gameObject.GetComponent<Collider>().enabled = !value;
			}

			// Tournament panels are shown or hidden here only while the ship manager UI is absent.
			if (TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.TopGuilds, StartGameServerTime) > 0 && UIShipManager.Instance == null)
			{
				TournamentParent.gameObject.SetActive(!value);
			}

			if (TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.PvP, StartGameServerTime) > 0 && UIShipManager.Instance == null)
			{
				PvPTournamentParent.gameObject.SetActive(!value);
			}

			FacebookButton.gameObject.GetComponent<Collider>().enabled = !value;
		}
	}

	/// <summary>
	/// Write-only. It combines DisableUIButtons with the island manager's own input flag.
	/// </summary>
	public bool DisableInputAndUIButtons
	{
		set
		{
			DisableUIButtons = value;
			IslandManager.Instance.DisableInput = value;
		}
	}

	/// <summary>
	/// Linear interpolation driven from Update. Example: gold going from 200 to 500, after 0.4 s,
	/// gives t = 0.4 and 200 + (int)(300 × 0.4) = 320.
	/// </summary>
	private void UpdateResources()
	{
		if (!m_UpdateResources)
			return;

		m_Time += Time.deltaTime;
		// The clamp keeps t at 1 on the last frame, so the labels land exactly on their targets.
		float t = Mathf.Clamp01(m_Time / m_TotalTime);

		int valueMoney = m_StartMoney + (int)((m_EndMoney - m_StartMoney) * t);
		int valueRum = m_StartRum + (int)((m_EndRum - m_StartRum) * t);

		int valueMaxMoney = m_StartMaxMoney + (int)((m_EndMaxMoney - m_StartMaxMoney) * t);
		int valueMaxRum = m_StartMaxRum + (int)((m_EndMaxRum - m_StartMaxRum) * t);

		int valueCrystals = m_StartCrystals + (int)((m_EndCrystals - m_StartCrystals) * t);

		MoneyLabel.text = valueMoney.ToString();
		RumLabel.text = valueRum.ToString();

		MoneyCapacityLabel.text = valueMaxMoney.ToString();
		RomCapacityLabel.text = valueMaxRum.ToString();

		CrystalMoneyLabel.text = valueCrystals.ToString();

		// The bars use the same t. Only the width changes, and the height stays at the value
		// captured in Awake.
		MoneyBar.SetDimensions(m_CurGoldState + (int)((m_NewGoldState - m_CurGoldState) * t), m_InitBarHeight);
		RumBar.SetDimensions(m_CurRumState + (int)((m_NewRumState - m_CurRumState) * t), m_InitBarHeight);

		// Stops the animation and resets the clock so the next UpdateUIResources starts from zero.
		if (m_Time >= m_TotalTime)
		{
			m_UpdateResources = false;
			m_Time = 0;
		}
	}

	/// <summary>
	/// Starts a one-second animation from the values the labels currently show to the player's
	/// stored values. Each label must hold a plain integer, because int.Parse throws a
	/// FormatException on any other text.
	/// </summary>
	public void UpdateUIResources()
	{
		m_StartMoney = int.Parse(MoneyLabel.text);
		m_EndMoney = GameSettings.Instance.Player.PlayerResources.Gold;

		m_StartRum = int.Parse(RumLabel.text);
		m_EndRum = GameSettings.Instance.Player.PlayerResources.Rum;

		m_StartMaxMoney = int.Parse(MoneyCapacityLabel.text);
		m_EndMaxMoney = GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold;

		m_StartMaxRum = int.Parse(RomCapacityLabel.text);
		m_EndMaxRum = GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum;

		m_StartCrystals = int.Parse(CrystalMoneyLabel.text);
		m_EndCrystals = GameSettings.Instance.Player.PlayerResources.CrystalMoney;

		// Fill ratio capped at 1. Example: 1,500 gold against a maximum of 1,000 gives 1.5, which
		// is capped to 1 for a full bar.
		float value = (float)GameSettings.Instance.Player.PlayerResources.Gold / (float)GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold;
		if (value > 1f)
		{
			value = 1f;
		}
		m_CurGoldState = (int)MoneyBar.localSize.x;
		m_NewGoldState = (int)Mathf.Clamp(m_InitBarWidth * value, 0, m_InitBarWidth);

		value = (float)GameSettings.Instance.Player.PlayerResources.Rum / (float)GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum;
		if (value > 1f)
		{
			value = 1f;			
		}
		m_CurRumState = (int)RumBar.localSize.x;
		m_NewRumState = (int)Mathf.Clamp(m_InitBarWidth * value, 0, m_InitBarWidth);

		// Resource buildings refresh their collect buttons, and the warehouse refreshes its state,
		// before the animation is armed.
		foreach (IslandBuilding building in IslandManager.Instance.BuildingsInScene.Values)
		{
			if (building.IsResouceBuilding)
			{
				building.UpdateCollectResourceButton();
			}
		}

		if (Warehouse.Instance != null)
		{
			Warehouse.Instance.UpdateStates();
		}

		m_UpdateResources = true;

		ShowCanUpgradeState();

		// If the gold shown went down, a tooltip about gold in battle may appear, subject to
		// TipManager's check.
		if (m_StartMoney > GameSettings.Instance.Player.PlayerResources.Gold)
		{
			if (TipManager.Instance.CanShowGoldInBattleToolTip())
			{
				TipManager.Instance.ShowGoldInBattleToolTip();
			}
		}
	}

	/// <summary>
	/// Writes the final values straight to the labels and bars. Unlike the animated path, it also
	/// refreshes the trophy count.
	/// </summary>
	public void UpdateUIResourcesWithoutAnimation()
	{
		MoneyLabel.text = GameSettings.Instance.Player.PlayerResources.Gold.ToString();
		MoneyCapacityLabel.text = GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold.ToString();

		RumLabel.text = GameSettings.Instance.Player.PlayerResources.Rum.ToString();
		RomCapacityLabel.text = GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum.ToString();

		TrophuCount.text = GameSettings.Instance.Player.PlayerResources.Trophy.ToString();
		CrystalMoneyLabel.text = GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString();

		float value = (float)GameSettings.Instance.Player.PlayerResources.Gold / (float)GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold;
		if (value > 1f)
		{
			value = 1f;
		}
		MoneyBar.SetDimensions((int)Mathf.Clamp(m_InitBarWidth * value, 0, m_InitBarWidth), m_InitBarHeight);

		value = (float)GameSettings.Instance.Player.PlayerResources.Rum / (float)GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum;
		if (value > 1f)
		{
			value = 1f;
		}
		RumBar.SetDimensions((int)Mathf.Clamp(m_InitBarWidth * value, 0, m_InitBarWidth), m_InitBarHeight);

		if (Warehouse.Instance != null)
		{
			Warehouse.Instance.UpdateStates();
		}
	}

	/// <summary>
	/// shieldTime is in seconds. Old subscriptions are cleared and the countdown stopped first, so
	/// repeated calls do not stack handlers.
	/// </summary>
	public void UpdateShieldInfo(int shieldTime)
	{
		m_ShieldTimer.ResetEvents();
		m_ShieldTimer.StopCountdown();

		if (GameSettings.Instance.Player.PlayerCharacter.IsShield)
		{
			ShieldLabel.text = Utils.TimeToStringDays(shieldTime);
			if (m_ShieldTimer != null)
			{
				m_ShieldTimer.Init(shieldTime);
				// Handlers are attached after Init and before StartCountdown.
				m_ShieldTimer.OnStep += m_ShieldTimer_OnStep;
				m_ShieldTimer.OnTotalTimeElapsed += m_ShieldTimer_OnTotalTimeElapsed;
				m_ShieldTimer.StartCountdown();
			}
		}
		else
		{
			ShieldLabel.text = LocalizationManager.GetText("ShieldNone");
		}
	}

	/// <summary>
	/// Rewrites the label from the timer's remaining time on each tick.
	/// </summary>
	private void m_ShieldTimer_OnStep(Timer sender)
	{
		ShieldLabel.text = Utils.TimeToStringDays(m_ShieldTimer.CurTime);
	}

	/// <summary>
	/// At zero the server is asked for the shield state instead of assuming the shield has expired.
	/// Its reply calls UpdateShieldInfo again, which restarts the countdown while a shield remains.
	/// </summary>
	private void m_ShieldTimer_OnTotalTimeElapsed(Timer sender)
	{
		GameSettings.Instance.Player.RequestShieldLeftSeconds(ShieldLeftSecondsReceived);
	}

	private void ShieldLeftSecondsReceived(SFSObject data)
	{
		// IsShield is written first because UpdateShieldInfo branches on it.
		GameSettings.Instance.Player.PlayerCharacter.IsShield = data.GetBool("isShield");
		Instance.UpdateShieldInfo(data.GetInt("shieldLeftSeconds"));
	}

	/// <summary>
	/// Spawns the character bar under UICharacterParent, fills it from the player data and routes
	/// clicks to the character window. Its collider starts disabled.
	/// </summary>
	private void ShowCharacterInfo()
	{
		m_characterObj = NGUITools.AddChild(UICharacterParent, UICharacterBar);
		IslandUICharacterManager charMan = m_characterObj.GetComponent<IslandUICharacterManager>();
		charMan.SetCharacterData(GameSettings.Instance.Player);
		charMan.UpdateHeroInfo();
		charMan.SetHeroIcon();
		charMan.ClickHandler.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(CharacterInfoClickHandler_OnMouseUpClick);
		charMan.GetComponent<Collider>().enabled = false;

		if (FacebookUtils.IsLoggedIn())
		{
			charMan.LoadFacebookIcon();
		}
	}

	/// <summary>
	/// The as cast yields null if the window manager returns a different type.
	/// </summary>
	public IslandConfirm ShowConfirmScreen()
	{
		return IslandWindowsManager.Instance.ShowConfirmScreen() as IslandConfirm;
	}

	public IslandConfirm ShowConfirmScreenOverlay()
	{
		return IslandWindowsManager.Instance.ShowConfirmScreenOverlay() as IslandConfirm;
	}

	private void CharacterInfoClickHandler_OnMouseUpClick(object sender)
	{
		HeroHome.Instance.ShowCharacterWindow();
	}

	/// <summary>
	/// Button path: it logs the plus-button analytics event, then opens the shop on the treasure
	/// tab. ShowTreasureNoResourcesWnd does the same with its own event.
	/// </summary>
	private void ShowTreasure(object sender)
	{
		Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TreasueShopButtonPlus));
		ShowTreasure();
	}

	public void ShowTreasure()
	{
		IslandShopManager shop = ShowShop();
		shop.SelectTabTreasure();
	}

	public void ShowTreasureNoResourcesWnd()
	{
		Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TreasueShopCrystalLack));
		ShowTreasure();
	}

	/// <summary>
	/// The close handler is attached before the tab is selected, so it sees the close of this shop
	/// instance. sender is not used.
	/// </summary>
	public void ShowTreasure(object sender, IslandShopManager.ShopEventHandler onCloseEvent)
	{
		IslandShopManager shop = ShowShop();
		shop.OnCloseWindow += onCloseEvent;
		shop.SelectTabTreasure();
	}

	public void ShowShield(object sender)
	{
		IslandShopManager shop = ShowShop();
		shop.SelectTabShields();
	}

	/// <summary>
	/// Init runs before Show, and the caller selects a tab afterwards.
	/// </summary>
	private IslandShopManager ShowShop()
	{
		IslandShopManager shop = IslandWindowsManager.Instance.ShowShopWindow() as IslandShopManager;
		shop.Init();
		shop.Show();
		return shop;
	}

	/// <summary>
	/// Tooltips take priority. While either one can be shown, that click shows the tooltip instead
	/// of the battle-type window.
	/// </summary>
	public void ShowAttackScreen(object sender)
	{
		if (TipManager.Instance.CanShowUnitsToAttackAvailableToolTip())
		{
			TipManager.Instance.ShowUnitsToAttackAvailableToolTip();
		}
		else if (TipManager.Instance.CanShowRepairShipsBeforeBattleToolTip())
		{		
			TipManager.Instance.ShowRepairShipsBeforeBattleToolTip();
		} 
		else 
		{
			SelectBattleType battleType = IslandWindowsManager.Instance.ShowSelectBattleTypeWindow() as SelectBattleType;
			battleType.Show();
		}
	}

	private void QuestsHandler(object sender)
	{
		GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.Show();
	}

	/// <summary>
	/// Sets IslandScoreManager.ShowTournament before opening the score window, which is the only
	/// difference from the plain score button. The PvP handler does the same with its own flag.
	/// </summary>
	private void TournamentHandler(object sender)
	{
		IslandScoreManager.ShowTournament = true;
		IslandWindowsManager.Instance.ShowScoreWindow();
	}

	private void PvPTournamentHandler(object sender)
	{
		IslandScoreManager.ShowPvPTournament = true;
		IslandWindowsManager.Instance.ShowScoreWindow();
	}

    public void ShowGuild()
	{
        IslandGuild guild = IslandWindowsManager.Instance.ShowGuildWindow() as IslandGuild;
        guild.Show();
    }

    public void ShowGuildInfo()
    {
        IslandWindowsManager.Instance.ShowPlayerGuildInfoWindow();
    }

	public void ShowLaboratory()
	{
		IslandLaboratory laboratory = IslandWindowsManager.Instance.ShowLaboratoryWindow() as IslandLaboratory;
		laboratory.Show();
	}

	/// <summary>
	/// Compares the level saved in PlayerPrefs, which defaults to 1, with the current level.
	/// Example: saved 4 and current 5 spawns an animation and returns true. On a fresh install at
	/// level 1 it spawns nothing and returns false. The caller's handler fires when the animation
	/// ends.
	/// </summary>
	public bool ShowHeroLevelUpIfReceived(LevelUp.EndAnimationHandler heroLevelUpAnimationEndHandler)
	{
		int savedHeroLeve = PlayerPrefs.GetInt("heroLevel", 1);
		int savedHeroLeague = PlayerPrefs.GetInt("savedLeague", -1);
		int savedHeroDivision = PlayerPrefs.GetInt("savedDivision", -1);

		if (savedHeroLeve != GameSettings.Instance.Player.PlayerCharacter.level && GameSettings.Instance.Player.PlayerCharacter.level > 1)
		{
			Vector3 pos = cam.transform.position;
			pos.z += 5f;
			// The UI is hidden only if input was not already disabled. Restoring it is left to the
			// end handler.
			if (!m_disableInput)
			{
				DisableInputAndAllUI = true;
			}

			LevelUp anim = null;
			int leagueType = -1;
			int leagueDiv = -1;
			if (GameSettings.Instance.Player.PlayerCharacter.level > 1)
			{
				// The code reads [0,0] as the league and [0,1] as the division. The saved defaults
				// of -1 make the first comparison differ unless the league value is itself -1.
				int[,] leagueState = LeagueData.GetLeagueState(GameSettings.Instance.Player.PlayerCharacter.level);
				if (leagueState[0, 0] != savedHeroLeague)
				{
					leagueType = leagueState[0, 0];
					leagueDiv = leagueState[0, 1];

					PlayerPrefs.SetInt("savedLeague", leagueState[0, 0]);
					PlayerPrefs.SetInt("savedDivision", leagueDiv);
				}
				else if (leagueState[0, 1] != savedHeroDivision)
				{
					leagueType = leagueState[0, 0];
					leagueDiv = leagueState[0, 1];
					PlayerPrefs.SetInt("savedDivision", leagueState[0, 1]);
				}
			}

			// A league or division change selects the league animation with its data. Otherwise
			// the plain level-up animation is used.
			if (leagueType >= 0)
			{
				anim = Instantiate(HeroLevelUpLeagueAnimPrefab, pos, Quaternion.identity);
				anim.LoadLevelUpLeagueData(leagueType, leagueDiv);
			}
			else
			{
				anim = Instantiate(HeroLevelUpAnimPrefab, pos, Quaternion.identity);
			}
			// Parenting to the camera keeps the animation in front of the view. It is spawned 5
			// units further along world z than the camera.
			anim.gameObject.transform.parent = cam.gameObject.transform;
			anim.gameObject.transform.localScale = new Vector3(400, 400, 400);

			// Saving the level stops the same level-up from showing again on the next call.
			PlayerPrefs.SetInt("heroLevel", GameSettings.Instance.Player.PlayerCharacter.level);

			anim.OnEndAnimation += heroLevelUpAnimationEndHandler;

			// The flag is set only for levels up to 2 and is read through LevelUpShowed.
			if (GameSettings.Instance.Player.PlayerCharacter.level <= 2)
			{
				m_LevelUpShowed = true;
			}

			return true;
		}
		else
		{
			// With no animation the level is still saved, so any change, including a lower level,
			// is recorded silently.
			PlayerPrefs.SetInt("heroLevel", GameSettings.Instance.Player.PlayerCharacter.level);
			return false;
		}
	}

	/// <summary>
	/// The badge is created on first use and parented to the report button at a fixed local offset.
	/// A count of zero or less is passed on to DestroyReportsNotification.
	/// </summary>
	public void ShowReportsNotification(int reportsCount)
	{
		if (reportsCount <= 0)
		{
			DestroyReportsNotification();
			return;
		}

		if (m_ReportsNotification == null)
		{
			m_ReportsNotification = Instantiate(NotificationObj) as IslandNotification;
			m_ReportsNotification.transform.parent = Report.gameObject.transform;
			m_ReportsNotification.transform.localScale = Vector3.one;
			m_ReportsNotification.transform.localPosition = new Vector3(29f, 39f, 0f);
		}

		m_ReportsNotification.Text.text = reportsCount.ToString();
	}

	/// <summary>
	/// The badge is destroyed only when the inbox is null or empty. Otherwise the badge is
	/// rewritten with the inbox count, so a 0 passed in can still show a number.
	/// </summary>
	public void DestroyReportsNotification()
	{
		if (m_ReportsNotification != null)
		{
			if (GameSettings.Instance.Player.PlayerInboxData == null || GameSettings.Instance.Player.PlayerInboxData.Count == 0)
			{
				Destroy(m_ReportsNotification.gameObject);
			}
			else if (GameSettings.Instance.Player.PlayerInboxData != null && GameSettings.Instance.Player.PlayerInboxData.Count > 0)
			{
				ShowReportsNotification(GameSettings.Instance.Player.PlayerInboxData.Count);
			}
		}
	}

	/// <summary>
	/// A count of zero or less returns early and leaves any existing badge in place. Only
	/// DestroyAchivementsNotification removes it.
	/// </summary>
	public void ShowAchivementsNotification(int achivementsCount)
	{
		if (achivementsCount <= 0)
		{
			return;
		}
		
		if (m_AchivementNotification == null)
		{
			m_AchivementNotification = Instantiate(NotificationObj) as IslandNotification;
			m_AchivementNotification.transform.parent = Achievements.gameObject.transform;
			m_AchivementNotification.transform.localScale = Vector3.one;
			m_AchivementNotification.transform.localPosition = new Vector3(29f, 39f, 0f);
		}
		
		m_AchivementNotification.Text.text = achivementsCount.ToString();
	}

	public void DestroyAchivementsNotification()
	{
		if (m_AchivementNotification != null)
		{
			Destroy(m_AchivementNotification.gameObject);
		}
	}

	/// <summary>
	/// The count comes from the quests controller itself rather than a parameter.
	/// </summary>
	public void ShowQuestsNotification()
	{
		if (GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.NotifyCompleteQuestsCount <= 0)
		{
			DestroyQuestsNotification();
			return;
		}

		if (m_QuestsNotification == null)
		{
			m_QuestsNotification = Instantiate(NotificationObj) as IslandNotification;
			m_QuestsNotification.transform.parent = QuestsButton.gameObject.transform;
			m_QuestsNotification.transform.localScale = Vector3.one;
			m_QuestsNotification.transform.localPosition = new Vector3(29f, 39f, 0f);
		}

		m_QuestsNotification.Text.text = GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.NotifyCompleteQuestsCount.ToString();
	}

	/// <summary>
	/// A count of 0 destroys the badge and a positive count refreshes it. A negative count leaves
	/// it as it is.
	/// </summary>
	public void DestroyQuestsNotification()
	{
		if (m_QuestsNotification != null)
		{
			if (GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.NotifyCompleteQuestsCount == 0)
			{
				Destroy(m_QuestsNotification.gameObject);
			} 
			else if (GameSettings.Instance.Player.PlayerQuests.PlayerQuestsController.NotifyCompleteQuestsCount > 0)
			{
				ShowQuestsNotification();
			}
		}
	}

	private void OnShop(object sender)
	{
		ShowShop();
	}

	private void OnSettings(object sender)
	{
		melritec.unity.pirates.island.Settings settings = IslandWindowsManager.Instance.ShowSettingsWindow() as melritec.unity.pirates.island.Settings;
		settings.Show();
	}

	private void OnReport(object sender)
	{
		IslandReportManager report = IslandWindowsManager.Instance.ShowReportWindow() as IslandReportManager;
		report.Show();
	}

	private void OnScore(object sender)
	{
		IslandWindowsManager.Instance.ShowScoreWindow();
	}

	private void OnAchievements(object sender)
	{
		IslandAchievementsScreen achievements = IslandWindowsManager.Instance.ShowAchivementWindow() as IslandAchievementsScreen;
		achievements.Show();
	}

	/// <summary>
	/// Opens the inventory window. The coroutine runs only when a one-shot callback is waiting.
	/// </summary>
	private void OnInventory(object sender)
	{
		CreatePlayerInventory();
		if (OnInventoryShowed != null)
		{
			StartCoroutine(WaitIntentoryItem());
		}
	}

	/// <summary>
	/// Buttons and island input stay disabled for the whole login. Both the success and cancel
	/// callbacks restore them the same way.
	/// </summary>
	private void FacebookHandler(object sender)
	{
		DisableInputForButtons = true;
		IslandManager.Instance.DisableInput = true;
		FacebookUtils.Login(SocialLoginReceivedHandler, SocialLoginCancelHandler);
	}

	private void SocialLoginReceivedHandler()
	{
		DisableInputForButtons = false;
		IslandManager.Instance.DisableInput = false;
	}

	private void SocialLoginCancelHandler()
	{
		DisableInputForButtons = false;
		IslandManager.Instance.DisableInput = false;
	}

	/// <summary>
	/// Re-reads the resources with animation, then restores the buttons and island input.
	/// </summary>
	public void RumAnimationEndHandler()
	{
		UpdateUIResources();
		DisableInputAndUIButtons = false;
	}

	private void DisableUIButtonHandler(object sender)
	{
		cam.gameObject.SetActive(false);
	}

	/// <summary>
	/// There is a single yield, so at most one frame passes before the callback runs, whether or
	/// not the inventory instance has appeared by then.
	/// </summary>
	private IEnumerator WaitIntentoryItem()
	{
		if (UIPlayerInventory.Instance == null)
		{
			yield return null;
		}
		OnInventoryShowed();
		OnInventoryShowed = null;
	}

	private void OnStarterPackButtonHandler(object sender)
	{
		Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TreasueShopStarterPack));
		ShowTreasure();
	}

	/// <summary>
	/// Anchors the server clock, then starts every countdown that depends on it, so these timers
	/// stay unstarted until the reply arrives.
	/// </summary>
	private void ServerTimeReceivedHandler(SFSObject data)
	{
		m_StartGameServerTime = data.GetLong("timeMillis");
		// The truncation to whole seconds matches the cast in StartGameServerTime.
		m_ServerTimeLocal = (int)Time.time;
		m_StartGameLocalTotalMiliseconds = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;

		GuildTournamentTimer.Instance.StartGuildTimer(TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.TopGuilds, StartGameServerTime));
		GuildTournamentTimer.Instance.StartPvPTimer(TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.PvP, StartGameServerTime), OnPvPTimerStep, OnPvPTimerElapsed);

        // If the guild bonuses have not arrived yet, the timers are set up later from the
        // OnAciveBonusesReceived event, using the device clock at that later moment.
        if (GuildBonusesData.ActiveBonusesReceived)
		{
            GuildBonusesData.SetActiveBonusTimers(StartGameServerTime, m_StartGameLocalTotalMiliseconds);
        }
		else
		{
			GuildBonusesData.OnAciveBonusesReceived += SetActiveBonusTimers;
		}

		// Skipped for players who have paid. The button's click callback is added only here, when
		// time remains.
		if (Instance != null && !GameSettings.Instance.Player.PlayerCharacter.IsPayment)
		{
			long endTime = (StartGameServerTime - GameSettings.Instance.Player.PlayerCharacter.CreateAccountDate) / 1000;

			// Example: AvailableSeconds 86,400 and an account age (endTime) of 3,600 seconds give
			// leftTime 82,800.
			int leftTime = (int)(CrystallPacksData.GetCrystallPackData(CrystallPacksData.CrystalPackTypes.Android_Pack_Starter).AvailableSeconds - endTime);
			if (leftTime > 0)
			{
				StarterPackButton.AddCallback(OnStarterPackButtonHandler);
				StartStarterPackTimer(leftTime);
				// The button appears now only if nothing is disabled and the tutorial is done.
				// Otherwise a later disable setter set to false reveals it through
				// IsStarterPackAvailable.
				if (!DisableUIButtons && !DisableInputAndAllUI && !DisableInputForButtons && GameSettings.Instance.Player.PlayerCharacter.IsTutorialPassed)
				{
					StarterPackButton.gameObject.SetActive(true);
				}
			}
		}

	}

	private void SetActiveBonusTimers()
	{
		long totalMilliseconds = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
		GuildBonusesData.SetActiveBonusTimers(StartGameServerTime, totalMilliseconds);
	}

	/// <summary>
	/// Pushed by the server. The id is cast directly to the tournament enum, and the finish date is
	/// stored whatever the type. Only TopGuilds and PvP also update the panel, restart the timer
	/// and show a message.
	/// </summary>
	private void StartTournamentHandler(SFSObject data)
	{
		int bonusId = data.GetInt("id");
		long finishDate = data.GetLong("finishDate");
		TournamentData.TournamentTypes bonusType = (TournamentData.TournamentTypes)bonusId;
		TournamentData.SetTournamrntFinishDate(bonusType, finishDate);

		if (Instance != null)
		{
			switch (bonusType)
			{
				case TournamentData.TournamentTypes.TopGuilds:
					// The panel is visible only if no disable flag is set and the tutorial is
					// passed.
					TournamentParent.gameObject.SetActive(!DisableUIButtons && !DisableInputAndAllUI && !DisableInputForButtons && GameSettings.Instance.Player.PlayerCharacter.IsTutorialPassed);
					GuildTournamentTimer.Instance.StartGuildTimer(TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.TopGuilds, StartGameServerTime));
					if (IslandWindowsManager.Instance != null)
					{
						IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildTournamentStart);
					}
					break;
				case TournamentData.TournamentTypes.PvP:
					PvPTournamentParent.gameObject.SetActive(!DisableUIButtons && !DisableInputAndAllUI && !DisableInputForButtons && GameSettings.Instance.Player.PlayerCharacter.IsTutorialPassed);
					GuildTournamentTimer.Instance.StartPvPTimer(TournamentData.GetTournamentLeftTime(TournamentData.TournamentTypes.PvP, StartGameServerTime), OnPvPTimerStep, OnPvPTimerElapsed);
					// The PvP start message appears only for players in a guild.
					if (IslandWindowsManager.Instance != null && GameSettings.Instance.Player.IsInGuild)
					{
						IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.PVPTournamentStart);
					}
					break;
				default:
					break;
			}
		}
	}

    /// <summary>
    /// Updates the PvP panel label from the timer's remaining time on each tick.
    /// </summary>
    private void OnPvPTimerStep(Timer sender)
	{
		PvPTournamentLabel.text = Utils.TimeToStringDays(sender.CurTime);
	}

	/// <summary>
	/// Hides the PvP panel when its countdown ends.
	/// </summary>
	private void OnPvPTimerElapsed(Timer sender)
	{
		PvPTournamentParent.SetActive(false);
	}

	/// <summary>
	/// Writes the label immediately so it is correct before the first tick. Handlers are attached
	/// after StartCountdown.
	/// </summary>
	public void StartStarterPackTimer(int leftTime)
	{
		StarterPackLabel.text = Utils.TimeToStringHoursMinutes(leftTime);

		m_StarterPackTimer = gameObject.AddComponent<Timer>();
		m_StarterPackTimer.Init(leftTime);
		m_StarterPackTimer.StartCountdown();
		m_StarterPackTimer.OnStep += StarterPack_Timer_OnStep;
		m_StarterPackTimer.OnTotalTimeElapsed += StarterPack_Timer_OnTotalTimeElapsed;
    }

	/// <summary>
	/// The label uses hours and minutes, while the shield and PvP labels use the days format.
	/// </summary>
	private void StarterPack_Timer_OnStep(Timer sender)
	{
		StarterPackLabel.text = Utils.TimeToStringHoursMinutes(sender.CurTime);

		if (OnStarterPackTimerStep != null)
		{
			OnStarterPackTimerStep(sender.CurTime);
		}
	}

	private void StarterPack_Timer_OnTotalTimeElapsed(Timer sender)
	{
		// Zeroing AvailableSeconds makes IsStarterPackAvailable false for any non-negative account
		// age, so later disable setters keep the button hidden.
		CrystallPacksData.GetCrystallPackData(CrystallPacksData.CrystalPackTypes.Android_Pack_Starter).AvailableSeconds = 0;
		StarterPackButton.gameObject.SetActive(false);

		if (OnStarterPackTimerElapsed != null)
		{
			OnStarterPackTimerElapsed();
		}
	}

	/// <summary>
	/// Shows the inventory window and returns it for callers that need the instance. OnInventory
	/// calls it without using the return value.
	/// </summary>
	public UIPlayerInventory CreatePlayerInventory()
	{
		UIPlayerInventory playerInventory = IslandWindowsManager.Instance.ShowInventoryWindow() as UIPlayerInventory;
		playerInventory.Show();
		return playerInventory;
	}

}
}
