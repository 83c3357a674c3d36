using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class J20_ChooseMissionTests
    {
        // The mission map window as the editor holds it: two regions, each a scroll map with its path, two single missions,
        // a boss mission and a bonus mission; the selection glow switching single/boss/bonus.
        static SelectMission SelectMissionPrefab()
        {
            var window = SceneSetup.Prefab<SelectMission>().GetComponent<SelectMission>();
            foreach (UIButtonClick button in window.GetComponentsInChildren<UIButtonClick>(true))
                button.gameObject.AddComponent<BoxCollider>();
            foreach (SelectMissionRegion filler in window.Regions)
                Object.DestroyImmediate(filler.gameObject);
            window.Selection.AddComponent<Animation>();
            window.Selection.AddComponent<SwitchGameObject>().Objects = new[] { Part<Transform>(window.Selection, "Single").gameObject,
                Part<Transform>(window.Selection, "Boss").gameObject, Part<Transform>(window.Selection, "Bonus").gameObject };
            window.Regions = new[] { Region(window, RegionTypes.Tropics), Region(window, RegionTypes.Glacier) };
            window.Regions[0].ScrollMapManager.NextRegion = window.Regions[1];
            window.Regions[1].ScrollMapManager.NextRegion = window.Regions[0];
            return window;
        }

        static SelectMissionRegion Region(SelectMission window, RegionTypes type)
        {
            var region = Part<SelectMissionRegion>(window.gameObject, type.ToString());
            region.RegionType = type;
            var map = region.ScrollMapManager = Part<ScrollMap>(region.gameObject, "Map");
            map.CurrentRegion = region;
            map.MapWidget = Part<UIWidget>(map.gameObject, "Widget");
            map.BG = Part<Transform>(map.gameObject, "BG").gameObject;
            map.Obj = new[] { Part<Transform>(map.gameObject, "Decor0").gameObject, Part<Transform>(map.gameObject, "Decor1").gameObject };
            Part<BoxCollider>(map.gameObject, "Collider");
            region.Path = Part<MeshRenderer>(map.gameObject, "Path").gameObject.AddComponent<DrawPath>();
            region.SingleMissions.Add(Item<SingleMissionItem>(map, "Single1"));
            region.SingleMissions.Add(Item<SingleMissionItem>(map, "Single2"));
            var boss = Item<BossMissionItem>(map, "Boss1");
            boss.ClosedIcon = Part<Transform>(boss.gameObject, "Closed").gameObject;
            boss.SelectedIcon = Part<Transform>(boss.gameObject, "Selected").gameObject;
            boss.FinishIcon = Part<Transform>(boss.gameObject, "Finish").gameObject;
            region.SingleMissions.Add(boss);
            region.BonusMissions.Add(Item<BonusMissionItem>(map, "Bonus1"));
            return region;
        }

        static T Item<T>(Component map, string name) where T : Component
        {
            GameObject item = Part<UISprite>(map.gameObject, name).gameObject;
            item.AddComponent<UIButtonClick>();
            item.AddComponent<BoxCollider>();
            return item.AddComponent<T>();
        }

        static T Part<T>(GameObject parent, string name) where T : Component
        {
            GameObject part = SceneSetup.Prefab(typeof(Transform), name);
            part.transform.SetParent(parent.transform, false);
            return part.GetComponent<T>() ?? part.AddComponent<T>();
        }

        static SelectMission OpenMissions()
        {
            IslandScene.Start();
            IslandWindowsManager.Instance.SelectMissionWindowPrefab = SelectMissionPrefab();
            IslandUIManager.Instance.Attack.CallMouseUpEvent();
            Modes.TapTips();
            SelectBattleType.Instance.PVEData.ActionButton.CallMouseUpEvent();
            Modes.TapTips();
            return SelectMission.Instance;
        }

        [Fact]
        public void NextSingleMissionIsShownPlayedAndItsBattleLoaded()
        {
            SelectMission window = OpenMissions();
            Assert.Equal(LocalizationManager.GetText("KillAllUnitsObjective"), window.MissionInfo.Objectives.text);
            Assert.Equal("100      +/-20%", window.MissionInfo.RewardGold.text);
            window.Play.CallMouseUpEvent();
            Assert.Equal((int)ResourceTypes.Rum, Game.Sent("RequestStartSingleBattle").GetInt("currency"));

            ISFSObject battle = BattleScene.Answer("SingleMission");
            GameServer.Push("ResponseStartBattle", battle);
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "SingleMission_map", 5));
            Assert.Same(battle, MissionCreateObjects.BattleData);
            Assert.Equal(490, GameSettings.Instance.Player.PlayerResources.Rum);
            Assert.DoesNotContain(EngineLoop.Logs, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void RumShortOffersTheMissionForCrystals()
        {
            SelectMission window = OpenMissions();
            window.Play.CallMouseUpEvent();
            GameServer.Push("ResponseStartBattle", GameServer.FromJson("{\"NoResources\": true, \"crystalsCost\": 40}"));
            EngineLoop.Step();
            var offer = (InformationWindowOkCancelClose)IslandWindowsManager.Instance.GetWindowOnTop();

            offer.CancelButtonHandler.CallMouseUpEvent();
            Assert.Equal((int)ResourceTypes.Crystals, Game.Sent("RequestStartSingleBattle").GetInt("currency"));
            ISFSObject battle = BattleScene.Answer("SingleMission");
            battle.GetSFSObject("resources").PutInt("crystals", 10);
            GameServer.Push("ResponseStartBattle", battle);
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "SingleMission_map", 5));
            Assert.Equal(10, GameSettings.Instance.Player.PlayerResources.CrystalMoney);
        }

        [Fact]
        public void AnErrorAnswerGivesTheWindowBackItsButtons()
        {
            SelectMission window = OpenMissions();
            window.Play.CallMouseUpEvent();
            Assert.False(window.Close.GetComponent<Collider>().enabled);
            GameServer.Push("ResponseStartBattle", GameServer.FromJson("{\"Error\": \"BattleNotStarted\"}"));
            EngineLoop.Step();
            Assert.True(window.Play.GetComponent<Collider>().enabled);
            Assert.True(window.Close.GetComponent<Collider>().enabled);
        }
    }
}
