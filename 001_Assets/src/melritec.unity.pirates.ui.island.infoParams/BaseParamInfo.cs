/*
 * Fills the rows of a ship info panel with stat values and shows the change an upgrade would
 * bring. The rows are an InfoParam array indexed by ParamTypes. Subclasses override SetUnitInfo to
 * choose which rows appear and call the base version first, which fills health into row 0 and the
 * sail value into the Move row. SetUpgradeButtons decides which upgrade buttons are visible.
 * SetCurrentHealth and SetPassiveSkill are helpers that subclasses call after the base rows are
 * filled.
 */
using System;
using Assets.Scripts.SeaFight.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.ui.island.infoParams {
    public abstract class BaseParamInfo {
        public abstract void SetUpgradeButtons(UIUpgradeButton[] buttons);

        public virtual void SetUnitInfo(InfoParam[] unitParams, Vector3[] paramPositions, UnitData unitData) {
            unitParams[0].Value.text = unitData.health.ToString();
            unitParams[(int)ParamTypes.Move].Value.text = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.Sail, unitData.sailUpgradeLvl).Value.ToString();
        }

        public void SetUpgradeUnitInfo(InfoParam[] unitParams, UpgradeTypes upgradeType, UnitData unitData, int curLvl, int selectedLvl) {
            var curUpgrade = ShipUpgrater.GetUpgrade(unitData.shipType, upgradeType, curLvl);
            var selectedUpgrade = ShipUpgrater.GetUpgrade(unitData.shipType, upgradeType, selectedLvl);
            // The upgrade is mapped to its row by enum name, so every UpgradeTypes value passed
            // here needs a ParamTypes member with the same name. Otherwise Enum.Parse throws
            // ArgumentException.
            var paramType = (ParamTypes) Enum.Parse(typeof(ParamTypes), upgradeType.ToString());
            var diff = 0;

            // Body and Cannons are compared after the level bonus, so the delta matches the health
            // and damage figures shown in the rows. Other upgrades compare the raw values.
            switch(paramType) {
            case ParamTypes.Body:
                diff = PlayerTables.GetShipHealthWithLevelBonus(selectedUpgrade.Value, unitData.level) - PlayerTables.GetShipHealthWithLevelBonus(curUpgrade.Value, unitData.level);
                break;
            case ParamTypes.Cannons:
                diff = PlayerTables.GetShipDamageWithLevelBonus(selectedUpgrade.Value, unitData.level) - PlayerTables.GetShipDamageWithLevelBonus(curUpgrade.Value, unitData.level);
                break;
            default:
                diff = selectedUpgrade.Value - curUpgrade.Value;
                break;
            }

            // Only a positive delta is green and gets a plus sign, so 5 shows as "+5". A zero
            // delta is red and shows "0".
            if(diff > 0) {
                unitParams[(int)paramType].UpgradeValue.color =  new Color(0.09f, 0.77f, 0.2f);
            } else {
                unitParams[(int)paramType].UpgradeValue.color = new Color(1, 0, 0);
            }
            unitParams[(int)paramType].UpgradeValue.text =  diff > 0 ? string.Format("+{0}", diff) : diff.ToString();
        }

        public void SetCurrentHealth(InfoParam durabilityParam, int count) {
            // The current Value text is used as the maximum, so this must run after the row holds
            // max health. For example, "120" with count 80 becomes "80/120". A second call would
            // nest the result.
            durabilityParam.Value.text = string.Format("{0}/{1}", count, durabilityParam.Value.text);
        }

        protected void SetPassiveSkill(InfoParam passiveSkillParam, UnitData unitData) {
            passiveSkillParam.Icon.spriteName = string.Format("{0}_passiveSkill", unitData.shipType);
            passiveSkillParam.Name.text = LocalizationManager.GetText(string.Format("{0}PassiveSkill", unitData.shipType));
            var passiveSkillLvl = GameSettings.Instance.Player.PlayerCharacter.GetPassiveSkillLvl(unitData.shipType);
            // A level of zero or less shows the unavailable text instead of a level.
            if(passiveSkillLvl > 0) {
                passiveSkillParam.Value.text = string.Format("{0} {1}", LocalizationManager.GetText("Level"), passiveSkillLvl);
            } else {
                passiveSkillParam.Value.text = LocalizationManager.GetText("SkillIsUnavailable");
            }
        }
    }
}
