/*
 * Handles mouse input on the island view that shows the player's ships. A short click on a
 * building selects it, and a click on a ship fills the unit name and level labels. A
 * near-stationary click on anything else clears whichever building or unit was selected.
 * OnMouseDown stores the press positions that OnMouseUp measures against, and m_UnitIsSelected
 * records whether the unit labels currently show a ship.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ShowPlayerInputManager : IslandInputManager
    {
        /// <summary>
        /// True while the unit name and level labels show a clicked ship; UnselectUnit resets it
        /// and empties both labels.
        /// </summary>
        private bool m_UnitIsSelected = false;

        protected override void Update()
        {
            // While the island manager disables input, all base input processing is skipped for
            // this frame.
            if (PlayerIslandManager.Instance.DisableInput) return;
            base.Update();
        }

        protected override void OnMouseDown()
        {
            // Cleared before the UI check, so a true value read below reflects this press only.
            m_IsUIClick = false;
            IsUIClickOnShowIsland(Input.mousePosition);
            IslandBuilding building = MouseClickObject(Input.mousePosition);

            // A press on UI leaves both stored press positions unchanged.
            if (m_IsUIClick) return;

            // Only presses that hit no building refresh m_prevMousePos, the point OnMouseUp uses
            // when deciding whether to clear a selection.
            if (building == null) m_prevMousePos = Input.mousePosition;

            m_StartPosition = Input.mousePosition;
        }

        /// <summary>
        /// Empty override, so holding the button down does nothing in this manager.
        /// </summary>
        protected override void OnMousePress()
        {
            
        }

        protected override void OnMouseUp()
        {
            IslandBuilding building = MouseClickObject(Input.mousePosition);

            if (building != null)
            {
                // A building counts as clicked only if the pointer moved less than 50 pixels since
                // the press. For example, a press at (100,100) and a release at (130,140) are
                // exactly 50 apart, so nothing is selected.
                if (Vector3.Distance(m_StartPosition, Input.mousePosition) < 50)
                    SelectBuilding(building);

                // A building under the release point ends handling here, whether or not it was
                // selected.
                return;
            }
            else
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    var unit = hit.collider.GetComponent<Battle.BattleObjects.Ships.Ship>();

                    if (unit != null)
                    {
                        // Selecting a ship replaces any building selection, so only one kind of
                        // selection is shown at a time.
                        if (PlayerIslandManager.Instance.SelectedBuilding != null)
                            PlayerIslandManager.Instance.SelectedBuilding.UnselectBuildingOnShowIsland();

                        PlayerIslandManager.Instance.UnitName.text = unit.ShipName;
                        PlayerIslandManager.Instance.UnitLevel.text = LocalizationManager.GetText("Level") + " " + unit.Level;
                        m_UnitIsSelected = true;
                    }
                    else if (PlayerIslandManager.Instance.SelectedBuilding != null || m_UnitIsSelected)
                    {
                        // Deselects only on a near-stationary tap, with the release within 10
                        // pixels of the stored press point, so a drag across the island keeps the
                        // current selection.
                        if (Vector3.Distance(Input.mousePosition, m_prevMousePos) <= 10)
                        {
                            if (PlayerIslandManager.Instance.SelectedBuilding != null)
                                PlayerIslandManager.Instance.SelectedBuilding.UnselectBuildingOnShowIsland();

                            if (m_UnitIsSelected)
                                UnselectUnit();
                        }
                    }
                }
            }
        }

        private void UnselectUnit()
        {
            PlayerIslandManager.Instance.UnitName.text = string.Empty;
            PlayerIslandManager.Instance.UnitLevel.text = string.Empty;
            m_UnitIsSelected = false;
        }

        protected override void SelectBuilding(IslandBuilding building)
        {
            if (PlayerIslandManager.Instance.SelectedBuilding != null)
            {
                // Clicking the building that is already selected (same CurID) changes nothing.
                if (PlayerIslandManager.Instance.SelectedBuilding.CurID == building.CurID)
                    return;

                PlayerIslandManager.Instance.SelectedBuilding.UnselectBuildingOnShowIsland();
            }

            // The building and unit selections are exclusive, so any shown ship labels are cleared
            // first.
            if (m_UnitIsSelected) UnselectUnit();

            building.SelectBuildingOnShowIsland();
        }
    }
}
