/*
 * Base for single-player missions on MissionEnemyAI. The map is sized from the server's mapData
 * before the base mission setup runs. The battle is created after the region environment is set
 * and the ocean is rebuilt on HexGridObj, and crystals spent during a time-up are sent to
 * analytics.
 */
using melritec.unity.pirates.Battle.AI;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.db;
using melritec.unity.pirates.mapObjects;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Mission
{
    public abstract class BaseSingleMission : MissionEnemyAI
    {
        public HexGridMatch HexGridObj;

        protected BaseSingleMission()
            : base()
        { }

        public override void CreateMission(ISFSObject data)
        {
            // The map is built from the nested mapData object first, before base.CreateMission
            // runs.
            ISFSObject mapData = data.GetSFSObject("mapData");
            CreateMap(mapData);

            base.CreateMission(data);
        }

        protected virtual void CreateMap(ISFSObject data)
        {
            int mapSizeX = data.GetInt("mapSizeX");
            int mapSizeY = data.GetInt("mapSizeY");
            MapManager.Instance.SetMapSize(mapSizeX, mapSizeY);
            MapManager.Instance.InitGridObjs();
        }

        /// <summary>
        /// Decodes the region and mission number from the parameters and passes them to the
        /// overridable overload.
        /// </summary>
        protected override BattleMission CreateBattle(ISFSObject battleParams)
        {
            RegionTypes regionType = (RegionTypes)battleParams.GetInt("regionType");
            int missionNum = battleParams.GetInt("mission");

            return CreateBattle(battleParams, regionType, missionNum);
        }

        protected virtual BattleMission CreateBattle(ISFSObject battleParams, RegionTypes regionType, int missionNum)
        {
            RegionEnvironment.Instance.SetRegion(regionType);
            // The region is set before the ocean is rebuilt on HexGridObj, which has to be
            // assigned by then.
            HexGridObj.RebuildOcean(MapManager.Instance);

            return base.CreateBattle(battleParams);
        }

        protected override void TimeUp(ISFSObject data)
        {
            // Crystals are compared around base.TimeUp: for example, 120 before and 100 after logs
            // 20 under BuyTime and PvE; if there is no drop, nothing is tracked.
            int moneyBeforePay = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
            base.TimeUp(data);
            int payedMoney = moneyBeforePay - GameSettings.Instance.Player.PlayerResources.CrystalMoney;
            if (payedMoney > 0)
            {
                melritec.unity.analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                    AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BuyTime), AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvE.ToString(), payedMoney.ToString());
            }
        }
    }
}
