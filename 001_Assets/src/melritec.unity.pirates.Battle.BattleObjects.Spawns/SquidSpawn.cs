/*
 * A hazard whose monster is a squid effect spawned at the hazard's position. It is destroyed after
 * its first child particle system's start delay plus start lifetime plus duration, and a monster
 * sound plays.
 */
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using sfs = Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Spawns
{
    public class SquidSpawn : DamageRoundObject
    {
        protected override void SpawnMonster(GameObject prefab)
        {
            GameObject squid = Instantiate<GameObject>(MonsterPrefab, transform.position, Quaternion.identity);
            ParticleSystem squidPartSys = squid.GetComponentInChildren<ParticleSystem>();
            Destroy(squid, squidPartSys.startDelay + squidPartSys.startLifetime + squidPartSys.duration);
            AudioManager.Instance.Play(AudioManager.Instance.MonsterSound);
        }
    }
}
