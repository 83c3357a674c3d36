using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables.structures;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.island
{
    public class Tavern : IslandBuilding
    {
        public static Tavern Instance;

        private static TavernUpgradesData[] m_TavernUpgradesData;
        private GuildIconController m_GuildIcon;

        public bool NextGradeIsAvaliable
        {
            get { return CurLevel < m_TavernUpgradesData.Length; }
        }

        public TavernUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetTavernUpgradeData(CurLevel + 1);
                }

                return null;
            }
        }

        public static void SetTavernUpgradesData(ISFSArray data)
        {
            m_TavernUpgradesData = new TavernUpgradesData[data.Count];
            int index = 0;
            foreach (SFSObject param in data)
            {
                m_TavernUpgradesData[index] = new TavernUpgradesData(param, index + 1);
                index++;
            }
        }

        public static TavernUpgradesData GetTavernUpgradeData(int level)
        {
            return m_TavernUpgradesData[level - 1];
        }

        // The guild works once the tavern is built (also while it is upgrading).
        public bool IsAvailable()
        {
            return !BuildingIsConstructing || BuildingIsUpgrading;
        }

        #region Guild
        public void EnterGuild(ScoreDataGuild guild, ScoreDataGuild.PlayerTypes playerType)
        {
            GameSettings.Instance.Player.PlayerGuild = new ScoreDataGuild(guild);
            GameSettings.Instance.Player.PlayerGuild.PlayerType = playerType;
            BuildGuildIcon();
            ChatManager.Instance.SendSystemMessageEnterGuild();
        }

        public void LeaveGuild()
        {
            GameSettings.Instance.Player.RequestLeaveGuild(LeaveGuildReceived);
        }

        public void ClearGuildData()
        {
            GameSettings.Instance.Player.PlayerGuild = null;
            if (m_GuildIcon != null)
            {
                Destroy(m_GuildIcon.gameObject);
                m_GuildIcon = null;
            }
        }

        public void ShowEnterGuildWindow()
        {
            IslandUIManager.Instance.ShowGuild();
        }

        public void BuildGuildIcon()
        {
            if (m_GuildIcon == null)
            {
                m_GuildIcon = PrefabsLibrary.Instance.CreateIslandGuildIcon(gameObject);
                m_GuildIcon.transform.localPosition = new Vector3(0f, DeltaPosition, 0f);
            }

            m_GuildIcon.BuildIcon(GameSettings.Instance.Player.PlayerGuild.IconData);
        }

        private void LeaveGuildReceived(SFSObject data)
        {
            if (data.ContainsKey("success"))
            {
                ChatManager.Instance.SendSystemMessageLeaveGuild(GameSettings.Instance.Player.PlayerCharacter.ID, GameSettings.Instance.Player.PlayerCharacter.characterName);
                ScoreDataGuild.CheckReturnedUnits(data);
                ClearGuildData();
            }
        }
        #endregion

        #region Overrides
        public override void OnAwake()
        {
            Instance = this;
            base.OnAwake();
            TavernUpgradesData currentUpgrade = GetTavernUpgradeData(CurLevel);
            m_BuildCost = currentUpgrade.BuildCost;
            m_BuildTime = currentUpgrade.BuildTime;
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
            }
            NextGrade = NextGradeIsAvaliable;
            m_ResourceType = currentUpgrade.BuildResourceType;

            if (GameSettings.Instance.Player.IsInGuild)
            {
                BuildGuildIcon();
            }
        }

        protected override void CreateMainMenu()
        {
            if (m_menuList.Count > 0)
            {
                return;
            }
            base.CreateMainMenu();

            if (BuildingIsConstructing || m_buildingIsUpgrading)
            {
                SetMainMenuPosition();
                return;
            }

            if (GameSettings.Instance.Player.IsInGuild)
            {
                AddMainMenuItem(sender => ((DropDownWindow)IslandWindowsManager.Instance.ShowRequestReinforcementWindow()).Show(), MenuIconTypes.GuildReinforcementRequest);
                AddMainMenuItem(sender => IslandUIManager.Instance.ShowGuildInfo(), MenuIconTypes.GuildInfo);
            }
            else
            {
                AddMainMenuItem(sender => ShowEnterGuildWindow(), MenuIconTypes.GuildInfo);
            }

            SetMainMenuPosition();
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            BuildingUpgrade info = base.ShowUpgradeInfo(sender);
            info.ShowBuildingUpgrade(this);
            return info;
        }
        #endregion
    }
}
