/*
 * Represents the hero's home building on the island, with its per-level settings kept in a static
 * table shared by every instance. SetHeroHomeUpgradesData must run before OnAwake, which reads the
 * entry for the current level and the next one to fill the base class's build and upgrade fields.
 * The latest awakened instance is published through Instance. Its menu item opens the player
 * character window and can fire a one-shot callback once that window exists. Construction and
 * moving are handed to the shared Builder.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using Sfs2X.Entities.Data;
using MelriTec.Utils;
using System.Collections.Generic;
using melritec.unity.pirates.playerData.tables.structures;
using melritec.unity.pirates.playerData.tables.port;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.resourceShow;
using System.Collections;
using melritec.unity.pirates.ui.island.playerCharacter;
using System;

namespace melritec.unity.pirates.island
{
    public class HeroHome : IslandBuilding
    {
        /// <summary>
        /// Reassigned on every OnAwake, so it holds the most recently awakened home.
        /// </summary>
        public static HeroHome Instance;
        /// <summary>
        /// One-shot callback run by WaitPlayerCharacter once the character window exists, then
        /// cleared.
        /// </summary>
        public Action OnPlayerCharacterShow;
        /// <summary>
        /// Shared by all homes; entry i holds level i + 1.
        /// </summary>
        static HeroHomeUpgradesData[] m_HeroHomeUpgradesData = null;
        HeroHomeUpgradesData m_CurrentUpgrade;

        public HeroHome()
        {

        }

        /// <summary>
        /// True while a higher level remains; with 5 entries, level 4 gives true and level 5 gives
        /// false.
        /// </summary>
        public bool NextGradeIsAvaliable { get { return CurLevel < m_HeroHomeUpgradesData.Length; } }

        public HeroHomeUpgradesData CurrentUpgrade { get { return m_CurrentUpgrade; } }
        /// <summary>
        /// The last table entry, since level Length maps to index Length - 1.
        /// </summary>
        public HeroHomeUpgradesData MaxUpgrade { get { return GetHeroHomeUpgradeData(m_HeroHomeUpgradesData.Length); } }
        public HeroHomeUpgradesData NextUpgrade { get { if (NextGradeIsAvaliable) return GetHeroHomeUpgradeData(CurLevel + 1); else return null; } }

        #region HeroHomeBase

        #region Static

        /// <summary>
        /// Replaces the whole table; each entry gets its 1-based level, so the third object becomes
        /// level 3.
        /// </summary>
        public static void SetHeroHomeUpgradesData(ISFSArray data)
        {
            m_HeroHomeUpgradesData = new HeroHomeUpgradesData[data.Count];
            int upgradeIndex = 0;
            foreach (SFSObject levelHH in data)
            {
                m_HeroHomeUpgradesData[upgradeIndex] = new HeroHomeUpgradesData(levelHH, upgradeIndex + 1);
                upgradeIndex++;
            }
        }

        public static HeroHomeUpgradesData GetHeroHomeUpgradeData(int level)
        {
            // Levels are 1-based; valid input is 1 through the table length.
            return m_HeroHomeUpgradesData[level - 1];
        }

        #endregion

        public override void OnAwake()
        {
            Instance = this;
            // The base runs before the table lookup, so CurLevel is read only after it.
            base.OnAwake();
            m_CurrentUpgrade = GetHeroHomeUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;

            // At max level there is no next entry, so the upgrade fields keep their previous
            // values.
            if (NextUpgrade != null)
            {

                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
            }

            m_NextGrade = NextGradeIsAvaliable;
            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
        }

        public override void OnAwakeOnShowIsland()
        {
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetHeroHomeUpgradeData(CurLevel);
            
        }

        /// <summary>
        /// The menu is built once; later calls return while items exist.
        /// </summary>
        protected override void CreateMainMenu()
        {
            if (m_menuList.Count > 0) return;
            base.CreateMainMenu();

            // While building or upgrading, the menu is only positioned and the hero item is left
            // out.
            if (BuildingIsConstructing || m_buildingIsUpgrading) { SetMainMenuPosition(); return; }
            AddMainMenuItem(ShowHeroMenu, MenuIconTypes.HeroMenu);


            SetMainMenuPosition();
        }

        public override void OnApplyBuildingComplete()
        {
            base.OnApplyBuildingComplete();
            FinishConstructing();
        }

        protected override void StartConstructing()
        {
            Builder.Instance.BuilderStateSendToBuild(this);
        }

        protected override void FinishConstructing()
        {
            Builder.Instance.BuilderStateFinishBuilding(this);
        }

        public override void StartMoving()
        {
            Builder.Instance.BuilderStatePauseBuilding(this, true);
        }

        protected override void FinishMoving()
        {
            Builder.Instance.BuilderStatePauseBuilding(this, false);
        }

        public override void UpgradeBuilding()
        {
            base.UpgradeBuilding();
        }

        public void ShowCharacterWindow()
        {

            UIPlayerChatacter wnd = IslandWindowsManager.Instance.ShowPlayerCharacterWindow() as UIPlayerChatacter;
            wnd.Show();
            IslandUIManager.Instance.DisableInputAndAllUI = true;
            // The coroutine starts only when a callback is waiting.
            if (OnPlayerCharacterShow != null)
                StartCoroutine(WaitPlayerCharacter());
        }

        /// <summary>
        /// Polls once per frame until the window instance appears, then runs and drops the callback
        /// so it fires only once.
        /// </summary>
        IEnumerator WaitPlayerCharacter()
        {
            while (UIPlayerChatacter.Instance == null)
                yield return null;

            OnPlayerCharacterShow();
            OnPlayerCharacterShow = null;
        }
        protected override void DestroyBuilding(IslandBuilding obj)
        {      
            base.DestroyBuilding(obj);
        }

        #region Event handlers

        protected void ShowHeroMenu(object sender)
        {
            ShowCharacterWindow();
        }

        #endregion Event handlers

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            BuildingUpgrade res = base.ShowUpgradeInfo(sender);
            res.ShowBuildingUpgrade(this);

            return res;            
        }

        #endregion HeroHomeBase
    }
}
