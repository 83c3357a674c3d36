/*
 * Healing bonus that can be used only on a living ship below full health. It restores HP from the
 * server's "restoreData" and plays the same pickup, idle and fade chain as
 * SupportAnimationManager.GetHeal.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.Bonuses
{
    public class HealBonus : BattleBonus
    {
        public override bool CanUse(BattlePlayer player, Ship target)
        {
            return base.CanUse(player, target) && target.CurrentHealth < target.Health;
        }

        public override void Use(Ship target, ISFSObject data)
        {
            ShowEffect(target, data);
            AudioManager.Instance.Play(AudioManager.Instance.GettingBonusesSounds[0]);
            base.Use(target, data);
        }
        public override void ShowEffect(Ship target, ISFSObject data)
        {
            ISFSObject restoreData = data.GetSFSObject("restoreData");
            target.RestoreHP(restoreData);

            GameObject bonusAsset = BattlePrefabsLibrary.Instance.GetBonusPrefab(BonusTypes.Heal);
            GameObject prefab = (GameObject)GameObject.Instantiate(bonusAsset, target.transform.position + Vector3.up * 2.8f, Quaternion.identity);
            prefab.transform.parent = target.transform;
            prefab.GetComponent<Animation>().Play("heal_pickup");
            float animTime = prefab.GetComponent<Animation>()["heal_pickup"].length;
            for (int i = 0; i < 9; ++i)
                animTime += prefab.GetComponent<Animation>().PlayQueued("heal_idle").length;
            animTime += prefab.GetComponent<Animation>().PlayQueued("heal_fade").length;
            GameObject.Destroy(prefab, animTime);
        }
    }
}
