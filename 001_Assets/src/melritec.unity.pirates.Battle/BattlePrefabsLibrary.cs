/*
 * Scene-wide lookup from enum values to prefabs, reached through a static Instance that Awake
 * sets. Each array must be ordered like its enum. Effect and bonus values are shifted down by 200
 * and 100 so that the first one maps to index 0.
 */
using melritec.unity.pirates.Battle.BattleObjects;
using UnityEngine;

namespace melritec.unity.pirates.Battle
{
    public class BattlePrefabsLibrary : MonoBehaviour
    {
        public static BattlePrefabsLibrary Instance;

        public GameObject[] BossPrefabs;

        public GameObject[] ActiveSkillsPrefabs;

        public GameObject[] EffectPrefabs;

        public GameObject[] BonusPrefabs;

        public GameObject[] IslandPrefabs;

        public GameObject[] SpawnPrefabs;

        void Awake()
        {
            Instance = this;
        }

        public GameObject GetBossPrefab(Mission.BossMission.BossTypes bossType)
        {
            return BossPrefabs[(int)bossType];
        }

        public GameObject GetActiveSkillPrefab(SkillTypes skillType)
        {
            return ActiveSkillsPrefabs[(int)skillType];
        }

        public GameObject GetEffectPrefab(EffectTypes effectType)
        {
            // Example: an effect whose enum value is 203 returns EffectPrefabs[3], while a value
            // below 200 gives a negative index and throws.
            return EffectPrefabs[(int)effectType - 200];
        }

        public GameObject GetBonusPrefab(BonusTypes bonusType)
        {
            return BonusPrefabs[(int)bonusType - 100];
        }

        public GameObject GetIslandPrefab(Land.LandTypes islandType)
        {
            return IslandPrefabs[(int) islandType];
        }

        public GameObject GetSpawnPrefab(SpawnTypes spawnType)
        {
            return SpawnPrefabs[(int) spawnType];
        }
    }
}
