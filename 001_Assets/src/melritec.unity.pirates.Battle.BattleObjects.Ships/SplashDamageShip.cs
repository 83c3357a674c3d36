/*
 * A shooting ship whose attacks also damage other objects listed by the server under "splash".
 * Init fixes the object type to Ship and forwards everything else to ShootShip.Init. GiveDamage
 * applies each splash entry and plays a splash effect on survivors, then hands over to the base
 * damage logic for the main target.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Protocol;
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using sfs = Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    public class SplashDamageShip : ShootShip
    {
        public SplashShipAnimationManager AnimManager;

        public void Init(int id, Point mapPos, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq,
            string shipName, ShipTypes shipType, int exp, int bodyLevel, int sailLevel, int moveRadius, int cannonsLevel, int gunPowderLevel,
            int shootRadius, int damage, int sailColor, int sailDecal, int sailDecalColor)
        {
            Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, objectiveReq, shipName, shipType, exp, bodyLevel,
                sailLevel, moveRadius, cannonsLevel, gunPowderLevel, shootRadius, damage, sailColor, sailDecal, sailDecalColor);
        }

        /// <summary>
        /// Each splash entry is resolved by "targetID" through the player's battle and carries its
        /// own "damageData". Splash damage is applied even when target is null, because only the
        /// base call checks it. It comes before the base call, so the main target's actions, damage
        /// and achievement check follow it.
        /// </summary>
        protected override void GiveDamage(BattleObject target, Sfs2X.Entities.Data.ISFSObject attackData)
        {
            if (attackData.ContainsKey("splash"))
            {
                Sfs2X.Entities.Data.ISFSArray targetsData = attackData.GetSFSArray("splash");
                foreach (Sfs2X.Entities.Data.SFSObject targetData in targetsData)
                {
                    BattleObject splashTarget = GetPlayer().PlayerBattle.GetBattleObject(targetData.GetInt("targetID"));
                    Sfs2X.Entities.Data.ISFSObject damageData = targetData.GetSFSObject("damageData");
                    splashTarget.TakeDamage(damageData);
                    if (!splashTarget.IsDestroyed())
                    {
                        AnimManager.SplashHit(splashTarget.transform.position);
                    } 
                }
            }
            base.GiveDamage(target, attackData);
        }

        public override ShootShipAnimationManager GetShootAnimManager()
        {
            return AnimManager;
        }
    }
}
