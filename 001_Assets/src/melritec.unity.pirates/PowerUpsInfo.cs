/*
 * A static table of the five runes, with a cost and a percent for each. Every entry uses a percent
 * of 10.
 */
using System;

namespace melritec.unity.pirates
{
    public static class PowerUpsInfo
    {
        /// <summary>
        /// Serializable so Unity can serialize and show RuneInfo.
        /// </summary>
        [Serializable]
        public class RuneInfo
        {
            public PowerUps.RuneTypes
                Type;

            public int Cost;
            public int Percent;

            public RuneInfo(PowerUps.RuneTypes type, int cost, int percentVal)
            {
                Type = type;
                Cost = cost;
                Percent = percentVal;
            }
        }

        public static RuneInfo[] PowerUpsData =
        {
            new RuneInfo(PowerUps.RuneTypes.RuneOfWealth, 30, 10),
            new RuneInfo(PowerUps.RuneTypes.RuneOfWisdom, 30, 10),
            new RuneInfo(PowerUps.RuneTypes.RuneOfPower, 40, 10),
            new RuneInfo(PowerUps.RuneTypes.RuneOfProtection, 20, 10),
            new RuneInfo(PowerUps.RuneTypes.RuneStrengthen, 30, 10)
        };
    }
}
