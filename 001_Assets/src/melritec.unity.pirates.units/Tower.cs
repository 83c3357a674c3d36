/*
 * Stationary unit with move radius 0 that picks its own target. Shoot asks the local player to
 * request an attack on the weakest attackable enemy. PrepairToShoot stays true until the
 * overridden shot runs. Its death handling replaces the base one.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.units
{
    public class Tower : Unit
    {
        public bool PrepairToShoot { get; set; }

        protected override void Awake()
        {
            // Set before base.Awake. objType and moveRadius are set after it, so they override
            // whatever the base assigns.
            PrepairToShoot = false;
            
            base.Awake(); 
            objType = ObjectType.Tower;
            moveRadius = 0;
        }

        public bool Shoot()
        {
            // Scans faction indices 0 and 1, except its own, and chooses the attackable unit with
            // the lowest CurHealth; on ties the first one found stays. The first faction with a
            // target ends the scan and returns true.
            for(int i = 0; i < 2; i++)
            {
                if(i == (int)factionId)
                {
                    continue; 
                }
                BaseObject target = null;
                foreach(BaseObject unit in SceneManager.Instance.factions[i].Army)
                {
                    if(CanAttack(unit))
                    {
                        if(target == null || unit.CurHealth < target.CurHealth)
                        {
                            target = unit; 
                        }
                    }
                }

                if(target != null)
                {
                    GameSettings.Instance.Player.RequestAttack(AttackRecivedHandler, new int[] { Id }, target.Id);
                    PrepairToShoot = true;
                    return true;
                }
            }
            return false;
        }

        protected override void Shoot(BaseObject target, EndOfTaskDelegate shootEnd)
        {
            base.Shoot(target, shootEnd);
            PrepairToShoot = false;
        }

        /// <summary>
        /// Does not call the base. It clears the move path, zeroes health and removes the health
        /// bar before raising the death event.
        /// </summary>
        public override void OnDeath()
        {
            SnuffOut();
            movePathStep = 0;
            movePath = null;
            curHealth = 0;
            if (healthController != null)
            {
                healthController.DestroyHealthBar();
            }
            RiseOnDeath();
        }

        public override float GetPopUpTextOffset()
        {
            return 4;
        }
    }
}
