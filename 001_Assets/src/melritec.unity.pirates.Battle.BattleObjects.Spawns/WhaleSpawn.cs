/*
 * A hazard whose monster is a whale spawned at the hazard's position. It is destroyed once its
 * "TripleAttack" clip length has elapsed, and a whale sound plays.
 */
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using sfs = Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Spawns
{
    public class WhaleSpawn : DamageRoundObject
    {
        protected override void SpawnMonster(GameObject prefab)
        {
            GameObject whale = Instantiate<GameObject>(MonsterPrefab, transform.position, Quaternion.identity);
            Destroy(whale, whale.GetComponent<Animation>()["TripleAttack"].length);
            AudioManager.Instance.Play(AudioManager.Instance.WhaleSound);
        }
    }
}
