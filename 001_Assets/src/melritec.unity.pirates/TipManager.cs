using System;
using System.Collections;
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates
{
    public class TipManager : MonoBehaviour
    {
        public static bool IsFirstSession = false;

        private const string m_TIP_SHOWED_KEY = "TipShowed";
        private const float m_SCALE_ANIMATION_TIME = 0.3f;
        private const float m_SCALE_ANIMATION_FACTOR = 1.3f;

        private static TipManager m_Instance;

        private BaseWindow m_TipWindow;
        private Action m_OnTipClosed;

        public static TipManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new GameObject("TipManager").AddComponent<TipManager>();
                    DontDestroyOnLoad(m_Instance.gameObject);
                }
                return m_Instance;
            }
        }

        public static bool ShowPlaceShipToDefenceAfterShipRepair
        {
            get { return !IsShowed("PlaceShipToDefence"); }
        }

        #region Ships before battle

        public bool CanShowUnitsToAttackAvailableToolTip() { return !AnyUnitAvailable(); }

        public void ShowUnitsToAttackAvailableToolTip() { ShowMessageTip(StringShow.StringsType.NoShipsAvailable); }

        public bool CanShowUnitsToAttackAvailablePvPToolTip() { return !AnyUnitAvailable(); }

        public void ShowUnitsToAttackAvailablePvPToolTip() { ShowMessageTip(StringShow.StringsType.NoShipsAvailable); }

        public bool CanShowRepairShipsBeforeBattleToolTip() { return !IsShowed("RepairShipsBeforeBattle") && AnyAvailableUnitDamaged(); }

        public void ShowRepairShipsBeforeBattleToolTip()
        {
            SetShowed("RepairShipsBeforeBattle");
            ShowMessageTip(StringShow.StringsType.RepairShipsBeforeBattle);
        }

        public bool CanShowRepairShipsBeforeBattleEveryTimeToolTip() { return !AnyUnitReadyToFight(); }

        public void ShowRepairShipsBeforeBattleEveryTimeToolTip() { ShowMessageTip(StringShow.StringsType.RepairShipsBeforeBattle); }

        public void ShowDefenceShipUnavailableToolTip(GameObject target, Action onScaleAnimationFinished)
        {
            ShowMessageTip(StringShow.StringsType.DefenceShipsNotAvailable);
            StartCoroutine(ScaleAnimation(target.transform, onScaleAnimationFinished));
        }

        #endregion

        #region Information tips

        public bool CanShowSeaPvPToolTip() { return !IsShowed("SeaPvP"); }

        public void ShowSeaPvPToolTip() { ShowInfoTip("SeaPvP", null); }

        public bool CanShowIslandPvPToolTip() { return !IsShowed("IslandPvP"); }

        public void ShowIslandPvPToolTip() { ShowInfoTip("IslandPvP", null); }

        public bool CanShowPlaceShipToDefenceToolTip() { return !IsShowed("PlaceShipToDefence") && !AnyDefenceUnit() && AnyUnitReadyToFight(); }

        public void ShowPlaceShipToDefenceToolTip() { ShowInfoTip("PlaceShipToDefence", null); }

        public bool CanShowDockToolTip() { return !IsShowed("Dock"); }

        public void ShowDockToolTip() { ShowInfoTip("Dock", null); }

        public bool CanShowGuildToolTip() { return !IsShowed("Guild"); }

        public void ShowGuildToolTip() { ShowInfoTip("Guild", null); }

        public bool CanShowUpgradeShipToolTip() { return !IsShowed("UpgradeShip"); }

        public void ShowUpgradeShipToolTip() { ShowInfoTip("UpgradeShip", null); }

        public bool CanShowSelectMissionBonusToolTip() { return !IsShowed("SelectMissionBonus"); }

        public void ShowSelectMissionBonusToolTip() { ShowInfoTip("SelectMissionBonus", null); }

        public bool CanShowQuestsToolTip() { return !IsShowed("Quests"); }

        public void ShowQuestsToolTip() { ShowInfoTip("Quests", null); }

        public bool CanShowGoldInBattleToolTip() { return !IsShowed("GoldInBattle"); }

        public void ShowGoldInBattleToolTip() { ShowInfoTip("GoldInBattle", null); }

        public bool CanShowBuildShipToolTip() { return !IsShowed("BuildShip"); }

        public void ShowBuildShipToolTip() { ShowInfoTip("BuildShip", null); }

        public bool CanShowCollectCollectionToolTip() { return !IsShowed("CollectCollection"); }

        public void ShowCollectCollectionToolTip() { ShowInfoTip("CollectCollection", null); }

        public bool CanShowUpgradeCharacterToolTip() { return !IsShowed("UpgradeCharacter"); }

        public void ShowUpgradeCharacterToolTip() { ShowInfoTip("UpgradeCharacter", null); }

        public void ShowTips(Action onTipsShowed)
        {
            string tip = null;
            if (!IsFirstSession)
            {
                if (CanShowUpgradeCharacterToolTip()) tip = "UpgradeCharacter";
                else if (CanShowCollectCollectionToolTip()) tip = "CollectCollection";
                else if (CanShowPlaceShipToDefenceToolTip()) tip = "PlaceShipToDefence";
                else if (CanShowGuildToolTip()) tip = "Guild";
                else if (CanShowDockToolTip()) tip = "Dock";
            }

            if (tip != null)
                ShowInfoTip(tip, onTipsShowed);
            else if (onTipsShowed != null)
                onTipsShowed();
        }

        #endregion

        private void ShowInfoTip(string tip, Action onTipClosed)
        {
            SetShowed(tip);
            m_OnTipClosed = onTipClosed;
            m_TipWindow = IslandWindowsManager.Instance.ShowTutorialInformationWindow(RelativeDirections.Left, LocalizationManager.GetText("Tip" + tip), TipClosed);
        }

        private void TipClosed(object sender)
        {
            if (m_TipWindow != null)
                m_TipWindow.Hide();
            m_TipWindow = null;

            Action onTipClosed = m_OnTipClosed;
            m_OnTipClosed = null;
            if (onTipClosed != null)
                onTipClosed();
        }

        private static void ShowMessageTip(StringShow.StringsType type)
        {
            WindowsManager.Instance.ShowMessageString(type);
        }

        private IEnumerator ScaleAnimation(Transform target, Action onFinished)
        {
            Vector3 scale = target.localScale;
            for (float time = 0f; time < m_SCALE_ANIMATION_TIME; time += Time.deltaTime)
            {
                float t = time / m_SCALE_ANIMATION_TIME;
                target.localScale = scale * Mathf.Lerp(1f, m_SCALE_ANIMATION_FACTOR, 1f - Mathf.Abs(2f * t - 1f));
                yield return null;
            }
            target.localScale = scale;
            if (onFinished != null)
                onFinished();
        }

        private static bool IsShowed(string tip)
        {
            return PlayerPrefs.HasKey(m_TIP_SHOWED_KEY + tip);
        }

        private static void SetShowed(string tip)
        {
            PlayerPrefs.SetInt(m_TIP_SHOWED_KEY + tip, 1);
        }

        private static bool AnyUnit(Func<UnitData, bool> match)
        {
            foreach (UnitData unit in GameSettings.Instance.Player.PlayerUnits.Values)
                if (match(unit))
                    return true;
            return false;
        }

        private static bool AnyUnitAvailable() { return AnyUnit(u => u.status == UnitStatus.Available); }

        private static bool AnyAvailableUnitDamaged() { return AnyUnit(u => u.status == UnitStatus.Available && u.currentHealth < u.health); }

        private static bool AnyUnitReadyToFight() { return AnyUnit(u => u.status == UnitStatus.Available && u.currentHealth > 0); }

        private static bool AnyDefenceUnit() { return AnyUnit(u => u.isDefence); }
    }
}
