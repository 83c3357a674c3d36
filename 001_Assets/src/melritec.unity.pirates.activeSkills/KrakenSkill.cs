/*
 * Summons a kraken on an enemy unit and deals the server's damage about 2.7 s later. GetCast sends
 * the request and spawns the kraken. WaitCast adds a random hit effect, waits for the reply,
 * applies cooldown and damage, then ends the animation and removes the kraken 2.3 s after that.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace melritec.unity.pirates.activeSkills {
    public class KrakenSkill : DamagedSkill {
        public KrakenSkill(Faction castFaction)
            : base(ActiveSkillType.Kraken, castFaction) {

        }

        public override bool GetCast(BaseObject target) {
            if (CanCast(target)) {
                RequestSkillData(target.Id);
                SetAnimationStart();

                GameObject kraken = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.KrakenPrefab, target.transform.position, Quaternion.identity) as GameObject;
                target.StartCoroutine(WaitCast(target, 2.7f, kraken));
                return true;
            }
            return false;
        }

        public override bool CanCast(BaseObject target) {
            return base.CanCast(target) && target.objType == ObjectType.Unit;
        }

        private IEnumerator WaitCast(BaseObject target, float waitSec, GameObject effect) {
            yield return new WaitForSeconds(waitSec);

            // Random.Range with ints excludes the upper bound, so any entry of hitEffect can be
            // picked.
            GameObject blowEffect = GameObject.Instantiate(Effects.Instance.hitEffect[UnityEngine.Random.Range(0, Effects.Instance.hitEffect.Length)], target.transform.position, Quaternion.identity) as GameObject;
            while (m_RequestSended) {
                yield return null;
            }

            // Campaign missions replace the server value with 1000.
            if (Mission.GameType == MissionType.Campaign) {
                m_Damage = 1000;
            }

            // DamagedSkill.GetCast restarts the cooldown and applies the damage.
            base.GetCast(target);

            float blowTime = Utils.GetMaxParticleLifeTime(blowEffect.transform);
            GameObject.Destroy(blowEffect, blowTime);

            yield return new WaitForSeconds(2.3f);

            SetAnimationEnd();
            GameObject.Destroy(effect);
        }
    }
}
