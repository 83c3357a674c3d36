using melritec.unity;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.popup;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J52_LevelUpTests
    {
        [Fact]
        public void HeroLevelUpShowsTheLeaguesWindowWithoutSocialButtonsAndOkLeadsToRateMe()
        {
            Game.StartGame(d => d.Account().PutInt("heroLevel", 2));
            IslandScene.Load(() =>
            {
                SceneSetup.Add<PopupManager>();
                var prefab = SceneSetup.Prefab<LevelUpLeagues>().GetComponent<LevelUpLeagues>();
                prefab.gameObject.AddComponent<Animation>().clip = new AnimationClip { length = 1f };
                prefab.ShareButton.gameObject.SetActive(false);
                prefab.LikeButton.gameObject.SetActive(false);
                IslandUIManager.Instance.HeroLevelUpLeagueAnimPrefab = prefab;
            }, () => Object.FindObjectOfType<LevelUp>() != null);
            EngineLoop.Run(2);

            var levelUp = Object.FindObjectOfType<LevelUpLeagues>();
            Assert.Equal("2", levelUp.Level.text);
            Assert.Equal(LocalizationManager.GetText("LeagueReachedLevelUp"), levelUp.LeagueTitle.text);
            Assert.Equal(LocalizationManager.GetText("League0") + " III", levelUp.LeagueLabel.text);
            Assert.Equal("League0", levelUp.LeagueSprite.spriteName);
            Assert.False(levelUp.ShareButton.gameObject.activeSelf);
            Assert.False(levelUp.LikeButton.gameObject.activeSelf);
            Assert.Contains(SA.AndroidNative.Firebase.Analytics.Events, e => e.StartsWith("new_heroLvl param1=2 "));

            levelUp.OK.CallMouseUpEvent();
            EngineLoop.Run(15);
            Assert.True(levelUp == null);
            Assert.Equal(2, PlayerPrefs.GetInt("heroLevel", 1));
            var rateMe = Assert.IsType<InformationWindowOkCancelClose>(InformationWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal(LocalizationManager.GetText("RateMeTitle"), rateMe.Title.text);

            rateMe.ButtonOkHandler.CallMouseUpEvent();
            Assert.Contains("market://details?id=com.talrinix.game.free.piratebattles", EngineLoop.OpenedUrls);
            Assert.Equal(1, PlayerPrefs.GetInt("DontShowRateMe", 0));
        }
    }
}
