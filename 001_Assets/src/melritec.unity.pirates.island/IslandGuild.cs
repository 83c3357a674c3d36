/*
 * Shows the guild hub window with "create" and "find" choices. Start localizes the labels once and
 * wires the three buttons. Init loads both icon textures from Resources before running the base
 * window setup, then subscribes to the controller's disappear event so those textures are unloaded
 * when the screen leaves. Both choice buttons open the same create/find window and differ only in
 * the first flag passed to its Init.
 */
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandGuild : DropDownWindow
    {
        /// <summary>
        /// Singleton
        /// </summary>
        public static IslandGuild Instance;
        
        public UIButtonClick ButtonClose;
        public UIButtonClick CreateGuild;
        public UIButtonClick FindGuild;

        public TMPro.TextMeshPro Title;
        public UILabel CreateTitleLabel;
        public UILabel FindTitleLabel;
        public UILabel CreateLabel;
        public UILabel FindLabel;
        public UILabel PriceTitleLabel;
        public UILabel PriceLabel;
        public UILabel FindDescLabel;

        public UITexture CreateIcon;
        public UITexture FindIcon;

        private const string m_PVP_TEXTURE_RPATH = 
            "Textures/Island/UI/meet_guild";

        private const string m_PVE_TEXTURE_RPATH =
            "Textures/Island/UI/create guild";

        private void Start()
        {
            Title.text = LocalizationManager.GetText("GuildCrFTitle");
            CreateTitleLabel.text = LocalizationManager.GetText("GuildCrFCreate");
            FindTitleLabel.text = LocalizationManager.GetText("GuildCrFSearch");
            CreateLabel.text = LocalizationManager.GetText("GuildCrFCreateB");
            FindLabel.text = LocalizationManager.GetText("GuildCrFFindB");
            PriceTitleLabel.text = LocalizationManager.GetText("GuildCrFCreatePrice");
            FindDescLabel.text = LocalizationManager.GetText("GuildCrFFindDesc");
            // The creation price shown is a fixed literal, not read from any settings object.
            PriceLabel.text = 300000.ToString();

            CreateGuild.AddCallback(CreateGuildButtonHandler);
            FindGuild.AddCallback(FindGuildButtonHandler);
            ButtonClose.AddCallback(CloseButtonHandler);
        }

        public override void Init()
        {
            CreateIcon.mainTexture = Resources.Load(m_PVP_TEXTURE_RPATH) as Texture;
            FindIcon.mainTexture = Resources.Load(m_PVE_TEXTURE_RPATH) as Texture;
            base.Init();
            // Subscribed after base.Init() so the handler is attached once the base window setup
            // has run.
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
        }

        /// <summary>
        /// Releases the textures Init loaded; the next Init call loads them again, so the icons are
        /// restored whenever the window reopens.
        /// </summary>
        void m_Controller_OnScreenDisappeared(object sender)
        {
            Resources.UnloadAsset(CreateIcon.mainTexture);
            Resources.UnloadAsset(FindIcon.mainTexture);
        }

        private void CreateGuildButtonHandler(object sender)
        {
            // The second false matches the create path; the edit path in GuildTopPlayersController
            // passes true instead.
            CreateGuildWnd().Init(false, false);
        }

        private void FindGuildButtonHandler(object sender)
        {
            CreateGuildWnd().Init(true, false);
        }
        
        private IslandGuildCreateFindManager CreateGuildWnd()
        {
            return IslandWindowsManager.Instance.ShowGuildCreateAndFindWindow() as IslandGuildCreateFindManager;
        }

        private void CloseButtonHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }
    }
}
