/*
 * Base for skills that hurt enemies: Use first runs the shared cooldown reset and then passes the
 * server's "damageData" sub-object to the target.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public abstract class DamageActiveSkill : ActiveSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            return base.CanUse(sender, target) && sender.ItsEnemy(target.GetPlayer());
        }

        public override void Use(BattleObject target, ISFSObject data)
        {
            base.Use(target, data);
            // The data must contain a "damageData" object.
            var damageData = data.GetSFSObject("damageData");
            target.TakeDamage(damageData);
        }
    }
}
