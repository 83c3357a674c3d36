/*
 * Brings a destroyed friendly ship back. HP comes from "restoreData", the ship is snapped to its
 * map cell with its rotation reset, its round settings and health bar are rebuilt, and the respawn
 * animation plays. A Resurrection effect is then attached.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Effects = melritec.unity.pirates.Battle.BattleObjects.Effects;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class ResurrectionSkill : ActiveSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            // Checks IsAvailable itself instead of calling base.CanUse, and requires the target to
            // be destroyed rather than alive.
            return  IsAvailable && 
                    target.IsDestroyed() && 
                    (target.ObjectType == ObjectTypes.Ship) && 
                    !sender.ItsEnemy(target.GetPlayer());
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Use(target, data);
            Sfs2X.Entities.Data.ISFSObject restoreData = data.GetSFSObject("restoreData");
            target.RestoreHP(restoreData);

            // as Ship yields null for non-ships; CanUse only lets Ship objects through.
            Ship targetShip = target as Ship;
            targetShip.transform.position = MapManager.Instance.GetPositionByCellIndex(target.MapPosition);
            targetShip.transform.rotation = Quaternion.identity;
            targetShip.RestoreRoundSettings();
            targetShip.InitHealthBarController();
            targetShip.GetShipAnimManager().Respawn();

            ShowEffect(target, data);
            // The particle effect is spawned here, because ShowEffect only handles the status
            // effect.
            var battleEffect = Instantiate(EffectPrefab, targetShip.transform.position, Quaternion.identity);
            Destroy(battleEffect, Utils.GetMaxParticleLifeTime(battleEffect.transform));
            StartCoroutine(WaitCast(2f));

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[11]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            // The guard stops a ship that is revived again from getting a second Resurrection
            // effect.
            if (!target.HasEffect(EffectTypes.Resurrection))
            {
                target.AddEffect(EffectTypes.Resurrection, new Effects.ResurrectionSkillEffect());
            }
        }
    }
}
