/*
 * Tavern variant of the building info window that lists ships tied to the player's guild and lets
 * the player send one back. Start builds a UnitView for the first unit with Guild status and for
 * every unit with Blocked status, recording each in m_UnitsToSend in the same order as its button
 * value. Selecting a view tints it green and the others blue. The action button opens a
 * confirmation window, and on OK the server is asked to regain a donated ship or return a guild
 * ship. The server's replies then update or remove the player's UnitData.
 */
using System;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class BuildingInfoTavern : melritec.unity.pirates.island.BuildingInfo
    {
        public static BuildingInfoTavern InfoTavernInstance;

        /// <summary>
        /// Blocked-unit views are laid out along x from -460 in steps of 200, indexed by the shared
        /// count.
        /// </summary>
        private float m_InitUnitsPosition = -460;
        private float m_PlayerUnitsDelta = 200;

        public UnitView PlayerUnitPrefab;

        public UIButtonClick Button;

        public GameObject ReinforcementParent;
        public GameObject DonatedParent;
        public UILabel ReinforcementTtle;
        public UILabel DonatedTitle;
        public UILabel DonatedDesc;
        public UILabel ButtonLabel;
        public UILabel ShipTimeLabel;
       
        /// <summary>
        /// Set while a confirmation window is open, so repeated clicks do not open another one.
        /// </summary>
        private bool m_Click;
        /// <summary>
        /// Null only when m_UnitsToSend is empty, and in that case Start hides the action button.
        /// </summary>
        private SendUnitdata m_SelectedUnit;

        /// <summary>
        /// List position equals each view's ClickButtonValue, because count rises once per added
        /// entry.
        /// </summary>
        private List<SendUnitdata> m_UnitsToSend = new List<SendUnitdata>();

        protected override void Start()
        {
            // base.Start also sets BuildingInfo.Instance to this object and wires the Close
            // button.
            base.Start();

            InfoTavernInstance = this;

            ReinforcementTtle.text = LocalizationManager.GetText("GuildDonatedShipTitle");
            DonatedTitle.text = LocalizationManager.GetText("TavernInfoDonateTitle");
            DonatedDesc.text = LocalizationManager.GetText("TavernInfoDonateDesc");
            ButtonLabel.text = LocalizationManager.GetText("TavernInfoButton");
            ShipTimeLabel.text = LocalizationManager.GetText("TavernInfoDonatedTime");

            Button.AddCallback(ButtonHandler);

            // Counts every view created, both Guild and Blocked, and serves as the button value
            // and the layout slot.
            var count = 0;

            var blocked = false;
            foreach (UnitData unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (unit.status == UnitStatus.Guild)
                {
                    // After the first Guild unit is taken, further Guild units are skipped, so at
                    // most one reinforcement view exists.
                    if (blocked) continue;
                    blocked = true;

                    var p = Instantiate(PlayerUnitPrefab) as UnitView;

                    p.transform.parent = ReinforcementParent.transform;
                    p.transform.localScale = Vector3.one;
                    p.transform.localPosition = Vector3.zero;

                    p.gameObject.AddComponent<UIDragScrollView>();

                    // IsDonated false marks a guild ship; OkButtonHandler then requests its
                    // return.
                    m_UnitsToSend.Add(new SendUnitdata(unit, false, p, ColorUtils.PlayerColors.UnitViewBlue));
                
                    var name = unit.shipType.ToString();

                    p.CurShipType = unit.shipType;

                    p.UnitIcon.spriteName = name;

                    p.UnitName.text = LocalizationManager.GetText(name);
                    p.UnitLevel.text = string.Format("{0} {1}", LocalizationManager.GetText("Level"), unit.level);

                    p.SetExpVal(unit.experience, unit.level);
                    p.SetHealthVal(unit.currentHealth, unit.health);


                    p.IconBackground.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewBlue);
                    p.UnitIcon.spriteName = string.Format("{0}", unit.shipType);


                    // Only the reinforcement view is flagged as a guild unit.
                    p.SetIsGuildUnit();
                    var b = p.GetComponent<UIButtonClick>();

                    b.AddCallback(SelectUnitHandler);
                    b.ClickButtonValue = count;
                    count++;
                }

                if (unit.status == UnitStatus.Blocked)
                {
                    var p = Instantiate(PlayerUnitPrefab) as UnitView;

                    p.transform.parent = DonatedParent.transform;
                    p.transform.localScale = Vector3.one;
                    // Example: with one Guild unit added first, the first Blocked unit gets count
                    // 1 and sits at x = -460 + 200 = -260; without a Guild unit it sits at -460.
                    p.transform.localPosition = new Vector3(m_InitUnitsPosition + count * m_PlayerUnitsDelta, 0, 0);

                    p.gameObject.AddComponent<UIDragScrollView>();

                    // IsDonated true routes this unit to the regain request.
                    m_UnitsToSend.Add(new SendUnitdata(unit, true, p, ColorUtils.PlayerColors.UnitViewBlue));

                    var name = unit.shipType.ToString();

                    p.CurShipType = unit.shipType;

                    p.UnitIcon.spriteName = name;

                    p.UnitName.text = LocalizationManager.GetText(name);
                    p.UnitLevel.text = string.Format("{0} {1}", LocalizationManager.GetText("Level"), unit.level);

                    p.SetExpVal(unit.experience, unit.level);
                    p.SetHealthVal(unit.currentHealth, unit.health);


                    p.IconBackground.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewBlue);
                    p.UnitIcon.spriteName = string.Format("{0}", unit.shipType);

                    var b = p.GetComponent<UIButtonClick>();

                    b.AddCallback(SelectUnitHandler);
                    b.ClickButtonValue = count;
                    // Only blocked-unit buttons get ScrollBar set.
                    b.ScrollBar = true;
                    count++;
                }
            }

            if (m_UnitsToSend.Count > 0)
            {
                // The first listed unit starts out selected, so the action button always has a
                // target.
                SelectUnit(0);
            }
            else
            {
                Button.gameObject.SetActive(false);
            }
        }

        private void SelectUnit(int index)
        {
            // All views are reset to blue first, so exactly one view stays green.
            for (var c = 0; c < m_UnitsToSend.Count; c++)
            {
                m_UnitsToSend[c].UnitViewPrefab.IconBackground.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewBlue);
            }

            m_SelectedUnit = m_UnitsToSend[index];
            m_SelectedUnit.UnitViewPrefab.IconBackground.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGreen);
        }

        private void SelectUnitHandler(object sender)
        {
            // Uses UIButtonClick.ClickValue as the index into m_UnitsToSend, whose order matches
            // the values set in Start.
            SelectUnit(UIButtonClick.ClickValue);
        }


        void ButtonHandler(object sender)
        {
            if (m_Click) return;
            m_Click = true;
            var wnd = IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("GuildDonatedShipSendBackTitle"),
                    LocalizationManager.GetText("GuildDonatedShipSendBackText"),
                    LocalizationManager.GetText("TavernInfoButton"),
                    OkButtonHandler,
                    CloseButtonHandler);

            // Clearing m_Click when the window is disabled lets the button work again, whether the
            // user confirmed or closed.
            wnd.OnWindowDisabled += wnd_OnWindowDisabled;
        }

        void OkButtonHandler(object sender)
        {
            // Windows are hidden before the request, so the reply arrives after the confirmation
            // window is gone.
            IslandWindowsManager.Instance.HideAllWindows();
            if (m_SelectedUnit.IsDonated)
                GameSettings.Instance.Player.RequestRegainGuildShip(RegainGuildShipReceived, m_SelectedUnit.Unit.id);
            else
                GameSettings.Instance.Player.RequestReturnGuildShip(ReturnGuildShipReceived, m_SelectedUnit.Unit.id);
        }

        void CloseButtonHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        void wnd_OnWindowDisabled(BaseWindow sender)
        {
            m_Click = false;
        }
        
        /// <summary>
        /// Updates the local unit only when the reply has a status key and the id matches a known
        /// unit. Enum.Parse throws if the status text names no UnitStatus value.
        /// </summary>
        private void RegainGuildShipReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            if (data.ContainsKey("status"))
            {
                var id = data.GetInt("id");
                UnitData unit = GameSettings.Instance.Player.GetUnit(id);
                if (unit != null)
                {
                    unit.health = data.GetInt("health");
                    unit.currentHealth = data.GetInt("currentHealth");
                    unit.experience = data.GetInt("experience");
                    unit.level = data.GetInt("level");

                    UnitStatus status = (UnitStatus)Enum.Parse(typeof(UnitStatus), data.GetUtfString("status"));
                    unit.status = status;
                }
            }
        }

        private void ReturnGuildShipReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            if (data.ContainsKey("returned"))
            {
                // Removes the unit whose id the server sends in the returned key; replies without
                // that key change nothing.
                GameSettings.Instance.Player.RemoveUnit(data.GetInt("returned"));
            }
        }

        /// <summary>
        /// Pairs a unit with its view and with the request it needs; Color is UnitViewBlue for
        /// every entry made in Start.
        /// </summary>
        private class SendUnitdata
        {
            public UnitData Unit;
            public bool IsDonated;
            public UnitView UnitViewPrefab;
            public ColorUtils.PlayerColors Color;

            public SendUnitdata(UnitData unitData, bool isDonated, UnitView unitViewPrefab, ColorUtils.PlayerColors color)
            {
                Unit = unitData;
                IsDonated = isDonated;
                UnitViewPrefab = unitViewPrefab;
                Color = color;
            }
        }
    }

}//end melritec.unity.pirates.ui.island
