/*
 * Builds a small popup of stacked widgets for one of three subjects: another player (from a guild,
 * chat or score list), a battle report, or a ship picked in battle. Each Init overload picks a
 * nested factory and stores the border objects the popup must stay within. It then passes the
 * widgets the factory creates to ButtonSort, which spaces them, widens the background and lifts
 * the title. WindowReposition then shifts the popup and its button column to fit between the
 * borders. For players, the factory class follows the local player's own guild role, and each
 * subclass appends its buttons after its base's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.analytics;
using Sfs2X.Entities.Data;
using static melritec.unity.pirates.windows.StringShow;

namespace melritec.unity.pirates
{
    public class ObjectInfoWindow : MonoBehaviour
    {
        [SerializeField]
        public UILabel SelectedPlayerName;
        [SerializeField]
        public UISprite BGSprite;

        [SerializeField]
        public GameObject TitleParent;

        [SerializeField]
        public GameObject ButtonParent;

        /// <summary>
        /// Prefab for the regular buttons, passed to the factories as their ObjectInfo prefab;
        /// CreateWindow casts each clone back to PlayerInfoButton to set its callback and label.
        /// </summary>
        [SerializeField]
        public PlayerInfoButton ButtonPrefab;

        /// <summary>
        /// Used only by the report popup, for the revenge button.
        /// </summary>
        [SerializeField]
        public PlayerInfoButton RedButtonPrefab;

        /// <summary>
        /// Prefab for the stat rows of the battle-object popup; each clone is cast to
        /// ObjectInfoView to fill its label and icon.
        /// </summary>
        [SerializeField]
        public ObjectInfoView ObjectInfoPrefab;

        /// <summary>
        /// Only the report overload changes the arrows, hiding the left one and showing the right
        /// one; the other overloads leave them as they are in the prefab.
        /// </summary>
        [SerializeField]
        public UISprite ArrowLeft;
        [SerializeField]
        public UISprite ArrowRight;

        /// <summary>
        /// Chosen by whichever Init overload runs; it builds the widgets once, during that Init.
        /// </summary>
        private IWindowFactory m_WindowFactory;

        /// <summary>
        /// Set by the player overload only, after the widgets are built.
        /// </summary>
        protected ScoreDataPlayer m_PlayerData;
        /// <summary>
        /// Borders the popup must fit between; WindowReposition does nothing while the parent is
        /// null, and compares widget positions in the parent's local space.
        /// </summary>
        private GameObject m_BorderParent;
        private GameObject m_BorderBottom;
        private GameObject m_BorderTop;
        /// <summary>
        /// Layout spacing in UI units: the vertical gap between widgets, the background width added
        /// per extra widget, and the title rise per extra widget. The battle-object overload
        /// replaces them with smaller values before ButtonSort reads them.
        /// </summary>
        private float m_BUTTON_OFFSET = 110;
        private float m_BG_OFFSET = 170;
        private float m_TITLE_OFFSET = 55;

        /// <summary>
        /// Player popup. Member gets the shared button set, Assistant the admin set with invite and
        /// kick, and Cooleader and Leader also get promote and demote. A local player outside any
        /// guild gets the shared set. The target's name becomes the title inside the factory
        /// constructor.
        /// </summary>
        virtual public void Init(ScoreDataPlayer data, bool showGuild, Action<ScoreDataPlayer> onVisitPlayersGuild, GameObject parentObj, GameObject objBottom, GameObject objTop, bool isChat, bool playerIsMuted, UIButtonClick.MouseUpClickHeadler muteButtonHandler, bool canPvPRequest)
        {
            // The factory is chosen by the local player's guild role, not by the target's.
            if (GameSettings.Instance.Player.IsInGuild)
            {
                switch (GameSettings.Instance.Player.PlayerGuild.PlayerType)
                {
                    case ScoreDataGuild.PlayerTypes.Member:
                        {
                            m_WindowFactory = new PlayerMember(ButtonPrefab, data, SelectedPlayerName, showGuild, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest);
                            break;
                        }
                    case ScoreDataGuild.PlayerTypes.Assistant:
                        {
                            m_WindowFactory = new PlayerHelper(ButtonPrefab, data, SelectedPlayerName, showGuild, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest);
                            break;
                        }
                    case ScoreDataGuild.PlayerTypes.Cooleader:
                        {
                            m_WindowFactory = new PlayerCoLeader(ButtonPrefab, data, SelectedPlayerName, showGuild, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest);
                            break;
                        }
                    case ScoreDataGuild.PlayerTypes.Leader:
                        {
                            m_WindowFactory = new PlayerLeader(ButtonPrefab, data, SelectedPlayerName, showGuild, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest);
                            break;
                        }
                } //switch
            } //if in guild
            else
            {
                m_WindowFactory = new NonePlayer(ButtonPrefab, data, SelectedPlayerName, showGuild, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest);
            }

            // The borders must be stored before ButtonSort, because ButtonSort ends in
            // WindowReposition, which reads them.
            m_BorderParent = parentObj;
            m_BorderBottom = objBottom;
            m_BorderTop = objTop;

            // CreateWindow instantiates the widgets under ButtonParent; ButtonSort then lays them
            // out and fits the popup between the borders.
            ButtonSort(m_WindowFactory.CreateWindow(ButtonParent).ToArray());

            m_PlayerData = data;

        }

        /// <summary>
        /// Battle-report popup: a visit button, plus replay and revenge when their handlers are not
        /// null.
        /// </summary>
        virtual public void Init(GameObject parentObj, GameObject objBottom, GameObject objTop, UIButtonClick.MouseUpClickHeadler visitButtonHandler, UIButtonClick.MouseUpClickHeadler replayButtonHandler, UIButtonClick.MouseUpClickHeadler revengeButtonHandler)
        {
            m_WindowFactory = new ReportWindowFactory(ButtonPrefab, RedButtonPrefab, visitButtonHandler, replayButtonHandler, revengeButtonHandler);

            m_BorderParent = parentObj;
            m_BorderBottom = objBottom;
            m_BorderTop = objTop;

            // The report popup has no title text, so the title block is hidden and only the right
            // arrow is shown.
            TitleParent.SetActive(false);
            ArrowLeft.gameObject.SetActive(false);
            ArrowRight.gameObject.SetActive(true);

            ButtonSort(m_WindowFactory.CreateWindow(ButtonParent).ToArray());
        }

        virtual public void Init(GameObject parentObj, BattleObject obj)
        {
            // Battle popups use tighter spacing; these values must be set before ButtonSort below,
            // which multiplies them by the widget count.
            m_BUTTON_OFFSET = 90;
            m_BG_OFFSET = 120;
            m_TITLE_OFFSET = 45;

            // The factory constructor writes the ship's localized type name into the title.
            m_WindowFactory = new BattleObjectWindowFactory(ObjectInfoPrefab, obj, SelectedPlayerName);

            m_BorderParent = parentObj;
            m_BorderBottom = null;
            m_BorderTop = null;
            ButtonSort(m_WindowFactory.CreateWindow(ButtonParent).ToArray());
        }

        /// <summary>
        /// Stacks the widgets top to bottom, centred on the ButtonParent origin, then grows the
        /// background and lifts the title by matching per-widget amounts. With three widgets and a
        /// 110 spacing, start = 110 / 2 * 2 = 110, so the widgets land at y 110, 0 and -110. The
        /// background widens by 170 * 2 = 340 and the title rises by 55 * 2 = 110.
        /// </summary>
        private void ButtonSort(ObjectInfo[] list)
        {
            // A single widget keeps the prefab layout: it is not moved, the background and title
            // stay as they are, and WindowReposition is skipped.
            if (list.Length == 1)
                return;

            float start = (float)m_BUTTON_OFFSET / 2.0f * (list.Length - 1);
            for (int i = 0; i < list.Length; i++)
            {
                // Only y changes; x and z keep what CreateWidget set (0 and -10).
                list[i].transform.localPosition = new Vector3(list[i].transform.localPosition.x, start, list[i].transform.localPosition.z);
                start -= m_BUTTON_OFFSET;
            }

            // Only the width grows with the widget count; the height is written back unchanged.
            BGSprite.SetDimensions((int)(BGSprite.localSize.x + m_BG_OFFSET * (list.Length - 1)), (int)(BGSprite.localSize.y));

            // Added to the title's current position rather than set to a fixed value.
            TitleParent.transform.localPosition += new Vector3(0, m_TITLE_OFFSET * (list.Length - 1), 0);

            WindowReposition(list);
        }

        /// <summary>
        /// Moves the whole popup down below the top border, then shifts only the button column if a
        /// widget still crosses a border. The first step works in world units, the second in the
        /// border parent's local space.
        /// </summary>
        private void WindowReposition(ObjectInfo[] list)
        {
            if (m_BorderParent == null)
                return;

            // A delta of zero or more means the popup's origin is level with or above the top
            // border.
            float delta = transform.position.y - m_BorderTop.transform.position.y;
            Debug.Log(transform.position.y + " " + m_BorderTop.transform.position.y + " DELTA: " + delta);
            // Minimum world-space gap kept under the top border.
            float TOP_OFFSET = 0.15f;
            // Below the border by 0.15 or less, the popup moves down just enough to make the gap
            // 0.15: a delta of -0.05 moves it down 0.10. A popup already lower than that stays
            // put.
            if (delta < 0)
            {
                if (Mathf.Abs(delta) <= TOP_OFFSET)
                {
                    Debug.Log("OFFSET " + (TOP_OFFSET - Mathf.Abs(delta)));
                    transform.position -= new Vector3(0, (TOP_OFFSET - Mathf.Abs(delta)), 0);
                }
            }
            else
            {
                // At or above the border, the popup moves down by the delta plus 0.15, so its
                // origin ends 0.15 below the border: a delta of 0.2 moves it down 0.35.
                transform.position -= new Vector3(0, TOP_OFFSET + Mathf.Abs(delta), 0);
            }

            int count = 0;
            // Counts widgets whose y, converted into the border parent's space, is below the
            // bottom border's localPosition y. The two agree only when the bottom border is a
            // direct child of the border parent. Only whether the count is nonzero matters.
            for (int i = list.Length - 1; i >= 0; i--)
            {
                Vector3 position = m_BorderParent.transform.InverseTransformPoint(list[i].transform.position);

                if (m_BorderBottom != null)
                {
                    if (position.y < m_BorderBottom.transform.localPosition.y)
                    {
                        count++;
                    }
                }
            }

            if (count > 0)
            {
                // Raises the column by how far the last widget, the lowest since ButtonSort stacks
                // downward, lies from the bottom border, plus a 50-unit margin. Bottom overflow
                // takes priority: the top check runs only when no widget is below the bottom.
                ButtonParent.transform.localPosition += new Vector3(0, Mathf.Abs(m_BorderParent.transform.InverseTransformPoint(list[list.Length - 1].transform.position).y - m_BorderBottom.transform.localPosition.y) + 50.0f, 0);
                return;
            }
            else
            {
                count = 0;
                // The same test against the top border, counting widgets above it.
                for (int i = 0; i < list.Length; i++)
                {
                    Vector3 position = m_BorderParent.transform.InverseTransformPoint(list[i].transform.position);

                    if (m_BorderTop != null)
                    {
                        if (position.y > m_BorderTop.transform.localPosition.y)
                        {
                            count++;
                        }
                    }
                }

                if (count > 0)
                {
                    // Lowers the column by the distance between the first, highest widget and the
                    // top border, with no margin, so that widget ends level with the border.
                    ButtonParent.transform.localPosition -= new Vector3(0, Mathf.Abs(m_BorderParent.transform.InverseTransformPoint(list[0].transform.position).y - m_BorderTop.transform.localPosition.y), 0);
                    return;
                }
            }
        }

        /// <summary>
        /// Builds one popup's widgets under the given parent and returns them in stacking order,
        /// top first.
        /// </summary>
        private interface IWindowFactory
        {
            List<ObjectInfo> CreateWindow(GameObject parent);
        }

        /// <summary>
        /// Holds the prefab that CreateWidget clones; each subclass decides how many widgets there
        /// are and what each shows.
        /// </summary>
        abstract class BaseWindowFactory : IWindowFactory
        {
            protected ObjectInfo m_Prefab;

            abstract public List<ObjectInfo> CreateWindow(GameObject parent);

            public BaseWindowFactory(ObjectInfo prefab)
            {
                m_Prefab = prefab;
            }

            /// <summary>
            /// Clones the current m_Prefab under the parent. Assigning transform.parent keeps the
            /// clone's world transform, so its scale and local position are reset afterwards: scale
            /// 1, at the parent's origin with z -10.
            /// </summary>
            protected ObjectInfo CreateWidget(GameObject parent)
            {
                ObjectInfo obj = GameObject.Instantiate(m_Prefab) as ObjectInfo;

                obj.transform.parent = parent.transform;
                obj.transform.localScale = Vector3.one;

                obj.transform.localPosition = new Vector3(0, 0, -10);

                return obj;

            }
        }

        /// <summary>
        /// Buttons for a battle report: visit always, replay and revenge only when their handler is
        /// given.
        /// </summary>
        class ReportWindowFactory : BaseWindowFactory
        {
            UIButtonClick.MouseUpClickHeadler m_VisitButtonHandler;
            UIButtonClick.MouseUpClickHeadler m_ReplayButtonHandler;
            UIButtonClick.MouseUpClickHeadler m_RevengeButtonHandler;

            PlayerInfoButton m_RedBtnPrefab;

            public ReportWindowFactory(ObjectInfo prefab, PlayerInfoButton redBtnPrefab, UIButtonClick.MouseUpClickHeadler visitButtonHandler, UIButtonClick.MouseUpClickHeadler replayButtonHandler, UIButtonClick.MouseUpClickHeadler revengeButtonHandler)
                : base(prefab)
            {
                m_VisitButtonHandler = visitButtonHandler;
                m_ReplayButtonHandler = replayButtonHandler;
                m_RevengeButtonHandler = revengeButtonHandler;

                m_RedBtnPrefab = redBtnPrefab;
            }

            override public List<ObjectInfo> CreateWindow(GameObject parent)
            {
                List<ObjectInfo> list = new List<ObjectInfo>();

                // Visit is always the first, topmost button.
                list.Add(CreateWidget(parent));
                PlayerInfoButton button = list[list.Count - 1] as PlayerInfoButton;
                button.Button.AddCallback(m_VisitButtonHandler);
                button.ButtonLabel.text = LocalizationManager.GetText("VisitIslandReport");

                if (m_ReplayButtonHandler != null)
                {
                    list.Add(CreateWidget(parent));
                    button = list[list.Count - 1] as PlayerInfoButton;
                    button.Button.AddCallback(m_ReplayButtonHandler);
                    button.ButtonLabel.text = LocalizationManager.GetText("Replay");
                }

                if (m_RevengeButtonHandler != null)
                {
                    // Switches the cloned prefab to the red button, so revenge is drawn red and,
                    // being added last, sits at the bottom. The field keeps the red prefab
                    // afterwards, so any later CreateWidget on this factory also clones it.
                    m_Prefab = m_RedBtnPrefab;

                    list.Add(CreateWidget(parent));
                    button = list[list.Count - 1] as PlayerInfoButton;
                    button.Button.AddCallback(m_RevengeButtonHandler);
                    button.ButtonLabel.text = LocalizationManager.GetText("Revenge");
                }

                return list;
            }
        }

        /// <summary>
        /// Stat rows for a ship selected in battle; the title is set in the constructor.
        /// </summary>
        class BattleObjectWindowFactory : BaseWindowFactory
        {
            protected BattleObject m_BattleObject;

            public BattleObjectWindowFactory(ObjectInfo prefab, BattleObject obj, UILabel titleLabel)
                : base(prefab)
            {
                m_BattleObject = obj;
                // The title is the localized text keyed by the ship type's enum name.
                titleLabel.text = LocalizationManager.GetText((obj as Ship).ShipType.ToString());
            }

            override public List<ObjectInfo> CreateWindow(GameObject parent)
            {
                List<ObjectInfo> list = new List<ObjectInfo>();

                // Only ships produce rows; any other ObjectType returns an empty list.
                if (m_BattleObject.ObjectType == ObjectTypes.Ship)
                {
                    Ship ship = m_BattleObject as Ship;
                    // Combat ships show four rows: health, gunpowder upgrade value, damage and
                    // sail upgrade value. Heal ships show three: health, sail and heal power.
                    if (!Shipyard.IsHealShip(ship.ShipType))
                    {
                        ShootShip shootShip = ship as ShootShip;

                        list.Add(CreateWidget(parent));
                        ObjectInfoView view = list[list.Count - 1] as ObjectInfoView;
                        // Health is shown as current/maximum, for example 40/120.
                        view.Label.text = shootShip.CurrentHealth + "/" + shootShip.Health;
                        view.Icon.spriteName = "health";
                        view.Icon.MakePixelPerfect();
                        view.transform.localRotation = Quaternion.Euler(0, 0, 0);

                        list.Add(CreateWidget(parent));
                        view = list[list.Count - 1] as ObjectInfoView;
                        // Attack is the upgrade Value for the ship's current gunpowder level,
                        // looked up by ship type rather than stored on the ship.
                        view.Label.text = ShipUpgrater.GetUpgrade(ship.ShipType, UpgradeTypes.GunPowder, shootShip.GunPowderLevel).Value.ToString();
                        view.Icon.spriteName = "attack";
                        view.Icon.MakePixelPerfect();
                        view.transform.localRotation = Quaternion.Euler(0, 0, 0);

                        list.Add(CreateWidget(parent));
                        view = list[list.Count - 1] as ObjectInfoView;
                        // Damage is computed from the ship type, ship level and cannons level.
                        view.Label.text = ShipUpgrater.GetShipDamage(ship.ShipType, shootShip.Level, shootShip.CannonsLevel).ToString();
                        view.Icon.spriteName = "damage";
                        view.Icon.MakePixelPerfect();
                        view.transform.localRotation = Quaternion.Euler(0, 0, 0);

                        list.Add(CreateWidget(parent));
                        view = list[list.Count - 1] as ObjectInfoView;
                        view.Label.text = ShipUpgrater.GetUpgrade(ship.ShipType, UpgradeTypes.Sail, shootShip.SailLevel).Value.ToString();
                        view.Icon.spriteName = "speed";
                        view.Icon.MakePixelPerfect();
                        view.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    }
                    else
                    {
                        list.Add(CreateWidget(parent));
                        // Heal ships are read as Support to reach their heal power level.
                        Support shootShip = ship as Support;
                        ObjectInfoView view = list[list.Count - 1] as ObjectInfoView;
                        view.Label.text = shootShip.CurrentHealth + "/" + shootShip.Health;
                        view.Icon.spriteName = "health";
                        view.Icon.MakePixelPerfect();
                        view.transform.localRotation = Quaternion.Euler(0, 0, 0);

                        list.Add(CreateWidget(parent));
                        view = list[list.Count - 1] as ObjectInfoView;
                        view.Label.text = ShipUpgrater.GetUpgrade(ship.ShipType, UpgradeTypes.Sail, shootShip.SailLevel).Value.ToString();
                        view.Icon.spriteName = "speed";
                        view.Icon.MakePixelPerfect();
                        view.transform.localRotation = Quaternion.Euler(0, 0, 0);

                        list.Add(CreateWidget(parent));
                        view = list[list.Count - 1] as ObjectInfoView;
                        view.Label.text = ShipUpgrater.GetUpgrade(ship.ShipType, UpgradeTypes.HealPower, shootShip.HealPowerLevel).Value.ToString();
                        view.Icon.spriteName = "Repair";
                        view.Icon.MakePixelPerfect();
                        view.transform.localRotation = Quaternion.Euler(0, 0, 0);

                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Player-info buttons shared by every guild role, plus the PvP invite flow. The PvP fields
        /// carry state from the request through the server's reply to the crystal-payment prompt,
        /// so a new request overwrites the previous one's ID and opponents.
        /// </summary>
        abstract class BaseGuildChatWindowFactory : BaseWindowFactory
        {
            protected ScoreDataPlayer m_PlayerData;
            protected bool m_GuildWindowIsOpen;
            protected Action<ScoreDataPlayer> m_OnVisitPlayersGuild;
            /// <summary>
            /// Set by RequestPvPBattle and reused by the crystal retry and the opponent-search
            /// window.
            /// </summary>
            private long m_BattleID;
            private int m_CrystalCost;
            /// <summary>
            /// The local player's ID followed by the target's ID.
            /// </summary>
            private int[] m_PvPOppnentsIDs;
            protected bool m_IsChat;
            protected bool m_PlayerIsMuted;
            protected UIButtonClick.MouseUpClickHeadler m_MuteButtonHandler;
            protected bool m_CanPvPRequest;

            public BaseGuildChatWindowFactory(ObjectInfo prefab, ScoreDataPlayer playerData, UILabel titleLabel, bool isInGuildWindow, Action<ScoreDataPlayer> onVisitPlayersGuild, bool isChat, bool playerIsMuted, UIButtonClick.MouseUpClickHeadler muteButtonHandler, bool canPvPRequest)
                : base(prefab)
            {
                m_PlayerData = playerData;
                m_GuildWindowIsOpen = isInGuildWindow;
                m_OnVisitPlayersGuild = onVisitPlayersGuild;
                m_IsChat = isChat;
                m_PlayerIsMuted = playerIsMuted;
                m_MuteButtonHandler = muteButtonHandler;
                m_CanPvPRequest = canPvPRequest;

                // The target player's name becomes the popup title.
                titleLabel.text = playerData.PlayerName;
            }

            /// <summary>
            /// Order, top to bottom: visit island; in chat, mute or unmute, then report; visit
            /// guild when outside the guild window and the target has a guild; PvP invite when
            /// allowed; give item outside chat when the target's guild reports IsPlayerGuild; then
            /// add or remove friend. Subclasses append their buttons after these.
            /// </summary>
            override public List<ObjectInfo> CreateWindow(GameObject parent)
            {
                List<ObjectInfo> list = new List<ObjectInfo>();

                list.Add(CreateWidget(parent));
                PlayerInfoButton button = list[list.Count - 1] as PlayerInfoButton;
                button.Button.AddCallback(ShowIslandButtonHandler);
                button.ButtonLabel.text = LocalizationManager.GetText("VisitPlayerAndGuildIsland");
                if (m_IsChat)
                {
                    list.Add(CreateWidget(parent));
                    button = list[list.Count - 1] as PlayerInfoButton;
                    button.Button.AddCallback(m_MuteButtonHandler);
                    // The label follows the current state, so a muted player gets the unmute text;
                    // the same handler is attached either way.
                    button.ButtonLabel.text = LocalizationManager.GetText(m_PlayerIsMuted ? "ChatItemUnmute" : "ChatItemMute");
                    list.Add(CreateWidget(parent));
                    button = list[list.Count - 1] as PlayerInfoButton;
                    button.Button.AddCallback(ReportPlayer);
                    button.ButtonLabel.text = LocalizationManager.GetText("ReportAccount");
                }
                if (!m_GuildWindowIsOpen && m_PlayerData.IsInGuild)
                {
                    list.Add(CreateWidget(parent));
                    button = list[list.Count - 1] as PlayerInfoButton;
                    button.Button.AddCallback(ShowGuildButtonHandler);
                    button.ButtonLabel.text = LocalizationManager.GetText("VisitPlayerAndGuildGuild");
                }
                if (m_CanPvPRequest)
                {
                    list.Add(CreateWidget(parent));
                    button = list[list.Count - 1] as PlayerInfoButton;
                    button.Button.AddCallback(RequestPvPBattle);
                    button.ButtonLabel.text = LocalizationManager.GetText("ChatInviteToPvP");
                }

                if (!m_IsChat && m_PlayerData.IsInGuild && m_PlayerData.GuildData.IsPlayerGuild())
                {
                    list.Add(CreateWidget(parent));
                    button = list[list.Count - 1] as PlayerInfoButton;
                    button.Button.AddCallback(SendItemHandler);
                    button.ButtonLabel.text = LocalizationManager.GetText("GiveItem");
                }

                // While a friend invite to this player is pending, no friend button appears at
                // all.
                if (!FriendsManager.IsFriendInviteSent(m_PlayerData.PlayerAccountID))
                {
                    if (!FriendsManager.IsFriendExists(m_PlayerData.PlayerAccountID))
                    {
                        list.Add(CreateWidget(parent));
                        button = list[list.Count - 1] as PlayerInfoButton;
                        button.Button.AddCallback(AddFriend);
                        button.ButtonLabel.text = LocalizationManager.GetText("AddFriend");
                    }
                    else
                    {
                        list.Add(CreateWidget(parent));
                        button = list[list.Count - 1] as PlayerInfoButton;
                        button.Button.AddCallback(RemoveFriend);
                        button.ButtonLabel.text = LocalizationManager.GetText("RemoveFriend");
                    }
                }

                return list;
            }

            protected bool GuildWindowIsOpen()
            {
                return m_GuildWindowIsOpen;
            }

            protected bool CanRequestPlayer()
            {
                return true;
            }

            /// <summary>
            /// Closes every island window and this popup before opening the inventory in send mode
            /// for the target.
            /// </summary>
            void SendItemHandler(object sender)
            {
                IslandWindowsManager.Instance.DisableAllWindows();
                ObjectInfoController.Instance.HideWindow();

                IslandUIManager.Instance.CreatePlayerInventory().SwitchToSendMode(m_PlayerData.PlayerAccountID);
            }

            /// <summary>
            /// Logs one analytics event, checking in order for an active chat, an open guild
            /// window, then a present score manager; if none holds, nothing is logged. It then
            /// hides the popup and asks the server for the target's island, with the reply going to
            /// ObjectInfoController.
            /// </summary>
            private void ShowIslandButtonHandler(object sender)
            {
                if (ChatManager.Instance != null && ChatManager.Instance.ChatIsActive)
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.VisitPlayerChat));
                else if (m_GuildWindowIsOpen)
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.VisitPlayerGuild));
                else if (IslandScoreManager.Instance != null && !m_GuildWindowIsOpen)
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.VisitPlayerScore));//score

                ObjectInfoController.Instance.HideWindow();
                GameSettings.Instance.Player.RequestShowPlayerIsland(new ResponseReciver.DataRecivedHandler(ObjectInfoController.Instance.ShowPlayerIslandReceived), m_PlayerData.PlayerAccountID);
            }

            private void ShowGuildButtonHandler(object sender)
            {
                ObjectInfoController.Instance.HideWindow();

                if (m_OnVisitPlayersGuild != null)
                    m_OnVisitPlayersGuild(m_PlayerData);
            }

            /// <summary>
            /// A pending tutorial tip takes precedence: if either tip can be shown, it is shown and
            /// no request is sent. Otherwise a battle ID is derived and a private battle is
            /// requested, paid in rum first.
            /// </summary>
            private void RequestPvPBattle(object sender)
            {
                if (TipManager.Instance.CanShowUnitsToAttackAvailablePvPToolTip())
                {
                    TipManager.Instance.ShowUnitsToAttackAvailablePvPToolTip();
                    return;
                }
                else if (TipManager.Instance.CanShowRepairShipsBeforeBattleEveryTimeToolTip())
                {
                    TipManager.Instance.ShowRepairShipsBeforeBattleEveryTimeToolTip();
                    return;
                }

                // The battle ID is the current tick count divided by the sum of both player IDs:
                // 1000 ticks with IDs 3 and 7 gives 1000 / 10 = 100.
                long id = 0;
                m_PvPOppnentsIDs = new int[] { 
                        GameSettings.Instance.Player.PlayerCharacter.ID,
                        m_PlayerData.PlayerAccountID,
                     };
                foreach (int playerID in m_PvPOppnentsIDs)
                {
                    id += playerID;
                }
                m_BattleID = DateTime.Now.Ticks / id;

                // The start handler is registered before the request, so a battle-start message
                // can reach it whenever the server sends one.
                GameSettings.Instance.Player.SetStartMultiplayerBattleHandler(new ResponseReciver.DataRecivedHandler(StartMultiplayerBattleHandler));
                GameSettings.Instance.Player.RequestCreatePrivateMultiplayerBattle(new ResponseReciver.DataRecivedHandler(CreatePrivateMultiplayerBattleReceived), ResourceTypes.Rum, m_BattleID, m_PvPOppnentsIDs);
            }

            /// <summary>
            /// Handles the server reply by key. Without NoResources, WaitAnotherPlayers opens the
            /// opponent-search window with this invite's ID and players, and NotAllPlayersIsOnline
            /// shows the offline message; any other reply does nothing. With NoResources, the reply
            /// carries crystalsCost and the player is offered to pay in crystals.
            /// </summary>
            void CreatePrivateMultiplayerBattleReceived(SFSObject data)
            {
                if (!data.ContainsKey("NoResources"))
                {
                    if (data.ContainsKey("WaitAnotherPlayers"))
                    {
                        IslandOpponentSearch window = IslandWindowsManager.Instance.ShowOpponentSearchInformationWindow() as IslandOpponentSearch;
                        window.SetPrivateBattleData(m_BattleID, m_PvPOppnentsIDs);
                        window.Show();
                    }
                    else if (data.ContainsKey("NotAllPlayersIsOnline"))
                    {
                        IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.PvPInvitePlayerIsOffline);
                    }

                }
                else
                {
                    m_CrystalCost = data.GetInt("crystalsCost");

                    InformationWindowOkClose wnd = IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("CrystalTitle"), LocalizationManager.GetText("CrystalDescritionRum"), m_CrystalCost.ToString(), OkWndHandler, CloseWndHandler) as InformationWindowOkClose;

                    Vector2 size = Utils.GetResourceSpriteSize(ResourceTypes.Crystals);
                    wnd.ActionButtonIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                    wnd.ActionButtonIcon.SetDimensions((int)size.x, (int)size.y);
                    wnd.ActionButtonIcon.gameObject.SetActive(true);

                    // The OK label turns red when the player holds fewer crystals than the cost;
                    // the window still opens.
                    if (m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                    {
                        wnd.ButtonOkText.color = Color.red;
                    }
                }
            }

            /// <summary>
            /// Checks crystals again when pressed. Too few opens the no-resources window. Enough
            /// resends the same battle ID and opponents with crystals as payment, and the reply
            /// returns to the same handler.
            /// </summary>
            private void OkWndHandler(object sender)
            {
                if (m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                }
                else
                {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    GameSettings.Instance.Player.RequestCreatePrivateMultiplayerBattle(new ResponseReciver.DataRecivedHandler(CreatePrivateMultiplayerBattleReceived), ResourceTypes.Crystals, m_BattleID, m_PvPOppnentsIDs);
                }
            }

            void CloseWndHandler(object sender)
            {
                IslandWindowsManager.Instance.HideWindowOnTop();
            }

            /// <summary>
            /// Runs on the start message registered in RequestPvPBattle; the battle data is stored
            /// before the scene load begins.
            /// </summary>
            void StartMultiplayerBattleHandler(SFSObject data)
            {
                MissionCreateObjects.BattleData = data;
                Application.LoadLevel("Multiplayer_map");
            }

            /// <summary>
            /// Both friend handlers send the request and close the popup without waiting for a
            /// reply.
            /// </summary>
            private void AddFriend(object sender)
            {
                GameSettings.Instance.Player.RequestFriendInvite(m_PlayerData.PlayerAccountID);
                ObjectInfoController.Instance.HideWindow();
            }

            private void RemoveFriend(object sender)
            {
                GameSettings.Instance.Player.RequestRemoveFriend(m_PlayerData.PlayerAccountID);
                ObjectInfoController.Instance.HideWindow();
            }

            private void ReportPlayer(object sender)
            {
                // Sends the target's account ID with the fixed value 1, then closes the popup.
                GameSettings.Instance.Player.RequestAssessmentPlayer(m_PlayerData.PlayerAccountID, 1);
                Debug.Log("REPORT PLAYER WITH ID " + m_PlayerData.PlayerAccountID);
                ObjectInfoController.Instance.HideWindow();
            }

        }

        /// <summary>
        /// Shared button set for a local player outside any guild; adds nothing to the base.
        /// </summary>
        class NonePlayer : BaseGuildChatWindowFactory
        {
            public NonePlayer(ObjectInfo prefab, ScoreDataPlayer playerData, UILabel titleLabel, bool isInGuildWindow, Action<ScoreDataPlayer> onVisitPlayersGuild, bool isChat, bool playerIsMuted, UIButtonClick.MouseUpClickHeadler muteButtonHandler, bool canPvPRequest) : base(prefab, playerData, titleLabel, isInGuildWindow, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest) { }
        }

        /// <summary>
        /// Shared button set for guild members; it behaves the same as NonePlayer.
        /// </summary>
        class PlayerMember : BaseGuildChatWindowFactory
        {
            public PlayerMember(ObjectInfo prefab, ScoreDataPlayer playerData, UILabel titleLabel, bool isInGuildWindow, Action<ScoreDataPlayer> onVisitPlayersGuild, bool isChat, bool playerIsMuted, UIButtonClick.MouseUpClickHeadler muteButtonHandler, bool canPvPRequest) : base(prefab, playerData, titleLabel, isInGuildWindow, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest) { }
        }

        /// <summary>
        /// Adds guild invite and kick to the shared buttons; used directly for assistants and as
        /// the base for the leader roles.
        /// </summary>
        class AdminPlayers : BaseGuildChatWindowFactory
        {
            public AdminPlayers(ObjectInfo prefab, ScoreDataPlayer playerData, UILabel titleLabel, bool isInGuildWindow, Action<ScoreDataPlayer> onVisitPlayersGuild, bool isChat, bool playerIsMuted, UIButtonClick.MouseUpClickHeadler muteButtonHandler, bool canPvPRequest)
                : base(prefab, playerData, titleLabel, isInGuildWindow, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest)
            {
            }

            public override List<ObjectInfo> CreateWindow(GameObject parent)
            {
                List<ObjectInfo> list = base.CreateWindow(parent);

                // Outside the guild window, or in chat, a target with no guild gets an invite
                // button. The method then returns at once, so no kick button follows.
                if (!GuildWindowIsOpen() || m_IsChat)
                {
                    if (!m_PlayerData.IsInGuild)
                    {
                        list.Add(CreateWidget(parent));
                        PlayerInfoButton button = list[list.Count - 1] as PlayerInfoButton;
                        button.Button.AddCallback(AddPlayerToGuildHandler);
                        button.ButtonLabel.text = LocalizationManager.GetText("VisitPlayerAndGuildInvite");
                        return list;
                    }
                }
                // Kick appears only in the guild window, for someone in the viewer's own guild
                // whose PlayerType value is greater than the viewer's; equal values get no button.
                if (GuildWindowIsOpen() && m_PlayerData.GuildData != null && m_PlayerData.GuildData.IsPlayerGuild() && m_PlayerData.GuildData.PlayerType > GameSettings.Instance.Player.PlayerGuild.PlayerType)
                {
                    list.Add(CreateWidget(parent));

                    PlayerInfoButton button = list[list.Count - 1] as PlayerInfoButton;
                    button.Button.AddCallback(RemovePlayerFromGuildHandler);
                    button.ButtonLabel.text = LocalizationManager.GetText("VisitPlayerAndGuildKick");
                }

                return list;
            }

            private void AddPlayerToGuildHandler(object sender)
            {
                GameSettings.Instance.Player.RequestInviteToGuild(new ResponseReciver.DataRecivedHandler(InviteToGuildReceived), m_PlayerData.PlayerAccountID);
            }

            private void RemovePlayerFromGuildHandler(object sender)
            {
                GameSettings.Instance.Player.RequestDismissFromGuild(new ResponseReciver.DataRecivedHandler(DismissFromGuildReceived), m_PlayerData.PlayerAccountID);
            }

            /// <summary>
            /// The invited message is shown first in every case; AlreadyInGuild or GuildFull then
            /// adds a second message.
            /// </summary>
            void InviteToGuildReceived(SFSObject data)
            {
                ObjectInfoController.Instance.HideWindow();
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.InvitedToGuild);

                if (data.ContainsKey("AlreadyInGuild"))
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildRequestPlayerInGuild);
                }
                else if (data.ContainsKey("GuildFull"))
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildInviteGuildIsFull);
                }
            }

            void DismissFromGuildReceived(SFSObject data)
            {
                ObjectInfoController.Instance.HideWindow();
                IslandWindowsManager.Instance.HideAllWindows();
                // The chat system message about the player leaving goes out only when the reply
                // has a success key; the windows close either way.
                if (data.ContainsKey("success"))
                {
                    ChatManager.Instance.SendSystemMessageLeaveGuild(m_PlayerData.PlayerAccountID, m_PlayerData.PlayerName);
                }
            }

        }

        class PlayerHelper : AdminPlayers
        {
            public PlayerHelper(ObjectInfo prefab, ScoreDataPlayer playerData, UILabel titleLabel, bool isInGuildWindow, Action<ScoreDataPlayer> onVisitPlayersGuild, bool isChat, bool playerIsMuted, UIButtonClick.MouseUpClickHeadler muteButtonHandler, bool canPvPRequest)
                : base(prefab, playerData, titleLabel, isInGuildWindow, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest)
            {
            }
        }

        /// <summary>
        /// Adds promote and demote buttons for co-leaders and leaders, after the admin and shared
        /// buttons.
        /// </summary>
        class LeadPlayers : AdminPlayers
        {
            public LeadPlayers(ObjectInfo prefab, ScoreDataPlayer playerData, UILabel titleLabel, bool isInGuildWindow, Action<ScoreDataPlayer> onVisitPlayersGuild, bool isChat, bool playerIsMuted, UIButtonClick.MouseUpClickHeadler muteButtonHandler, bool canPvPRequest)
                : base(prefab, playerData, titleLabel, isInGuildWindow, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest)
            {
            }

            public override List<ObjectInfo> CreateWindow(GameObject parent)
            {
                List<ObjectInfo> list = base.CreateWindow(parent);

                // These buttons appear only in the guild window, for a target in the viewer's own
                // guild.
                if (GuildWindowIsOpen() && m_PlayerData.IsInGuild && m_PlayerData.GuildData.IsPlayerGuild())
                {
                    // Promote needs the target's value to exceed the viewer's by at least two, so
                    // nobody is raised to the viewer's own level. A viewer at 1 can promote a
                    // target at 3 but not one at 2.
                    if (m_PlayerData.GuildData.PlayerType - 1 >
                        GameSettings.Instance.Player.PlayerGuild.PlayerType
                        )
                    {
                        list.Add(CreateWidget(parent));

                        PlayerInfoButton button = list[list.Count - 1] as PlayerInfoButton;
                        button.Button.AddCallback(IncreasePlayerType);
                        button.ButtonLabel.text = LocalizationManager.GetText("VisitPlayerAndGuildUp");
                    }

                    // Demote needs a value greater than the viewer's and below Member, so a Member
                    // target never gets this button.
                    if (m_PlayerData.GuildData.PlayerType > GameSettings.Instance.Player.PlayerGuild.PlayerType
                        && m_PlayerData.GuildData.PlayerType < ScoreDataGuild.PlayerTypes.Member
                        )
                    {
                        list.Add(CreateWidget(parent));

                        PlayerInfoButton button = list[list.Count - 1] as PlayerInfoButton;
                        button.Button.AddCallback(DecreasePlayerType);
                        button.ButtonLabel.text = LocalizationManager.GetText("VisitPlayerAndGuildDown");
                    }
                }

                return list;
            }

            private void IncreasePlayerType(object sender)
            {
                // Promotion lowers the enum value by one, clamped to 0..3, so a target at 2
                // becomes 1. The new role goes to the server as the enum's name.
                ScoreDataGuild.PlayerTypes playerType = (ScoreDataGuild.PlayerTypes)Mathf.Clamp((int)m_PlayerData.GuildData.PlayerType - 1, 0, 3);
                GameSettings.Instance.Player.RequestSetGuildRole(new global::melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(SetGuildRoleReceived), m_PlayerData.PlayerAccountID, playerType.ToString());
            }

            private void DecreasePlayerType(object sender)
            {
                // Demotion raises the value by one within the same clamp; a value of 3 stays 3.
                ScoreDataGuild.PlayerTypes playerType = (ScoreDataGuild.PlayerTypes)Mathf.Clamp((int)m_PlayerData.GuildData.PlayerType + 1, 0, 3);
                GameSettings.Instance.Player.RequestSetGuildRole(new global::melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(SetGuildRoleReceived), m_PlayerData.PlayerAccountID, playerType.ToString());
            }

            /// <summary>
            /// Closes the popup and all island windows on any reply, without reading it.
            /// </summary>
            private void SetGuildRoleReceived(SFSObject data)
            {
                ObjectInfoController.Instance.HideWindow();
                IslandWindowsManager.Instance.HideAllWindows();
            }
        }

        /// <summary>
        /// No overrides: co-leaders and leaders differ only through the viewer's own PlayerType in
        /// the LeadPlayers comparisons.
        /// </summary>
        class PlayerCoLeader : LeadPlayers
        {
            public PlayerCoLeader(ObjectInfo prefab, ScoreDataPlayer playerData, UILabel titleLabel, bool isInGuildWindow, Action<ScoreDataPlayer> onVisitPlayersGuild, bool isChat, bool playerIsMuted, UIButtonClick.MouseUpClickHeadler muteButtonHandler, bool canPvPRequest) : base(prefab, playerData, titleLabel, isInGuildWindow, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest) { }
        }

        class PlayerLeader : LeadPlayers
        {
            public PlayerLeader(ObjectInfo prefab, ScoreDataPlayer playerData, UILabel titleLabel, bool isInGuildWindow, Action<ScoreDataPlayer> onVisitPlayersGuild, bool isChat, bool playerIsMuted, UIButtonClick.MouseUpClickHeadler muteButtonHandler, bool canPvPRequest) : base(prefab, playerData, titleLabel, isInGuildWindow, onVisitPlayersGuild, isChat, playerIsMuted, muteButtonHandler, canPvPRequest) { }
        }

    } //class
} //namespace
