/*
 * On start, reads the assault skill percentage for the unit's faction. Any value above 0 also sets
 * BackShootFirst.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.units
{
    public class Assault : Unit
    {
        protected override void Start()
        {
            base.Start();

            BackShootDmgPercent = CharacterData.GetSkillPercentValue(UnitClassType.Assault, factionId);
            if (BackShootDmgPercent > 0)
            {
                BackShootFirst = true; 
            }
        }
    }
}
