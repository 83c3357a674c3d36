/*
 * Keeps the sail customization catalogue and the items each ship has bought in static dictionaries
 * filled from server data arrays, and turns decal and color choices into textures and colors.
 * SetInfoCustomizeData must run before any lookup by type or id, because those lookups index the
 * catalogue directly. The lookup by id goes from item id to an item type string through
 * GetItemTypeByID, then Enum.Parse gives the enum value, and that value becomes a texture or
 * color. Decal textures come from the Decals array on the single Instance set in Awake, indexed by
 * enum value. Colors are stored as 0 to 255 components and scaled down when read.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates
{
    public class ShipCustomizer : MonoBehaviour
    {
        /// <summary>
        /// One catalogue entry; ItemType holds the enum member name as a string, and that string is
        /// the key used by the Get...ParamByType lookups.
        /// </summary>
        public class ItemParams
        {
            public int ID;
            public string ItemType;
            public ResourceTypes Currency;
            public int Price;

            public ItemParams(int id, string itemType, ResourceTypes currency, int price)
            {
                ID = id;
                ItemType = itemType;
                Currency = currency;
                Price = price;
            }
        }

        /// <summary>
        /// Member names must match the server's "equipType" strings exactly, because
        /// SetInfoCustomizeData parses them with case-sensitive Enum.Parse.
        /// </summary>
        public enum EquipType
        {
            sailDecal = 0,
            sailColor,
            sailDecalColor
        }

        /// <summary>
        /// Each value doubles as an index into Decals, so the inspector array must list textures in
        /// this order. Names must match the server's "itemType" strings for sail decals. Max equals
        /// the number of members before it.
        /// </summary>
        public enum DecalTypes
        {
            scout = 0,
            assault,
            light,
            support,
            heavy,
            artillery,
            horizontalStripes,
            stripe3,
            stripe2,
            checkered,
            triangles,
            aslant,
            bird,
            crab,
            jaw,
            squid,
            fish,
            girl,
            kraken,
            star,
            kingSkull,
            skull,
            pumpkin,
            shark,
            blackPearl,
            dragon,
            vampire,
            emblem11,
            emblem12,
            emblem13,
            emblem14,
            emblem15,
            berserk,
            phoenix,
            Max
        }

        /// <summary>
        /// Each value indexes m_SailColorSequentially, so the enum order and the array rows must
        /// stay aligned.
        /// </summary>
        public enum SailColorTypes
        {
            sail_black = 0,
            sail_purpule,
            sail_white,
            sail_green,
            sail_darkBlue,
            sail_red,
            sail_yellow,
            sail_blue,
            Max
        }

        /// <summary>
        /// Each value indexes m_DecalColorSequentially, so the enum order and the array rows must
        /// stay aligned.
        /// </summary>
        public enum DecalColorTypes
        {
            decal_white = 0,
            decal_purpule,
            decal_black,
            decal_green,
            decal_darkBlue,
            decal_red,
            decal_yellow,
            decal_blue,
            Max
        }

        /// <summary>
        /// Set in Awake and read by GetDecalByType, so texture lookups fail with a null reference
        /// until a ShipCustomizer has awakened; the last one to awaken replaces any earlier one.
        /// </summary>
        public static ShipCustomizer Instance;

        /// <summary>
        /// Indexed by (int)DecalTypes, e.g. Decals[2] is used for DecalTypes.light.
        /// </summary>
        public Texture[] Decals;

        private static Dictionary<EquipType, Dictionary<string, ItemParams>> m_ItemsParams = new Dictionary<EquipType, Dictionary<string, ItemParams>>(); //itemType - itemParams
        /// <summary>
        /// Reverse index of m_ItemsParams: item id to item type string, per equip type, used by
        /// GetItemTypeByID.
        /// </summary>
        private static Dictionary<EquipType, Dictionary<int, string>> m_ItemsIDs = new Dictionary<EquipType, Dictionary<int, string>>(); //itemID - itemType
        /// <summary>
        /// Only SetPlayerCustomizeData clears this, so reloading the catalogue keeps purchases.
        /// </summary>
        private static Dictionary<int, HashSet<int>> m_BoughtItems = new Dictionary<int, HashSet<int>>(); //shipID - set of itemIDs

        /// <summary>
        /// Holds exactly the decals that GetDefaultDecalForShip can return, one per listed ship
        /// type.
        /// </summary>
        private static HashSet<DecalTypes> m_DefaultShipDecals = new HashSet<DecalTypes>()
        {
            DecalTypes.scout,
            DecalTypes.light,
            DecalTypes.heavy,
            DecalTypes.support,
            DecalTypes.assault,
            DecalTypes.artillery,
            DecalTypes.shark,
            DecalTypes.blackPearl,
            DecalTypes.dragon,
            DecalTypes.vampire,
            DecalTypes.berserk,
            DecalTypes.phoenix
        };

        /// <summary>
        /// Components are on a 0 to 255 scale with alpha 1; GetSailColorByType converts them to
        /// Unity's 0 to 1 range.
        /// </summary>
        private static Color[] m_SailColorSequentially = new Color[]
        {
            new Color(30,30,30,1),      //sail_black
            new Color(126,42,79,1),     //sail_purpule
            new Color(230,230,230,1),   //sail_white
            new Color(42,101,27,1),     //sail_green
            new Color(23,18,130,1),     //sail_darkBlue
            new Color(152,10,10,1),     //sail_red
            new Color(255,206,38,1),    //sail_yellow
            new Color(90,234,245,1)     //sail_blue
        };

        /// <summary>
        /// Same 0 to 255 layout as the sail colors, converted in GetDecalColorByType.
        /// </summary>
        private static Color[] m_DecalColorSequentially = new Color[]
        {
            new Color(230,230,230,1),   //decal_white
            new Color(126,42,79,1),     //decal_purpule
            new Color(30,30,30,1),      //decal_black
            new Color(76,163,25,1),     //decal_green
            new Color(21,28,86,1),      //decal_darkBlue
            new Color(182,0,0,1),       //decal_red
            new Color(188,141,19,1),    //decal_yellow
            new Color(53,205,255,1)     //decal_blue
        };

        private void Awake()
        {
            Instance = this;
        }

        public static void SetInfoCustomizeData(Sfs2X.Entities.Data.ISFSArray data)
        {
            // Both maps are cleared together so that a resent catalogue replaces the old one, and
            // the two maps never hold different equip types.
            m_ItemsParams.Clear();
            m_ItemsIDs.Clear();

            foreach (Sfs2X.Entities.Data.SFSObject info in data)
            {
                Dictionary<string, ItemParams> itemParams = null;
                Dictionary<int, string> itemIDs = null;
                // Enum.Parse throws ArgumentException when the server sends a name that has no
                // EquipType member.
                EquipType equipType = (EquipType)System.Enum.Parse(typeof(EquipType), info.GetUtfString("equipType"));
                // The two maps always gain an equip type together, so checking one of them is
                // enough.
                if (m_ItemsParams.ContainsKey(equipType))
                {
                    itemParams = m_ItemsParams[equipType];
                    itemIDs = m_ItemsIDs[equipType];
                }
                else
                {
                    itemParams = new Dictionary<string, ItemParams>();
                    itemIDs = new Dictionary<int, string>();
                    m_ItemsParams.Add(equipType, itemParams);
                    m_ItemsIDs.Add(equipType, itemIDs);
                }
                int id = info.GetInt("id");
                string itemType = info.GetUtfString("itemType");
                ResourceTypes currency = (ResourceTypes)System.Enum.Parse(typeof(ResourceTypes), info.GetUtfString("currency"));
                int price = info.GetInt("price");
                // Dictionary.Add throws on a duplicate itemType or id within the same equip type.
                itemParams.Add(itemType, new ItemParams(id, itemType, currency, price));
                itemIDs.Add(id, itemType);
            }
        }

        public static void SetPlayerCustomizeData(Sfs2X.Entities.Data.ISFSArray data)
        {
            // The purchase table is rebuilt from scratch, so ships missing from data end up with
            // nothing bought.
            m_BoughtItems.Clear();

            foreach (Sfs2X.Entities.Data.SFSObject info in data)
            {
                int shipID = info.GetInt("shipID");
                int itemID = info.GetInt("itemID");
                AddBoughtItem(shipID, itemID);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException if the catalogue has not been loaded or lacks this decal.
        /// </summary>
        public static ItemParams GetDecalParamByType(DecalTypes decalType)
        {
            return m_ItemsParams[EquipType.sailDecal][decalType.ToString()];
        }

        public static ItemParams GetDecalColorParamByType(DecalColorTypes colorType)
        {
            return m_ItemsParams[EquipType.sailDecalColor][colorType.ToString()];
        }

        public static ItemParams GetSailColorParamByType(SailColorTypes colorType)
        {
            return m_ItemsParams[EquipType.sailColor][colorType.ToString()];
        }

        /// <summary>
        /// Needs Instance set and Decals holding at least (int)decalType + 1 textures.
        /// </summary>
        public static Texture GetDecalByType(DecalTypes decalType)
        {
            return Instance.Decals[(int)decalType];
        }

        public static Color GetDecalColorByType(DecalColorTypes colorType)
        {
            // Dividing the Color divides alpha too, so alpha is reset to 1 afterwards. For
            // example, decal_black (30,30,30,1) becomes about (0.118,0.118,0.118,0.004), and then
            // the alpha is set back to 1.
            Color colorSequentially = m_DecalColorSequentially[(int)colorType] / 255;
            colorSequentially.a = 1;
            return colorSequentially;
        }

        public static Color GetSailColorByType(SailColorTypes colorType)
        {
            // Same scaling as decal colors: sail_white (230,230,230,1) becomes about
            // (0.902,0.902,0.902,1) after the alpha reset.
            Color colorSequentially = m_SailColorSequentially[(int)colorType] / 255;
            colorSequentially.a = 1;
            return colorSequentially;
        }

        /// <summary>
        /// An id of 0 resolves to the ship type's default decal; any other id must exist in the
        /// loaded catalogue.
        /// </summary>
        public static Texture GetDecalByID(int id, ShipTypes shipType)
        {
            DecalTypes decalType = (DecalTypes)System.Enum.Parse(typeof(DecalTypes), GetItemTypeByID(EquipType.sailDecal, shipType, id));
            return GetDecalByType(decalType);
        }

        public static Color GetDecalColorByID(int id, ShipTypes shipType)
        {
            DecalColorTypes colorType = (DecalColorTypes)System.Enum.Parse(typeof(DecalColorTypes), GetItemTypeByID(EquipType.sailDecalColor, shipType, id));
            return GetDecalColorByType(colorType);
        }

        public static Color GetSailColorByID(int id, ShipTypes shipType)
        {
            SailColorTypes colorType = (SailColorTypes)System.Enum.Parse(typeof(SailColorTypes), GetItemTypeByID(EquipType.sailColor, shipType, id));
            return GetSailColorByType(colorType);
        }

        public static bool IsDefaultShipDecal(DecalTypes decalType)
        {
            return m_DefaultShipDecals.Contains(decalType);
        }

        /// <summary>
        /// Ship types not listed here fall back to the scout decal.
        /// </summary>
        public static DecalTypes GetDefaultDecalForShip(ShipTypes shipType)
        {
            switch (shipType)
            {
                case ShipTypes.Scout:
                    return DecalTypes.scout;
                case ShipTypes.Light:
                    return DecalTypes.light;
                case ShipTypes.Heavy:
                    return DecalTypes.heavy;
                case ShipTypes.Support:
                    return DecalTypes.support;
                case ShipTypes.Assault:
                    return DecalTypes.assault;
                case ShipTypes.Artillery:
                    return DecalTypes.artillery;
                case ShipTypes.Shark:
                    return DecalTypes.shark;
                case ShipTypes.BlackPearl:
                    return DecalTypes.blackPearl;
                case ShipTypes.Dragon:
                    return DecalTypes.dragon;
                case ShipTypes.Vampire:
                    return DecalTypes.vampire;
                case ShipTypes.Berserk:
                    return DecalTypes.berserk;
                case ShipTypes.Phoenix:
                    return DecalTypes.phoenix;
                default:
                    return DecalTypes.scout;
            }
        }

        /// <summary>
        /// Id 0 means the default item, not a catalogue entry. For sail decals the default depends
        /// on the ship type; for colors it is fixed. For example, (sailColor, any ship, 0) returns
        /// "sail_black", which parses to index 0 of the sail color table.
        /// </summary>
        public static string GetItemTypeByID(EquipType equipType, ShipTypes unitType, int id)
        {
            if (id == 0)
            {
                switch (equipType)
                {
                    case EquipType.sailDecal:
                        {
                            switch (unitType)
                            {
                                case ShipTypes.Scout:
                                    return DecalTypes.scout.ToString();
                                case ShipTypes.Light:
                                    return DecalTypes.light.ToString();
                                case ShipTypes.Heavy:
                                    return DecalTypes.heavy.ToString();
                                case ShipTypes.Assault:
                                    return DecalTypes.assault.ToString();
                                case ShipTypes.Artillery:
                                    return DecalTypes.artillery.ToString();
                                case ShipTypes.Support:
                                    return DecalTypes.support.ToString();
                                case ShipTypes.Shark:
                                    return DecalTypes.shark.ToString();
                                case ShipTypes.BlackPearl:
                                    return DecalTypes.blackPearl.ToString();
                                case ShipTypes.Dragon:
                                    return DecalTypes.dragon.ToString();
                                case ShipTypes.Vampire:
                                    return DecalTypes.vampire.ToString();
                                case ShipTypes.Berserk:
                                    return DecalTypes.berserk.ToString();
                                case ShipTypes.Phoenix:
                                    return DecalTypes.phoenix.ToString();
                            }
                            // Reached only for a ship type with no case above, and it falls
                            // through to the catalogue lookup with id 0.
                            break;
                        }
                    case EquipType.sailDecalColor:
                        {
                            return DecalColorTypes.decal_white.ToString();
                        }
                    case EquipType.sailColor:
                        {
                            return SailColorTypes.sail_black.ToString();
                        }
                }
            }
            // Throws KeyNotFoundException if the equip type or id is not in the loaded catalogue.
            return m_ItemsIDs[equipType][id];
        }

        public static bool IsItemBought(int shipID, int itemID)
        {
            // The && short-circuit stops the indexer from running for ship ids that have no
            // purchases.
            return m_BoughtItems.ContainsKey(shipID) && m_BoughtItems[shipID].Contains(itemID);
        }

        /// <summary>
        /// The set for a ship is created on its first purchase; adding the same itemID again leaves
        /// the set unchanged.
        /// </summary>
        public static void AddBoughtItem(int shipID, int itemID)
        {
            HashSet<int> items = null;
            if (m_BoughtItems.ContainsKey(shipID))
            {
                items = m_BoughtItems[shipID];
            }
            else
            {
                items = new HashSet<int>();
                m_BoughtItems.Add(shipID, items);
            }
            items.Add(itemID);
        }
    }
}
