/*
 * Blows up one of the local player's ships. The ship takes its "damageData", every object listed
 * in "targets" takes its own damage at once, and an explosion effect and sound follow.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class SelfDestroySkill : ActiveSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            // ItsMe limits the skill to the local player's ships. Ships carrying a SelfDestroy
            // effect, such as ones taken by InfluenceSkill, are refused.
            return base.CanUse(sender, target) &&
                   (target.ObjectType == ObjectTypes.Ship) &&
                   (target.GetPlayer().ItsMe()) && 
                   (!target.HasEffect(EffectTypes.SelfDestroy));
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Use(target, data);
            Sfs2X.Entities.Data.ISFSObject damageData = data.GetSFSObject("damageData");
            target.TakeDamage(damageData);

            // Without a "targets" key only the chosen ship is hit, and unlike FireStormSkill the
            // radius hits have no delay.
            if (data.ContainsKey("targets"))
            {
                var radiusTargetsData = data.GetSFSArray("targets");
                foreach (Sfs2X.Entities.Data.ISFSObject radiusTarget in radiusTargetsData)
                {
                    int targetID = radiusTarget.GetInt("targetID");
                    Sfs2X.Entities.Data.ISFSObject damage = radiusTarget.GetSFSObject("damageData");

                    // IDs resolve through the battle of the exploding ship's player.
                    BattleObject battleObject = target.GetPlayer().PlayerBattle.GetBattleObject(targetID);
                    battleObject.TakeDamage(damage);
                }
            }

            ShowEffect(target, data);
            StartCoroutine(WaitCast(2f));

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[12]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            Destroy(effect, Utils.GetMaxParticleLifeTime(effect.transform));
        }
    }
}
