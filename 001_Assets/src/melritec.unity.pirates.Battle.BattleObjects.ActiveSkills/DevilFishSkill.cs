/*
 * Plays a creature effect that lifts a ship, then runs base.Use and either respawns or wrecks the
 * ship. Use only starts the effect and sound. The GetParent coroutine parents the target to the
 * effect's rig after a short delay and holds it there for the clip's length. It then unparents the
 * target, runs base.Use and settles the ship. m_Target is set only while the ship is attached,
 * which is when Update keeps its health bar following it, and it is cleared just before
 * RiseOnSkillAnimationEnd.
 */
using UnityEngine;
using System.Collections;
using melritec.unity.pirates.island;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public class DevilFishSkill : DamageActiveSkill
    {
        /// <summary>
        /// DevilFish component of the most recently spawned effect; its ParentRoot is the transform
        /// the target rides on.
        /// </summary>
        private DevilFish m_ParentRoot;
        private Ship m_Target;

        protected override void Update()
        {
            base.Update();

            // While parented, the ship moves with the effect, so its health bar is repositioned
            // and rotated every frame.
            if (m_Target != null)
            {
                m_Target.HealthBarController.UpdateHealthBarPos();
                m_Target.HealthBarController.UpdateHealthBarRot();
            }
        }

        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            return base.CanUse(sender, target) && (target.ObjectType == ObjectTypes.Ship);
        }

        public override void Use(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            ShowEffect(target, data);

            AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[10]);
        }

        public override void ShowEffect(BattleObject target, Sfs2X.Entities.Data.ISFSObject data)
        {
            var effect = Instantiate(EffectPrefab, target.transform.position, target.transform.rotation);
            float maxLifeTime = effect.GetComponent<Animation>().clip.length;
            m_ParentRoot = effect.GetComponent<DevilFish>();
            // Kept two seconds past the clip so the effect outlives the moment the coroutine
            // unparents the target.
            Destroy(effect, maxLifeTime + 2);

            // Example: with a 3 s clip the coroutine waits 0.43 s, holds for 2.57 s and releases
            // at 3 s, and the effect is removed at 5 s.
            StartCoroutine(GetParent(target, data, 0.43f, maxLifeTime));
        }

        IEnumerator GetParent(BattleObject target, Sfs2X.Entities.Data.ISFSObject data, float parentDealy, float totalTime)
        {
            yield return new WaitForSeconds(parentDealy);

            target.GetAnimationManager().StopAll();
            target.transform.parent = m_ParentRoot.ParentRoot.transform;
            m_Target = target as Ship;

            yield return new WaitForSeconds(totalTime - parentDealy);

            target.transform.parent = null;
            // base.Use runs only after unparenting, so the IsDestroyed check below reflects its
            // result.
            base.Use(target, data);
            AudioManager.Instance.Play(AudioManager.Instance.UnitHitSound);

            Vector3 shipPos = MapManager.Instance.GetPositionByCellIndex(target.MapPosition);
            if (!target.IsDestroyed())
            {
                target.transform.rotation = Quaternion.identity;
                target.transform.position = shipPos;
                m_Target.GetShipAnimManager().Respawn();

                // The end event waits until the respawn clip has played out.
                yield return new WaitForSeconds(m_Target.GetComponent<Animation>()["respawn"].length);
            }
            else
            {
                // Stops and removes any ShipDestroy on the ship so the debris shown next appears
                // at the ship's map cell instead.
                ShipDestroy destroy = m_Target.GetComponent<ShipDestroy>();
                if (destroy != null)
                {
                    destroy.Stop();
                    Destroy(destroy);
                }
                
                m_Target.GetShipAnimManager().ShowDebris(shipPos, true);
            }

            m_Target = null;
            RiseOnSkillAnimationEnd();
        }
    }
}
