using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Effects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.Bonuses
{
    /// <summary>
    /// Damage boost that cannot go to healing ship types.
    /// </summary>
    public class DoubleDamageBonus : BattleBonus
    {
        public override bool CanUse(BattlePlayer player, Ship target)
        {
            return base.CanUse(player,target) && !melritec.unity.pirates.island.Shipyard.IsHealShip(target.ShipType);
        }

        public override void Use(Ship target, ISFSObject data)
        {                
            ShowEffect(target, data);
            AudioManager.Instance.Play(AudioManager.Instance.GettingBonusesSounds[2]);
            base.Use(target, data);
        }

        /// <summary>
        /// The "bonusDamage" value replaces the value of an existing DoubleDamage effect rather
        /// than stacking a second one. Only a ship without that effect gets a new
        /// DoubleDamageEffect.
        /// </summary>
        public override void ShowEffect(Ship target, ISFSObject data)
        {
            int value = data.GetInt("bonusDamage");
            BonusEffect effect = null;
            if (target.HasBonusEffect(BonusTypes.DoubleDamage))
            {
                effect = target.GetBonusEffect(BonusTypes.DoubleDamage);
                effect.SetValue(value);
            }
            else
            {
                effect = new DoubleDamageEffect(value);
                target.AddBonusEffect(BonusTypes.DoubleDamage, effect);
            }

            GameObject bonusAsset = BattlePrefabsLibrary.Instance.GetBonusPrefab(BonusTypes.DoubleDamage);
            GameObject prefab = (GameObject)GameObject.Instantiate(bonusAsset, target.transform.position + Vector3.up * 3.2f, bonusAsset.transform.rotation);
            prefab.transform.parent = target.transform;

            // Idle is queued twice and then fade, but the object is removed after a fixed 5 s
            // whatever the clip lengths.
            prefab.GetComponent<Animation>().CrossFadeQueued("powerup_idle");
            prefab.GetComponent<Animation>().CrossFadeQueued("powerup_idle");
            prefab.GetComponent<Animation>().CrossFadeQueued("powerup_fade");

            GameObject.Destroy(prefab, 5f);
        }
    }
}
