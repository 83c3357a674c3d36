/*
 * Customizes a single bonus mission. On map creation it flags each listed player spawn cell as a
 * unit placement cell, and it stores the mission number in PlayerPrefs per region when the battle
 * is created. The mission info panel shows the gold from "winReward". On a win, the finish step
 * grants that gold and any items and updates mission progress, achievements and analytics, then
 * hands off to the base finish.
 */
using melritec.unity.analytics;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.Battle.UI.Character.Params;
using melritec.unity.pirates.Localization;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.UI.Character.Params;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Mission
{
    public class BonusMission : BaseSingleBonusMission
    {
        private UIBonusInfo m_MissionInfo;

        public BonusMission()
            : base()
        { }

        protected override void CreateMap(ISFSObject data)
        {
            base.CreateMap(data);

            // Spawn points are optional; without the key the map stays as the base built it.
            if (data.ContainsKey("playerSpawnPoints"))
            {
                ISFSArray playerPoints = data.GetSFSArray("playerSpawnPoints");
                foreach (SFSObject point in playerPoints)
                {
                    Point spawnPoint = new Point(point.GetInt("pointX"), point.GetInt("pointY"));
                    MapManager.Instance.SetCellObstacleType(spawnPoint, ObstacleType.UnitPlacement);
                }
            }
        }

        protected override BattleMission CreateBattle(ISFSObject battleParams, RegionTypes regionType, int missionNum)
        {
            // The key is suffixed with the region name, so each region keeps its own value;
            // starting mission 3 in a region overwrites that region's entry with 3. This happens
            // before the base builds the battle.
            PlayerPrefs.SetInt(SelectMissionPath.BONUS_MISSION_WIN_KEY + regionType.ToString(), missionNum);
            return base.CreateBattle(battleParams, regionType, missionNum);
        }

        protected override BaseUIInfo ShowMissionInfo(ISFSObject data, string[] objectives, int duration)
        {
            // MissionInfoPrefab must carry a UIBonusInfo component, since GetComponent returns
            // null when it is absent.
            GameObject missionInfo = NGUITools.AddChild(ParentRoot, MissionInfoPrefab);
            UIBonusInfo uiInfo = missionInfo.GetComponent<UIBonusInfo>();

            // Only the reward's gold is shown here; the items in winReward are granted only when
            // the battle finishes.
            ISFSObject reward = data.GetSFSObject("winReward");
            int gold = reward.GetInt("gold");
            uiInfo.ShowInfo(objectives, gold, duration);

            return uiInfo;
        }

        protected override IUICharacterParams GetPlayerParams(BattlePlayer player)
        {
            // Only the local player gets avatar-based params; every other participant uses the
            // bonus character params.
            if (player.ItsMe())
            {
                return new UIPlayerCharacterParams(player.AvatarID);
            }

            return new UIBonusCharacterParams();
        }

        protected override void FinishBattle(ISFSObject data, MissionActions.FinishResult result, MissionActions.FinishReason reason, UIResultScreen resultScreen)
        {
            switch (result)
            {
                case MissionActions.FinishResult.BattleWin:
                    ISFSObject reward = data.GetSFSObject("winReward");
                    int gold = reward.GetInt("gold");
                    string itemType = string.Empty;
                    if (reward.ContainsKey("items"))
                    {
                        ISFSArray itemsData = reward.GetSFSArray("items");
                        foreach (SFSObject item in itemsData)
                        {
                            // itemType is overwritten on each pass, so the result screen receives
                            // only the last item's type; with no items it stays empty.
                            itemType = item.GetUtfString("itemType");
                            // Enum.Parse throws if the received string is not an InventoryItemType
                            // name.
                            InventoryItemType type = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), itemType);
                            int count = item.GetInt("count");
                            GameSettings.Instance.Player.PlayerInventory.AddItem(type, count);
                        }
                    }

                    // Gold is capped at MaxGold: with 900 held, 300 won and a cap of 1000, the
                    // player ends at 1000, while the result screen, achievement and analytics
                    // still get the full 300.
                    GameSettings.Instance.Player.PlayerResources.Gold = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Gold + gold, GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);

                    GameSettings.Instance.Player.PlayerMissionsData.BonusMissionOpen = GameSettings.Instance.Player.PlayerMissionsData.BonusMissionOpen + 1;

                    resultScreen.SetBonusReward(true, gold, itemType);

                    AchivementData.AddProgressToAchivement(AchivementTypes.SuccessfulPirate, gold);
                    AchivementData.AddProgressToAchivement(AchivementTypes.Getter);

                    Analytics.TrackCurrencyAccrualAnalytics(gold, "gold", Analytics.AccuralTypes.Earned);

                    break;
                // Draws and losses both show an empty reward.
                case MissionActions.FinishResult.Draw:
                case MissionActions.FinishResult.BattleLose:
                    resultScreen.SetBonusReward(false, 0, string.Empty);
                    break;
            }

            // Analytics are tracked for every result, before the base finish runs.
            TrackMissionAnalytics(result, AnalyticsEvents.AnalyticsSubEventTypes.BattleTypePvE, AnalyticsEvents.AnalyticsSubEventTypes.MissionTypeBonus);

            base.FinishBattle(data, result, reason, resultScreen);
        }
    }
}
