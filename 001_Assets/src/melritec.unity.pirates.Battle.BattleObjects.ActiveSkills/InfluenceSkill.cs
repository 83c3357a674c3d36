/*
 * Takes control of an enemy ship. The ship is removed from its owner and added to this skill's
 * Player, its round settings are reset, and it is tagged with a SelfDestroy effect.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Effects = melritec.unity.pirates.Battle.BattleObjects.Effects;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class InfluenceSkill : ActiveSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            // The SelfDestroy check means a ship already taken over this way can't be targeted
            // again while it carries that effect.
            return base.CanUse(sender, target) && 
                (target.ObjectType == ObjectTypes.Ship) &&
                (sender.ItsEnemy(target.GetPlayer())) &&
                (!target.HasEffect(EffectTypes.SelfDestroy));
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Use(target, data);
            // The current owner is read before the transfer so the ship is removed from the player
            // who held it before it joins Player.
            BattlePlayer targetPlayer = target.GetPlayer();
            targetPlayer.RemoveShip(target.ID);
            Player.AddShip(target as Ship);

            target.RestoreRoundSettings();
            
            ShowEffect(target, data);
            StartCoroutine(WaitCast(2f));
            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[9]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            effect.transform.parent = target.transform;
            Destroy(effect, Utils.GetMaxParticleLifeTime(effect.transform));

            // SelfDestroySkill.CanUse checks this same tag and refuses such ships.
            target.AddEffect(EffectTypes.SelfDestroy, new Effects.InfluenceSkillEffect());
        }
    }
}
