/*
 * Drives a panel of ship-unit cells used while placing units. On Start it steps the anchors,
 * attaches a UIWindowController that slides the window in from the bottom, and creates a label for
 * the count of units still available. It fills cells from the player's sorted unit list, skipping
 * units that have no health, are not available or are defence units. It copies experience and
 * health into a cell whenever a unit is added, moved or refreshed. Holding a picked-up unit for
 * one second without moving the pointer opens its info window, and any later button press or
 * release closes it.
 */
using melritec.unity.pirates.ui.inGame;
using UnityEngine;
using melritec.unity.pirates.timer;
using melritec.unity.iTweens;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects;

namespace melritec.unity.pirates.ui.shipManager
{
    public class UIUnitSceneTilePlacer : UIShipManager
    {
        #region Protected fields

        public GameObject UnitCountTextPrefab;
        public GameObject UnitsCountAnchor;

        protected UIWindowController m_WindowController;
        protected UILabel m_UnitCountTextInst;

        #endregion

        #region Private fields

        /// <summary>
        /// Length of the hold, in seconds, before unit info appears; it is passed to Timer.Init on
        /// every start.
        /// </summary>
        private static int m_ShowUnitInfoSeconds = 1;

        private Color m_UnitCountColor;

        private bool m_isShowing;

        private Timer m_ShowParamsTimer;
        /// <summary>
        /// Pointer position at the last button press, reset to zero on release; the timer callback
        /// compares the current pointer position against it.
        /// </summary>
        private Vector3 m_ClickPos = Vector3.zero;

        #endregion


        #region Properties

        protected override bool mMouseIsDown
        {
            get
            {
                return m_MouseIsDown;
            }
            set
            {
                m_MouseIsDown = value;
            }
        }

        #endregion

        #region Singlton methods

