/*
 * A shooting ship with a rage mode that changes its hit visuals. Rage turns on from a rageOn key
 * in damage data, or from a rageOn event. It turns off when restore data carries rageOff or the
 * ship is destroyed. While raging, hits play the special hit, the target's hit animation and a
 * throttled unit hit sound instead of the base effect. A passive skill above zero for this ship
 * type switches to the special cannonball prefab; a null player or zero skill leaves the current
 * prefab unchanged.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships.Cannonballs
{
	public class Berserk : ShootShip
	{
		public BerserkAnimationManager 	AnimManager;
		public GameObject				CannnonBallSpecialPrefab;
		private bool 					m_RageEnable;

		public Berserk() {}

		public void Init(int id, Point mapPos, int level, 
			int health, int currentHealth, int expForDestroy, bool objectiveReq, string shipName, ShipTypes shipType, 
			int exp, int bodyLevel, int sailLevel, int moveRadius, int cannonsLevel, int gunPowderLevel, 
			int shootRadius, int damage,
			int sailColor, int sailDecal, int sailDecalColor)
		{
			// Forwards every argument to the base Init, fixing the object type to Ship.
			Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, objectiveReq, shipName, shipType, 
				exp, bodyLevel, sailLevel, moveRadius, cannonsLevel, gunPowderLevel, shootRadius, damage,
				sailColor, sailDecal, sailDecalColor);
		}

		public override void SetPlayer(BattlePlayer player)
		{
			base.SetPlayer(player);
			if (player != null && player.GetPassiveSkill(ShipType) > 0)
			{
				CannonBallPrefab = CannnonBallSpecialPrefab;
			}
		}

		public override void TakeDamage(ISFSObject damageData)
		{
			base.TakeDamage(damageData);
			// Checked after the base damage is applied, so a hit that destroys the ship does not
			// turn rage back on.
			if (damageData.ContainsKey("rageOn") && !IsDestroyed())
				EnableRage();
		}

		protected override void DestroyTarget()
		{
			base.DestroyTarget();
			DisableRage();
		}

		protected void EnableRage()
		{
			m_RageEnable = true;
			AnimManager.EnableRange();
		}

		protected void DisableRage()
		{
			m_RageEnable = false;
			AnimManager.DisableRage();
		}

		public override void RestoreHP(ISFSObject restoreData)
		{
			base.RestoreHP(restoreData);
			if (restoreData.ContainsKey("rageOff"))
			{
				DisableRage();
			}
		}

		public override void DoEvent(string eventType, ISFSObject data)
		{
			if (eventType == "rageOn")
			{
				EnableRage();
				return;
			}
			base.DoEvent(eventType, data);
		}

		protected override void ShowHitEffect(BattleObject target, Vector3 hitPos)
		{
			if (m_RageEnable)
			{
				AnimManager.SpecialHit(target.transform.position);
				target.GetAnimationManager().Hit(transform.position);
				// Throttles the sound: a new hit sound starts only after the previous clip's
				// length has elapsed.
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

		public override ShootShipAnimationManager GetShootAnimManager()
		{
			return AnimManager;
		}
	}
}
