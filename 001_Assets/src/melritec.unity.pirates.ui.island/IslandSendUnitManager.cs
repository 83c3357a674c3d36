/*
 * Builds a dialog that lists the player's living units so that one can be given to another guild
 * member's account, then sends the chosen unit to the server. Init sets per-type level caps and
 * works out which ship types a higher shipyard level would offer. It then creates one view per
 * unit with health above zero, marks each view available or not, and selects the first available
 * one. Clicking an available view selects it through its stored index. The send button requests
 * the transfer for the stored account and unit id, and the reply is read by the keys it contains
 * before all windows are hidden.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables.structures;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.ui.island
{
    public class IslandSendUnitManager : DropDownWindow
    {
        /// <summary>
        /// Local x of the first unit view; each next view shifts by m_PlayerUnitsDelta, so the view
        /// at index 2 sits at -450 + 2 * 200 = -50.
        /// </summary>
        private const float m_InitUnitsPosition = -450;
        private const float m_PlayerUnitsDelta = 200f;
        private const float m_UnitsDelta = 200f;

        /// <summary>
        /// Offset added to the shipyard level when choosing which ship types count as sendable.
        /// </summary>
        private const int m_SHIPYARD_ADD_LEVEL = 3;
        /// <summary>
        /// Default level cap for every unit type, and also the amount added to a positive per-type
        /// max level.
        /// </summary>
        private const int m_UNIT_MAX_ADD_LEVEL = 9;

        private int m_AccountID = -1;
        private List<SendUnitdata> m_UnitsToSend = new List<SendUnitdata>();

        private UnitData m_SelectedUnitData;

        public UIButtonClick CloseButton;
        public UIButtonClick SendButton;
        public TMPro.TextMeshPro Title;

        public UILabel SendUnitTitle;
        public UILabel SendUnitDescription;
        public UILabel PlayersUnitTitle;
        public UILabel SendButtonLabel;

        public UIShipManagerCell AvailableUnitCellPrefab;
        public UIShipManagerUnit UnitIconPrefab;
        public UnitView PlayerUnitPrefab;

        public GameObject AvailableUnitsParent;
        public GameObject PlayerUnitsParent;
        
        private ShipTypes m_UnitType = ShipTypes.Max;
        /// <summary>
        /// Highest unit level that may be sent, per ship type; filled in Init and read by
        /// UnitIsAvailable.
        /// </summary>
        private Dictionary<ShipTypes, int> m_Levels = new Dictionary<ShipTypes, int>();

        
        public void Init(int accountID, int shipyardLevel, int[] unitMaxLevels)
        {
            Title.text = LocalizationManager.GetText("DonateUnitTitle");
            SendUnitDescription.text = LocalizationManager.GetText("DonateUnitDesc");
            PlayersUnitTitle.text = LocalizationManager.GetText("GuildDonateUnitPlayerTitle");
            SendButtonLabel.text = LocalizationManager.GetText("ChatDonateButton");

            SendButton.AddCallback(SendButtonHanlder);
            CloseButton.AddCallback(CloseButtonHandler);

            // Runs up to Length inclusive, so it adds Length + 1 entries (ship type values 0
            // through Length), each starting with a cap of 9.
            for (int i = 0; i <= unitMaxLevels.Length; i++)
            {
                m_Levels.Add((ShipTypes)i, (m_UNIT_MAX_ADD_LEVEL));
            }

            var maxLevel = PrefabsLibrary.Instance.BuildingsPrefabs[(int)StructureTypes.Shipyard].BuildingsLevels.Count;
            // Because the clamp's lower bound equals the value, this gives the smaller of
            // shipyardLevel + 3 and maxLevel: with 6 levels, shipyard level 2 gives 5 and level 4
            // gives 6.
            ShipyardUpgradesData shipyardUpgradesData = Shipyard.GetShipyardUpgradeData(Mathf.Clamp(shipyardLevel + m_SHIPYARD_ADD_LEVEL, (shipyardLevel) + m_SHIPYARD_ADD_LEVEL, maxLevel));
            var propsShips = Shipyard.GetShipyardShips(shipyardUpgradesData.Level);

            for (var i = 0; i < unitMaxLevels.Length; i++)
            {
                // A positive per-type max raises the cap by 9, so a max of 5 allows units up to
                // level 14; zero or a negative max keeps the default of 9.
                if (unitMaxLevels[i] > 0)
                {
                    m_Levels[(ShipTypes)i] = (unitMaxLevels[i] + m_UNIT_MAX_ADD_LEVEL);
                }
            }

            int unitNumber = 0;
            foreach (UnitData unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                // Units with no health get no view at all, so unitNumber counts only shown units
                // and stays equal to each unit's index in m_UnitsToSend.
                if (unit.currentHealth == 0)
                    continue;

                var isAvailable = UnitIsAvailable(unit, propsShips);

                var unitView = (UnitView)Instantiate(PlayerUnitPrefab);
                unitView.transform.parent = PlayerUnitsParent.transform;
                unitView.transform.localScale = Vector3.one;
                unitView.transform.localPosition = new Vector3(m_InitUnitsPosition + unitNumber * m_PlayerUnitsDelta, 0f, 0f);
                unitView.gameObject.AddComponent<UIDragScrollView>();

                m_UnitsToSend.Add(new SendUnitdata(unit, isAvailable, unitView, isAvailable ? ColorUtils.PlayerColors.UnitViewBlue : ColorUtils.PlayerColors.UnitViewGray));

                var unitName = unit.shipType.ToString();
                unitView.CurShipType = unit.shipType;
                unitView.UnitIcon.spriteName = unitName;
                unitView.UnitName.text = LocalizationManager.GetText(unitName);
                unitView.UnitLevel.text = string.Format("{0} {1}", LocalizationManager.GetText("Level"), unit.level);
                unitView.SetExpVal(unit.experience, unit.level);
                unitView.SetHealthVal(unit.currentHealth, unit.health);
                unitView.IconBackground.color = isAvailable ? ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewBlue) : ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGray);
                // Replaces the sprite name set above: unavailable units use the ship type name
                // with a _grey suffix.
                unitView.UnitIcon.spriteName = isAvailable ? string.Format("{0}", unit.shipType) : string.Format("{0}_grey", unit.shipType);

                if (isAvailable)
                {
                    var cellBtn = unitView.GetComponent<UIButtonClick>();
                    cellBtn.AddCallback(SelectUnitItemHandler);
                    // SelectUnitItemHandler reads this index back through
                    // UIButtonClick.ClickValue; unavailable views get no callback, so clicking
                    // them selects nothing.
                    cellBtn.ClickButtonValue = unitNumber;
                    cellBtn.ScrollBar = true;
                }

                unitNumber++;
            }

            if (IsAnyUnitAvailable())
            {
                // selIndex advances in step with the foreach, so the first available entry is
                // selected at its own index.
                var selIndex = 0;
                foreach (var u in m_UnitsToSend)
                {
                    if (u.IsAvailable)
                    {
                        SelectUnit(selIndex);
                        break;
                    }
                    selIndex++;
                }
            }
            else
            {
                // With nothing available no unit is ever selected, and hiding the button stops the
                // send request from running without a selection.
                SendButton.gameObject.SetActive(false);
            }

            m_AccountID = accountID;

            Show();
        }
        
        /// <summary>
        /// The first entry in availableShips with the unit's ship type decides the result; a type
        /// that is not offered, or is offered with a count of zero or less, is unavailable.
        /// Otherwise the unit must be within its level cap, have status Available, not be on
        /// defence and have full health, so damaged units are shown but greyed out.
        /// </summary>
        private bool UnitIsAvailable(UnitData unitData, List<ShipyardShipsUpgradeData> availableShips)
        {
            foreach (var sh in availableShips)
            {
                if (sh.ShipType == unitData.shipType)
                {
                    if (sh.Count <= 0)
                    {
                        return false;
                    }

                    return m_Levels.ContainsKey(unitData.shipType) && unitData.level <= m_Levels[unitData.shipType] && unitData.status == UnitStatus.Available && !unitData.isDefence && unitData.currentHealth == unitData.health;
                }
            }
            return false;
        }

        private bool IsAnyUnitAvailable()
        {
            foreach (var u in m_UnitsToSend)
            {
                if (u.IsAvailable)
                {
                    return true;
                }
            }
            return false;
        }

        private void SelectUnitItemHandler(object sender)
        {
            SelectUnit(UIButtonClick.ClickValue);
        }

        /// <summary>
        /// Every available view is reset to blue first, then the view at index turns green and
        /// becomes the selection; an index that points at an unavailable unit removes the highlight
        /// but keeps the previous selection.
        /// </summary>
        private void SelectUnit(int index)
        {
            for (var i = 0; i < m_UnitsToSend.Count; i++)
            {
                if (m_UnitsToSend[i].IsAvailable)
                {
                    m_UnitsToSend[i].UnitViewPrefab.IconBackground.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewBlue);
                }
            }
            if (m_UnitsToSend[index].IsAvailable)
            {
                m_SelectedUnitData = m_UnitsToSend[index].Unit;
                m_UnitsToSend[index].UnitViewPrefab.IconBackground.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGreen);
            }
        }

        private void SendButtonHanlder(object sender)
        {
            // Uses the account passed to Init and the id of the currently selected unit.
            GameSettings.Instance.Player.RequestGiveGuildShip(GiveGuildShipReceived, m_AccountID, m_SelectedUnitData.id);
        }

        private void GiveGuildShipReceived(SFSObject data)
        {
            // The reply keys are checked in this order and only the first one present is handled;
            // blockedShip marks that local unit as Blocked and posts a reinforcement system
            // message for the receiving account.
            if (data.ContainsKey("blockedShip"))
            {
                GameSettings.Instance.Player.PlayerUnits[data.GetInt("blockedShip")].status = UnitStatus.Blocked;    
                ChatManager.Instance.SendSystemMessageReinforcement(m_AccountID);
            }
            else
            {
                if(data.ContainsKey("NotAvailable"))
                {
                    Debug.LogWarning("GiveGuildShipReceived: NotAvailable");
                    Debug.Log(data.GetDump());
                }
                else
                {
                    if(data.ContainsKey("NotInGuild"))
                    {
                        Debug.LogWarning("GiveGuildShipReceived: NotInGuild");
                        Debug.Log(data.GetDump());
                    }
                    else
                    {
                        if(data.ContainsKey("WrongPermission"))
                        {
                            Debug.LogWarning("GiveGuildShipReceived: WrongPermission");
                            Debug.Log(data.GetDump());
                        }
                        else
                        {
                            // alreadySend shows a message to the player, while the three rejection
                            // keys above are only logged.
                            if (data.ContainsKey("alreadySend"))
                            {
                                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildReinforcementSend);
                            }
                        }
                    }
                }
            }
            // Runs for every reply, whichever key matched or none.
            IslandWindowsManager.Instance.HideAllWindows();
        }

        private void CloseButtonHandler(object sender)
        {
            Hide();
        }

        /// <summary>
        /// Links each listed unit to its view and availability, in the same order in which the
        /// views were laid out.
        /// </summary>
        private class SendUnitdata
        {
            public UnitData Unit;
            public bool IsAvailable;
            public UnitView UnitViewPrefab;
            public ColorUtils.PlayerColors Color;

            public SendUnitdata(UnitData unitData, bool isAvailable, UnitView unitViewPrefab, ColorUtils.PlayerColors color)
            {
                Unit = unitData;
                IsAvailable = isAvailable;
                UnitViewPrefab = unitViewPrefab;
                Color = color;
            }
        }
    }
}
