/*
 * Shows a drop-down window announcing a guild or PvP tournament reward. Init fills in the texts
 * and shows the window. The button asks the server for the reward, and the response adds the
 * summed crystals to the player and hides the window. When the window finishes disappearing, the
 * caller's handler runs once.
 */
using UnityEngine;
using TMPro;

using melritec.unity.pirates;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui.island;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.ui.island
{
    public class IslandGuildTournament : DropDownWindow
    {
        public UIButtonClick Button;
        public TextMeshPro TitleLabel;
        public UILabel DescriptionLabel;
        public UILabel CrystalssAmountLabel;
        public UILabel ButtonLabel;

        private System.Action m_OnButtonHandler;
        private int m_Rating;


        // Use this for initialization
        void Start()
        {
            Button.AddCallback(ButtonHandler);
            TitleLabel.text = LocalizationManager.GetText("TournamentGetRewardTitle");
            ButtonLabel.text = LocalizationManager.GetText("TournamentGetRewardButton");
        }

        /// <summary>
        /// Guild tournaments format the text with the guild name and the rating, while PvP formats
        /// it with the rating alone. Every call adds another disappearance subscription, but the
        /// handler is cleared after its first run.
        /// </summary>
        public void Init(int rating, int reward, System.Action onButtonHandler, bool pvp = false)
        {
            m_OnButtonHandler = onButtonHandler;
            if (!pvp)
            {   
                DescriptionLabel.text = string.Format(LocalizationManager.GetText("TournamentGetRewardText"), GameSettings.Instance.Player.PlayerGuild.GuildName, rating);
            }
            else
            {
                DescriptionLabel.text = string.Format(LocalizationManager.GetText("PvPTournamentGetRewardText"), rating);
            }

            CrystalssAmountLabel.text = reward.ToString();
            m_Rating = rating;
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
            Show();
        }

        private void m_Controller_OnScreenDisappeared(System.Object sender)
        {
            if (m_OnButtonHandler != null)
            {
                m_OnButtonHandler();
                m_OnButtonHandler = null;
            }
        }

        void ButtonHandler(System.Object sender)
        {
            GameSettings.Instance.Player.RequestObtainTournamentsReward(ObtainTournamentsRewardReceived);
        }

        /// <summary>
        /// Adds up rewardAmount across all entries; for example, entries of 50 and 25 give 75
        /// crystals. A missing array gives 0, but the reward is still marked as obtained and the
        /// window is still hidden.
        /// </summary>
        private void ObtainTournamentsRewardReceived(SFSObject data)
        {
            int reward = 0;

            ISFSArray rewardArray = data.GetSFSArray("reward");

            if (rewardArray!=null)
            {
                foreach (SFSObject rewardInfo in rewardArray)
                {
                    reward += rewardInfo.GetInt("rewardAmount");
                }
            }

            TournamentData.ObtainReward();

            GameSettings.Instance.Player.PlayerResources.CrystalMoney += reward;

            IslandUIManager.Instance.UpdateUIResources();

            Hide();
        }


    }
}
