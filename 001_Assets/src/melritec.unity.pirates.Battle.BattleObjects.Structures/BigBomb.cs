/*
 * A bomb variant whose explosion also damages nearby objects. Init always creates it as a BigBomb
 * that is not required for the objective. Blow runs the base explosion and then applies each
 * "splashTargets" entry. DestroyTarget plays its own destroy animation before the base
 * destruction.
 */
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using sfs = Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Structures
{
    public class BigBomb : Bomb
    {
        public BigBombAnimationManager AnimManager;

        public void Init(int id, Point mapPt, int level, int health, int currentHealth, 
            int expForDestroy, bool objectiveReq)
        {
            Init(id, StructureTypes.BigBomb, mapPt, level, health, currentHealth, expForDestroy, false);
        }

        /// <summary>
        /// Each splash entry is resolved by "targetID" through the player's battle and takes its
        /// own "damageData". The entries are applied after the base explosion.
        /// </summary>
        public override void Blow(Sfs2X.Entities.Data.ISFSObject data)
        {
            base.Blow(data);
            if (data.ContainsKey("splashTargets"))
            {
                Sfs2X.Entities.Data.ISFSArray targetsData = data.GetSFSArray("splashTargets");
                foreach (Sfs2X.Entities.Data.SFSObject targetData in targetsData)
                {
                    int targetID = targetData.GetInt("targetID");
                    Sfs2X.Entities.Data.ISFSObject damageData = targetData.GetSFSObject("damageData");
                    BattleObject target = GetPlayer().PlayerBattle.GetBattleObject(targetID);
                    target.TakeDamage(damageData);
                }
            }
        }
        protected override void DestroyTarget()
        {
            AnimManager.Destroy();
            base.DestroyTarget();
        }

        public override AnimationManager GetAnimationManager()
        {
            return AnimManager;
        }
    }
}
