/*
 * A Shark fires a special cannonball when its owner has a passive skill above zero for its type.
 * After the base damage is applied, an "effect" entry in the attack data may leave a shell hole on
 * the surviving target. The hole is spawned as a child object of the target and registered as a
 * ShellHoleEffect.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public class Shark : ShootShipAnim
	{
		public GameObject CannnonBallSpecialPrefab;

		public void Init(int id, Point mapPos, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq, string shipName, int exp, int bodyLevel, int sailLevel, int moveRadius, 
						int cannonsLevel, int gunPowderLevel, int shootRadius, int damage, int sailColor, int sailDecal, int sailDecalColor)
		{
			// The ship type is fixed to ShipTypes.Shark; every other argument passes through
			// unchanged.
			base.Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, objectiveReq, shipName, ShipTypes.Shark, exp, bodyLevel, sailLevel, moveRadius, cannonsLevel, gunPowderLevel, shootRadius,
				 damage, sailColor, sailDecal, sailDecalColor);
		}

		public override void SetPlayer(BattlePlayer player)
		{
			base.SetPlayer(player);

			// A null player or a passive value of zero or below keeps the default cannonball.
			if (player != null && player.GetPassiveSkill(ShipType) > 0f)
			{
				CannonBallPrefab = CannnonBallSpecialPrefab;
			}
		}

		protected override void GiveDamage(BattleObject target, ISFSObject attackData)
		{
			base.GiveDamage(target, attackData);
            // Destroyed targets receive no effect. Enum.Parse throws if "effectType" is not an
            // EffectTypes name.
            if (!target.IsDestroyed() && attackData.ContainsKey("effect"))
			{
				ISFSObject effectData = attackData.GetSFSObject("effect");
				EffectTypes  effectType = (EffectTypes)Enum.Parse(typeof(EffectTypes), effectData.GetUtfString("effectType"));
				switch (effectType)
				{
					// ShellHole is the only case handled; any other type is only logged.
					case EffectTypes.ShellHole:
						AddShellHoleEffect(target);
						break;
					default:
						Debug.LogError("Wrong effect type");
						break;
				}
			}
		}

		protected void AddShellHoleEffect(BattleObject target)
		{
			GameObject prefab = BattlePrefabsLibrary.Instance.GetEffectPrefab(EffectTypes.ShellHole);
			GameObject effectObj = UnityEngine.Object.Instantiate(prefab, target.transform.position, prefab.transform.rotation);
			effectObj.transform.parent = target.transform;
			// Registered under key 201, while the light ship and Dragon use 200 and 202.
			target.AddEffect(201, new Effects.ShellHoleEffect(effectObj));
		}
	}
}
