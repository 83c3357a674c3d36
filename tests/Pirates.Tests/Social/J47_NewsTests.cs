using System.Linq;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class J47_NewsTests
    {
        [Fact]
        public void UnreadNewsOpenTheReportWindowOnTheNewsTabAndTheirLink()
        {
            PlayerData player = IslandScene.Start(d =>
            {
                GameServer.Answer("RequestNews", SocialIsland.Json(
                    "{'news': [{'news_id': 7, 'title': 'New ships', 'text': 'The Dragon sails|http://127.0.0.1/news/7', 'type': 'info', 'icon_name': 'ship'}]}"));
            }, SocialIsland.ReportPrefab);
            EngineLoop.Run(20);

            Assert.Equal("english", Game.Sent("RequestNews").GetUtfString("local"));
            Assert.Equal("http://127.0.0.1/news/7", Assert.Single(player.PlayerNews).URL);
            var report = Assert.IsType<IslandReportManager>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.True(report.TabNews.GetComponent<UIToggle>().value);
            Assert.Equal("7", PlayerPrefs.GetString("rnews", ""));
            UINewsItem item = report.GetComponentsInChildren<UINewsItem>().Single();
            Assert.Equal("New ships", item.LabelTitle.text);
            Assert.True(item.ObjectIsNew.activeSelf);

            item.NewsInfoBtn.CallMouseUpEvent();
            var info = Assert.IsType<NewsInformation>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("The Dragon sails", info.LabelDescription.text);
            info.VisitButton.CallMouseUpEvent();
            Assert.Contains("http://127.0.0.1/news/7", EngineLoop.OpenedUrls);
        }
    }
}
