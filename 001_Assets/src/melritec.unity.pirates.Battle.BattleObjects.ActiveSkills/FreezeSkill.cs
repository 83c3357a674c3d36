/*
 * Freezes a target in place, using the inherited BlockShipMoveSkill behaviour plus an iceberg
 * effect registered as a Freeze effect on the target.
 */
using UnityEngine;
using Effects = melritec.unity.pirates.Battle.BattleObjects.Effects;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class FreezeSkill : BlockShipMoveSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            // Freeze and Petrification exclude each other, so a target carrying either one is
            // rejected.
            return base.CanUse(sender, target) && !target.HasEffect(EffectTypes.Petrification) && !target.HasEffect(EffectTypes.Freeze);
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Use(target, data);
            ShowEffect(target, data);

            StartCoroutine(WaitCast(2f));

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[2]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.ShowEffect(target, data);

            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            effect.GetComponent<Animation>().Play("iceberg float up", PlayMode.StopAll);
            // Parented so the iceberg follows the ship; no destroy timer is set here, and the
            // instance is handed to FreezeSkillEffect instead.
            effect.transform.parent = target.transform;
            target.AddEffect(EffectTypes.Freeze, new Effects.FreezeSkillEffect(effect));
        }
    }
}
