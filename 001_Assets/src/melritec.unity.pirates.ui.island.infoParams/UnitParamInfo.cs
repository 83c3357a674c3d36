/*
 * Sets up the info panel for a combat ship. It hides the Repair row and shows Impact and
 * Lethality. Impact is cannon damage with the level bonus applied, and Lethality is the raw
 * gunpowder upgrade value. The Move row goes to paramPositions[3], which needs at least four
 * entries. Its button setup mirrors the repair variant.
 */
using Assets.Scripts.SeaFight.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.ui.island.infoParams {
    public class UnitParamInfo : BaseParamInfo {
        public override void SetUnitInfo(InfoParam[] unitParams, Vector3[] paramPositions, UnitData unitData) {
            base.SetUnitInfo(unitParams, paramPositions, unitData);
            unitParams[(int)ParamTypes.Move].transform.localPosition = paramPositions[3];
            unitParams[(int)ParamTypes.Repair].gameObject.SetActive(false);
            // Uses the same level-bonus damage formula as the Cannons case in SetUpgradeUnitInfo,
            // so the row and the upgrade delta agree.
            unitParams[(int)ParamTypes.Impact].Value.text = PlayerTables.GetShipDamageWithLevelBonus(ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.Cannons, unitData.cannonsUpgradeLvl).Value, unitData.level).ToString();
            unitParams[(int)ParamTypes.Impact].gameObject.SetActive(true);
            unitParams[(int)ParamTypes.Lethality].Value.text = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.GunPowder, unitData.powderUpgradeLvl).Value.ToString();
            unitParams[(int)ParamTypes.Lethality].gameObject.SetActive(true);
        }

        public override void SetUpgradeButtons(UIUpgradeButton[] buttons) {
            buttons[(int)ParamTypes.Lethality].gameObject.SetActive(true);
            buttons[(int)ParamTypes.Move].gameObject.SetActive(true);
            buttons[(int)ParamTypes.Repair].gameObject.SetActive(false);
        }
    }
}
