/*
 * Raises a friendly ship's remaining shot count by one and plays a short particle effect on it.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class LuckSkill : ActiveSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            // Rejects enemy-owned ships and ships whose type Shipyard.IsHealShip flags.
            return base.CanUse(sender, target) &&
                (target.ObjectType == ObjectTypes.Ship) &&
                (!target.GetPlayer().ItsEnemy(sender)) &&
                (!Shipyard.IsHealShip(((Ship)target).ShipType));
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Use(target, data);
            ShowEffect(target, data);
            StartCoroutine(WaitCast(2f));
            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[3]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            Destroy(effect, Utils.GetMaxParticleLifeTime(effect.transform));

            // The cast throws InvalidCastException unless the target is a ShootShip. Example:
            // ShootCountLeft 1 becomes 2, and each further ShowEffect call adds one more.
            ShootShip shootShip = (ShootShip)target;
            shootShip.SetShootCountLeft(shootShip.ShootCountLeft + 1);
        }
    }
}
