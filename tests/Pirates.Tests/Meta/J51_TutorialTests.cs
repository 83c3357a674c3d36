using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J51_TutorialTests
    {
        internal static string Girl()
        {
            var girl = Object.FindObjectOfType<TutorialInformation>();
            return girl == null ? null : girl.Text.text;
        }

        internal static void Tap()
        {
            Input.MouseButtonsDown.Add(0);
            EngineLoop.Step();
            Input.MouseButtonsDown.Clear();
            EngineLoop.Run(10);
        }

        // A tutorial player (hero still "Default") who has done every step but naming the hero: 6 structures, an upgraded ship, a mission passed.
        internal static PlayerData NamelessTutorialPlayer()
        {
            return Game.StartGame(d =>
            {
                d.Account().PutUtfString("heroName", "Default");
                d.Account().PutInt("tutorialPassed", 0);
                d.GetSFSObject("player_region_data").PutInt("singleMissionsPassed", 1);
                d.GetSFSArray("ships").GetSFSObject(0).PutInt("bodyLevel", 1);
                ISFSArray structures = d.GetSFSArray("structures");
                foreach (string s in new[] { "{\"id\": 4, \"structureType\": \"Villa\", \"pointX\": 12, \"pointY\": 7}",
                    "{\"id\": 5, \"structureType\": \"RumFactory\", \"pointX\": 7, \"pointY\": 12}",
                    "{\"id\": 6, \"structureType\": \"Warehouse\", \"pointX\": 12, \"pointY\": 13}" })
                {
                    ISFSObject structure = GameServer.FromJson(s);
                    structure.PutInt("level", 1);
                    structure.PutInt("health", 100);
                    structure.PutInt("currentHealth", 100);
                    structure.PutInt("isBuild", 0);
                    structure.PutInt("isUpgrade", 0);
                    structures.AddSFSObject(structure);
                }
            });
        }

        [Fact]
        public void TutorialAsksForTheHerosNameRenamesOnTheServerAndFinishes()
        {
            PlayerData player = NamelessTutorialPlayer();
            IslandScene.Load(() =>
            {
                foreach (SelectCharacterItem item in IslandWindowsManager.Instance.RenameHeroCharacterSelectWindowPrefab.Items)
                    item.gameObject.AddComponent<UIButtonClick>();
            }, () => Girl() == LocalizationManager.GetText("EnterName"));
            Assert.NotNull(TutorialManager.Instance);

            Tap();
            var rename = Assert.IsType<UIRenameHeroAndSelectCharacter>(IslandWindowsManager.Instance.GetWindowOnTop());
            rename.InputLabel.text = "Redbeard";
            GameServer.AnswerOnce("RequestRenameHero", GameServer.FromJson("{\"heroName\": \"Redbeard\"}"));
            rename.OK.CallMouseUpEvent();
            EngineLoop.Run(20);

            ISFSObject sent = Game.Sent("RequestRenameHero");
            Assert.Equal("Redbeard", sent.GetUtfString("heroName"));
            Assert.Equal(player.PlayerCharacter.avatarID, sent.GetInt("avatarID"));
            Assert.Equal("Redbeard", player.PlayerCharacter.characterName);
            Assert.Equal(LocalizationManager.GetText("ShieldTip"), Girl());
            Tap();
            Assert.Equal(LocalizationManager.GetText("ShowAfterRenameIsland"), Girl());
            Tap();
            Assert.True(player.PlayerCharacter.IsTutorialPassed);
            Assert.True(TutorialManager.Instance == null);
        }
    }
}
