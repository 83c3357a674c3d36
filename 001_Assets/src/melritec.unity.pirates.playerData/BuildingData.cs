/*
 * Holds one building's state, filled either from a server object or from the '|'-separated string
 * that ToString writes. The string form carries only id, type, class, level and position. The
 * server form sets health, the building and upgrading flags and optional stored resources, but not
 * StructureClass.
 */
using Sfs2X.Entities.Data;
using System;

namespace melritec.unity.pirates.playerData
{
    public class BuildingData
    {
        public enum StoredResourcesTypes
        {
            None,
            Rum,
            Gold
        }

        public int Id;
        public int StructureType;
        public int StructureClass;
        public int StructureLevel;
        public int PointX;
        public int PointY;
        public int LeftSeconds;
        public int CurrentHealth;
        public int Health;
        public bool IsBuilding;
        public bool IsUpgrading;
        public bool IsRepairing;

        public bool BuildingFinished;
        public bool UpgradingFinished;
        public bool RepairingFinished;

        public StoredResourcesTypes StoredResourceType;
        public int StoredResourceCount;

        public BuildingData(ISFSObject data)
        {
            Id = data.GetInt("id");
            // The type arrives as an enum name and is stored as its StructureTypes int value; an
            // unknown name makes Enum.Parse throw.
            StructureType = (int)Enum.Parse(typeof(StructureTypes), data.GetUtfString("structureType"));
            StructureLevel = data.GetInt("level");
            CurrentHealth = data.GetInt("currentHealth");
            Health = data.GetInt("health");
            PointX = data.GetInt("pointX");
            PointY = data.GetInt("pointY");

            // Flags arrive as ints, and only exactly 1 counts as true.
            IsBuilding = data.GetInt("isBuild") == 1 ? true : false;
            IsUpgrading = data.GetInt("isUpgrade") == 1 ? true : false;
            // Stored resources are optional; when the key is absent the count stays 0 and the type
            // stays None, the enum's zero value.
            if (data.ContainsKey("storedResourceCount"))
            {
                StoredResourceCount = data.GetInt("storedResourceCount");
                StoredResourceType = (StoredResourcesTypes)Enum.Parse(typeof(StoredResourcesTypes), data.GetUtfString("storedResourceType"));
            }
        }
        public BuildingData(string data)
        {
            // Expects at least six fields in the order ToString writes them; a non-numeric field
            // makes int.Parse throw, and fewer fields cause an index error.
            string[] descArray = data.Split('|');
            Id = int.Parse(descArray[0]);
            StructureType = int.Parse(descArray[1]);
            StructureClass = int.Parse(descArray[2]);
            StructureLevel = int.Parse(descArray[3]);
            PointX = int.Parse(descArray[4]);
            PointY = int.Parse(descArray[5]);
        }

        public override string ToString()
        {
            // Round-trips with the string constructor, e.g. id 12, type 3, class 0, level 2 at
            // 10,5 gives "12|3|0|2|10|5".
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}", Id, StructureType, StructureClass, StructureLevel, PointX, PointY);
        }


    }
}
