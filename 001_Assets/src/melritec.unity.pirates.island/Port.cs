/*
 * Manages the island's pirate port, whose per-level stats come from a static table that
 * SetPiratePortUpgradesData fills from a server array before any instance reads it. On awake the
 * current level's entry is cached, and its cost, time and resource type are copied into the base
 * building fields. The next level's cost and time are copied too when a next level exists.
 * Finishing a build or upgrade reports the new level to analytics once a shipyard exists and hands
 * the builder back. It may also show tips and a notice about more attack units. The info panels
 * read health and storage caps from the cached entry.
 */
using melritec.unity.analytics;
using MelriTec.Unity.Pirates.ServerEntities.UserEntities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using melritec.unity.pirates.ui.island;
using comet.client.SFSExtensions.sfs2x;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.playerData.tables.structures;
using melritec.unity.pirates.playerData.tables;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.island
{
    public class Port : IslandBuilding
    {
        /// <summary>
        /// Set to the most recently awakened port by both OnAwake and OnAwakeOnShowIsland, so other
        /// code reaches it without a lookup.
        /// </summary>
        public static Port Instance;

        public int IslandPiratesCountAvailable;
        /// <summary>
        /// Shared by every port; the index is level minus one, so with five entries levels 1 to 5
        /// are valid.
        /// </summary>
        static PiratePortUpgradesData[] m_PiratePortUpgradesData;
        PiratePortUpgradesData m_CurrentUpgrade;

        public int UpgradesLength { get { return m_PiratePortUpgradesData.Length; } }

        /// <summary>
        /// With five entries, levels 1 to 4 report true and level 5 reports false, which makes
        /// NextUpgrade return null.
        /// </summary>
        public bool NextGradeIsAvaliable { get { return CurLevel < m_PiratePortUpgradesData.Length; } }

        public PiratePortUpgradesData CurrentUpgrade { get { return m_CurrentUpgrade; } }

        /// <summary>
        /// The highest level equals the table length, so this is the last entry.
        /// </summary>
        public PiratePortUpgradesData MaxUpgrade { get { return GetPiratePorthUpgradeData(m_PiratePortUpgradesData.Length); } }
        public PiratePortUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetPiratePorthUpgradeData(CurLevel + 1);
                }
                else
                {
                    return null;
                }
            }
        }

        public static void SetPiratePortUpgradesData(ISFSArray data)
        {
            // Replaces the whole table, sized to the number of entries in the server data.
            m_PiratePortUpgradesData = new PiratePortUpgradesData[data.Count];

            int i = 0;
            foreach (SFSObject it in data)
            {
                // The index is evaluated before the constructor argument, so i is already
                // incremented when passed: the first entry gets 1 and the second gets 2, matching
                // the 1-based level that GetPiratePorthUpgradeData expects.
                m_PiratePortUpgradesData[i++] = new PiratePortUpgradesData(it, i);
            }
        }

        public static PiratePortUpgradesData GetPiratePorthUpgradeData(int level)
        {
            return m_PiratePortUpgradesData[level - 1];
        }

        public override void OnAwake()
        {
            Instance = this;

            base.OnAwake();

            // Cached because CurrentUpgrade, ShowUpgradeInfo and GetInfoParams read it without
            // looking the level up again.
            m_CurrentUpgrade = GetPiratePorthUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            // At the top level there is no next entry, so the upgrade cost and time keep whatever
            // values they already had.
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
            }
            m_BuildTime = m_CurrentUpgrade.BuildTime;
            m_NextGrade = NextGradeIsAvaliable;
            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
        }

        public override void OnAwakeOnShowIsland()
        {
            Instance = this;

            base.OnAwakeOnShowIsland();

            m_CurrentUpgrade = GetPiratePorthUpgradeData(CurLevel);
        }

        protected override void CreateMainMenu()
        {
            // Items are only added once; calling again with items present would add a second
            // choose-unit entry.
            if (m_menuList.Count > 0)
                return;

            base.CreateMainMenu();

            AddMainMenuItem(ShowChooseUnitScreen, MenuIconTypes.ChooseUnitScreen);

            SetMainMenuPosition();
        }

        public override void OnApplyBuildingComplete()
        {
            base.OnApplyBuildingComplete();

            // Analytics runs in a coroutine because the event carries the shipyard's level, which
            // may not exist yet.
            StartCoroutine(LazyAnalytics());

            FinishConstructing();

            // Level-1 is passed as a level, so this compares with the previous level's entry and
            // shows the notice only when the attack unit count went up.
            if(CurrentUpgrade.AttackUnitsCount > GetPiratePorthUpgradeData(CurrentUpgrade.Level-1).AttackUnitsCount)
                IslandWindowsManager.Instance.ShowTutorialInformationWindow(RelativeDirections.Left, LocalizationManager.GetText("AttackUnitsIncreasedText"), CloseTipWndHandler);

            if (IslandPiratesManager.Instance != null)
                IslandPiratesManager.Instance.GeneratePirate();

            IslandUIManager.Instance.ShowCanUpgradeState();

            if (TipManager.Instance.CanShowGuildToolTip())
                TipManager.Instance.ShowGuildToolTip();

            if (TipManager.Instance.CanShowDockToolTip())
                TipManager.Instance.ShowDockToolTip();
        }

        public override void OnUpgradeFinished()
        {
            base.OnUpgradeFinished();

            StartCoroutine(LazyAnalytics());
        }

        IEnumerator LazyAnalytics()
        {
            // Polls once per frame until a Shipyard instance exists; without one the coroutine
            // keeps waiting and nothing is tracked.
            while(Shipyard.Instance == null)
                yield return null;

            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.NewPortLvl), CurLevel.ToString(), GameSettings.Instance.Player.PlayerCharacter.level.ToString(), Shipyard.Instance.CurLevel.ToString());
        }

        protected override void StartConstructing()
        {
            // With no builder yet, StartWaitForBuilders polls each frame and then calls back into
            // this method, which then takes this branch.
            if (Builder.Instance != null)
            {
                Builder.Instance.BuilderStateSendToBuild(this);
                return;
            }

            StartCoroutine(StartWaitForBuilders());
        }

        protected override void FinishConstructing()
        {
            Builder.Instance.BuilderStateFinishBuilding(this);
        }

        IEnumerator StartWaitForBuilders()
        {
            while (Builder.Instance == null)
            {
                yield return null;
            }

            StartConstructing();
        }

        void CloseTipWndHandler(object sender)
        {
            IslandWindowsManager.Instance.HideAllWindows();
        }

        void ShowChooseUnitScreen(object sender)
        {
            UnselectBuilding();
            if (ChatManager.Instance != null)
                ChatManager.Instance.HideWhenShowDropDownWindow();
            IslandWindowsManager.Instance.AddWindowToControl(IslandUIManager.Instance.DefenceUnitsSelection);

            IslandUIManager.Instance.DefenceUnitsSelection.gameObject.SetActive(true);
        }

        protected override void PlaySelectSound()
        {
            AudioManager.Instance.Play(AudioManager.Instance.BuildingPortSelectSound);
        }

        public override GameObject ShowDebris()
        {
            int id = 0;

            // Maps level to a debris variant: 1–2 → 0, 3 → 1, 4–6 → 2, 7–8 → 3, 9 → 4, 10–14 → 5.
            // Any other level keeps 0, so level 5 gives variant 2.
            switch (CurLevel)
            {
                case 1:
                case 2:
                    id = 0;
                    break;
                case 3:
                    id = 1;
                    break;
                case 4:
                case 5:
                case 6:
                    id = 2;
                    break;
                case 7:
                case 8:
                    id = 3;
                    break;
                case 9:
                    id = 4;
                    break;
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                    id = 5;
                    break;
                default:
                    break;
            }

            // Spawned at the building's x and z with a fixed height of 0.02.
            return GameObject.Instantiate(PrefabsLibrary.Instance.GetBuidlingDebris(0, id, CurBuildingType), new Vector3(transform.position.x, 0.02f, transform.position.z), Quaternion.identity);
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            BuildingUpgrade buildingUpgrade = base.ShowUpgradeInfo(sender);
            buildingUpgrade.ShowBuildingUpgrade(this, new[] { BuildingParamTypes.HP },
                                                               new[] { CurrentUpgrade.Health },
                                                               new[] { NextUpgrade.Health },
                                                               new[] { MaxUpgrade.Health }
                                                               );

            return buildingUpgrade;
        }

        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            // Shown amounts are the player's holdings capped at this level's storage bonus: with a
            // gold bonus of 500, 700 gold shows 500 and 300 gold shows 300.
            int goldStorage = GameSettings.Instance.Player.PlayerResources.Gold > CurrentUpgrade.GoldStorageAddAmount ? CurrentUpgrade.GoldStorageAddAmount : GameSettings.Instance.Player.PlayerResources.Gold;
            int rumStorage = GameSettings.Instance.Player.PlayerResources.Rum > CurrentUpgrade.RomeStorageAddAmount ? CurrentUpgrade.RomeStorageAddAmount : GameSettings.Instance.Player.PlayerResources.Rum;

            // The second array holds current values and the third holds maximums, with health
            // repeated as its own maximum.
            BuildingInfo.InfoParams infoParams = new BuildingInfo.InfoParams(   new[] { BuildingParamTypes.HP, BuildingParamTypes.GoldStorage, BuildingParamTypes.RumStorage },
                                                                                new[] { CurrentUpgrade.Health, goldStorage, rumStorage },
                                                                                new[] { CurrentUpgrade.Health, CurrentUpgrade.GoldStorageAddAmount, CurrentUpgrade.RomeStorageAddAmount }
                                                                               );
            return infoParams;
        }

        protected override BuildingInfo.InfoParams GetInfoParamsOnShowIsland(BuildingInfo info)
        {
            BuildingInfo.InfoParams infoParams = base.GetInfoParamsOnShowIsland(info);

            // Copies the base values and appends two entries of 0 at the end.
            List<int> newInfo = new List<int>(infoParams.Info);
            newInfo.AddRange(new int[2]);
            infoParams.Info = newInfo.ToArray();

            return infoParams;
        }
    }

}
