/*
 * A shooting ship that drains HP from its target. After the normal damage, an attack carrying
 * "drainHP" plays the drain effect at the target and, after 0.2 seconds, restores that amount to
 * this ship and shows a green "+N" popup above it.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using sfs = Sfs2X.Entities.Data;
using System.Collections;
using melritec.unity.analytics;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    public class Vampire : ShootShip
    {
        public VampireAnimationManager AnimManager;

        public void Init(int id, Point mapPos, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq, 
            string shipName, ShipTypes shipType, int exp, int bodyLevel, int sailLevel, int moveRadius, int cannonsLevel, int gunPowderLevel,
            int shootRadius, int damage, int sailColor, int sailDecal, int sailDecalColor)
        {
            Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, objectiveReq, shipName, shipType, exp, bodyLevel,
                sailLevel, moveRadius, cannonsLevel, gunPowderLevel, shootRadius, damage, sailColor,
                sailDecal, sailDecalColor);
        }

        /// <summary>
        /// Base damage runs first, so the drain follows the hit. The drain branch reads
        /// target.transform, so target must be non-null when "drainHP" is present.
        /// </summary>
        protected override void GiveDamage(BattleObject target, Sfs2X.Entities.Data.ISFSObject attackData)
        {
            base.GiveDamage(target, attackData);
            if(attackData.ContainsKey("drainHP"))
            {
                float duration = AnimManager.Drain(target.transform.position);
                int addHP = attackData.GetInt("drainHP");
                StartCoroutine(ShowDrainEffect(addHP, 0.2f));
            }
        }


        /// <summary>
        /// The HP restore and its popup are deferred by the given delay.
        /// </summary>
        private IEnumerator ShowDrainEffect(int addHP, float delay)
        { 
            yield return new WaitForSeconds(delay);
            RestoreHP(addHP);
            PopUpTextManager.Instance.Show(transform.position + Vector3.up * 2.5f, transform.position + Vector3.up * 8.0f,
                    Vector3.one * 0.5f, Vector3.one, "+" + addHP, Color.green);
        }

        public override ShootShipAnimationManager GetShootAnimManager()
        {
            return AnimManager;
        }
    }
}
