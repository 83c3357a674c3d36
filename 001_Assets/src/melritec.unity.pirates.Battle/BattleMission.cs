/*
 * Keeps the state of one battle on the client: the players indexed by ID, all of their battle
 * objects, the map objects, and round, duration, objectives and replay flags. Players are added
 * and removed together with their objects. StartNextRound applies the server's round payload:
 * battle events are handled first, then the player's next-round data is stored, and last the
 * player's round is started. DoEvent currently handles only map-object events, and it removes each
 * map object once it has acted.
 */
using UnityEngine;
using System.Collections;
using melritec.unity.pirates.Battle.BattleObjects;
using System.Collections.Generic;
using System;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle
{
    /// <summary>
    /// Represents the Battle logic
    /// manages all players and battle objects
    /// </summary>
    public class BattleMission
    {
        // contains all players ids on the map
        List<int> m_PlayerIDs = new List<int>();

        // contains both players and targets
        Dictionary<int, BattlePlayer> m_Players = new Dictionary<int, BattlePlayer>();
        
        // contains all main battle objects that have ishp
        Dictionary<int, BattleObject> m_BattleObjects = new Dictionary<int, BattleObject>();
        
        // contains all small objects
        Dictionary<int, MapObject> m_MapObjects = new Dictionary<int, MapObject>();

        string[] m_Objectives;
        int m_Round = 0;
        int m_Duration = 0;
        bool m_BattleBegun = false;
        bool m_IsReplay = false;

        /// <summary>
        /// The round and the begun flag come from the caller, so a battle joined midway starts at
        /// the given round.
        /// </summary>
        public BattleMission(string[] objectives, int duration, int round, bool battleBegun)
        {
            m_Objectives = objectives;
            m_Duration = duration;
            m_Round = round;
            m_BattleBegun = battleBegun;
        }

        public int Round
        {
            get { return m_Round; }
        }

        public int Duration
        {
            get { return m_Duration; }
        }

        public int PlayerCount
        {
            get { return m_Players.Count; }
        }

        public string[] Objectives
        {
            get { return m_Objectives; }
        }

        public bool IsBattleBegun
        {
            get { return m_BattleBegun; }
            set { m_BattleBegun = value; }
        }

        public bool IsReplay
        {
            get { return m_IsReplay; }
            set { m_IsReplay = value; }
        }

        public void AddPlayer(BattlePlayer player)
        {
            // Dictionary.Add throws ArgumentException for a player or object ID that is already
            // registered.
            m_PlayerIDs.Add(player.ID);
            m_Players.Add(player.ID, player);
            foreach (BattleObject ship in player.GetObjects().Values)
            {
                AddBattleObject(ship);
            }

            // Called after registration, so the player's PlayerBattle already refers to a fully
            // populated mission.
            player.SetBattle(this);
        }

        public BattlePlayer GetPlayer(int id)
        {
            // An unknown ID throws KeyNotFoundException; the same holds for GetBattleObject and
            // GetMapObject.
            return m_Players[id];
        }

        public int[] GetPlayerIDs()
        {
            // Returns a new array each time, so callers may add or remove players while looping
            // over it.
            return m_PlayerIDs.ToArray();
        }

        public void RemovePlayer(int playerID)
        {
            BattlePlayer player = GetPlayer(playerID);
            // Only the objects the player holds right now are unregistered.
            foreach (BattleObject ship in player.GetObjects().Values)
            {
                RemoveBattleObject(ship.ID);
            }

            m_PlayerIDs.Remove(playerID);
            m_Players.Remove(playerID);
            // Detaches the player last, after all of its entries are gone.
            player.SetBattle(null);
        }

        public void AddBattleObject(BattleObject obj)
        {
            m_BattleObjects.Add(obj.ID, obj);
        }

        public BattleObject GetBattleObject(int objID)
        {
            return m_BattleObjects[objID];
        }

        public void RemoveBattleObject(int objID)
        {
            // Removing an ID that is not present does nothing.
            m_BattleObjects.Remove(objID);
        }

        public void AddMapObject(int id, MapObject mapObj)
        {
            m_MapObjects.Add(id, mapObj);
        }

        public MapObject GetMapObject(int id)
        {
            return m_MapObjects[id];
        }

        public void RemoveMapObject(int id)
        {
            m_MapObjects.Remove(id);
        }

        public void StartNextRound(BattlePlayer player, ISFSObject data)
        {
            // Both payload keys are optional; events are applied before the round data, so
            // map-object effects land before the player's next-round data is stored.
            if (data.ContainsKey("battleEvents"))
            {
                ISFSArray battleEvents = data.GetSFSArray("battleEvents");
                // Each array element is cast to SFSObject, so an element of any other kind throws
                // InvalidCastException.
                foreach (SFSObject battleEvent in (IEnumerable)battleEvents)
                {
                    String eventType = battleEvent.GetUtfString("eventType");
                    DoEvent(eventType, battleEvent);
                }
            }

            if (data.ContainsKey("roundData"))
            {
                ISFSObject roundData = data.GetSFSObject("roundData");
                player.SetNextRoundData(roundData);
            }

            // Runs even when the payload carried neither key.
            player.StartNextRound();
        }

        /// <summary>
        /// True while the given player still holds a SelfDestroy effect, or while any enemy player
        /// has an object alive.
        /// </summary>
        public bool IsAnyEnemyAlive(BattlePlayer player)
        {
            Dictionary<int, Ship> ships = player.GetShips();
            foreach (Ship ship in ships.Values)
            {
                // do not switch to next round if I haven't yet used my dynamite
                if (ship.HasEffect((int)SkillTypes.SelfDestroy))
                {
                    return true;
                }
            }

            // Reads the players through player.PlayerBattle and not through this instance.
            int[] playerIDs = player.PlayerBattle.GetPlayerIDs();
            for (int i = 0; i < playerIDs.Length; ++i)
            {
                BattlePlayer b = player.PlayerBattle.GetPlayer(playerIDs[i]);

                if (!b.ItsEnemy(player))
                    continue;

                if (b.IsAnyObjectAlive())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Event types other than "mapObj" are ignored.
        /// </summary>
        private void DoEvent(string eventType, SFSObject data)
        {
            switch (eventType)
            {
                case "mapObj":
                    int id = data.GetInt("id");
                    MapObject mapObj = GetMapObject(id);
                    // The map object acts on this mission first and is then removed, so each
                    // map-object event fires only once; an ID not registered throws.
                    mapObj.DoAction(this, data);
                    RemoveMapObject(id);
                    break;
            }
        }
    }
}
