/*
 * Drop-down window that sends a Facebook friend invite when the player is logged in, or starts a
 * Facebook login otherwise. Init loads the invite texture from Resources and wires both buttons.
 * The texture is released when the controller reports that the screen has disappeared. A click on
 * the Facebook button disables both button colliders, and each outcome (invite result, login
 * success or login cancel) hides the window. Localized texts are chosen by adding Connected or
 * Disconnected to their keys, decided at Start and again after a successful login.
 */
using Facebook.Unity;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandPlayFriendsManager : melritec.unity.pirates.windows.DropDownWindow
    {
        public UIButtonClick CloseButton;
        public UIButtonClick FacebookButton;

        public TMPro.TextMeshPro Title;
        public UILabel FacebookTitle;
        public UILabel LoginText;
        public UITexture InviteTexture;
        
        private const string m_INVITE_TEXTURE_RPATH = "Textures/Island/UI/invite_to_chat";

        private string m_ConnectedKey;

        private void Start()
        {
            UpdateLocalization();
        }


        public override void Init()
        {
            InviteTexture.mainTexture = Resources.Load(m_INVITE_TEXTURE_RPATH) as Texture;
            CloseButton.OnMouseUpClick += CloseButton_OnMouseUpClick;
            FacebookButton.OnMouseUpClick += FacebookButton_OnMouseUpClick;
            base.Init();
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
        }

        private void m_Controller_OnScreenDisappeared(object sender)
        {
            // Releases the texture that Init loaded from Resources into InviteTexture.
            Resources.UnloadAsset(InviteTexture.mainTexture);
        }

        private void FacebookButton_OnMouseUpClick(object sender)
        {
            if (FacebookUtils.IsLoggedIn())
            {
                // Blocks both buttons so a second click cannot start another Facebook request
                // while this one is pending.
                EnableInput(false);
                FacebookUtils.CallAppRequestAsFriendSelector(FacebookUtils.InviteTitle, InviteHandler);
            }
            else
            {
                EnableInput(false);
                FacebookUtils.Login(SocialLoginReceivedHandler, SocialLoginCancelHandler);
            }
        }

        private void InviteHandler(IResult result)
        {
            // The result is not inspected, so the window closes whether or not an invite was sent.
            Hide();
        }

        private void SocialLoginReceivedHandler()
        {
            // Refreshes the texts so they switch to the Connected keys before the window hides.
            UpdateLocalization();
            Hide();
        }

        private void SocialLoginCancelHandler()
        {
            Hide();
        }

        private void EnableInput(bool state)
        {
            CloseButton.GetComponent<Collider>().enabled = state;
            FacebookButton.GetComponent<Collider>().enabled = state;
        }

        private void UpdateLocalization()
        {
            // Example: when logged in, Title gets the text for the key FBFTitleConnected, and
            // LoginText gets the text for FBFTitleTextConnected.
            m_ConnectedKey = FacebookUtils.IsLoggedIn() ? "Connected" : "Disconnected";
            Localize();
        }

        private void Localize()
        {
            Title.text = LocalizationManager.GetText("FBFTitle" + m_ConnectedKey);
            LoginText.text = LocalizationManager.GetText("FBFTitleText" + m_ConnectedKey);
            FacebookTitle.text = LocalizationManager.GetText("FBFDescription" + m_ConnectedKey);
        }

        private void CloseButton_OnMouseUpClick(object sender)
        {
            Hide();
        }
    }
}
