/*
 * A Dragon is a shooting ship that has its own animation manager. A passive skill above zero for
 * its ship type swaps in a special cannonball and a special hit display. After the base damage is
 * applied, an "effect" entry in the attack data may break the target's cannons. That entry is
 * handled only when the target survives the hit.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public class Dragon : ShootShip
	{
		public DragonAnimationManager AnimManager;

		public GameObject CannnonBallSpecialPrefab;

		public new void Init(int id, Point mapPos, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq, string shipName, ShipTypes shipType, int exp, int bodyLevel, int sailLevel, int moveRadius, 
							int cannonsLevel, int gunPowderLevel, int shootRadius, int damage, int sailColor, int sailDecal, int sailDecalColor)
		{
			// Forwards every argument to the base Init, with the object type fixed to
			// ObjectTypes.Ship and the ship type passed through as given.
			base.Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, objectiveReq, shipName, shipType, exp, bodyLevel, sailLevel, moveRadius, cannonsLevel, gunPowderLevel, shootRadius,
				 damage, sailColor, sailDecal, sailDecalColor);
		}

		public override void SetPlayer(BattlePlayer player)
		{
			base.SetPlayer(player);
			
			// A null player or a passive value of zero or below keeps the default cannonball
			// prefab.
			if (player != null && player.GetPassiveSkill(ShipType) > 0f)
			{
				CannonBallPrefab = CannnonBallSpecialPrefab;
			}
		}

		protected override void GiveDamage(BattleObject target, ISFSObject attackData)
		{
			base.GiveDamage(target, attackData);
            // Effects apply only to targets that the base damage left alive. Enum.Parse throws if
            // "effectType" names no EffectTypes member.
            if (!target.IsDestroyed() && attackData.ContainsKey("effect"))
			{
                ISFSObject effectData = attackData.GetSFSObject("effect");
                EffectTypes effectType = (EffectTypes)Enum.Parse(typeof(EffectTypes), effectData.GetUtfString("effectType"));
				switch (effectType)
				{
					case EffectTypes.BreakCannons:
						AddBreakCannos(target);
						break;
					// BreakCannons is the only effect this ship handles; any other parsed type is
					// only logged.
					default:
						Debug.LogError("Wrong effect type");
						break;
				}
			}
		}

		protected override void ShowHitEffect(BattleObject target, Vector3 hitPos)
		{
			// With the passive skill, the Dragon's animation plays the special hit at the target,
			// and the target plays its hit reaction toward the Dragon.
			if (GetPlayer().GetPassiveSkill(ShipType) > 0f)
			{
				AnimManager.SpecialHit(target.transform.position);
				target.GetAnimationManager().Hit(transform.position);

				// The hit sound plays again only after the previous clip has finished. For
				// example, a 0.5 s clip started at t=3 blocks repeats until t=3.5.
				if (Time.time >= m_HitSoundTime)
				{
					m_HitSoundTime = Time.time + AudioManager.Instance.UnitHitSound.Clip.length;
					AudioManager.Instance.Play(AudioManager.Instance.UnitHitSound);
				}
			}
			else
			{
				base.ShowHitEffect(target, hitPos);
			}
		}

		private void AddBreakCannos(BattleObject target)
		{
			// The cast throws if the target is not a ShootShip. A zero shoot radius leaves the
			// target unable to reach anything.
			ShootShip shootShip = (ShootShip)target;
			shootShip.SetShootRadius(0);
			GameObject prefab = BattlePrefabsLibrary.Instance.GetEffectPrefab(EffectTypes.BreakCannons);
			GameObject effectObj = UnityEngine.Object.Instantiate(prefab, target.transform.position, prefab.transform.rotation);
			effectObj.transform.parent = target.transform;
			// The effect object is parented to the target so it follows it, and it is registered
			// under key 202.
			target.AddEffect(202, new Effects.BreakCannonsEffect(effectObj));
		}

        public override ShootShipAnimationManager GetShootAnimManager()
        {
            // Routes the base class's shooting animations through the Dragon's own manager.
            return AnimManager;
        }
    }
}
