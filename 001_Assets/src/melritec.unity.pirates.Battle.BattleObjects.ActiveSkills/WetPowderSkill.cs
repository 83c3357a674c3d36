/*
 * Stops a target's shooting, using the inherited BlockShipShootSkill behaviour plus an effect
 * object attached to the target and registered as WetPowder.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Effects;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class WetPowderSkill : BlockShipShootSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            // Refused while the target already has WetPowder, so the effect can't stack.
            return base.CanUse(sender, target) && !target.HasEffect(EffectTypes.WetPowder);
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Use(target, data);
            ShowEffect(target, data);

            StartCoroutine(WaitCast(2f));

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[5]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.ShowEffect(target, data);

            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            // Parented to follow the ship; the instance goes to WetPowderSkillEffect rather than
            // to a destroy timer.
            effect.transform.parent = target.transform;

            target.AddEffect(EffectTypes.WetPowder, new WetPowderSkillEffect(effect));
        }
    }
}
