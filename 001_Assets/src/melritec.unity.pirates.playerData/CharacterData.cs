/*
 * Holds a player hero's profile, stat levels and passive skill levels, read from a server object.
 * Two static tables are shared by all instances: hero parameter values per level, and passive
 * skill parameters per ship type and level. SetHeroParams and SetPassiveSkillsParams fill them,
 * and both must run before any value lookup such as GetHeroParamValue, GetHeroParamPercent,
 * GetSkillValue or GetMaxParamsLevel. An instance's stored levels act as row indexes into these
 * tables. ToSFSObject sends back only experience, level and skill points.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using System;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using System.Globalization;
using melritec.unity.pirates.i18n;

namespace melritec.unity.pirates.playerData
{
    public class CharacterData
    {
        /// <summary>
        /// Max is a count, not a stat; it sizes statLvls and bounds the loops. The member order
        /// matches the column order of the rows built in SetHeroParams.
        /// </summary>
        public enum HeroParams
        {
            Accuracy,
            Defence,
            Repair,
            Wisdom,
            Economy,
            Max
        }
        public enum ShieldTypes
        {
            SmallShield,
            NormalShield,
            BigShield,
        }
        /// <summary>
        /// One level of a passive skill: its effect value, gold price and learn time in seconds.
        /// </summary>
        public class PassiveSkillParam
        {
            public int SkillValue;
            public int GoldCost;
            public int LearnTimeSeconds;

            public PassiveSkillParam(int skillValue, int goldCost, int learnSeconds)
            {
                SkillValue = skillValue;
                GoldCost = goldCost;
                LearnTimeSeconds = learnSeconds;
            }
        }
        public int ID;
        public string characterName;
        public int avatarID;
        public int experience;
        public int level;
        public int skillPoints;
        public int visitAmount;
        public int dailyRewardTaken;
        public bool IsShield;
        public int DefenceMissionsLose;
        public int DefenceMissionsWin;
        public bool IsTutorialPassed;
        public bool IsPayment;
        public bool WasAttacked;
        public int TotalSessionLength;
        public long CreateAccountDate;
        public long BanDate;
		public long MonthlyRewardDate;
        public int MonthlyLogin;
        public long TimeLogin;
        public long TimeLoginDate;
        public bool GDPRAccepted;
        public Dictionary<HeroParams, InventoryItemType> eqiupementItems = new Dictionary<HeroParams, InventoryItemType>();
        public SkillTypes[] selectedActiveSkills;
        /// <summary>
        /// statLvls is indexed by HeroParams and passiveSkillLvls by ShipTypes; each value is a row
        /// index into the matching static table.
        /// </summary>
        int[] statLvls;
        int[] passiveSkillLvls;
        /// <summary>
        /// Indexed as [ship type][skill level].
        /// </summary>
        static PassiveSkillParam[][] m_PassiveSkillsParams;
        /// <summary>
        /// Indexed as [parameter level][HeroParams value].
        /// </summary>
        static int[][] m_HeroParams;
        private const int mMAX_SELECTED_ACTIVE_SKILL = 2;

        /// <summary>
        /// Starts at level 1 with no points and fills both active skill slots with SkillTypes.Max.
        /// </summary>
        public CharacterData()
        {
            experience = 0;
            level = 1;
            skillPoints = 0;
            IsTutorialPassed = false;
            selectedActiveSkills = new SkillTypes[mMAX_SELECTED_ACTIVE_SKILL];
            statLvls = new int[(int)HeroParams.Max];
            passiveSkillLvls = new int[(int)ShipTypes.Max];
            for (int i = 0; i < mMAX_SELECTED_ACTIVE_SKILL; i++)
            {
                selectedActiveSkills[i] = SkillTypes.Max;
            }
        }

        /// <summary>
        /// Chains to the default constructor so the level arrays exist before the loops below fill
        /// them.
        /// </summary>
        public CharacterData(ISFSObject data, bool isEnemyPlayer = true) : this()
        {
            ID = data.GetInt("id");
            characterName = data.GetUtfString("heroName");

            avatarID = data.GetInt("avatarID");
            experience = data.GetInt("heroExperience");
            level = data.GetInt("heroLevel");
            skillPoints = data.GetInt("skillPoints");
            IsShield = (data.GetInt("isShield") == 1 ? true : false);
            DefenceMissionsLose = data.GetInt("defenceMissionsLose");
            DefenceMissionsWin = data.GetInt("defenceMissionsWin");
            IsTutorialPassed = (data.GetInt("tutorialPassed") > 0 ? true : false);
            IsPayment = (data.GetInt("payment") > 0 ? true : false);
            visitAmount = data.GetInt("visitsAmount");
            dailyRewardTaken = data.GetInt("dailyRewardTaken");
            // The received value is divided by 1000 with truncation, e.g. 90500 becomes 90.
            TotalSessionLength = (int)(data.GetLong("totalSessionLen") / 1000);
            // Any nonzero attacker id counts as attacked.
            WasAttacked = (data.GetInt("attacker_id") != 0 ? true : false);
            BanDate = data.GetLong("bannedChat");
			MonthlyRewardDate = data.GetLong("monthlyRewardDate");
            MonthlyLogin = data.GetInt("monthlyLogin");
            TimeLogin = data.GetLong("timeLogin");
            TimeLoginDate = data.GetLong("timeLoginDate");
			GDPRAccepted = (data.GetInt("gdpr") > 0? true : false);
			
            if (data.ContainsKey("createDate"))
            {
                
                string userCreationTime = data.GetUtfString("createDate");
                if (userCreationTime != null)
                {
                    // The format is 24 characters long. Remove keeps the first 19 characters and
                    // the last 5, cutting out whatever lies between the seconds and the year; a
                    // value shorter than 24 characters gives a negative count and Remove throws.
                    string toParse = "ddd MMM dd HH:mm:ss yyyy";
                    string parse = userCreationTime.Remove(19, userCreationTime.Length - toParse.Length);
                    // The difference from the Unix epoch in ticks is converted to milliseconds,
                    // and then one hour (3,600,000 ms) is taken off.
                    long ticks = DateTime.ParseExact(parse, toParse, CultureInfo.InvariantCulture).Ticks;
                    long epochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
                    CreateAccountDate = (ticks - epochTicks) / TimeSpan.TicksPerMillisecond;
                    CreateAccountDate -= 3600000;
                }
            }



            // Keys are built from enum names, e.g. "heroAccuracy"; the loop bound leaves out Max.
            for (int i = 0; i < (int)HeroParams.Max; i++)
            {
                string statName = string.Format("hero{0}", (HeroParams)i);
                statLvls[i] = data.GetInt(statName);
            }
            for (int i = 0; i < (int)ShipTypes.Max; i++)
            {
                // The key is "passive" plus the ship type name plus "SkillLvl".
                string statName = string.Format("passive{0}SkillLvl", (ShipTypes)i);
                passiveSkillLvls[i] = data.GetInt(statName);
            }

            string s = data.GetUtfString("selectedActiveSkills");
            // When the value is null or empty, the two default slots holding SkillTypes.Max stay.
            if (s != null && s != string.Empty)
            {
                SetSelectedSkills(s);
            }
        }

        public bool IsBaned()
        {
            // Banned only while BanDate is positive and greater than the server start time plus
            // Unity's seconds since startup.
            return BanDate > 0 && BanDate > (IslandUIManager.Instance.StartGameServerTime + UnityEngine.Time.time);
        }

        public void SetSelectedSkills(string data)
        {
            // Expects pairs such as "a,Name|b,Name"; only the part after each comma is used. The
            // array is resized to the pair count, so it may hold more or fewer than two entries. A
            // pair without a comma causes an index error.
            string[] sData = data.Split('|');
            selectedActiveSkills = new SkillTypes[sData.Length];
            for (int i = 0; i < sData.Length; i++)
            {
                string[] skillPair = sData[i].Split(',');
                selectedActiveSkills[i] = (SkillTypes)Enum.Parse(typeof(SkillTypes), skillPair[1]);
            }
        }

        public void SetEquipmentItems(ISFSArray data)
        {
            foreach (ISFSObject itemData in data)
            {
                InventoryItemType type = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), itemData.GetUtfString("itemType"));
                HeroParams heroParamType = (HeroParams)Enum.Parse(typeof(HeroParams), itemData.GetUtfString("heroParamType"));
                // Dictionary.Add throws on a second item for the same parameter, and repeated
                // calls add to the existing entries without clearing them.
                eqiupementItems.Add(heroParamType, type);
            }
        }

        public static void SetPassiveSkillsParams(ISFSArray data)
        {
            // Rows are taken as spread evenly over five skill types, so 50 rows give 10 levels (0
            // to 9). Each row's level must fall below that count.
            int skillCount = 5;
            int lvlCount = data.Count / skillCount;
            m_PassiveSkillsParams = new PassiveSkillParam[(int)ShipTypes.Max][];
            for (int i = 0; i < m_PassiveSkillsParams.Length; i++)
            {
                m_PassiveSkillsParams[i] = new PassiveSkillParam[lvlCount];
            }

            foreach (SFSObject paramData in data)
            {
                int skillType = (int)Enum.Parse(typeof(ShipTypes), paramData.GetUtfString("passiveSkillType"));
                int lvl = paramData.GetInt("level");
                int value = paramData.GetInt("effectValue");
                int goldCost = paramData.GetInt("goldCost");
                int learnSeconds = paramData.GetInt("learnTimeSeconds");
                m_PassiveSkillsParams[skillType][lvl] = new PassiveSkillParam(value, goldCost, learnSeconds);
            }
        }

        public static void SetHeroParams(ISFSArray data)
        {
            // The table gets one row per entry, so paramLevel values must run from 0 to Count - 1.
            m_HeroParams = new int[data.Count][];
            foreach (SFSObject paramData in data)
            {
                int lvl = paramData.GetInt("paramLevel");
                int accuracy = paramData.GetInt("accuracy");
                int defense = paramData.GetInt("defense");
                int repair = paramData.GetInt("repair");
                int wisdom = paramData.GetInt("wisdom");
                int economy = paramData.GetInt("economy");
                // The column order here is what lets GetHeroParamValue index by the HeroParams
                // value.
                m_HeroParams[lvl] = new int[5] { accuracy, defense, repair, wisdom, economy };
            }
        }

        public void SetHeroParamLvl(HeroParams type, int count)
        {
            statLvls[(int)type] = count;
        }

        public int GetHeroParamLvl(HeroParams type)
        {
            return statLvls[(int)type];
        }

        public static int GetHeroParamValue(HeroParams paramType, int level)
        {
            return m_HeroParams[level][(int)paramType];
        }

        /// <summary>
        /// Adds the equipped item's BoostedLevel to the table value at the hero's stat level and
        /// divides by 100: a table value of 20 plus a boost of 5 gives 0.25. Returns 1.0 when
        /// playerData is null.
        /// </summary>
        public static float GetHeroParamPercent(PlayerData playerData, HeroParams stat)
        {
            if (playerData!=null)
            {
                int lvl = GetHeroParamValue(stat, playerData.PlayerCharacter.GetHeroParamLvl(stat));
                if (playerData.PlayerCharacter.eqiupementItems.ContainsKey(stat))
                {
                    EquipableInventoryItem item = playerData.PlayerInventory.GetInventoryItem(playerData.PlayerCharacter.eqiupementItems[stat]) as EquipableInventoryItem;
                    lvl += item.BoostedLevel;
                }
                return lvl / 100f;
            }
            return 1.0f;
        }

        /// <summary>
        /// The row count, so the highest valid level index is one less.
        /// </summary>
        public static int GetMaxParamsLevel()
        {
            return m_HeroParams.Length;
        }

        /// <summary>
        /// Adds to the stored level; GetSkillValue then reads the table row at the new level.
        /// </summary>
        public void AddPassiveSkillLvl(ShipTypes shipType, int addCount)
        {
            passiveSkillLvls[(int)shipType] += addCount;
        }

        public int GetPassiveSkillLvl(ShipTypes shipType)
        {
            return passiveSkillLvls[(int)shipType];
        }

        public float GetSkillPercentValue(ShipTypes shipType)
        {
            return GetSkillValue(shipType) / 100f;
        }

        public static PassiveSkillParam GetPassiveSkillParam(ShipTypes shipType, int lvl)
        {
            return m_PassiveSkillsParams[(int)shipType][lvl];
        }

        /// <summary>
        /// Reads the table row at the hero's current level for that ship: level 3 returns
        /// m_PassiveSkillsParams[type][3].SkillValue. GetSkillPercentValue divides this by 100.
        /// </summary>
        public int GetSkillValue(ShipTypes shipType)
        {
            return GetPassiveSkillParam(shipType, passiveSkillLvls[(int)shipType]).SkillValue;
        }

        public SFSObject ToSFSObject()
        {
            SFSObject data = SFSObject.NewInstance();
            data.PutInt("experience", experience);
            data.PutInt("level", level);
            data.PutInt("skillPoints", skillPoints);
            return data;
        }

        /// <summary>
        /// Lists name, experience, level, skill points, each stat level and each passive skill
        /// level, one per line.
        /// </summary>
        public override string ToString()
        {
            string statInfo = string.Empty;
            for (int i = 0; i < statLvls.Length; i++)
            {
                HeroParams stat = (HeroParams)i;
                statInfo += string.Format("{0}: {1}\n", stat, GetHeroParamLvl(stat));
            }
            string skillInfo = string.Empty;
            for (int i = 0; i < (int)ShipTypes.Max; i++)
            {
                ShipTypes shipType = (ShipTypes)i;
                skillInfo += string.Format("{0}: {1}\n", shipType, GetPassiveSkillLvl(shipType));
            }
            return string.Format("CharacterName: {0}\nexperience: {1}\nlevel: {2}\nskillPoints: {3}\n{4}{5}", characterName, experience, level, skillPoints, statInfo, skillInfo);
        }
    }
}
