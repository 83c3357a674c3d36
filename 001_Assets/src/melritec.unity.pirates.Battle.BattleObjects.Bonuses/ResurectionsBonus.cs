/*
 * Brings a destroyed ship back. It resets the ship's health, position, rotation and round state,
 * rebuilds its health bar, plays the respawn animation, and then reselects it for input with
 * attack markers shown.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.Bonuses
{
    public class ResurectionsBonus:BattleBonus
    {
        public override bool CanUse(BattlePlayer player, Ship target)
        {
            // Skips base.CanUse on purpose, because that check rejects destroyed targets, and they
            // are the only valid ones here.
            return target.IsDestroyed();
        }

        public override void Use(Ship target, ISFSObject data)
        {
            ShowEffect(target, data);
            var manager = InputManager.Instance;
            // Clears any current selection before selecting the revived ship.
            manager.UnselectObject();
            manager.SelectObject(target);
            manager.ClickDown(Vector3.zero);
            manager.ShowAttackMarkers(target.GetPlayer().PlayerBattle, target.GetPlayer());
            AudioManager.Instance.Play(AudioManager.Instance.UnitRespawnSound);
            AudioManager.Instance.Play(AudioManager.Instance.GettingBonusesSounds[1]);
            base.Use(target, data);
        }

        public override void ShowEffect(Ship target, ISFSObject data)
        {
            ISFSObject restoreData = data.GetSFSObject("restoreData");
            target.RestoreHP(restoreData);

            // The ship goes back to the world position of its stored map cell, and its rotation is
            // reset.
            target.transform.position = MapManager.Instance.GetPositionByCellIndex(target.MapPosition);
            target.transform.rotation = Quaternion.identity;

            target.RestoreRoundSettings();
            // Builds a new health bar, because DestroyTarget destroyed the old one.
            target.InitHealthBarController();
            target.GetShipAnimManager().Respawn();

            GameObject bonusAsset = BattlePrefabsLibrary.Instance.GetBonusPrefab(BonusTypes.Resurections);
            GameObject prefab = (GameObject)GameObject.Instantiate(bonusAsset, target.transform.position, bonusAsset.transform.rotation);
            prefab.transform.parent = target.transform;
            GameObject.Destroy(prefab, Utils.GetMaxParticleLifeTime(prefab.transform));
        }
    }
}
