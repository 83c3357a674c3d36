/*
 * Configures a ShootShip as a stationary tower. Init records the structure type, damage and shoot
 * radius. Destruction adds debris, and the shoot sound is picked by structure type. A repair
 * effect can be spawned under a parent object.
 */
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Structures
{
    public class Tower : ShootShip
    {
        public TowersAnimationManager AnimManager;

        public StructureTypes StructureType;

        public GameObject RepairEffectPrefab;
        public GameObject RepairEffectParentObj;

        public void Init(int id, Point mapPos, int level, int health, int currentHealth, 
            int expForDestroy, string towerName, StructureTypes towerType, int shootRadius, int damage)
        {
            // True goes in the slot that Bomb's own Init names objectiveReq, so towers count
            // toward the objective.
            Init(id, ObjectTypes.Tower, mapPos, level, health, currentHealth, expForDestroy, true);
            StructureType = towerType;
            m_Damage = damage;
            m_ShootRadius = shootRadius;
        }

        protected override void DestroyTarget()
        {
            base.DestroyTarget();
            GetAnimationManager().ShowDebris(transform.position, true);
        }

        public override ShootShipAnimationManager GetShootAnimManager()
        {
            return AnimManager;
        }

        protected override void PlayShootSound()
        {
            // Only mortar and cannon towers play a sound here; any other structure type stays
            // silent.
            switch (StructureType)
            {
                case StructureTypes.MortarTower:
                    AudioManager.Instance.Play(AudioManager.Instance.MortarTowerShootSound);
                    break;

                case StructureTypes.CannonTower:
                    AudioManager.Instance.Play(AudioManager.Instance.CannonTowerShootSound);
                    break;
            }
        }

        public void ShowRepairEffect()
        {
            // Each call adds a new instance under RepairEffectParentObj, so repeated repairs stack
            // their effects.
            GameObject trailObj = Instantiate(RepairEffectPrefab, RepairEffectParentObj.transform.position, Quaternion.identity);
            trailObj.transform.parent = RepairEffectParentObj.transform;
        }
    }
}