        /// <summary>
        /// The window controller is created and shown before base.Start runs. The count label is
        /// created afterwards, and its prefab colour is saved so UpdateLeftUnitsLabel can restore
        /// it after showing red.
        /// </summary>
        protected override void Start()
        {
            SetupWindowController();
            base.Start();

            var newChild = NGUITools.AddChild(UnitsCountAnchor, UnitCountTextPrefab);

            m_UnitCountTextInst = newChild.GetComponentInChildren<UILabel>();
            m_UnitCountColor = m_UnitCountTextInst.color;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Each anchor is stepped through Awake, Start and Update by hand and then disabled.
        /// Anchors stay disabled until OnScreenAppeared turns them back on.
        /// </summary>
        private void SetupWindowController()
        {
            foreach (var anchor in Anchors)
            {
                anchor.Awake();
                anchor.Start();
                anchor.Update();
                anchor.enabled = false;
            }

            AllUnitsPanel.clipping = UIDrawCall.Clipping.SoftClip;

            m_WindowController = gameObject.AddComponent<UIWindowController>();
            m_WindowController.OnScreenAppeared += new UIWindowController.ScreenMoveEndHandler(m_WindowController_OnScreenAppeared);
            m_WindowController.OnScreenDisappeared += new UIWindowController.ScreenMoveEndHandler(m_WindowController_OnScreenDisappeared);

            ShowWindow();
        }

        protected virtual void m_WindowController_OnScreenAppeared(object sender)
        {
            AllUnitsPanel.clipping = UIDrawCall.Clipping.SoftClip;
            foreach (var anchor in Anchors)
            {

                anchor.enabled = true;
            }
        }

        private void m_WindowController_OnScreenDisappeared(object sender)
        {
            DisableWindow();
        }

        /// <summary>
        /// A count of zero or less turns the label red. The saved colour comes back only when the
        /// label is currently red, so a count going from 0 to 2 turns it back to normal.
        /// </summary>
        protected void UpdateLeftUnitsLabel()
        {
            m_UnitCountTextInst.text = m_CurUnitAvailable.ToString();
            if (m_CurUnitAvailable <= 0)
            {
                m_UnitCountTextInst.color = Color.red;
            }
            else if(m_UnitCountTextInst.color == Color.red)
            {
                m_UnitCountTextInst.color = m_UnitCountColor;
            }
        }

        /// <summary>
        /// Places each eligible unit into consecutive cells starting at index and returns the next
        /// free index. For example, index 3 with two eligible units fills cells 3 and 4 and returns
        /// 5. When the sorted count differs from PlayerUnits.Count, the sorted list is resolved
        /// first.
        /// </summary>
        protected override int ShowAvailableUnits(int index)
        {
            var sortedUnitsManager = GameSettings.Instance.Player.SortedUnitsManager;
            if (sortedUnitsManager.SortedUnitsCount != GameSettings.Instance.Player.PlayerUnits.Count)
            {
                sortedUnitsManager.ResolveMatch();
            }
            try 
            {
                foreach(int unitId in sortedUnitsManager)
                {
                    var unit = GameSettings.Instance.Player.PlayerUnits[unitId];
                    if (unit.currentHealth > 0 && unit.status == UnitStatus.Available && !unit.isDefence)
                    {
                        AddToCell(CreateUIUnit(unit.id, unit.shipType), m_Cells[index++]);
                    }
                }
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                // A unit id missing from PlayerUnits makes the code resync and empty every cell,
                // including cells before the starting index, then refill from cell 0.
                sortedUnitsManager.ResolveMatch();
                foreach(var cell in m_Cells)
                {
                    if (cell.UnitInCell != null)
                    {
                        Object.Destroy(cell.UnitInCell.gameObject);
                        cell.UnitInCell = null;
                    }
                }
                return ShowAvailableUnits(0);
            }
            return index;
        }

        protected override void AddToCell(UIShipManagerUnit unit, UIShipManagerCell cell)
        {
            base.AddToCell(unit, cell);

            var unitData = GameSettings.Instance.Player.PlayerUnits[unit.UnitID];

            if (unitData != null)
            {
                cell.SetExpVal(unitData.experience, unitData.level);
                cell.SetHealthVal(unitData);
            }
        }
        protected override void MoveCellUnit(UIShipManagerCell from, UIShipManagerCell to)
        {
            base.MoveCellUnit(from, to);

            // If the source cell still holds a unit after the base move, that unit's experience
            // and health are written into the target cell.
            if (from.UnitInCell != null)
            {
                var unitData = GameSettings.Instance.Player.PlayerUnits[from.UnitInCell.UnitID];
                to.SetExpVal(unitData.experience, unitData.level);
                to.SetHealthVal(unitData);
            }
        }

        protected override void PickupUnitInCell(UIShipManagerCell cell)
        {
            base.PickupUnitInCell(cell);
            // Starts the hold timer; releasing the button before it elapses stops it.
            StartShowParamsTimer();
        }

        protected override void OnMouseButtonDown()
        {
            base.OnMouseButtonDown();
            ObjectInfoController.Instance.HideWindow();
            // The press position is saved so that a drag can be told apart from a still hold when
            // the timer fires.
            m_ClickPos = Input.mousePosition;
        }

        protected override void OnMouseButtonUp()
        {
            base.OnMouseButtonUp();
            StopShowParamsTimer();
            ObjectInfoController.Instance.HideWindow();
            m_ClickPos = Vector3.zero;
        }

        /// <summary>
        /// The Timer component is added only once and then reused, and Init resets its duration
        /// before each countdown.
        /// </summary>
        private void StartShowParamsTimer()
        {
            if(m_ShowParamsTimer == null)
            {
                m_ShowParamsTimer = gameObject.AddComponent<Timer>();
                m_ShowParamsTimer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler(timer_OnTotalTimeElapsed);
            }
            m_ShowParamsTimer.Init(m_ShowUnitInfoSeconds);
            m_ShowParamsTimer.StartCountdown();
        }

        void timer_OnTotalTimeElapsed(Timer sender)
        {
            StopShowParamsTimer();
            if (m_SelectedUnitInCell != null)
            {
                // A squared distance under 100 means the pointer moved less than 10 pixels since
                // the press. A move of (6, 8) gives exactly 100, so no info window appears.
                if ((Input.mousePosition - m_ClickPos).sqrMagnitude < 100)
                {
                    ObjectInfoController.Instance.ShowObjectInfo(m_SelectedUnitInCell.gameObject, m_SelectedUnit, new Vector3(200, 50, 0));

                    // Once the info window is shown, placing the unit or failing to place it hides
                    // the window through these handlers.
                    m_UnitScenePlacer.OnUnitPlace += PlaceSceneUnit;
                    m_UnitScenePlacer.OnUnitPlaceFail += PlaceSceneUnitFail;
                }
            }
        }

        private void PlaceSceneUnit(Ship unit)
        {
            ObjectInfoController.Instance.HideWindow();
        }

        private void PlaceSceneUnitFail(Ship unit)
        {
            ObjectInfoController.Instance.HideWindow();
        }

        private void StopShowParamsTimer()
        {
            if(m_ShowParamsTimer != null)
            {
                m_ShowParamsTimer.StopCountdown();
            }
        }

        protected override void ClearCell(UIShipManagerCell cell)
        {
            base.ClearCell(cell);
            // The health and experience bars are emptied so a cleared cell shows no leftover
            // values.
            cell.HealthBar.fillAmount = 0;
            cell.ExperienceBar.fillAmount = 0;

        }
        

        /// <summary>
        /// Sets m_isShowing, which Hide checks before starting a slide-out.
        /// </summary>
        protected void ShowWindow()
        {
            m_WindowController.Init(UIWindowController.WindowMoveDirection.Bottom);
            m_WindowController.ShowWindow(iTween.EaseType.linear);
            m_isShowing = true;
        }

        /// <summary>
        /// The flag is cleared and the anchors are disabled before the window slides out toward the
        /// bottom.
        /// </summary>
        protected void HideWindow()
        {
            m_isShowing = false;
            foreach (var anchor in Anchors)
            {

                anchor.enabled = false;
            }
            AllUnitsPanel.clipping = UIDrawCall.Clipping.SoftClip;
            m_WindowController.HideWindow(UIWindowController.WindowMoveDirection.Bottom, iTween.EaseType.linear);
        }

        protected override void UpdateViewData(UnitData unitData, UIShipManagerCell cell)
        {
            base.UpdateViewData(unitData, cell);
            cell.SetExpVal(unitData.experience, unitData.level);
            cell.SetHealthVal(unitData);
        }

        /// <summary>
        /// Does nothing unless the window is marked as showing, so repeated calls do not start
        /// another slide-out.
        /// </summary>
        public override void Hide()
        {
            if (m_isShowing)
            {
                HideWindow();
            }
        }
        #endregion
    }
}
