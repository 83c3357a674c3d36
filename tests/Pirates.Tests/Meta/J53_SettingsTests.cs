using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.quality;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J53_SettingsTests
    {
        [Fact]
        public void SettingsRaiseQualityAndHideTheGridAndThePrivacyDialogIsNotShownOnDesktop()
        {
            PlayerData player = IslandScene.Start(d => d.Account().PutInt("gdpr", 0));
            Assert.False(player.PlayerCharacter.GDPRAccepted);
            Assert.Null(Game.Sent("RequestSetConfirmGDPR"));
            Assert.Equal(QualityLevels.MiddleQuality, QualityManager.Instance.CurQualityLevel);

            IslandUIManager.Instance.Settings.CallMouseUpEvent();
            EngineLoop.Run(5);
            var settings = Assert.IsType<Settings>(IslandWindowsManager.Instance.GetWindowOnTop());
            settings.QualityUpButton.CallMouseUpEvent();
            settings.QualityUpButton.CallMouseUpEvent();
            settings.GridButton.CallMouseUpEvent();

            Assert.Equal(QualityLevels.HightQuality, QualityManager.Instance.CurQualityLevel);
            Assert.Equal(2, PlayerPrefs.GetInt("QualityLevel"));
            Assert.Equal(0, PlayerPrefs.GetInt("grid_state"));
            Assert.Equal(0f, IslandManager.Instance.OceanIslandMaterial.GetFloat("_Hex"));

            var lowOnly = SceneSetup.Add<QualityItem>("LowOnly", q => q.VisibleQualityLevel = QualityLevels.LowQuality);
            var terrain = new Material((Shader)null) { shaderKeywords = new[] { "CLOUDS_OFF" } };
            var shader = new Shader();
            SceneSetup.Add<SceneMaterialsQualityManager>("SceneMaterials", m => { m.terrainMaterials = new[] { terrain }; m.sceneShaders = new[] { shader }; });
            EngineLoop.Run(2);
            Assert.False(lowOnly.gameObject.activeSelf);
            Assert.Equal(new[] { "CLOUDS_ON" }, terrain.shaderKeywords);
            Assert.Equal(200, shader.maximumLOD);
        }
    }
}
