/*
 * Heals a friendly, damaged ship using values from the server data, shows the amount as floating
 * text and plays a particle effect. HealingSkill and RecoverySkill build on it.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class RestoreHPSkill : ActiveSkill
    {
        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            return base.CanUse(sender, target) && 
                (target.ObjectType == ObjectTypes.Ship) &&
                (target.CurrentHealth < target.Health) &&
                !sender.ItsEnemy(target.GetPlayer());
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Use(target, data);
            // Use expects a "restoreData" object that carries "restoredHP".
            Sfs2X.Entities.Data.ISFSObject restoreData = data.GetSFSObject("restoreData");
            target.RestoreHP(restoreData);
            int restoreHPValue = restoreData.GetInt("restoredHP");
            // Example: a restoredHP of 35 shows "+35" in green, rising from 2.5 to 8 units above
            // the ship while scaling from half to full size.
            PopUpTextManager.Instance.Show(target.transform.position + Vector3.up * 2.5f, target.transform.position + Vector3.up * 8.0f, Vector3.one * 0.5f, Vector3.one, "+" + restoreHPValue, Color.green);

            ShowEffect(target, data);
            StartCoroutine(WaitCast(2f));
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            var effect = Instantiate(EffectPrefab, target.transform.position, Quaternion.identity);
            Destroy(effect, Utils.GetMaxParticleLifeTime(effect.transform));
        }
    }
}
