/*
 * Runs a drop-down window for asking Facebook friends for rum, giving them rum or inviting them.
 * Init localizes the texts and wires the buttons. With any friends it lays out one item per
 * friend, two per row, preselects them all and starts loading their icons. With none it switches
 * to invite mode. Sending maps the selected items to their Facebook IDs and calls FB.AppRequest.
 * In give mode the returned request id is then reported to the game server before the window
 * closes. Every close path re-enables SelectMission input before hiding.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using melritec.unity.analytics;

namespace melritec.unity.pirates.island
{
    public class IslandAskGiftsManager : DropDownWindow, IFacebookIconLoader
    {
        /// <summary>
        /// Resources path of the invite picture, loaded in invite mode and unloaded when the screen
        /// disappears.
        /// </summary>
        private const string m_INVITE_TEXTURE_RPATH = "Textures/Island/UI/invite_";

        #region Public fields
        public static IslandAskGiftsManager Instance;

        public UIButtonClick Close;
        public UIButtonClick Send;
        public UIToggle SelectAllPlayersToggle;

        public TMPro.TextMeshPro Title;
        public UILabel SendToAllTitle;
        public UILabel SendTitle;

        public GameObject ItemParent;

        public IslandGiftsItem GiftItemPrefab;
        
        public GameObject PaperBG;
        public UITexture InviteIcon;
        public UILabel LoginTitle;
        public UILabel DescriptionLabel;

        #endregion

        #region Private fields

        List<IslandGiftsItem> m_PlayerItemsList = new List<IslandGiftsItem>();
        /// <summary>
        /// Selected items keyed by string; this class only reads and counts it, and entries arrive
        /// through SelectedPlayersList.
        /// </summary>
        Dictionary<string, IslandGiftsItem> m_SelectedPlayerItemsList = new Dictionary<string, IslandGiftsItem>();
        /// <summary>
        /// IDs from the latest send, kept so GiveRumRequestCallback can pass the same recipients to
        /// the server.
        /// </summary>
        List<string> m_SelectedPlayersId;

        /// <summary>
        /// One slot per friend, indexed by an item's position in m_PlayerItemsList, filled as icons
        /// finish loading.
        /// </summary>
        Texture2D[] m_PlayerIconTextures;

        #endregion

        #region Public properties

        public Dictionary<string, IslandGiftsItem> SelectedPlayersList
        {
            get { return m_SelectedPlayerItemsList; }
            set { m_SelectedPlayerItemsList = value; }
        }

        #endregion

        #region Unity lifecicle

        void Awake()
        {
            Instance = this;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// SelectMission input is disabled while the window is open; the screen-disappeared handler
        /// is subscribed only after base.Init.
        /// </summary>
        public override void Init()
        {
            if (SelectMission.Instance != null)
            {
                SelectMission.Instance.DisableInput(true);
            }

            Title.text = LocalizationManager.GetText("AskRumTitle");
            SendToAllTitle.text = LocalizationManager.GetText("AskRumToAllDescripton");
            SendTitle.text = LocalizationManager.GetText("AskRumToAllTitle");

            Send.AddCallback(SendAskRumRequestHandler);
            Close.OnMouseUpClick += Close_OnMouseUpClick;
            SelectAllPlayersToggle.GetComponent<UIButtonClick>().AddCallback(OnSelectAllPlayersToggle);
            // Sized to the whole friend list, including any entry for the player, so every item
            // index fits.
            m_PlayerIconTextures = new Texture2D[GameSettings.Instance.Player.PlayerFacebookFriends.Count];

            if (GameSettings.Instance.Player.PlayerFacebookFriends.Count > 0)
            {
                FillGiftList();
            }
            else
            {
                SwitchToInviteMode();
            }

            base.Init();
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
        }


        void m_Controller_OnScreenDisappeared(object sender)
        {
            UnityEngine.Resources.UnloadAsset(InviteIcon.mainTexture);
        }

        /// <summary>
        /// Items go two per row: an even index starts a new row at x 0 and 200 lower, an odd one
        /// moves 575 right. Indices 0 to 3 land at (0,0), (575,0), (0,-200) and (575,-200), since
        /// the offset starts at 200.
        /// </summary>
        void FillGiftList()
        {
            float convertPixelsToUnits = 0;
            float verticalOffset = 200;
            int count = 0;

            foreach (int playerID in GameSettings.Instance.Player.PlayerFacebookFriends.Keys)
            {
                // A friend entry whose account ID equals the player's own gets no item.
                if (!GameSettings.Instance.Player.PlayerFacebookFriends[playerID].PlayerAccountID.Equals(GameSettings.Instance.Player.PlayerCharacter.ID))
                {
                    IslandGiftsItem giftItem = (IslandGiftsItem)GameObject.Instantiate(GiftItemPrefab);
                    giftItem.transform.parent = ItemParent.transform;
                    giftItem.transform.localScale = Vector3.one;
                    giftItem.PlayerName.text = GameSettings.Instance.Player.PlayerFacebookFriends[playerID].PlayerName;
                    // The slot is normally still empty here; LoadIconCallback sets the texture
                    // when the icon arrives.
                    giftItem.PlayerIcon.mainTexture = m_PlayerIconTextures[count];
                    giftItem.PlayerID = GameSettings.Instance.Player.PlayerFacebookFriends[playerID].FacebookID;
                    // The index passed is the item's position in m_PlayerItemsList, which the
                    // callback uses to find the item.
                    LoadIcon(GameSettings.Instance.Player.PlayerFacebookFriends[playerID].FacebookID, count);

                    if (count % 2 == 0)
                    {
                        convertPixelsToUnits = 0;
                        verticalOffset = verticalOffset - 200;
                    }
                    else
                    {
                        convertPixelsToUnits = convertPixelsToUnits + 575;
                    }

                    giftItem.transform.localPosition = new Vector3(convertPixelsToUnits, verticalOffset, 0);
                    m_PlayerItemsList.Add(giftItem);

                    count++;
                }
            }

            // Every friend starts selected, and each item's SelectToggle is called.
            SelectAllPlayersToggle.value = true;
            SelectAllPlayers(true);
        }

        public void SwitchToGiveRumMode()
        {
            Title.text = LocalizationManager.GetText("AskRumGiveRumTitle");
            SendTitle.text = LocalizationManager.GetText("GiveRumOK");
            // ResetEvents removes the ask callback, so Send only gives rum afterwards.
            Send.ResetEvents();
            Send.AddCallback(SendGiveRumRequest);
        }

        void SwitchToInviteMode()
        {
            Title.text = LocalizationManager.GetText("FBFTitleConnected");
            LoginTitle.text = LocalizationManager.GetText("FBFTitleTextConnected");
            DescriptionLabel.text = LocalizationManager.GetText("FBFDescriptionConnected");
            SendTitle.text = LocalizationManager.GetText("FacebookInviteTitle");



            PaperBG.gameObject.SetActive(true);
            InviteIcon.gameObject.SetActive(true);
            LoginTitle.gameObject.SetActive(true);
            DescriptionLabel.gameObject.SetActive(true);
            SelectAllPlayersToggle.gameObject.SetActive(false);
            SendToAllTitle.gameObject.SetActive(false);

            Send.ResetEvents();
            Send.AddCallback(InviteHandler);

            // Set after the mode switch; m_Controller_OnScreenDisappeared unloads this asset.
            InviteIcon.mainTexture = UnityEngine.Resources.Load(m_INVITE_TEXTURE_RPATH) as Texture;

        }


        /// <summary>
        /// The master toggle is on only when every item is checked; an empty list counts as all
        /// checked.
        /// </summary>
        public void CheckAllPlayersAreSelected()
        {
            int count = 0;
            foreach (IslandGiftsItem player in m_PlayerItemsList)
            {
                if (player.IsChecked)
                {
                    count++;
                }
            }

            if (count == m_PlayerItemsList.Count)
            {
                SelectAllPlayersToggle.value = true;
            }
            else
            {
                SelectAllPlayersToggle.value = false;
            }
        }

        #endregion

        #region Private methods

        void SelectAllPlayers(bool callOnCheck)
        {
            foreach (IslandGiftsItem player in m_PlayerItemsList)
            {
                // Copies the master toggle's value onto each item; callOnCheck also lets each item
                // run its own selection logic.
                player.SelectPlayerToggle.value = SelectAllPlayersToggle.value;
                if (callOnCheck)
                {
                    player.SelectToggle();
                }
            }
        }

        void OnSelectAllPlayersToggle(object sender)
        {
            SelectAllPlayers(true);
        }

        void InviteHandler(object sender)
        {
            // Both buttons stay disabled while the friend selector is open; InviteRequestHandler
            // re-enables them whatever the result.
            EnableInput(false);
            FacebookUtils.CallAppRequestAsFriendSelector(FacebookUtils.InviteTitle, InviteRequestHandler);
        }

        void SendAskRumRequestHandler(object sender)
        {
            // Nothing selected means no request is sent and the window stays open.
            if (m_SelectedPlayerItemsList.Count == 0)
            {
                return;
            }

            m_SelectedPlayersId = new List<string>();
            foreach (string playerID in Instance.SelectedPlayersList.Keys)
            {
                m_SelectedPlayersId.Add(m_SelectedPlayerItemsList[playerID].PlayerID);
            }
            // The callback tracks analytics and closes the window whatever the result.
            FB.AppRequest(Title.text, m_SelectedPlayersId, null, null, null, FacebookUtils.AskRumTag, Title.text, SendRumRequestCallback);
        }

        public void SendGiveRumRequest(object sender)
        {
            if (m_SelectedPlayerItemsList.Count == 0)
            {
                return;
            }

            m_SelectedPlayersId = new List<string>();
            foreach (string playerID in Instance.SelectedPlayersList.Keys)
            {
                m_SelectedPlayersId.Add(m_SelectedPlayerItemsList[playerID].PlayerID);
            }
            FB.AppRequest(Title.text, m_SelectedPlayersId, null, null, null, FacebookUtils.GiveRumTag, Title.text, GiveRumRequestCallback);
        }

        void SendRumRequestCallback(IResult result)
        {
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.FacebookSendrum));

            if (SelectMission.Instance != null)
            {
                SelectMission.Instance.DisableInput(false);
            }
            Hide();
        }

        void GiveRumRequestCallback(IResult result)
        {
            Dictionary<string, object> response = FacebookUtils.ParseResult(result);
            object requestObj;
            // Without a response or a "request" value the window closes and the server is not
            // told.
            if (response == null || !response.TryGetValue("request", out requestObj) || requestObj == null)
            {
                CloseHandler();
                return;
            }
            string requestID = requestObj.ToString();
            // The server receives the gift type, the sender, the stored recipients and the request
            // id; its confirmation closes the window.
            GameSettings.Instance.Player.RequestSendGiftToFriends(ConfirmSendGiftToFriendReceived, FacebookUtils.RumGiftType,
                                                                  FacebookUtils.UserID(), m_SelectedPlayersId.ToArray(),
                                                                  requestID);
        }

        void ConfirmSendGiftToFriendReceived(SFSObject data)
        {
            CloseHandler();
        }

        void RequestAskGiftFromFriendsReceived(SFSObject data)
        {
            CloseHandler();

        }

        void InviteRequestHandler(IResult result)
        {
            EnableInput(true);
        }

        void CloseHandler()
        {
            if (SelectMission.Instance != null)
            {
                SelectMission.Instance.DisableInput(false);
            }
            Hide();
        }

        void Close_OnMouseUpClick(object sender)
        {
            if (SelectMission.Instance != null)
            {
                SelectMission.Instance.DisableInput(false);
            }
            Hide();
        }

        void EnableInput(bool state)
        {
            Close.GetComponent<Collider>().enabled = state;
            Send.GetComponent<Collider>().enabled = state;
        }

        public void LoadIcon(string playerID, int index)
        {
            StartCoroutine(FacebookIconLoader.Instance.LoadFacebookIcon(playerID, index, LoadIconCallback, false));        
        }

        public void LoadIconCallback(Texture2D texture, int index, string playerID)
        {
            m_PlayerIconTextures[index] = texture;
            // The texture is stored even if no item exists at that index or it has no icon widget.
            if (m_PlayerItemsList != null && m_PlayerItemsList.Count > index && m_PlayerItemsList[index].PlayerIcon != null)
            {
                m_PlayerItemsList[index].PlayerIcon.mainTexture = m_PlayerIconTextures[index];
            }
        }

        public void ClearTextures()
        {
            FacebookIconLoader.Instance.ClearTextures();
        }

        #endregion
    }
}
