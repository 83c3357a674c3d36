using System;
using System.Collections.Generic;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    /// <summary>
    /// Handles onscreen guild customization on the top players window.
    /// </summary>
    public class GuildTopPlayersController : MonoBehaviour
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        public static GuildTopPlayersController Instance;

        /// <summary>
        /// Onscreen label for guild name
        /// </summary>
        public UILabel GuildName;

        /// <summary>
        /// Onscreen label for guild description
        /// </summary>
        public UILabel GuildDescription;
        
        public UILabel EnterGuildButtonLabel;
        
        public UILabel EditGuildButtonLabel;
        
        public UILabel BackButtonLabel;
        
        public UIButtonClick EnterGuildButton;
        
        public UIButtonClick EditGuildButton;
        
        public UIButtonClick BackButton;

        /// <summary>
        /// Onscreen Icon parent GameObject
        /// </summary>
        public GameObject GuildIcon;
        
        /// <summary>
        /// Items parent
        /// </summary>
        public GameObject ItemsParent;

        /// <summary>
        /// Loader controller for players items
        /// </summary>
        public ItemLoader GuildPlayersLoader;    

        /// <summary>
        /// Data parameters in guild description (trophic, players, etc.)
        /// </summary>
        public GuildInfo[] GuildsInfo;
        
        /// <summary>
        /// Closes screen callback
        /// </summary>
        private Action OnBack;
        
        /// <summary>
        /// Completed callback.
        /// Called after all data has been loaded
        /// </summary>
        private Action OnFill;
        
        /// <summary>
        /// Click flag.
        /// Used to prevent double clicks.
        /// </summary>
        private bool m_Click;
        
        /// <summary>
        /// Data initialized flag
        /// </summary>
        private bool m_IsInit;
        
         /// <summary>
        /// Scrollview attached panel
        /// </summary>
        private UIPanel m_ScrollVIewPanel;

        /// <summary>
        /// Players items
        /// </summary>
        private List<ScoreItemBase> m_Items = new List<ScoreItemBase>();
        
        /// <summary>
        /// Data of selected guild players
        /// </summary>
        private List<ScoreDataPlayer> m_GuildPlayersData = new List<ScoreDataPlayer>();
        
        /// <summary>
        /// Controller for onscreen guild icon loading and building
        /// </summary>
        private GuildIconController m_IconController;
        
        /// <summary>
        /// ScrollView initial transform and clip settings
        /// </summary>
        private ScrollViewInitData m_ScrollViewOffset;
        
        /// <summary>
        /// Current inspecting guild data
        /// </summary>
        private ScoreDataGuild m_CurGuild;
        
        /// <summary>
        /// Leave guild tournament time limit
        /// </summary>
        private const long m_LEAVE_GUILD_TOURNAMENT_LEFT_TIME = 2 * 24 * 60 * 60;    // 2 days
        
        /// <summary>
        /// Is controller initialized
        /// </summary>
        public bool IsInit
        {
            get
            {
                return m_IsInit;
            }
        }

        /// <summary>
        /// Initializing event listeners
        /// </summary>
        private void Start()
        {
            //Loading instance reference
            Instance = this;
            //Window caption localization
            EditGuildButtonLabel.text = LocalizationManager.GetText("GuildEdit");
            BackButtonLabel.text = LocalizationManager.GetText("CustomizeShipsBack");
            GuildsInfo[0].InfoKey.text = LocalizationManager.GetText("GuildInfoScore");
            GuildsInfo[1].InfoKey.text = LocalizationManager.GetText("GuildInfoPlayers");
            GuildsInfo[2].InfoKey.text = LocalizationManager.GetText("GuildInfoType");
            GuildsInfo[3].InfoKey.text = LocalizationManager.GetText("GuildInfoLevelRequire");
            
            //Getting scrollview parameters
            m_ScrollVIewPanel = ItemsParent.transform.parent.GetComponent<UIPanel>();
            m_ScrollViewOffset = new ScrollViewInitData(m_ScrollVIewPanel.transform.localPosition.y, m_ScrollVIewPanel.clipOffset.y);
        }
        
        /// <summary>
        /// Initializes states of all buttons and loads players onscreen
        /// </summary>
        /// <param name="data">Current inspecting guild data</param>
        /// <param name="onBack">Closes guild info window callback</param>
        /// <param name="onFill">Callback which will be invoked when all data will be loaded onscreen. Used in cases when loading is not finished right after Init() called</param>
        public void Init(ScoreDataGuild data, Action onBack, Action onFill = null)
        {
            //No need to call that, if guild info window is working
            if (m_IsInit)
            {
                return;
            }

            m_CurGuild = data;
            //Setting up window script callbacks
            OnBack = onBack;
            OnFill = onFill;

            //Setting up guild data onscreen
            GuildName.text = data.GuildName;
            GuildDescription.text = data.GuildDescription;
            GuildsInfo[(int)GuildInfoTypes.Score].InfoParam.text = data.TrophyCount.ToString();
            GuildsInfo[(int)GuildInfoTypes.Players].InfoParam.text = string.Format("{0}/{1}", data.PlayersCount, 30);
            GuildsInfo[(int)GuildInfoTypes.Type].InfoParam.text =
                LocalizationManager.GetText(string.Format("GuildType{0}", data.GuildType));
            GuildsInfo[(int)GuildInfoTypes.Level].InfoParam.text = data.LevelRequire.ToString();
            
            
            //Creating onscreen guild icon
            m_IconController = PrefabsLibrary.Instance.CreateIslandGuildIcon(GuildIcon);
            m_IconController.BuildIcon(data.IconData);

            //First adding callbacks which can be useful for several buttons 
            if (EditGuildButton != null)
            {
                EditGuildButton.AddCallback(EditGuildHandler);
            }
            
            
            //and after that calculating how buttons parameters and callbacks should be changed, depending on current window inspecting state and cases

            IButtonStates buttonState = null;
            if (GameSettings.Instance.Player.IsInGuild)     //Player is in guild and still not in this guild on the window
            {               
                //Depending on player type in his guild 
                switch (GameSettings.Instance.Player.PlayerGuild.PlayerType)
                {
                    case ScoreDataGuild.PlayerTypes.Leader:
                    case ScoreDataGuild.PlayerTypes.Cooleader:
                        buttonState = new ButtonStatesLeader(BackButton, EnterGuildButton, EditGuildButton, EnterGuildButtonLabel, LeaveGuildHandler, EnterGuildHandler);
                        break;
                    case ScoreDataGuild.PlayerTypes.Assistant:
                        buttonState = new ButtonStatesHelper(BackButton, EnterGuildButton, EditGuildButton, EnterGuildButtonLabel, LeaveGuildHandler, EnterGuildHandler);
                        break;
                    case ScoreDataGuild.PlayerTypes.Member:
                        buttonState = new ButtonStatesPlayer(BackButton, EnterGuildButton, EditGuildButton, EnterGuildButtonLabel, LeaveGuildHandler, EnterGuildHandler);
                        break;
                }
            }
            else    //player without guild
            {
                buttonState = new ButtonStatesNoGuild(BackButton, EnterGuildButton, EditGuildButton, EnterGuildButtonLabel, LeaveGuildHandler, EnterGuildHandler);
            }


            //Setting appropriate state of all buttons depending on what was selected
            bool isPlayerGuild = GameSettings.Instance.Player.IsInGuild && m_CurGuild.IsPlayerGuild();
            buttonState.SetButtonState(onBack == null, GameSettings.Instance.Player.IsInGuild,
                data.GuildType == ScoreDataGuild.GuildTypes.Closed, isPlayerGuild, m_CurGuild.IsFull());

            //Init close button (is present in Leave/Enter button window)
            if (onBack == null)
            {
                BackButton.gameObject.SetActive(false);
            }
            else
            {
                BackButton.AddCallback(BackHandler);
            }

            //Requesting guild members onscreen
            GameSettings.Instance.Player.RequestGuildMembers(response =>
            {
                //Response is applied only to the guild it was requested for
                if (m_CurGuild == data)
                {
                    GuildMembersReceived(response);
                }
            }, data.ID);
        }

        /// <summary>
        /// Cleate guild items data
        /// </summary>
        public void ResetGuildData()
        {
            ClearItems();
        }

        /// <summary>
        /// Update online status of player with ID onscreen
        /// </summary>
        /// <param name="accountID">Player ID</param>
        public void UpdateOnlineStatus(int accountID)
        {
            if (m_Items != null)
            {
                foreach (ScoreItemBase item in m_Items)
                {
                    if (item.ID == accountID)
                    {
                        item.SetOnlineStatus(OnlineGuildController.IsOnline(item.ID));
                    }
                }
            }
        }

        /// <summary>
        /// Update online status
        /// </summary>
        private void UpdateOnlineStatus()
        {
            foreach (ScoreItemBase item in m_Items)
            {
                item.SetOnlineStatus(OnlineGuildController.IsOnline(item.ID));
            }
        }
        
        /// <summary>
        /// Callback for guild members receive response.
        /// Thaking players data from received object.
        /// </summary>
        /// <param name="data">SFSObject containing players data</param>
        private void GuildMembersReceived(SFSObject data)
        {
            int rank = 1;
            m_GuildPlayersData = new List<ScoreDataPlayer>();
            ISFSArray membersData= data.GetSFSArray("membersData");
            foreach (SFSObject member in membersData)
            {
                if (member.ContainsKey("connected"))
                {
                    bool isOnline = member.GetInt("connected") == 1;
                    OnlineGuildController.SetState(member.GetInt("id"), isOnline);
                }
                
                ScoreDataGuild.PlayerTypes playerType =
                    (ScoreDataGuild.PlayerTypes) Enum.Parse(typeof (ScoreDataGuild.PlayerTypes),
                        member.GetUtfString("role"));

                m_GuildPlayersData.Add(new ScoreDataPlayer(
                    member.GetInt("id"), 
                    member.GetUtfString("heroName"),
                    member.GetInt("trophy"),
                    member.GetUtfString("league"),
                    member.GetInt("division"),
                    rank, m_CurGuild, playerType));
                rank++;
            }
            
            if (m_CurGuild.IsPlayerGuild())
            {
                int guildTrophy = CalculateGuildTrophy();
                GuildsInfo[(int)GuildInfoTypes.Score].InfoParam.text = guildTrophy.ToString();
                GameSettings.Instance.Player.PlayerGuild.TrophyCount = guildTrophy;
            }
            //Guild members and guild level data is correct only when members are fully loaded. Guild data response can be received earlier.
            GuildsInfo[(int)GuildInfoTypes.Players].InfoParam.text = string.Format("{0}/{1}", m_GuildPlayersData.Count, 30);
            
            //Creating onscreen players items for Score type of window
            GuildPlayersLoader.FillPlayers(m_GuildPlayersData, null, null, null, false, true);

            if (OnFill != null)
            {
                OnFill();
                OnFill = null;      //Callback is invoked only once, because this function can be called when needed to update onscreen data
            }
            
            m_Items.Clear();
            if (m_CurGuild.IsPlayerGuild())
            {
                //Creating onscreen players items list
                m_Items = GuildPlayersLoader.GetItems();

                //Setting correct online status for each icon
                UpdateOnlineStatus();
            }

            //Initialization complete
            m_IsInit = true;
        }
        
        /// <summary>
        /// Calculation of guild trophy which is shown onscreen under guild icon.
        /// Calculated by algorithm: 
        /// top 6 - 50% of the sum of the players.
        /// next 6 - 25% of the sum of the players.
        /// next 6 - 13% of the sum of the players.
        /// next 6 - 6% of the sum of the players.
        /// last 6 - 3% of the sum of the players.
        /// Result is rounded automatically.
        /// </summary>
        private int CalculateGuildTrophy()
        {
            float sum = 0;
            int counter = 0;
            int percents = 0;
            
            float[] trophies = new[] {0.5f, 0.25f, 0.13f, 0.06f, 0.03f};
            
            for (int i = 0; i < m_GuildPlayersData.Count; i++)
            {
                sum += m_GuildPlayersData[i].PlayerTrophy*trophies[percents];
                counter++;
                if (counter >= 6)
                {
                    percents++;
                    counter = 0;
                }
            }
            return (int) Math.Round(sum, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Destroys some onscreen items
        /// </summary>
        private void ClearItems()
        {
            if (!m_IsInit)
            {
                //Loading is still in progress: dropping pending guild and onscreen icon
                m_CurGuild = null;
                if (m_IconController != null)
                {
                    Destroy(m_IconController.gameObject);
                }
                return;
            }
            m_GuildPlayersData.Clear();

            //Destroying onscreen players items
            GuildPlayersLoader.GuildPlayersClear();
            
            //Resetting world and local positions and clip offset parameter
            m_ScrollVIewPanel.transform.localPosition = new Vector3(m_ScrollVIewPanel.transform.localPosition.x,
                m_ScrollViewOffset.TransformY, m_ScrollVIewPanel.transform.localPosition.z);

            m_ScrollVIewPanel.clipOffset = new Vector2(m_ScrollVIewPanel.clipOffset.x, m_ScrollViewOffset.OffsetY);

            //Destroying icon controller if needed
            if (m_IconController != null)
            {
                Destroy(m_IconController.gameObject);
            }

            //Disable flag to reinitialize controller when needed
            m_IsInit = false;
        }

        /// <summary>
        /// Handler invoked when player needs to leave guild when clicked on onscreen enter/quit button.
        /// </summary>
        /// <param name="sender">Click event sender</param>
        private void LeaveGuildHandler(object sender)
        {
            if (m_Click)
                return;

            if (GuildTournamentTimer.Instance.GuildLeftTime <= m_LEAVE_GUILD_TOURNAMENT_LEFT_TIME && GuildTournamentTimer.Instance.GuildLeftTime > 0)
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.CantLeaveGuildTournamentTime);
            }
            else
            {
                m_Click = true;
                IslandWindowsManager.Instance.ShowInfoWindowWithOkCancelClose(LocalizationManager.GetText("ExitConfirmationTitle"), LocalizationManager.GetText("ExitGuildConfirmationText"),
                LocalizationManager.GetText("ExitConfirmationCancell"), LocalizationManager.GetText("ExitConfirmationOk"), LeaveGuildCancelHandler, LeaveGuildOkHandler, LeaveGuildCancelHandler);
            }
        }
        
        /// <summary>
        /// Handler invoked when player pressed "Ok" button on "Are you sure you wanna leave guild" window.
        /// Sending request to leave guild and closes window
        /// </summary>
        /// <param name="sender">Click event sender</param>
        private void LeaveGuildOkHandler(object sender)
        {
            Tavern.Instance.LeaveGuild();
            IslandWindowsManager.Instance.HideAllWindows();
        }

        /// <summary>
        /// Handler invoked when player pressed "Cancel" or "Close" button on "Are you sure you wanna leave guild" window.
        /// Closes current window on top.
        /// </summary>
        /// <param name="sender">Click event sender</param>
        private void LeaveGuildCancelHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
            m_Click = false;
        }

        /// <summary>
        /// Handler for player entering onscreen guilds.
        /// Makes request to enter guild, sends corresponding messages.
        /// </summary>
        /// <param name="sender">Click event sender</param>
        private void EnterGuildHandler(object sender)
        {
            if (m_Click)
                return;

            //Check if tavern active and building
            if (Tavern.Instance == null || !Tavern.Instance.IsAvailable())
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildStructureShouldBuild);
                return;
            }

            if (m_CurGuild.GuildType == ScoreDataGuild.GuildTypes.Opened)  //Guild is of type "money and level limit, no accept required"
            {
                //And now checking if player has enough level
                if (m_CurGuild.LevelRequire <= GameSettings.Instance.Player.PlayerCharacter.level)
                {
                    m_Click = true;
                    GameSettings.Instance.Player.RequestJoinToGuild(JoinToGuildReceived, m_CurGuild.ID);
                }
                else
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildEnterLevelRequire);
                }
            }
            else if (m_CurGuild.GuildType == ScoreDataGuild.GuildTypes.RequestRequired) //Guild is open, but accept required
            {
                m_Click = true;
                GameSettings.Instance.Player.RequestJoinToGuild(JoinToGuildReceived, m_CurGuild.ID);
            }
        }

        /// <summary>
        /// Callback for join to guild request.
        /// Sends correct message depending on response, hides window if needed.
        /// </summary>
        /// <param name="data">Request response</param>
        private void JoinToGuildReceived(SFSObject data)
        {
            m_Click = false;

            if (data.ContainsKey("alreadySended"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildRequestWasSended);
            }
            else if (data.ContainsKey("ToMinLevel"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildEnterLevelRequire);
            }
            else if (data.ContainsKey("GuildFull"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildInviteGuildIsFull);
            }
            else if (data.ContainsKey("AlreadyInGuild"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildRequestPlayerInGuild);
            }
            else if (data.ContainsKey("RequestSended"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildEnterRequestSent);
                IslandWindowsManager.Instance.HideAllWindows();
            }
            else if (data.ContainsKey("Joined"))
            {
                Tavern.Instance.EnterGuild(m_CurGuild, ScoreDataGuild.PlayerTypes.Member);
                IslandWindowsManager.Instance.DisableAllWindows();
                IslandUIManager.Instance.ShowGuildInfo();
            }
        }

        /// <summary>
        /// Handler for callback when player pressed "Edit" button to change guild parameters.
        /// Checks if flag are correct and sends request for guild validation window,
        /// also saving part of current window data.
        /// </summary>
        /// <param name="sender">Click event sender</param>
        private void EditGuildHandler(object sender)
        {
            if (m_Click)
                return;

            m_Click = true;
            IslandWindowsManager.Instance.DisableAllWindows();
            IslandGuildCreateFindManager wnd =
                IslandWindowsManager.Instance.ShowGuildCreateAndFindWindow() as IslandGuildCreateFindManager;
            wnd.OnWindowDisabled += wnd_OnWindowDisabled;
            // значит открываем на изменение
            wnd.Init(false, true);
        }

        private void wnd_OnWindowDisabled(BaseWindow sender)
        {
            if (m_Click)
                m_Click = false;
        }

        /// <summary>
        /// Close guild info window callback.
        /// Disables window, destroyes onscreen items, invokes close callback if needed.
        /// </summary>
        /// <param name="sender">Click event sender</param>
        private void BackHandler(object sender)
        {
            //Window started to close (dodnt't wait until it is closed completely)
            gameObject.SetActive(false);

            //Callback invoke
            if (OnBack != null)
            {
                OnBack();
                OnBack = null;
            }
            
            //Destroying onscreen items
            ClearItems();
        }
   
        /// <summary>
        /// Data struct for scrollview initial parameters
        /// </summary>
        private struct ScrollViewInitData
        {
            /// <summary>
            /// Scrollview local y coordinate
            /// </summary>
            public float TransformY;
            
            /// <summary>
            /// Scrollview clip offset
            /// </summary>
            public float OffsetY;
            
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="transformY">Scrollview local y coordinate</param>
            /// <param name="offsetY">Scrollview clip offset</param>
            public ScrollViewInitData(float transformY, float offsetY)
            {
                TransformY = transformY;
                OffsetY = offsetY;
            }
        }
        
        /// <summary>
        /// Data types for onscreen guild information data parameters
        /// </summary>
        private enum GuildInfoTypes
        {
            /// <summary>
            /// Guild score. Param is TrophyCount
            /// </summary>
            Score = 0,
            
            /// <summary>
            /// Guild players. Param is PlayerNumber
            /// </summary>
            Players = 1,
            
            /// <summary>
            /// Guild type. Param is GuildType
            /// </summary>
            Type = 2,
            
            /// <summary>
            /// Level requirement. Param is LevelRequirement
            /// </summary>
            Level = 3,
        };
        
        /// <summary>
        /// Serializable class which represents one guild info parameter (key and param).
        /// Contains pointers to corresponding onscreen labels.
        /// </summary>
        [Serializable]
        public class GuildInfo
        {
            /// <summary>
            /// Onscreen key label
            /// </summary>
            public UILabel InfoKey;
            
            /// <summary>
            /// Onscreen param label
            /// </summary>
            public UILabel InfoParam;
        }

        private interface IButtonStates
        {
            void SetButtonState(bool isInGuildInfoWindow, bool isInGuild, bool guildIsClosed, bool isPlayerGuild,
                bool guildIsFull);
        }

        private abstract class ButtonStates : IButtonStates 
        {
            protected UIButtonClick BackButton;
            protected UIButtonClick EnterButton;
            protected UIButtonClick EditGuildButton;

            private const float m_INIT_POS = 595;
            private UILabel EnterGuildButtonLabel;
            private UIButtonClick.MouseUpClickHeadler LeaveGuildHandler;
            private UIButtonClick.MouseUpClickHeadler EnterGuildHandler;

            protected const int m_OFFSET = 320;
            public ButtonStates(UIButtonClick backButton, UIButtonClick enterButton, UIButtonClick editGuildButton, UILabel enterGuildButtonLabel,
            UIButtonClick.MouseUpClickHeadler leaveGuildHandler, UIButtonClick.MouseUpClickHeadler enterGuildHandler)
            {
                BackButton = backButton;
                EnterButton = enterButton;
                EditGuildButton = editGuildButton;
                EnterGuildButtonLabel = enterGuildButtonLabel;
                EnterGuildHandler = enterGuildHandler;
                LeaveGuildHandler = leaveGuildHandler;

                BackButton.gameObject.SetActive(true);
                EnterButton.gameObject.SetActive(true);
                EditGuildButton.gameObject.SetActive(true);
                
                //Buttons initial x position 
                Transform transform = BackButton.transform;
                EditGuildButton.transform.localPosition = EnterButton.transform.localPosition = transform.localPosition =
                    new Vector3(m_INIT_POS, BackButton.transform.localPosition.y, BackButton.transform.localPosition.z);
            }

            public virtual void SetButtonState(bool isInGuildInfoWindow, bool isInGuild, bool guildIsClosed, bool isPlayerGuild,
                bool guildIsFull)
            {
                UpdateEnterLeaveButtonLocalizationAndCallback(isInGuild);

                if (isInGuildInfoWindow)
                    BackButton.gameObject.SetActive(false);

                if ((guildIsClosed && !isPlayerGuild) || (guildIsFull
                                                          && !isPlayerGuild))
                {
                    EnterButton.gameObject.SetActive(false);
                }
            }

            protected void UpdateEnterLeaveButtonLocalizationAndCallback(bool isInGuild)
            {
                EnterButton.ResetEvents();
                
                // If player is in guild, showing leave button and settings leave handler
                if (isInGuild)
                {
                    EnterGuildButtonLabel.text = LocalizationManager.GetText("GuildLeave");
                    EnterButton.AddCallback(LeaveGuildHandler);
                }
                else     //showing enter button and settings enter guild handler
                {
                    EnterGuildButtonLabel.text = LocalizationManager.GetText("GuildEnter");
                    EnterButton.AddCallback(EnterGuildHandler);
                }
            }
        }

        private class ButtonStatesLeader : ButtonStates 
        {
            public ButtonStatesLeader(UIButtonClick backButton, UIButtonClick enterButton, UIButtonClick editGuildButton, UILabel enterGuildButtonLabel,
                UIButtonClick.MouseUpClickHeadler leaveGuildHandler, UIButtonClick.MouseUpClickHeadler enterGuildHandler) : base(
                backButton, enterButton, editGuildButton, enterGuildButtonLabel, leaveGuildHandler, enterGuildHandler)
            {
                
            }

            public override void SetButtonState(bool isInGuildInfoWindow, bool isInGuild, bool guildIsClosed, bool isPlayerGuild,
                bool guildIsFull)
            {
                base.SetButtonState(isInGuildInfoWindow, isInGuild, guildIsClosed, isPlayerGuild, guildIsFull);
                if (isInGuildInfoWindow)
                {
                    EditGuildButton.transform.localPosition += new Vector3(-m_OFFSET, 0, 0);
                }
                else
                {
                    if (!isPlayerGuild)
                    {
                        EditGuildButton.gameObject.SetActive(false);
                        EnterButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        EditGuildButton.gameObject.SetActive(true);
                        EnterButton.gameObject.SetActive(true);

                        BackButton.transform.localPosition += new Vector3(-2*m_OFFSET, 0, 0);
                        EditGuildButton.transform.localPosition += new Vector3(-m_OFFSET, 0, 0);
                    }
                }
            }
        }

        private class ButtonStatesHelper : ButtonStates
        {
            public ButtonStatesHelper(UIButtonClick backButton, UIButtonClick enterButton, UIButtonClick editGuildButton, UILabel enterGuildButtonLabel,
                UIButtonClick.MouseUpClickHeadler leaveGuildHandler, UIButtonClick.MouseUpClickHeadler enterGuildHandler) : base(
                backButton, enterButton, editGuildButton, enterGuildButtonLabel, leaveGuildHandler, enterGuildHandler)
            {
                
            }

            public override void SetButtonState(bool isInGuildInfoWindow, bool isInGuild, bool guildIsClosed, bool isPlayerGuild,
                bool guildIsFull)
            {
                base.SetButtonState(isInGuildInfoWindow, isInGuild, guildIsClosed, isPlayerGuild, guildIsFull);
                EditGuildButton.gameObject.SetActive(false);
                if (isInGuild && !isInGuildInfoWindow)
                {
                    if (isPlayerGuild)
                    {
                        BackButton.transform.localPosition += new Vector3(-m_OFFSET, 0, 0);
                    }
                    else
                    {
                        EnterButton.gameObject.SetActive(false);
                    }
                }
            }
        }

        private class ButtonStatesPlayer : ButtonStates
        {
            public ButtonStatesPlayer(UIButtonClick backButton, UIButtonClick enterButton, UIButtonClick editGuildButton, UILabel enterGuildButtonLabel,
                UIButtonClick.MouseUpClickHeadler leaveGuildHandler, UIButtonClick.MouseUpClickHeadler enterGuildHandler) : base(
                backButton, enterButton, editGuildButton, enterGuildButtonLabel, leaveGuildHandler, enterGuildHandler)
            {
                
            }

            public override void SetButtonState(bool isInGuildInfoWindow, bool isInGuild, bool guildIsClosed, bool isPlayerGuild,
                bool guildIsFull)
            {
                base.SetButtonState(isInGuildInfoWindow, isInGuild, guildIsClosed, isPlayerGuild, guildIsFull);
                EditGuildButton.gameObject.SetActive(false);
                if (isInGuild && !isInGuildInfoWindow)
                {
                    if (isPlayerGuild)
                    {
                        BackButton.transform.localPosition += new Vector3(-m_OFFSET, 0, 0);
                    }
                    else
                    {
                        EnterButton.gameObject.SetActive(false);
                    }
                }
            }
        }

        private class ButtonStatesNoGuild : ButtonStates
        {
            public ButtonStatesNoGuild(UIButtonClick backButton, UIButtonClick enterButton, UIButtonClick editGuildButton, UILabel enterGuildButtonLabel,
                UIButtonClick.MouseUpClickHeadler leaveGuildHandler, UIButtonClick.MouseUpClickHeadler enterGuildHandler) : base(
                backButton, enterButton, editGuildButton, enterGuildButtonLabel, leaveGuildHandler, enterGuildHandler)
            {
                
            }

            public override void SetButtonState(bool isInGuildInfoWindow, bool isInGuild, bool guildIsClosed, bool isPlayerGuild,
                bool guildIsFull)
            {
                base.SetButtonState(isInGuildInfoWindow, isInGuild, guildIsClosed, isPlayerGuild, guildIsFull);
                EditGuildButton.gameObject.SetActive(false);
                if (!isInGuild)
                {
                    if (!guildIsClosed && !guildIsFull)
                    {
                        BackButton.transform.localPosition += new Vector3(-m_OFFSET, 0, 0);
                    }
                    else
                    {
                        EnterButton.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
