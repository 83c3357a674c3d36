/*
 * Applies picked-up bonuses to battle units and keeps the crystal cost table for them. GetBonus
 * spawns the bonus prefab at the unit, parents it there and fades out the unit's previous bonus
 * effect. It then runs the logic for that bonus type and plays the pickup sound. Timed bonuses
 * hook the unit's shoot-end or move-end events, and those handlers strip the bonus again. Costs
 * live in a static dictionary filled from a server array by SetBonusCosts, which must run before
 * GetBonusCost is read.
 */
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using System;
using System.Collections.Generic;
using UMP;
using UnityEngine;
using UtilsUI;
using Random = UnityEngine.Random;

namespace melritec.unity.pirates
{
    public class BonusManager : MonoBehaviour
    {
        /// <summary>
        /// Indexed by the integer value of BonusInfoParam, so the array order must follow the enum
        /// order.
        /// </summary>
        public GameObject[] BonusPrefabs; // Bonus prefabs

        #region Singleton

        private static BonusManager m_Instance;

        public static BonusManager Instance
        {
            get
            {
                // Lazily finds the component among loaded objects and keeps it across scene loads;
                // gives null when none exists.
                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType<BonusManager>();
                    if (m_Instance != null)
                        DontDestroyOnLoad(m_Instance);
                }
                return m_Instance;
            }
        }

        #endregion

        #region Bonus logic

        /// <summary>
        /// Same as the four-argument overload with silent set to false.
        /// </summary>
        public void GetBonus(BonusInfoParam type, Unit unit, int param)
        {
            GetBonus(type, unit, param, false);
        }

        public void GetBonus(BonusInfoParam type, Unit unit, int param, bool silent)
        {
            GameObject effect1 = null;
            BonusInfo bonusEffects = null;
            // Resurrection spawns no prefab, so effect1 and bonusEffects stay null for it.
            if (type != BonusInfoParam.Resurections)
            {
                effect1 = Instantiate(BonusPrefabs[(int)type], unit.transform.position, Quaternion.identity);
                bonusEffects = effect1.GetComponent<BonusInfo>();
            }

            if (bonusEffects != null)
            {
                // Only one bonus effect is shown at a time: the previous one is faded out before
                // the new one takes its place in UsedBonusAnim.
                if (unit.UsedBonusAnim != null)
                {
                    unit.UsedBonusAnim.Fadeout();
                }
                bonusEffects.transform.parent = unit.transform;
                bonusEffects.ShowEffect();
                unit.UsedBonusAnim = bonusEffects;
            }

            switch (type)
            {
                case BonusInfoParam.Heal:
                    unit.RestoreHP();
                    UnitViewController.Instance.UpdateGUIHealth();
                    break;
                case BonusInfoParam.Resurections:
                    ShipDestroy destroyEffect = unit.GetComponent<ShipDestroy>();
                    if (destroyEffect != null)
                    {
                        Destroy(destroyEffect);
                    }

                    // Marks the unit's cell as blocked again with its own obstacle kind, then
                    // snaps the unit back to that cell's position, facing its move direction.
                    MapManager.Instance.SetCellObstacleType(unit.MapPosition, unit.ObstacleKind);

                    unit.transform.position = MapManager.Instance.GetPositionByCellIndex(unit.MapPosition);
                    unit.transform.rotation = Quaternion.LookRotation(unit.MoveDirection);
                    unit.ApplyBonuses();
                    unit.InitHealthBarController();
                    unit.RestoreRoundSettings();
                    unit.RestoreHP();
                    unit.RespawnEffect();
                    UnitViewController.Instance.UpdateGUIHealth();
                    Unit.TryShowAttackMarkers(Faction.User);

                    break;
                case BonusInfoParam.DoubleDamage:
                    // The shoot-end handler is attached only when no damage bonus is active, so a
                    // second pickup does not subscribe it twice; instead the current damage bonus
                    // is removed before param is added.
                    if (unit.GetPickedBonusValue(UnitInfoParams.Damage) <= 0)
                    {
                        unit.mthShootEnd += DoubleDamageTaken;
                    }
                    else
                    {
                        unit.RemovePickedBonus(UnitInfoParams.Damage);
                    }
                    unit.AddPickedBonuses(UnitInfoParams.Damage, param);
                    break;
                case BonusInfoParam.Nitro:
                    // Turns the effect to face opposite the ship's heading.
                    effect1.transform.forward = -unit.transform.forward;
                    unit.GetComponent<Animation>().CrossFade("SailsHaste");
                    unit.GetComponent<Animation>().CrossFadeQueued("Units_idle");
                    // As with double damage, the move-end handler is attached only when no
                    // move-range bonus is active, but here the existing bonus is not removed
                    // before param is added.
                    if (unit.GetPickedBonusValue(UnitInfoParams.MoveRange) <= 0)
                    {
                        unit.mthMoveEnd += NitroMoved;
                    }
                    unit.AddPickedBonuses(UnitInfoParams.MoveRange, param);
                    break;
                case BonusInfoParam.Snuffout:
                    // The snuff-out effect is destroyed once its longest-lived particle finishes,
                    // while the unit's damage for this round is cleared at once.
                    float time = Utils.GetMaxParticleLifeTime(effect1.transform);
                    Destroy(effect1, time);
                    unit.RemoveRoundDamage();
                    break;
            }

            // The sound array is indexed by the same enum value as BonusPrefabs, Resurections
            // included.
            AudioManager.Instance.Play(AudioManager.Instance.GettingBonusesSounds[(int)type]);
        }

        // Delegate- remove Double damage bonus
        private void DoubleDamageTaken(Unit unit, TaskType tt)
        {
            // Hooked to mthShootEnd, so the damage bonus lasts until the unit's shot ends.
            unit.RemovePickedBonus(UnitInfoParams.Damage);
        }

        // Delegate- remove move range bonus
        private void NitroMoved(Unit unit, TaskType tt)
        {
            // Hooked to mthMoveEnd, so the move-range bonus lasts until the move ends; a null unit
            // is skipped.
            if (unit != null)
            {
                unit.RemovePickedBonus(UnitInfoParams.MoveRange);
            }
        }
        #endregion

        public static int GetBonusCost(BonusInfoParam bonusType)
        {
            // Throws if SetBonusCosts has not run yet or the type has no entry.
            return m_BonusesData[bonusType];
        }

        public static void SetBonusCosts(Sfs2X.Entities.Data.ISFSArray data)
        {
            // Replaces any earlier table. Each entry's bonusType string is parsed by name into the
            // enum, e.g. bonusType Heal with crystalCost 5 gives m_BonusesData[Heal] = 5. An
            // unknown name makes Enum.Parse throw, and a repeated type makes Add throw.
            m_BonusesData = new Dictionary<BonusInfoParam, int>();
            foreach (Sfs2X.Entities.Data.SFSObject o in data)
            {
                BonusInfoParam bonusType = (BonusInfoParam) Enum.Parse(typeof(BonusInfoParam), o.GetUtfString("bonusType"));
                int crystalCost = o.GetInt("crystalCost");
                
                m_BonusesData.Add(bonusType, crystalCost);
            }
        }

        private static Dictionary<BonusInfoParam, int> m_BonusesData;
        public static bool isAvailable(BonusInfoParam bonusType, Ship unit)
        {
            return false;
        }

        
    }
}
