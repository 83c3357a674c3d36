/*
 * Unit that, once its owner's passive skill is learned, fires a different cannonball and may set
 * its target on fire after each shot.
 */
using System;
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.units
{
    public class LightUnit : Unit
    {
        public int FireChance;

        protected override void Start()
        {
            base.Start();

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
                isSkillOpen = true;
                FireChance = CharacterData.GetSkillValue(UnitClassType.Light, factionId);
                // The handler is subscribed only here, so units without the skill never roll for
                // fire.
                EndShoot += EndOfShoot;
            }

            if (isSkillOpen)
            {
                CannonBallPrefab = PrefabsLibrary.Instance.fireCannonBallPrefab;
            }
        }

        protected bool EndOfShoot(object sender)
        {
            // Random.Range with ints excludes 101 and gives 1 to 100. FireChance 25 ignites on
            // rolls 1 to 25; 0 never ignites and 100 always does. Dead targets are skipped.
            if(isSkillOpen && UnityEngine.Random.Range(1, 101) <= FireChance && !shootTarget.IsDead)
            {
                shootTarget.GetFire(); 
            }
            return false; 
        }
    }
}
