/*
 * Bonus that clears the ship effect with id 200, and can be used only on a living ship that has
 * it.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Effects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.Bonuses
{
    public class SnuffoutBonus : BattleBonus
    {
        public override bool CanUse(BattlePlayer player, Ship target)
        {
            return base.CanUse(player, target) && target.HasEffect(200);
        }

        public override void Use(Ship target, ISFSObject data)
        {
            ShowEffect(target, data);
            AudioManager.Instance.Play(AudioManager.Instance.GettingBonusesSounds[4]);
            base.Use(target, data);
        }

        public override void ShowEffect(Ship target, ISFSObject data)
        {
            // Checked again because ShowEffect may be called without CanUse. The effect's own
            // RemoveEffect cleanup runs before it leaves the ship's list.
            if (target.HasEffect(200))
            {
                IObjectEffect effect = target.GetEffect(200);
                effect.RemoveEffect(target, data);
                target.RemoveEffect(200);
            }

            GameObject bonusAsset = BattlePrefabsLibrary.Instance.GetBonusPrefab(BonusTypes.Snuffout);
            GameObject prefab = (GameObject)GameObject.Instantiate(bonusAsset, target.transform.position + Vector3.up * 3f, Quaternion.identity);
            prefab.transform.parent = target.transform;

            // The visual is removed after a fixed 5 s.
            GameObject.Destroy(prefab, 5f);
        }
    }
}
