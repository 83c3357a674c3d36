/*
 * Sets up the info panel for a repair ship. It shows the Repair row with heal power raised by the
 * hero's Repair percentage and hides the Impact and Lethality rows. It moves the Move row to
 * paramPositions[1], so that array needs at least two entries. Its button setup shows Repair and
 * hides Lethality and Move.
 */
using Assets.Scripts.SeaFight.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.ui.island.infoParams {
    public class RepairParamInfo : BaseParamInfo {
        public override void SetUnitInfo(InfoParam[] unitParams, Vector3[] paramPositions, UnitData unitData) {
            base.SetUnitInfo(unitParams, paramPositions, unitData);
            unitParams[(int)ParamTypes.Move].transform.localPosition = paramPositions[1];
            var curValue = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.HealPower, unitData.healPowerUpgradeLvl).Value;
            // The percent is multiplied by the base value and the rounded result is added. For
            // example, heal power 100 with 0.15 gives 100 + 15 = 115.
            curValue += Mathf.RoundToInt(curValue * CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Repair));
            unitParams[(int)ParamTypes.Repair].Value.text = curValue.ToString();
            unitParams[(int)ParamTypes.Repair].gameObject.SetActive(true);
            unitParams[(int)ParamTypes.Impact].gameObject.SetActive(false);
            unitParams[(int)ParamTypes.Lethality].gameObject.SetActive(false);
        }

        public override void SetUpgradeButtons(UIUpgradeButton[] buttons) {
            buttons[(int)ParamTypes.Lethality].gameObject.SetActive(false);
            buttons[(int)ParamTypes.Move].gameObject.SetActive(false);
            buttons[(int)ParamTypes.Repair].gameObject.SetActive(true);
        }
    }
}
