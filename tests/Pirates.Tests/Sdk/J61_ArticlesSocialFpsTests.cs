using TalriNix.SDK.Components;
using TalriNix.SDK.ForwardClasses;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Sdk
{
    public class J61_ArticlesSocialFpsTests
    {
        [Fact]
        public void SocialButtonOpensServerUrl_ArticlesWaitForNativeCore_FpsLabelShowsRate()
        {
            using (var host = new SdkHost())
            {
                host.Answers[SdkHost.Constants] = SdkHost.Lines("SSURL1:social.example/pirates");
                host.Answers[SdkHost.Analytics] = "ok";
                host.StartSdk();
                Texture normal = new Texture2D(1, 1), pressed = new Texture2D(1, 1);
                var button = SceneSetup.Add<SocialNetBtnCmp>("fb", b => { b.networkId = 1; b.normal = normal; b.pressed = pressed; b.gameObject.AddComponent<MeshRenderer>(); });
                SceneSetup.Add<ServerArticlesCmp>();
                EngineLoop.Step();

                Assert.Same(normal, button.renderer.material.mainTexture);
                button.SendMessage("OnMouseDown");
                Assert.Same(pressed, button.renderer.material.mainTexture);
                button.SendMessage("OnMouseUpAsButton");
                Assert.Same(normal, button.renderer.material.mainTexture);
                Assert.Equal(new[] { "social.example/pirates" }, EngineLoop.OpenedUrls);
                Assert.Contains(host.Sent(SdkHost.Analytics), r => r.EndsWith("\text_net\t1"));

                Assert.False(ServerArticles.Initialized);
                Assert.DoesNotContain(EngineLoop.Logs, l => l.Contains("serverArticles") || l.StartsWith("Only native calls"));

                var fps = SceneSetup.Add<FPSCmp>();
                EngineLoop.Run(4, 0.4f);
                GUIText label = GameObject.Find("indicatorFPS").guiText;
                Assert.Equal("300.0 ms\n3.3 fps", label.text);
                Assert.Equal(Color.red, label.font.material.color);
                fps.enabled = false;
                Assert.Null(GameObject.Find("indicatorFPS"));
            }
        }
    }
}
