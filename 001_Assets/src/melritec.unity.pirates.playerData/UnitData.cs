/*
 * Holds one ship unit's record as public fields: identity, type, experience and level, health,
 * per-part upgrade levels, sail appearance, status, defence flag and map position. An instance can
 * start as an empty default, take explicit values, be read from a SmartFoxServer ISFSObject, or
 * copy another unit. ToSFSObject writes the same keys that the ISFSObject constructor reads, so a
 * unit can be sent and rebuilt. Status travels as its enum name, and the defence flag travels as 1
 * or 0.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;

namespace melritec.unity.pirates.playerData
{
    public class UnitData
    {
        public int id;
        public string unitName;
        public ShipTypes shipType;
        public int experience;
        public int level;
        public int health;
        public int currentHealth;
        public int bodyUpgradeLvl;
        public int sailUpgradeLvl;
        public int cannonsUpgradeLvl;
        public int powderUpgradeLvl;
        public int healPowerUpgradeLvl;
        public int sailColor;
        public int sailDecal;
        public int sailDecalColor;
        public UnitStatus status;
        public bool isDefence;
        public Point MapPosition;

        /// <summary>
        /// Starts from a placeholder state: id -1, an empty name, ship type set to the Max member
        /// of ShipTypes and map position (-1, -1). experience is not assigned here and keeps the
        /// int default of 0.
        /// </summary>
        public UnitData()
        {
            id = -1;
            unitName = string.Empty;
            shipType = ShipTypes.Max;
            level = 0;
            health = 0;
            currentHealth = 0;
            bodyUpgradeLvl = 0;
            sailUpgradeLvl = 0;
            cannonsUpgradeLvl = 0;
            powderUpgradeLvl = 0;
            healPowerUpgradeLvl = 0;
            sailColor = 0;
            sailDecal = 0;
            sailDecalColor = 0;
            status = UnitStatus.Available;
            isDefence = false;
            MapPosition = new Point(-1, -1);
        }

        /// <summary>
        /// Takes stats and appearance from the arguments and fixes status to Available and
        /// isDefence to false. MapPosition is not assigned by this constructor.
        /// </summary>
        public UnitData(int unit_id, string unitName_, ShipTypes shipType_, int exp, int lvl, int hp, int curHp, int bodyLvl, int sailLvl, int cannonsLvl, int powderLvl, int healPowerLvl, int sailColorID, int sailDecalID, int saildDecalColorID)
        {
            id = unit_id;
            unitName = unitName_;
            shipType = shipType_;
            experience = exp;
            level = lvl;
            health = hp;
            currentHealth = curHp;
            bodyUpgradeLvl = bodyLvl;
            sailUpgradeLvl = sailLvl;
            cannonsUpgradeLvl = cannonsLvl;
            powderUpgradeLvl = powderLvl;
            healPowerUpgradeLvl = healPowerLvl;
            sailColor = sailColorID;
            sailDecal = sailDecalID;
            sailDecalColor = saildDecalColorID;
            status = UnitStatus.Available;
            isDefence = false;
        }

        /// <summary>
        /// Reads every field by the same keys that ToSFSObject writes. Ship type and status arrive
        /// as enum names, so Enum.Parse throws if the text matches no member of the enum.
        /// </summary>
        public UnitData(ISFSObject data)
        {
            id = data.GetInt("id");
            unitName = data.GetUtfString("shipName");
            shipType = (ShipTypes)Enum.Parse(typeof(ShipTypes), data.GetUtfString("shipType"));
            experience = data.GetInt("experience");
            level = data.GetInt("level");
            health = data.GetInt("health");
            currentHealth = data.GetInt("currentHealth");
            bodyUpgradeLvl = data.GetInt("bodyLevel");
            sailUpgradeLvl = data.GetInt("sailLevel");
            cannonsUpgradeLvl = data.GetInt("cannonsLevel");
            powderUpgradeLvl = data.GetInt("powderLevel");
            healPowerUpgradeLvl = data.GetInt("healPowerLevel");
            sailColor = data.GetInt("sailColor");
            sailDecal = data.GetInt("sailDecal");
            sailDecalColor = data.GetInt("sailDecalColor");
            // Status is optional in the incoming data; when the key is absent the unit defaults to
            // Available.
            status = data.ContainsKey("status") ? (UnitStatus)Enum.Parse(typeof(UnitStatus), data.GetUtfString("status")) : UnitStatus.Available;
            // Any positive integer marks a defence unit; 0 or a negative value does not.
            isDefence = data.GetInt("isDefence") > 0 ? true : false;
            MapPosition = new Point(data.GetInt("pointX"), data.GetInt("pointY"));
        }

        /// <summary>
        /// Copies field by field. Strings and enum values are shared, but MapPosition is rebuilt
        /// from its X and Y, so the copy gets its own Point instance.
        /// </summary>
        public UnitData(UnitData other)
        {
            id = other.id;
            unitName = other.unitName;
            shipType = other.shipType;
            experience = other.experience;
            level = other.level;
            health = other.health;
            currentHealth = other.currentHealth;
            bodyUpgradeLvl = other.bodyUpgradeLvl;
            sailUpgradeLvl = other.sailUpgradeLvl;
            cannonsUpgradeLvl = other.cannonsUpgradeLvl;
            powderUpgradeLvl = other.powderUpgradeLvl;
            healPowerUpgradeLvl = other.healPowerUpgradeLvl;
            sailColor = other.sailColor;
            sailDecal = other.sailDecal;
            sailDecalColor = other.sailDecalColor;
            status = other.status;
            isDefence = other.isDefence;
            MapPosition = new Point(other.MapPosition.X, other.MapPosition.Y);
        }

        /// <summary>
        /// Produces multi-line debug text. The sail colour, decal and decal colour fields are left
        /// out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("id: {0}\nshipName: {1}\nshipType: {2}\nexperience: {3}\nlevel: {4}\nhealth: {5}\n" +
                "currentHealth: {6}\nbodyLevel: {7}\nsailLevel: {8}\ncannonsLevel: {9}\npowderLevel: {10}\n" +
                "healPowerLevel: {11}\nstatus: {12}\nisDefence: {13}\nPtXY: {14}{15}",
                id, unitName, shipType, experience, level, health, currentHealth, bodyUpgradeLvl, sailUpgradeLvl, cannonsUpgradeLvl,
                powderUpgradeLvl, healPowerUpgradeLvl, status, isDefence, MapPosition.X, MapPosition.Y);
        }

        /// <summary>
        /// Builds a new SFSObject on each call. shipType and status go out as enum names and
        /// isDefence as 1 or 0, which is the form the ISFSObject constructor parses. As a result,
        /// new UnitData(u.ToSFSObject()) reproduces every field of u.
        /// </summary>
        public SFSObject ToSFSObject()
        {
            SFSObject data = SFSObject.NewInstance();
            data.PutInt("id", id);
            data.PutUtfString("shipName", unitName);
            data.PutUtfString("shipType", shipType.ToString());
            data.PutInt("experience", experience);
            data.PutInt("level", level);
            data.PutInt("health", health);
            data.PutInt("currentHealth", currentHealth);
            data.PutInt("bodyLevel", bodyUpgradeLvl);
            data.PutInt("sailLevel", sailUpgradeLvl);
            data.PutInt("cannonsLevel", cannonsUpgradeLvl);
            data.PutInt("powderLevel", powderUpgradeLvl);
            data.PutInt("healPowerLevel", healPowerUpgradeLvl);
            data.PutInt("sailColor", sailColor);
            data.PutInt("sailDecal", sailDecal);
            data.PutInt("sailDecalColor", sailDecalColor);
            data.PutUtfString("status", status.ToString());
            data.PutInt("isDefence", isDefence ? 1 : 0);
            data.PutInt("pointX", MapPosition.X);
            data.PutInt("pointY", MapPosition.Y);
            return data;
        }
    }
}
