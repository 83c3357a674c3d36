using System;
using melritec.unity.advertising;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class RewardedVideoController : MonoBehaviour
    {
        private static RewardedVideoController m_Instance;

        public static RewardedVideoController Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new GameObject("RewardedVideoController").AddComponent<RewardedVideoController>();
                }
                return m_Instance;
            }
        }

        public void ShowRewardedVideo()
        {
            AdvertisingManager manager = AdvertisingManager.Instance;
            if (manager == null || !manager.VideoInitialized)
            {
                VideoFailedHandler();
                return;
            }
            manager.ClearLocalVideoEvents();
            manager.SetDidFailedToLoadVideoEvent(VideoFailedHandler);
            manager.AddDidCompleteVideoEvent(VideoCompleteHandler);
            manager.ShowVideo();
        }

        public void GetMysteryBoxRewardReceived(SFSObject data)
        {
            if (!data.ContainsKey("amount"))
            {
                return;
            }
            int amount = data.GetInt("amount");
            var player = GameSettings.Instance.Player;
            switch ((ResourceTypes)Enum.Parse(typeof(ResourceTypes), data.GetUtfString("resType")))
            {
                case ResourceTypes.Gold:
                    player.PlayerResources.Gold = Mathf.Min(player.PlayerResources.Gold + amount, player.MaxPlayerResourcesAmount.MaxGold);
                    break;
                case ResourceTypes.Rum:
                    player.PlayerResources.Rum = Mathf.Min(player.PlayerResources.Rum + amount, player.MaxPlayerResourcesAmount.MaxRum);
                    break;
                case ResourceTypes.Crystals:
                    player.PlayerResources.CrystalMoney += amount;
                    break;
            }
            IslandUIManager.Instance.UpdateUIResources();
        }

        private void VideoCompleteHandler()
        {
            GameSettings.Instance.Player.RequestGetMysteryBoxReward(GetMysteryBoxRewardReceived);
        }

        private void VideoFailedHandler()
        {
            IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.RewardedVideoFailed);
        }
    }
}
