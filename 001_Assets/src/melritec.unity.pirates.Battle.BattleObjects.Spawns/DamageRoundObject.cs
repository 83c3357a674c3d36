/*
 * Base for map hazards that damage objects once and then vanish with a monster effect. DoAction
 * applies each "targets" entry's damage and stops every particle system in the hazard's hierarchy.
 * It then schedules the hazard's destruction after its longest particle lifetime, so running
 * particles can fade out, and lets the subclass spawn its monster.
 */
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using sfs = Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Spawns
{
    public abstract class DamageRoundObject : MapObject 
    {
        public GameObject MonsterPrefab;

        public override void DoAction(BattleMission battle, Sfs2X.Entities.Data.ISFSObject data)
        {
            if (data.ContainsKey("targets"))
            {
                ISFSArray targetsData = data.GetSFSArray("targets");
                // Each entry is resolved by "targetID" through the battle and takes its own
                // "damageData".
                foreach (SFSObject targetData in targetsData)
                {
                    int targetID = targetData.GetInt("targetID");
                    BattleObject target = battle.GetBattleObject(targetID);
                    Sfs2X.Entities.Data.ISFSObject damageData = targetData.GetSFSObject("damageData");
                    target.TakeDamage(damageData);
                }
            }
            TurnOffParticles(transform);
            Destroy(gameObject, Utils.GetMaxParticleLifeTime(transform));
            SpawnMonster(MonsterPrefab);
        }

        /// <summary>
        /// Walks the whole hierarchy depth-first and stops each particle system it finds, without
        /// clearing particles already emitted.
        /// </summary>
        private void TurnOffParticles(Transform trans)
        {
            ParticleSystem ps = trans.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                ps.Stop();
            }
            foreach (Transform child in trans)
            {
                TurnOffParticles(child);
            }
        }

        /// <summary>
        /// Called once per action with MonsterPrefab; subclasses create the visual and its sound.
        /// </summary>
        protected abstract void SpawnMonster(GameObject prefab);
    }
}
