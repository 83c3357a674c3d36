/*
 * Single-player mission logic. On a battle that has not begun, it marks the enemy spawn points
 * from the mission's map file as placement cells and clears the region's stored bonus-win flag. It
 * shows an info panel with the gold reward. On finish it credits gold up to the cap, stores the
 * mission number from the data, and records achievement and analytics progress.
 */
namespace melritec.unity.pirates.Battle.Mission
{
    using Battle.UI.Character.Params;
    using playerData;
    using Sfs2X.Entities.Data;
    using UI.Character;
    using UI.Character.Params;
    using UI.Dialogues;
    using UI.Shop.OnMap.Data;
    using UnityEngine;
    using UI;
    using melritec.unity.pirates.UI.Character;
    using melritec.unity.pirates.UI.Character.Params;
    using Battle.UI.UIInfo;
    using Battle.Maps;
    using Battle.Objectives;
    using Battle.BattleObjects;
    using Battle.BattleObjects.Structures;
    using Battle.Inputs;

    public class SingleMission : BaseSingleBonusMission
    {
        /// <summary>
        /// Runs only before the battle has begun. The map file name comes from the region and
        /// mission number, so mission 3 loads Single_&lt;region&gt;_3, and that map's side-one
        /// spawn points become UnitPlacement cells.
        /// </summary>
        protected override BattleMission CreateBattle(ISFSObject battleParams, RegionTypes regionType, int missionNum)
        {
            BattleMission battleMission = base.CreateBattle(battleParams, regionType, missionNum);
            if (!battleMission.IsBattleBegun)
            {
                MapLoader.MapData mapData = MapLoader.LoadMapFromFile("Single_" + regionType.ToString() + "_" + missionNum);
                Point[] enemySpawnPoints = mapData.GetSpawnPoints(MapLoader.SpawnSide.One);
                foreach (var p in enemySpawnPoints)
                {
                    MapManager.Instance.SetCellObstacleType(p, ObstacleType.UnitPlacement);
                }
                // Обнулим результат прохождения.
                PlayerPrefs.DeleteKey(SelectMissionPath.BONUS_MISSION_WIN_KEY + regionType.ToString());
            }
            return battleMission;
        }

        /// <summary>
        /// Only the win reward's gold is shown, so the data must contain winReward.
        /// </summary>
        protected override BaseUIInfo ShowMissionInfo(ISFSObject data, string[] objectives, int duration)
        {
            GameObject uiInfoObj = NGUITools.AddChild(ParentRoot, MissionInfoPrefab);
            UISinglePlayerInfo missionInfo = uiInfoObj.GetComponent<UISinglePlayerInfo>();

            ISFSObject winReward = data.GetSFSObject("winReward");
            int gold = winReward.GetInt("gold");
            missionInfo.ShowInfo(objectives, gold, duration);

            return missionInfo;
        }

        /// <summary>
        /// Other players get parameterless single-mission params instead of params built from an
        /// avatar id.
        /// </summary>
        protected override IUICharacterParams GetPlayerParams(BattlePlayer player)
        {
            if (player.ItsMe())
            {
                return new UIPlayerCharacterParams(player.AvatarID);
            }
            else
            {
                return new UISingleCharacterParams();
            }
        }

        protected override void FinishBattle(ISFSObject data, FinishResult result, FinishReason reason, UIResultScreen resultScreen)
        {
            switch (result)
            {
                case FinishResult.BattleWin:
                    ISFSObject winReward = data.GetSFSObject("winReward");
                    int gold = winReward.GetInt("gold");
                    // Gold is capped at MaxGold: holding 900 and winning 200 with a cap of 1000
                    // leaves 1000. The achievement and analytics calls below still receive the
                    // full 200.
                    GameSettings.Instance.Player.PlayerResources.Gold = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Gold + gold,
                        GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);
                    GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen = data.GetInt("mission");
                    
                    resultScreen.SetSingleReward(true, gold);
                    AchivementData.AddProgressToAchivement(AchivementTypes.SuccessfulPirate, gold);
                    melritec.unity.analytics.Analytics.TrackCurrencyAccrualAnalytics(gold, "gold", melritec.unity.analytics.Analytics.AccuralTypes.Earned);
                    break;
                // A loss or draw shows a zero reward. Mission analytics are tracked for every
                // result before the base finish logic runs.
                case FinishResult.BattleLose:
                case FinishResult.Draw:
                    resultScreen.SetSingleReward(false, 0);
                    break;
            }

            TrackMissionAnalytics(result, AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvE, AnalyticsEvents.AnalyticsSubEventTypes.MissionTypeSingle);
            
            base.FinishBattle(data, result, reason, resultScreen);
        }
    }
}
