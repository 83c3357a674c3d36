/*
 * Splash unit whose splash ability depends on the owning player's passive skill for its unit type.
 * It takes its fire effect from its cannons upgrade model.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.units
{
    public class Artillery : SplashAttackUnit
    {
        private ArtilleryCannonPlacement m_Cannons;

        private GameObject m_FireEffect;
        public GameObject FireEffect
        {
            get { return m_FireEffect; }
        }
        

        /// <summary>
        /// After the base applies the upgrade, a Cannons upgrade replaces the cached fire effect
        /// with the new placement's effect, or keeps the old one if the placement has none. The
        /// effect is shown straight away only if the idle clip is playing.
        /// </summary>
        public override void SetUpgrade(UpgradeTypes upgradeType, int lvl)
        {
            base.SetUpgrade(upgradeType, lvl);
            
            if(upgradeType == UpgradeTypes.Cannons)
            {
                m_Cannons = GetUpgrade(UpgradeTypes.Cannons).GetComponent<ArtilleryCannonPlacement>();
                if (m_Cannons != null && m_Cannons.FireEffect != null)
                {
                    m_FireEffect = m_Cannons.FireEffect;
                }

                if (m_FireEffect != null && animation.IsPlaying("Units_idle"))
                {
                    m_FireEffect.SetActive(true); 
                }
            }
        }

        protected override bool CanSplashAttack()
        {
            // The user faction reads the local player and any other faction reads the mission's
            // enemy player. A passive level above 0 enables splash; a missing player disables it.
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
    }
}
