/*
 * Splash unit whose splash is enabled by the owning player's passive skill level for its unit
 * type. Once that skill is open, it uses its own hit effect.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.units
{
    public class Heavy : SplashAttackUnit
    {
        protected override bool CanSplashAttack()
        {
            PlayerData player = null;
            if (factionId == Faction.User)
            {
                player = GameSettings.Instance.Player;
            }
            else
            {
                player = Mission.EnemyPlayer;
            }

            if (player != null && player.PlayerCharacter.GetPassiveSkillLvl(unitType) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// isSkillOpen comes from CanSplashAttack in the base Start. The spawned effect is
        /// destroyed after 3 seconds.
        /// </summary>
        protected override void ShowHitEffect(GameObject target)
        {
            if (isSkillOpen)
            {
                GameObject hit = Instantiate(Effects.Instance.heavyHitEffect, target.transform.position, Quaternion.identity) as GameObject;
                Destroy(hit, 3);
            }
            else
            {
                base.ShowHitEffect(target); 
            }
            
        }
    }
}
