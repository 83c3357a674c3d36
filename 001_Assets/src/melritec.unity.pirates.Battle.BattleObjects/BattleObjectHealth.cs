/*
 * Adds a health bar to a battle object and refreshes it after damage or healing.
 * InitHealthBarController must run before TakeDamage or RestoreHP, which use the controller
 * without a null check. Each call creates a new bar instance.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects
{
    public abstract class BattleObjectHealth : BattleObject
    {
        public GameObject HealthBatPrefab;

        protected HealthBarController healthController;
        public HealthBarController HealthBarController { get { return healthController; } }

        public virtual HealthBarController InitHealthBarController()
        {
            GameObject hbGO = Instantiate(HealthBatPrefab) as GameObject;
            healthController = hbGO.GetComponent<HealthBarController>();
            healthController.InitHealthBar(this, hbGO);
            return healthController;
        }
        protected override void TakeDamage(int damage)
        {
            // HP changes in the base first, so the bar shows the new value.
            base.TakeDamage(damage);
            healthController.updateHealth();
        }
        public override void RestoreHP(ISFSObject restoreData)
        {
            base.RestoreHP(restoreData);
            healthController.updateHealth();
        }
        protected override void DestroyTarget()
        {
            base.DestroyTarget();
            // The null check allows destruction when no bar was ever created.
            if (healthController != null)
                GameObject.Destroy(healthController.gameObject);
        }
    }

}
