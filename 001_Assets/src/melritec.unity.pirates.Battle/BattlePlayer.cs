/*
 * Holds one battle participant's profile and resources, plus everything it owns in a battle: all
 * battle objects, the subset that are ships, active skills, and passive skill values by ship type.
 * Adding or removing an object also sets its owner and mirrors the change into the BattleMission
 * once SetBattle has been called. Resource changes clamp the value and then raise
 * OnResourceChange. A new round restores every object's round settings and raises
 * OnStartNextRound, while SetNextRoundData applies per-round values sent by the server.
 */
using System;
using System.Collections.Generic;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle
{
    public class BattlePlayer
    {
        public delegate void StartNextRoundHandler(BattlePlayer sender);
        public delegate void ResourceChangeHandler(ResourceTypes resType, int count);

        public int ID;
        public string HeroName;
        public int Level;
        public int Experience;
        public int Gold;
        public int MaxGold;
        public int Rum;
        public int MaxRum;
        public int Trophy;
        public int Crystals;
        public int AvatarID;
        public string FacebookID;

        public int ShipDefencePercent;
        public int ShipAttackPercent;
        /// <summary>
        /// Holds one value per ship type. Add throws on a repeated type, and GetPassiveSkill throws
        /// for a missing one.
        /// </summary>
        private readonly Dictionary<ShipTypes, float> m_PassiveSkills = new Dictionary<ShipTypes, float>();

        /// <summary>
        /// Every owned object by ID, ships included, while m_Ships holds only the ships, so the
        /// ship methods keep both in step.
        /// </summary>
        private readonly Dictionary<int, BattleObject> m_BattleObjects = new Dictionary<int, BattleObject>();
        private readonly Dictionary<int, Ship> m_Ships = new Dictionary<int, Ship>();

        private readonly Dictionary<SkillTypes, ActiveSkill> m_Skills = new Dictionary<SkillTypes, ActiveSkill>();
        
        private BattleMission m_Battle;

        /// <summary>
        /// Public fields that may be null, so each raise below is guarded.
        /// </summary>
        public StartNextRoundHandler OnStartNextRound;
        public ResourceChangeHandler OnResourceChange;
        
        public BattlePlayer(int id, string heroName, int level, int exp, int gold, int maxGold, int rum, int maxRum, int trophy,
            int crystals, int avatarID, string facebookID, int shipDefencePercent, int shipAttackPercent)
        {
            ID = id;
            HeroName = heroName;
            Level = level;
            Experience = exp;
            Gold = gold;
            MaxGold = maxGold;
            Rum = rum;
            MaxRum = maxRum;
            Trophy = trophy;
            Crystals = crystals;
            AvatarID = avatarID;
            FacebookID = facebookID;
            ShipDefencePercent = shipDefencePercent;
            ShipAttackPercent = shipAttackPercent;
        }

        public BattleMission PlayerBattle
        {
            get { return m_Battle; }
        }

        public int SkillCount
        {
            get { return m_Skills.Count; }
        }

        public void AddPassiveSkill(ShipTypes shipType, float val)
        {
            m_PassiveSkills.Add(shipType, val);
        }

        public float GetPassiveSkill(ShipTypes shipType)
        {
            return m_PassiveSkills[shipType];
        }


        public void AddObject(BattleObject obj)
        {
            // A duplicate ID throws here before SetPlayer runs, so a rejected object keeps its
            // previous owner. Objects added before SetBattle are not forwarded to the battle later
            // by this class.
            m_BattleObjects.Add(obj.ID, obj);
            obj.SetPlayer(this);
            if (m_Battle != null)
                m_Battle.AddBattleObject(obj);
        }

        public void RemoveObject(int objID)
        {
            // An unknown ID throws at this lookup before anything is removed. The owner is cleared
            // before the object leaves the dictionary.
            m_BattleObjects[objID].SetPlayer(null);
            m_BattleObjects.Remove(objID);
            if (m_Battle != null)
                m_Battle.RemoveBattleObject(objID);
        }

        public BattleObject GetObject(int id)
        {
            return m_BattleObjects[id];
        }

        public Dictionary<int, BattleObject> GetObjects()
        {
            // Returns the live dictionary, so callers see later additions and can change it.
            return m_BattleObjects;
        }

        public void AddShip(Ship ship)
        {
            // A duplicate ship ID throws here before AddObject runs. Otherwise AddObject also
            // owns, registers and forwards the ship.
            m_Ships.Add(ship.ID, ship);
            AddObject(ship);
        }

        public void RemoveShip(int shipID)
        {
            m_Ships.Remove(shipID);
            RemoveObject(shipID);
        }

        public bool HasShip(int shipID)
        {
            return m_Ships.ContainsKey(shipID);
        }

        public Ship GetShip(int id)
        {
            return m_Ships[id];
        }

        public Dictionary<int, Ship> GetShips()
        {
            return m_Ships;
        }


        public void AddSkill(ActiveSkill skill)
        {
            m_Skills.Add(skill.SkillType, skill);
        }

        public ActiveSkill GetSkill(SkillTypes skillType)
        {
            return m_Skills[skillType];
        }

        public Dictionary<SkillTypes, ActiveSkill>.ValueCollection GetSkills()
        {
            return m_Skills.Values;
        }

        public bool ItsEnemy(BattlePlayer other)
        {
            // Reference comparison, so every other player instance counts as an enemy.
            return (this != other);
        }

        public void SetBattle(BattleMission battle)
        {
            m_Battle = battle;
        }

        public bool ItsMe()
        {
            // Compares against the local player's character ID from GameSettings.
            return (ID == GameSettings.Instance.Player.PlayerCharacter.ID);
        }

        public void AddGold(int count)
        {
            // Clamped to the range 0 to MaxGold. Example: with Gold 90 and MaxGold 100,
            // AddGold(25) gives 100, and a negative count cannot drop Gold below 0.
            Gold = Math.Max(Math.Min(Gold + count, MaxGold), 0);
            if (OnResourceChange != null)
                OnResourceChange(ResourceTypes.Gold, Gold);
        }

        public void RemoveGold(int count)
        {
            // Example: with Gold 20, RemoveGold(30) gives 0. The upper bound stops a negative
            // count from pushing Gold past MaxGold.
            Gold = Math.Min(Math.Max(Gold - count, 0), MaxGold);
            if (OnResourceChange != null)
                OnResourceChange(ResourceTypes.Gold, Gold);
        }

        public void AddRum(int count)
        {
            Rum = Math.Max(Math.Min(Rum + count, MaxRum), 0);
            if (OnResourceChange != null)
                OnResourceChange(ResourceTypes.Rum, Rum);
        }

        public void RemoveRum(int count)
        {
            Rum = Math.Min(Math.Max(Rum - count, 0), MaxRum);
            if (OnResourceChange != null)
                OnResourceChange(ResourceTypes.Rum, Rum);
        }

        public void RemoveCrystals(int count)
        {
            // Crystals have no upper bound; only 0 limits them.
            Crystals = Math.Max(Crystals - count, 0);
            if (OnResourceChange != null)
                OnResourceChange(ResourceTypes.Crystals, Crystals);
        }

        public bool IsAnyObjectAlive()
        {
            foreach (BattleObject obj in m_BattleObjects.Values)
            {
                // Only objects flagged ObjectiveRequired count, so destroyed objects and unflagged
                // ones, such as bombs built through Bomb.Init, are ignored.
                if (obj.ObjectiveRequired && (!obj.IsDestroyed()))
                    return true;
            }

            return false;
        }

        public bool IsAnyShipCanMove()
        {
            foreach (Ship ship in m_Ships.Values)
            {
                // Returns true as soon as one undestroyed ship has movement left.
                if ((!ship.IsDestroyed()) && (ship.MoveRadiusLeft > 0))
                    return true;
            }

            return false;
        }

        public bool IsAnyShipCanShoot()
        {
            // Needs SetBattle to have been called, because PlayerBattle is null until then.
            int[] playerIDs = PlayerBattle.GetPlayerIDs();
            foreach (Ship ship in m_Ships.Values)
            {
                if ((!ship.IsDestroyed())&&(!Shipyard.IsHealShip(ship.ShipType)))
                {
                    // Every non-heal ship is cast to ShootShip, and the cast throws for any other
                    // type.
                    ShootShip shootShip = (ShootShip) ship;
                    foreach (int playerID in playerIDs)
                    {
                        BattlePlayer player = PlayerBattle.GetPlayer(playerID);
                        if (player.ItsEnemy(this))
                        {
                            Dictionary<int, BattleObject> objs = player.GetObjects();
                            foreach (BattleObject obj in objs.Values)
                            {
                                if (shootShip.CanShoot(obj))
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public void RestoreRoundSettings()
        {
            foreach (BattleObject obj in m_BattleObjects.Values)
            {
                obj.RestoreRoundSettings();
            }
        }

        public void StartNextRound()
        {
            // Object settings are restored before the listeners run, so handlers see the new
            // round's values.
            RestoreRoundSettings();
            if (OnStartNextRound != null)
                OnStartNextRound(this);
        }

        public virtual void SetNextRoundData(ISFSObject data)
        {
            // Both sections are optional. Each skill entry must name a skill type already added
            // with AddSkill, or GetSkill throws.
            if (data.ContainsKey("skillsData"))
            {
                ISFSArray skills = data.GetSFSArray("skillsData");
                foreach (SFSObject skillObj in skills)
                {
                    SkillTypes skillType = (SkillTypes)skillObj.GetInt("skillType");
                    int cooldownLeft = skillObj.GetInt("cooldownLeft");

                    ActiveSkill skill = GetSkill(skillType);
                    skill.SetSkillCooldownLeft(cooldownLeft);
                }
            }

            if (data.ContainsKey("objsRoundData"))
            {
                ISFSArray objDatas = data.GetSFSArray("objsRoundData");
                foreach (SFSObject objData in objDatas)
                {
                    int targetID = objData.GetInt("targetID");
                    // Each targetID must belong to this player's objects, or the lookup throws.
                    BattleObject obj = GetObject(targetID);
                    ISFSObject objRoundData = objData.GetSFSObject("objRoundData");
                    obj.StartNextRound(objRoundData);
                }
            }
        }
    }
}
