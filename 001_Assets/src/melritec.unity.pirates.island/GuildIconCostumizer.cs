using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.island
{
    public class GuildIconCostumizer : MonoBehaviour
    {
        [System.Serializable]
        public class GuildIconData
        {
            public DecalTextureTypes DecalTextureType;
            public DecalColorTypes DecalColorType;
            public BackgroundColorTypes BackgroundColorType;

            public GuildIconData()
            {
            }

            public GuildIconData(GuildIconData data)
            {
                DecalTextureType = data.DecalTextureType;
                DecalColorType = data.DecalColorType;
                BackgroundColorType = data.BackgroundColorType;
            }

            public GuildIconData(int decalTextureID, int decalColorID, int backgroundColorID)
            {
                DecalTextureType = (DecalTextureTypes)System.Enum.Parse(typeof(DecalTextureTypes), m_ItemsIDs[EquipType.decalTexture][decalTextureID]);
                DecalColorType = (DecalColorTypes)System.Enum.Parse(typeof(DecalColorTypes), m_ItemsIDs[EquipType.decalColor][decalColorID]);
                BackgroundColorType = (BackgroundColorTypes)System.Enum.Parse(typeof(BackgroundColorTypes), m_ItemsIDs[EquipType.backgroundColor][backgroundColorID]);
            }

            public GuildIconData(ISFSObject data) : this(data.GetInt("icon"), data.GetInt("iconFG"), data.GetInt("iconBG"))
            {
            }
        }

        // equipType of info_guild_customize
        public enum EquipType
        {
            decalTexture = 0,
            backgroundColor,
            decalColor
        }

        // Names are the itemType keys of info_guild_customize; the code gives only the counts (39 decals, 12 colours).
        public enum DecalTextureTypes
        {
            decal0 = 0, decal1, decal2, decal3, decal4, decal5, decal6, decal7, decal8, decal9,
            decal10, decal11, decal12, decal13, decal14, decal15, decal16, decal17, decal18, decal19,
            decal20, decal21, decal22, decal23, decal24, decal25, decal26, decal27, decal28, decal29,
            decal30, decal31, decal32, decal33, decal34, decal35, decal36, decal37, decal38,
            Max
        }

        public enum DecalColorTypes
        {
            decal_white = 0,
            decal_black,
            decal_red,
            decal_darkRed,
            decal_yellow,
            decal_orange,
            decal_green,
            decal_darkGreen,
            decal_blue,
            decal_darkBlue,
            decal_purple,
            decal_gray,
            Max
        }

        public enum BackgroundColorTypes
        {
            bg_white = 0,
            bg_black,
            bg_red,
            bg_darkRed,
            bg_yellow,
            bg_orange,
            bg_green,
            bg_darkGreen,
            bg_blue,
            bg_darkBlue,
            bg_purple,
            bg_gray,
            Max
        }

        public static GuildIconCostumizer Instance;

        public Texture[] Decals;

        public GuildIconData DefaultIconData = new GuildIconData();

        public static Dictionary<EquipType, Dictionary<string, ShipCustomizer.ItemParams>> m_IconParams = new Dictionary<EquipType, Dictionary<string, ShipCustomizer.ItemParams>>(); //itemType - itemParams
        private static Dictionary<EquipType, Dictionary<int, string>> m_ItemsIDs = new Dictionary<EquipType, Dictionary<int, string>>(); //itemID - itemType
        private static Dictionary<EquipType, HashSet<int>> m_BoughtItems = new Dictionary<EquipType, HashSet<int>>();

        private static Color[] m_ColorSequentially = new Color[]
        {
            new Color(230,230,230,1),   //white
            new Color(30,30,30,1),      //black
            new Color(182,0,0,1),       //red
            new Color(110,10,10,1),     //darkRed
            new Color(255,206,38,1),    //yellow
            new Color(240,130,20,1),    //orange
            new Color(76,163,25,1),     //green
            new Color(42,101,27,1),     //darkGreen
            new Color(53,205,255,1),    //blue
            new Color(21,28,86,1),      //darkBlue
            new Color(126,42,79,1),     //purple
            new Color(128,128,128,1)    //gray
        };

        private void Awake()
        {
            Instance = this;
        }

        public static void SetInfoCustomizeData(ISFSArray data)
        {
            m_IconParams.Clear();
            m_ItemsIDs.Clear();

            foreach (SFSObject info in data)
            {
                EquipType equipType = (EquipType)System.Enum.Parse(typeof(EquipType), info.GetUtfString("equipType"));
                if (!m_IconParams.ContainsKey(equipType))
                {
                    m_IconParams.Add(equipType, new Dictionary<string, ShipCustomizer.ItemParams>());
                    m_ItemsIDs.Add(equipType, new Dictionary<int, string>());
                }
                int id = info.GetInt("id");
                string itemType = info.GetUtfString("itemType");
                ResourceTypes currency = (ResourceTypes)System.Enum.Parse(typeof(ResourceTypes), info.GetUtfString("currency"));
                m_IconParams[equipType].Add(itemType, new ShipCustomizer.ItemParams(id, itemType, currency, info.GetInt("price")));
                m_ItemsIDs[equipType].Add(id, itemType);
            }
        }

        public static ShipCustomizer.ItemParams GetDecalTextureParamByType(DecalTextureTypes decalType)
        {
            return m_IconParams[EquipType.decalTexture][decalType.ToString()];
        }

        public static ShipCustomizer.ItemParams GetDecalColorParamByType(DecalColorTypes colorType)
        {
            return m_IconParams[EquipType.decalColor][colorType.ToString()];
        }

        public static ShipCustomizer.ItemParams GetBackgroundColorParamByType(BackgroundColorTypes colorType)
        {
            return m_IconParams[EquipType.backgroundColor][colorType.ToString()];
        }

        public static Texture GetDecalByType(DecalTextureTypes decalType)
        {
            return Instance.Decals[(int)decalType];
        }

        public static Color GetDecalColorByType(DecalColorTypes colorType)
        {
            return GetColor((int)colorType);
        }

        public static Color GetBackgroundColorByType(BackgroundColorTypes colorType)
        {
            return GetColor((int)colorType);
        }

        private static Color GetColor(int index)
        {
            Color colorSequentially = m_ColorSequentially[index] / 255;
            colorSequentially.a = 1;
            return colorSequentially;
        }

        public static bool IsItemBought(EquipType equipType, int itemID)
        {
            return m_BoughtItems.ContainsKey(equipType) && m_BoughtItems[equipType].Contains(itemID);
        }

        public static void SetItemBought(GuildIconData iconData)
        {
            AddBoughtItem(EquipType.decalTexture, GetDecalTextureParamByType(iconData.DecalTextureType).ID);
            AddBoughtItem(EquipType.decalColor, GetDecalColorParamByType(iconData.DecalColorType).ID);
            AddBoughtItem(EquipType.backgroundColor, GetBackgroundColorParamByType(iconData.BackgroundColorType).ID);
        }

        private static void AddBoughtItem(EquipType equipType, int itemID)
        {
            if (!m_BoughtItems.ContainsKey(equipType))
            {
                m_BoughtItems.Add(equipType, new HashSet<int>());
            }
            m_BoughtItems[equipType].Add(itemID);
        }
    }
}
