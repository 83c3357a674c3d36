/*
 * Shows the Facebook connect prompt on the island score screen. Pressing its button starts a
 * Facebook login and locks input until the login succeeds or is cancelled. On success the prompt
 * hides itself, and the score manager shows its invite button and loads Facebook players.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandScoreInvite : MonoBehaviour
    {
        public UIButtonClick Facebook;
        public UILabel FacebookTitle;
        public UILabel InviteTitle;
        public UILabel InvitDescription;
        public GameObject ConnectObj;

        void Start()
        {
            Facebook.AddCallback(OnFacebook);

            FacebookTitle.text = LocalizationManager.GetText("FacebookTitle");
            InviteTitle.text = LocalizationManager.GetText("InviteTitle");
            InvitDescription.text = LocalizationManager.GetText("InviteDescription");
        }

        private void OnFacebook(object sender)
        {
            FacebookUtils.Login(SocialLoginRecivedHandler, LoginCancelledHandler);
            EnableInput(false);
        }

        private void SocialLoginRecivedHandler()
        {
            SetFacebookConnected();
            EnableInput(true);
        }

        private void LoginCancelledHandler()
        {
            EnableInput(true);
        }

        private void SetFacebookConnected()
        {
            gameObject.SetActive(false);
            IslandScoreManager.Instance.InviteToFacebookButton.SetActive(true);
            IslandScoreManager.Instance.LoadFacebookPlayers();
        }

        /// <summary>
        /// Toggles colliders rather than whole objects, so the score screen's three tabs, its close
        /// button and the Facebook button stay visible while ignoring clicks.
        /// </summary>
        private void EnableInput(bool state)
        {
            IslandScoreManager.Instance.TabFacebook.GetComponent<Collider>().enabled = state;
            IslandScoreManager.Instance.TabPlayer.GetComponent<Collider>().enabled = state;
            IslandScoreManager.Instance.TabLeagues.GetComponent<Collider>().enabled = state;
            IslandScoreManager.Instance.Close.GetComponent<Collider>().enabled = state;
            Facebook.GetComponent<Collider>().enabled = state;
        }
    }
}
