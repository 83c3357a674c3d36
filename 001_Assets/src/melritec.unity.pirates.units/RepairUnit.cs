/*
 * Support unit that heals adjacent living units of its own faction, each target at most once per
 * round. RestoreUnit applies a heal, records statistics and remembers the target in healedUnits,
 * which StartNextRound clears. CanHeal applies the same rules as a query. GetUnitsCanHealData
 * packs, for several healers, the unit ids each one can heal into an SFSObject. The heal amount
 * and the other stats come from ship upgrade levels.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using System.Linq;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.units
{
    public class RepairUnit : Unit
    {
        /// <summary>
        /// Heal amount. SetUpgradeParams replaces the default with the HealPower upgrade value.
        /// </summary>
        public int addHP = 10;

        /// <summary>
        /// Units already healed this round. Both RestoreUnit and CanHeal refuse targets in this
        /// list.
        /// </summary>
        private List<Unit> healedUnits = new List<Unit>();

        protected override void Start()
        {
            base.Start();
            PlayerData player = null;
            if (factionId == Faction.User)
            {
                player = GameSettings.Instance.Player;
            }
            else
            {
                player = Mission.EnemyPlayer;
            }

            // isSkillOpen is what lets GetUnitsCanHealData offer a self heal.
            if (player != null && player.PlayerCharacter.GetPassiveSkillLvl(unitType) > 0)
            {
                isSkillOpen = true;
            }
        }

        /// <summary>
        /// The popup shows the capped gain: at 95 of 100 health with 10 restore it reads +5. AddHP
        /// still receives the full amount.
        /// </summary>
        public static void GetHeal(Unit unit, int restoreCount)
        {
            unit.ShowPopUpText("+" + Mathf.Min(unit.health - unit.CurHealth, restoreCount), new Color(0, 230, 0, 1));
            unit.AddHP(restoreCount);
            ShowRepairEffect(unit);
        }

        public override void Init()
        {
            base.Init();
            // Runs after base Init, so slot 5 of originalParams holds this unit's heal amount.
            originalParams[5] = addHP;
        }

        public void RestoreUnit(Unit unit, int restoreCount)
        {
            // Heals only living, damaged members of this unit's faction that were not yet healed
            // this round. The statistic records the capped amount, which is 5 in the 95/100
            // example. The health GUI refresh runs only for user units.
            if (unit.FactionId == FactionId && !unit.IsDead && unit.CurHealth < unit.health && !healedUnits.Contains(unit))
            {
                int healedCount = Mathf.Min(restoreCount, unit.health - unit.CurHealth);
                GetHeal(unit, restoreCount);
                StatisticsManager.HealthHealed(this, unit, healedCount); 
                healedUnits.Add(unit);
                if (unit.factionId == Faction.User)
                {
                    UnitViewController.Instance.UpdateGUIHealth();
                }
            }
        }

        public bool CanHeal(Unit target)
        {
            // Same rules as RestoreUnit, plus two more: the healer must be alive and the target at
            // most one cell away. The healer itself is not excluded, which GetUnitsCanHealData
            // relies on for the self-heal check.
            return !IsDead && !target.IsDead && target.factionId == factionId && target.CurHealth < target.health && !healedUnits.Contains(target) && !(MapManager.Instance.CellsDistance(target.MapPosition, MapPosition) > 1);
        }

        public override void SetAllUpgradeModels(UnitData unitData)
        {
            SetUpgrade(UpgradeTypes.Body, unitData.bodyUpgradeLvl);
            SetUpgrade(UpgradeTypes.Sail, unitData.sailUpgradeLvl);
            SetUpgrade(UpgradeTypes.HealPower, unitData.healPowerUpgradeLvl);
        }

        protected override void SetUpgradeParams(UnitData unitData)
        {
            // Body health is taken from the upgrade only when health is not yet positive, and
            // current health is then filled to it.
            moveRadius = ShipUpgrater.GetUpgrade(unitData.unitType, UpgradeTypes.Sail, unitData.sailUpgradeLvl).Value;
            addHP = ShipUpgrater.GetUpgrade(unitData.unitType, UpgradeTypes.HealPower, unitData.healPowerUpgradeLvl).Value;
            if (health <= 0)
            {
                health = ShipUpgrater.GetUpgrade(unitType, UpgradeTypes.Body, unitData.bodyUpgradeLvl).Value;
                curHealth = health;
            } 
        }

        /// <summary>
        /// A dead healer keeps its list, so only living healers start the round with an empty one.
        /// </summary>
        public override void StartNextRound()
        {
            base.StartNextRound();
            if (CurHealth <= 0)
            {
                return;
            }
            healedUnits.Clear();
        }

        /// <summary>
        /// Considers only living Support units and casts each to RepairUnit. Targets come from the
        /// faction whose turn it is, excluding the healer. The healer is added as selfHeal only
        /// when its skill is open. Healers with nothing to heal are left out, and null is returned
        /// when none qualify. Example: healer 7 able to heal units 3 and 5 gives { "7": {
        /// "targets": [3, 5] } }.
        /// </summary>
        public static SFSObject GetUnitsCanHealData(params Unit[] healers)
        {
            SFSObject data = null;
            foreach(Unit unit in healers)
            {
                if(unit.CurHealth > 0 && unit.unitType == UnitClassType.Support)
                {
                    ISFSObject unitData = null;
                    List<int> healedUnits = new List<int>();
                    RepairUnit repairUnit = unit as RepairUnit; 
                    foreach(Unit targetUnit in SceneManager.Instance.factions[(int)SceneManager.Instance.CurFactionTurn].Units)
                    {
                        if(targetUnit != unit && repairUnit.CanHeal(targetUnit))
                        {
                            healedUnits.Add(targetUnit.Id);
                        }
                    }
                    if(healedUnits.Count > 0)
                    {
                        if (unitData == null)
                        {
                            unitData = SFSObject.NewInstance();
                        }
                        unitData.PutIntArray("targets", healedUnits.ToArray());
                    }
                    if(unit.isSkillOpen && repairUnit.CanHeal(unit))
                    {
                        if (unitData == null)
                        {
                            unitData = SFSObject.NewInstance();
                        }
                        unitData.PutBool("selfHeal", true);
                    }
                    if(unitData != null)
                    {
                        if(data == null)
                        {
                            data = SFSObject.NewInstance();
                        }
                        data.PutSFSObject(unit.Id.ToString(), unitData);
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// A previous effect on the target is faded out before the new one is parented to it and
        /// stored as UsedAnim, so the unit keeps a reference to one effect at a time.
        /// </summary>
        private static void ShowRepairEffect(Unit target)
        {
            GameObject treatEffect = Instantiate(PrefabsLibrary.Instance.HealthEffectPrefab, target.transform.position, Quaternion.identity) as GameObject;
            BonusInfo treatEffectInfo = treatEffect.GetComponent<BonusInfo>();

            if (target.UsedAnim != null)
            {
                target.UsedAnim.Fadeout();
            }

            treatEffectInfo.transform.parent = target.transform;
            treatEffectInfo.ShowEffect();
            target.UsedAnim = treatEffectInfo;
            AudioManager.Instance.Play(AudioManager.Instance.HealSound);
        }
    }
}
