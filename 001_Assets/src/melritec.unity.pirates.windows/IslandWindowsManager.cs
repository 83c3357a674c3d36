using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.ui.island.playerCharacter;
using melritec.unity.pirates.ui.island.playerInventory;
using melritec.unity.pirates.ui.island.shipShop;
using melritec.unity.pirates.ui.island.shipUpgrade;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates.windows
{
    public class IslandWindowsManager : WindowsManager
    {
        public static new IslandWindowsManager Instance = null;

        public SellCountWindow SellCountWindowPrefab;
        public IslandConfirm ConfirmScreenPrefab;
        public IslandConfirm ConfirmScreenOverlayPrefab;
        public TutorialInformation InfoTutorialPrefabLeft;
        public TutorialInformation InfoTutorialPrefabRight;
        public UILabel MessageResourceCollectAmount;

        public IslandReportManager ReportWindowPrefab;
        public IslandOpponentSearch OpponentSearchInformationWindowPrefab;
        public IslandBonusContribute GuildBonusContributeWindowPrefab;
        public IslandScoreManager ScoreWindowPrefab;
        public UIShipUpgrade ShipUpgradeWindowPrefab;
        public DailyLoginTabsManager QuestsWindowPrefab;
        public UILoginRewardWindow LoginRewardWindowPrefab;
        public IslandGuildCreateFindManager GuildCreateAndFindWindowPrefab;
        public BuildingInfo BuildingInfoWindowPrefab;
        public IslandUnitRepair RepairQueueInformationWindowPrefab;
        public IslandGuildTournament GuildTournamentInformationWindowPrefab;
        public IslandSendUnitManager SendUnitWindowPrefab;
        public UIPlayerChatacter PlayerCharacterWindowPrefab;
        public BuildingUpgradeBonusGuild GuildBonusBuildingUpgradeWindowPrefab;
        public UICharacterActiveSkillsInfo ActiveSkillsInfoWindowPrefab;
        public UIShipShop ShipShopWindowPrefab;
        public WindowApproveRewardedVideo ApproveRewardedVideoWindowPrefab;
        public NewsInformation NewsInfoWindowPrefab;
        public BuildingUpgrade BuildingUpgradeWindowPrefab;
        public SelectPvPType SelectPvPTypeWindowPrefab;
        public SelectMission SelectMissionWindowPrefab;
        public UIRenameHeroAndSelectCharacter RenameHeroCharacterSelectWindowPrefab;
        public UIPlayerInventory InventoryWindowPrefab;
        public IslandAchievementsScreen AchivementWindowPrefab;
        public island.Settings SettingsWindowPrefab;
        public IslandLaboratory LaboratoryWindowPrefab;
        public PlayerGuildInfoManager PlayerGuildInfoWindowPrefab;
        public IslandGuild GuildWindowPrefab;
        public SelectBattleType SelectBattleTypeWindowPrefab;
        public IslandShopManager ShopWindowPrefab;
        public GuildIconCostumizeManager GuildIconCostumizeWindowPrefab;
        public InformationWindowRename RenameWindowPrefab;
        public IslandRequestReinforcement RequestReinforcementWindowPrefab;

        private bool m_DisableUIWhenWindowOpen = true;
        private bool m_EnableUIWhenAllWindowsClose = true;

        public bool DisableUIWhenWindowOpen
        {
            get { return m_DisableUIWhenWindowOpen; }
            set { m_DisableUIWhenWindowOpen = value; }
        }

        public bool EnableUIWhenAllWindowsClose
        {
            get { return m_EnableUIWhenAllWindowsClose; }
            set { m_EnableUIWhenAllWindowsClose = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public override void AddWindowToControl(BaseWindow window)
        {
            base.AddWindowToControl(window);
            if (m_DisableUIWhenWindowOpen)
            {
                SetIslandUIDisabled(true);
            }
        }

        protected override void RemoveWindowFromControl(BaseWindow window)
        {
            base.RemoveWindowFromControl(window);
            if (m_EnableUIWhenAllWindowsClose && m_ShowedWindows.Count == 0)
            {
                SetIslandUIDisabled(false);
            }
        }

        private void SetIslandUIDisabled(bool disabled)
        {
            if (IslandUIManager.Instance != null && IslandManager.Instance != null)
            {
                IslandUIManager.Instance.DisableInputAndUIButtons = disabled;
            }
        }

        #region Information windows

        public InformationWindowOkClose ShowRepairStructureWindow(string title, string text, string cost, ResourceTypes currency,
                                            UIButtonClick.MouseUpClickHeadler okPressHandler, UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            return ShowCurrencyWindow(title, text, cost, currency, okPressHandler, closePressHandler);
        }

        public BaseWindow ShowSellWindow(string title, string text, string buttonSellText,
                                            UIButtonClick.MouseUpClickHeadler sellPressHandler, UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            return ShowInfoWindowWithOkClose(title, text, buttonSellText, sellPressHandler, closePressHandler);
        }

        public SellCountWindow ShowSellCountWindow(string title, string text, string buttonSellText, string countTitleText,
                                            UIButtonClick.MouseUpClickHeadler leftPressHandler, UIButtonClick.MouseUpClickHeadler rightPressHandler,
                                            UIButtonClick.MouseUpClickHeadler sellPressHandler, UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            var wnd = CreateWindow(SellCountWindowPrefab.gameObject) as SellCountWindow;
            wnd.Show(title, text, buttonSellText, countTitleText, leftPressHandler, rightPressHandler, sellPressHandler, closePressHandler);
            return wnd;
        }

        public TutorialInformation ShowTutorialInformationWindow(RelativeDirections screenAnchor, string text, UIButtonClick.MouseDownClickHeadler closeHandler)
        {
            var wnd = CreateWindow((screenAnchor == RelativeDirections.Left ? InfoTutorialPrefabLeft : InfoTutorialPrefabRight).gameObject) as TutorialInformation;
            wnd.Show(text, closeHandler);
            return wnd;
        }

        public BaseWindow ShowConfirmScreen()
        {
            return CreateDropDownWindow(ConfirmScreenPrefab.gameObject);
        }

        public BaseWindow ShowConfirmScreenOverlay()
        {
            return CreateDropDownWindow(ConfirmScreenOverlayPrefab.gameObject);
        }

        public BaseWindow ShowConfirmScreen(string title, string text, string cost, ResourceTypes currency,
                                            UIButtonClick.MouseUpClickHeadler okPressHandler, UIButtonClick.MouseUpClickHeadler closePressHandler)
        {
            IslandConfirm wnd = ShowConfirmScreen() as IslandConfirm;
            wnd.Title.text = title;
            wnd.Description.text = text;
            wnd.Cost.text = cost;
            wnd.Icon.spriteName = Utils.GetResourceSpriteName(currency);
            wnd.OK.AddCallback(okPressHandler);
            wnd.Close.AddCallback(closePressHandler);
            wnd.Show();
            return wnd;
        }

        #endregion

        #region Screens

        public BaseWindow ShowReportWindow() { return ShowScreen(ReportWindowPrefab); }

        public BaseWindow ShowOpponentSearchInformationWindow() { return ShowScreen(OpponentSearchInformationWindowPrefab); }

        public BaseWindow ShowGuildBonusContributeWindow() { return ShowScreen(GuildBonusContributeWindowPrefab); }

        public BaseWindow ShowScoreWindow() { return ShowScreen(ScoreWindowPrefab); }

        public BaseWindow ShowShipUpgradeWindow() { return ShowScreen(ShipUpgradeWindowPrefab); }

        public BaseWindow ShowQuestsWindow() { return ShowScreen(QuestsWindowPrefab); }

        public BaseWindow ShowLoginRewardWindow() { return ShowScreen(LoginRewardWindowPrefab); }

        public BaseWindow ShowGuildCreateAndFindWindow() { return ShowScreen(GuildCreateAndFindWindowPrefab); }

        public BaseWindow ShowBuildingInfoWindow(GameObject parent) { return CreateDropDownWindow(BuildingInfoWindowPrefab.gameObject, parent); }

        public BaseWindow ShowRepairQueueInformationWindow() { return ShowScreen(RepairQueueInformationWindowPrefab); }

        public BaseWindow ShowGuildTournamentInformationWindow() { return ShowScreen(GuildTournamentInformationWindowPrefab); }

        public BaseWindow ShowSendUnitWindow() { return ShowScreen(SendUnitWindowPrefab); }

        public BaseWindow ShowPlayerCharacterWindow() { return ShowScreen(PlayerCharacterWindowPrefab); }

        public BaseWindow ShowGuildBonusBuildingUpgradeWindow() { return ShowScreen(GuildBonusBuildingUpgradeWindowPrefab); }

        public BaseWindow ShowActiveSkillsInfoWindow() { return ShowScreen(ActiveSkillsInfoWindowPrefab); }

        public BaseWindow ShowShipShopWindow() { return ShowScreen(ShipShopWindowPrefab); }

        public BaseWindow ShowApproveRewardedVideoWindow() { return ShowScreen(ApproveRewardedVideoWindowPrefab); }

        public BaseWindow ShowNewsInfoWindow() { return ShowScreen(NewsInfoWindowPrefab); }

        public BaseWindow ShowBuildingUpgradeWindow() { return ShowScreen(BuildingUpgradeWindowPrefab); }

        public BaseWindow ShowSelectPvPTypeWindow() { return ShowScreen(SelectPvPTypeWindowPrefab); }

        public BaseWindow ShowSelectMissionWindow() { return ShowScreen(SelectMissionWindowPrefab); }

        public BaseWindow ShowRenameHeroCharacterSelectWindow() { return ShowScreen(RenameHeroCharacterSelectWindowPrefab); }

        public BaseWindow ShowInventoryWindow() { return ShowScreen(InventoryWindowPrefab); }

        public BaseWindow ShowAchivementWindow() { return ShowScreen(AchivementWindowPrefab); }

        public BaseWindow ShowSettingsWindow() { return ShowScreen(SettingsWindowPrefab); }

        public BaseWindow ShowLaboratoryWindow() { return ShowScreen(LaboratoryWindowPrefab); }

        public BaseWindow ShowPlayerGuildInfoWindow() { return ShowScreen(PlayerGuildInfoWindowPrefab); }

        public BaseWindow ShowGuildWindow() { return ShowScreen(GuildWindowPrefab); }

        public BaseWindow ShowSelectBattleTypeWindow() { return ShowScreen(SelectBattleTypeWindowPrefab); }

        public BaseWindow ShowShopWindow() { return ShowScreen(ShopWindowPrefab); }

        public BaseWindow ShowGuildIconCostumizeWindow() { return ShowScreen(GuildIconCostumizeWindowPrefab); }

        public BaseWindow ShowRenameWindow() { return ShowScreen(RenameWindowPrefab); }

        public BaseWindow ShowRequestReinforcementWindow() { return ShowScreen(RequestReinforcementWindowPrefab); }

        #endregion
    }
}
