using System.Linq;
using TalriNix.SDK.Components;
using TalriNix.SDK.ForwardClasses;
using TalriNix.SDK.Interfaces;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Sdk
{
    public class J60_BannersTests
    {
        [Fact]
        public void Banners_BuiltFromServerSlideshow_RotateAndShowThroughIBaners()
        {
            using (var host = new SdkHost())
            {
                host.Answers["/external/api/get_slideshow/"] = "<slideshow width=\"320\" height=\"50\"><slide banner_id=\"7\" src=\"a.png\" link=\"shop\">"
                    + "<region id=\"r1\" x=\"10\" y=\"0\" width=\"160\" height=\"50\" link=\"gold\"/></slide><slide banner_id=\"8\" src=\"b.png\"/></slideshow>";
                host.Answers["/external/api/get_full_banner"] = "<slideshow width=\"480\" height=\"320\"><slide banner_id=\"9\" src=\"full.png\"/></slideshow>";
                var baners = SceneSetup.Add<BanersCmp>();
                host.StartSdk();
                EngineLoop.Step();

                Assert.StartsWith("/external/api/get_slideshow/?port=555&game_id=1&prod=1&prov=1&width=", host.Sent("/external/api/get_slideshow/").Single());
                var small = baners.UnitySmallBanner;
                Assert.Equal(new[] { "7", "8" }, small.NeedBanners.Select(b => b.baner_id));
                Assert.Equal(new[] { 10, 160, 50 }, new[] { small.NeedBanners[0].Regions[0].x, small.NeedBanners[0].Regions[0].width, small.mHeight });
                Assert.True(small.isShowing);
                Assert.Equal("9", baners.UnityFullBanner.NeedBanners.Single().baner_id);
                Assert.False(baners.UnityFullBanner.isShowing);
                EngineLoop.Run(16, 1f);
                Assert.Equal(1, small.PrevDrawBannerIndex);

                IBaners smallBaner = new ServerADSmallBaner(baners), fullBaner = new ServerADFullBaner(baners), adMob = new AdMobBaner(baners);
                smallBaner.Hide();
                fullBaner.Show();
                adMob.Enable();
                Assert.False(smallBaner.IsShowen());
                Assert.True(fullBaner.IsShowen());
                Assert.True(adMob.IsShowen());
            }
        }
    }
}
