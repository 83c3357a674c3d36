/*
 * Movement bonus that can be used only while the ship still has movement radius left. It resets
 * the ship's remaining radius and then starts a move through the input manager.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.BattleObjects.Effects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Bonuses
{
    public class NitroBonus : BattleBonus
    {
        public override bool CanUse(BattlePlayer sender, Ship target)
        {
            return base.CanUse(sender, target) && target.MoveRadiusLeft > 0;
        }

        public override void Use(Ship target, ISFSObject data)
        {
            // ShowEffect runs first, so the new radius is already set when the ship is selected
            // and the click is sent.
            ShowEffect(target, data);
            InputManager.Instance.SelectObject(target);
            InputManager.Instance.ClickDown(Vector3.zero);
            AudioManager.Instance.Play(AudioManager.Instance.GettingBonusesSounds[3]);
            base.Use(target, data);
        }

        public override void ShowEffect(Ship target, ISFSObject data)
        {
            int value = data.GetInt("useCount");
            // The new radius is the sail upgrade value plus "useCount". A sail upgrade of 3 with a
            // useCount of 2 gives 5.
            int upgrade = ShipUpgrater.GetUpgrade(target.ShipType, UpgradeTypes.Sail, target.SailLevel).Value;
            target.SetMoveRadiusLeft(upgrade + value);
            BonusEffect effect = null;
            // An existing Nitro effect gets the new value instead of a duplicate.
            if (target.HasBonusEffect(BonusTypes.Nitro))
            {
                effect = target.GetBonusEffect(BonusTypes.Nitro);
                effect.SetValue(value);
            }
            else
            {
                effect = new NitroEffect(value);
                target.AddBonusEffect(BonusTypes.Nitro, effect);
            }

            GameObject bonusAsset = BattlePrefabsLibrary.Instance.GetBonusPrefab(BonusTypes.Nitro);
            GameObject prefab = (GameObject)GameObject.Instantiate(bonusAsset, target.transform.position + Vector3.up * 3f, Quaternion.identity);
            prefab.transform.parent = target.transform;

            GameObject.Destroy(prefab, 5f);
        }
    }
}
