using TalriNix.SDK;
using TalriNix.SDK.Components;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Sdk
{
    public class J59_SdkStartTests
    {
        [Fact]
        public void CoreStart_ReadsSettings_TracksAppStart_LoadsServerConstants()
        {
            using (var host = new SdkHost())
            {
                host.Answers[SdkHost.Constants] = SdkHost.Lines("bonus_url:promo", "ADS_ON:1");
                host.Answers[SdkHost.Analytics] = "ok";
                CoreCmp core = host.StartSdk();
                EngineLoop.Run(3);

                Assert.Same(core, CoreCmp.Instance);
                Assert.Equal("555", CoreCmp.Propertys.getUserProperty("PORT_ID"));
                Assert.Contains(host.Sent(SdkHost.Analytics), r => r.StartsWith(SdkHost.Analytics + "?game_id=1\n") && r.EndsWith("\tstandin-device-0001\tapp_start\t"));
                Assert.Equal(new[] { SdkHost.Constants + "?game_id=1&prov_id=1\n" }, host.Sent(SdkHost.Constants));
                Assert.True(CoreCmp.ServerPropertyLoaded);
                Assert.Equal("promo", CoreCmp.Propertys.getUserProperty("bonus_url"));
                // Draw runs each frame, but Core.Update waits for the native core, which the desktop never initializes.
                Assert.False(Core.Initialized());
                Assert.DoesNotContain(EngineLoop.Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
            }
        }
    }
}
