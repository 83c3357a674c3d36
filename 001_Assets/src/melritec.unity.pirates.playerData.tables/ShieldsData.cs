/*
 * Loads shield offers, each with a type, a price and a duration in seconds, from a server array
 * into a static list, and looks one up by shield type. The type is parsed from its string name.
 * The lookup uses the enum's integer value as a list index, so the server rows must arrive in enum
 * order with no gaps. SetShieldData must run before GetShieldData, because the list is null until
 * then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using Sfs2X.Entities.Data;
namespace melritec.unity.pirates.playerData.tables
{
    public class ShieldsData
    {
        private static List<ShieldsData> m_ShieldsData;

        public CharacterData.ShieldTypes ShieldType;
        public int Cost;
        public int ShieldTime;

        public ShieldsData(CharacterData.ShieldTypes shieldType, int cost, int shieldTime)
        {
            ShieldType = shieldType;
            Cost = cost;
            ShieldTime = shieldTime;
        }

        #region Public methods

        public static void SetShieldData(ISFSArray arrayShield)
        {
            m_ShieldsData = new List<ShieldsData>();
            foreach (SFSObject shield in arrayShield)
            {
                m_ShieldsData.Add(new ShieldsData((CharacterData.ShieldTypes)Enum.Parse(typeof(CharacterData.ShieldTypes), shield.GetUtfString("shieldType")), shield.GetInt("price"), shield.GetInt("shieldTimeSeconds")));
            }
        }

        public static ShieldsData GetShieldData(CharacterData.ShieldTypes shieldType)
        {
            // The lookup is by position only: a type whose value is 2 returns the third row
            // received, whatever shieldType that row holds.
            return m_ShieldsData[(int)shieldType];
        }
        #endregion

    }
}
