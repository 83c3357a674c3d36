/*
 * Drags an enemy unit along with a devil fish animation, then applies the server's damage. GetCast
 * sends the request and spawns the effect. GetParent parents the unit to the creature's root
 * partway through, waits out the clip and the reply, applies cooldown and damage, then respawns
 * the ship or removes it. UpdateHealthBar keeps the bar on the moving unit while the animation
 * flag is set.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using melritec.unity.pirates.units;

namespace melritec.unity.pirates.activeSkills {
    public class DevilFishSkill : DamagedSkill {
        public DevilFishSkill(Faction castFaction)
            : base(ActiveSkillType.DevilFish, castFaction) {

        }

        public override bool GetCast(BaseObject target) {
            // Uses CanCast directly, so the cooldown starts only when the damage is applied in
            // GetParent.
            if (CanCast(target)) {
                RequestSkillData(target.Id);
                Unit targetUnit = target as Unit;

                GameObject cloud = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.DevilFishPrefab, target.transform.position, targetUnit.transform.rotation) as GameObject;
                DevilFish df = cloud.GetComponent<DevilFish>();

                SetAnimationStart();
                target.StartCoroutine(UpdateHealthBar(targetUnit));
                target.StartCoroutine(GetParent(df, cloud, targetUnit, 0.43f, cloud.animation.clip.length));
                return true;
            }
            return false;
        }

        public override bool CanCast(BaseObject target) {
            return base.CanCast(target) && target.objType == ObjectType.Unit;
        }

        private IEnumerator GetParent(DevilFish parentObj, GameObject effect, Unit target, float parentSec, float effectLenght) {
            yield return new WaitForSeconds(parentSec);
            // From 0.43 s on, the unit follows ParentRoot and moves with the creature's animation.
            target.transform.parent = parentObj.ParentRoot.transform;
            yield return new WaitForSeconds(effectLenght - parentSec);
            parentObj.animation.Stop();
            while (m_RequestSended) {
                yield return null;
            }
            // In campaign missions the server's value is replaced by 1000.
            if (Mission.GameType == MissionType.Campaign) {
                m_Damage = 1000;
            }
            // Detached before the effect is destroyed, because destroying a parent also destroys
            // its children.
            target.transform.parent = null;
            GameObject.Destroy(effect);
            // Runs DamagedSkill.GetCast, which restarts the cooldown and applies the damage.
            base.GetCast(target);

            if (!target.IsDead) {
                target.RespawnEffect();
            } else {
                ShipDestroy sd = target.GetComponent<ShipDestroy>();
				GameObject.Destroy(sd);
                target.SetShipOutOfScreen();
                if (!target.IsEnemy) {
                    target.ShowDebris(true);
                }
            }
            SetAnimationEnd();
        }

		private IEnumerator UpdateHealthBar(Unit target) {
			while (isAnimationPlayed) {
				target.HealthBarCntr.UpdateHealthBarPos();
				target.HealthBarCntr.UpdateHealthBarRot();
				yield return new WaitForSeconds(0.01f);
			}
			// Makes one last update 0.2 s after the animation ends, skipped if the unit is gone or
			// dead.
			yield return new WaitForSeconds(0.2f);
			if (target != null && !target.IsDead) {
				target.HealthBarCntr.UpdateHealthBarPos();
				target.HealthBarCntr.UpdateHealthBarRot();
			}
		}
	}
}
