using System.Linq;
using TalriNix.SDK;
using TalriNix.SDK.Components;
using TalriNix.SDK.ForwardClasses;
using TalriNix.SDK.Tools;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Sdk
{
    public class SdkRuleTests
    {
        [Fact]
        public void AnalyticsQueue_KeptWhileServerSilent_DroppedOnceAnswered()
        {
            using (var host = new SdkHost())
            {
                host.StartSdk();
                host.Answers[SdkHost.Analytics] = "ok";
                Analytics.Track("level", "3");
                Analytics.Track("quit");

                var bodies = host.Sent(SdkHost.Analytics).Select(r => r.Split('\n').Skip(1).Select(l => l.Split('\t')[2])).ToArray();
                Assert.Equal(new[] { "app_start" }, bodies[0]);
                Assert.Equal(new[] { "app_start", "level" }, bodies[1]);
                Assert.Equal(new[] { "quit" }, bodies[2]);
            }
        }

        [Fact]
        public void Desktop_NeverTakesNativePath_AndUnansweredConstantsStayUnloaded()
        {
            using (var host = new SdkHost())
            {
                host.StartSdk();
                EngineLoop.Run(3);
                ServerAD.init(0, 0, 2, 0, 0);
                ServerAD.play(0);
                ServerAD.stop(0);

                Assert.False(Natives.Available());
                Assert.True(Natives.isNoNativeLoaded);
                Assert.False(Core.Initialized());
                Assert.DoesNotContain(EngineLoop.Logs, l => l.StartsWith("[TalriNix.SDK.Natives") || l.StartsWith("Exception"));
                Assert.Equal("1", Strings.getProperty("GAME_ID"));
                Assert.False(CoreCmp.ServerPropertyLoaded);
            }
        }
    }
}
