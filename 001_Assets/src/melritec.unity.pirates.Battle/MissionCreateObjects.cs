/*
 * Builds a battle scene from one server message. The mission parameters become a BattleMission
 * with its map events and islands. Each entry in the players list then becomes a BattlePlayer
 * whose structures, towers, bombs and ships are created from prefabs, placed on map cells and
 * registered with the battle map. For the local player, the stored gold, rum and crystals are
 * overwritten and the UI is put into the phase that matches whether the battle has begun.
 * Subclasses supply the player info parameters and the mission info panel, and may replace how
 * battles, players and ships are created.
 */
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.BattleObjects.Bonuses;
using melritec.unity.pirates.Battle.BattleObjects.Effects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Structures;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.Scripts.UI;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.Character;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.island;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle
{
    public abstract class MissionCreateObjects : MonoBehaviour
    {
		public GameObject MissionInfoPrefab;
		public GameObject UIPrefab;
        public GameObject ParentRoot;
        /// <summary>
        /// Static so the battle message can be handed over before this component exists; Start
        /// reads it once and then clears it.
        /// </summary>
        public static ISFSObject BattleData = null;

        /// <summary>
        /// Assigned only inside CreateMission, from the result of CreateBattle.
        /// </summary>
        public BattleMission Battle {get;private set;}

        protected MainUI m_MainUI;
		/// <summary>
		/// Filled by ShowMissionInfo inside CreateBattle, so it exists before any player is created
		/// or HideUIInfo is called.
		/// </summary>
		protected BaseUIInfo m_InfoUI;
		
        void Start()
        {
            CreateMission(BattleData);
            BattleData = null;
        }

        public virtual void CreateMission(ISFSObject data)
        {
			ISFSObject errorData = data.GetSFSObject("missionParam");
            // CreateBattle has to run first: it creates the info panel used further down, and the
            // battle must exist before players are added to it.
            this.Battle = this.CreateBattle(errorData);

            // The main UI is created before the players because each player's info panel and
            // skills panel come from m_MainUI.
            GameObject missionUI = NGUITools.AddChild(this.ParentRoot, this.UIPrefab);
            m_MainUI = missionUI.GetComponent<MainUI>();


            ISFSArray playersInBattle = data.GetSFSArray("playersData");
            foreach (SFSObject playerData in playersInBattle)
            {
                BattlePlayer player = this.CreatePlayer(playerData);
                this.Battle.AddPlayer(player);

				// A skills panel is created for every player, but skills are added only when the
				// entry carries a skills array.
				UICharacterSkills skillsUI = this.m_MainUI.CreatePlayerInfo(player, this.GetPlayerParams(player));
                if (playerData.ContainsKey("skills"))
                {
                    ISFSArray skillArray = playerData.GetSFSArray("skills");
                    foreach (SFSObject skill in skillArray)
                    {
                        SkillTypes skillType = (SkillTypes)skill.GetInt("skillType");
                        int cooldown = skill.GetInt("cooldown");
                        int cooldownLeft = skill.GetInt("cooldownLeft");
                        // The ActiveSkill returned by the panel is the same object that is then
                        // added to the player.
                        ActiveSkill playerSkill = skillsUI.CreateSkill(player, skillType, cooldown, cooldownLeft);
                        player.AddSkill(playerSkill);
                    }
					if (player.ItsMe())
					{
						// Only the local player's skills panel drives skill selection input.
						InputManager.Instance.SetSelectSkillState(new SelectPlayerSkillState(InputManager.Instance, skillsUI));
					}
                }

                if (player.ItsMe())
                {
                    // The battle message overwrites the locally stored rum, gold and crystals of
                    // the local player.
                    GameSettings.Instance.Player.PlayerResources.Rum = player.Rum;
                    GameSettings.Instance.Player.PlayerResources.Gold = player.Gold;
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = player.Crystals;

					// When finishData is present, none of the phase setup below runs.
					if (!data.ContainsKey("finishData"))
					{
						long endTime = data.GetLong("endBattleDate");
						// In a battle already under way, the UI is shown and the info panel hidden
						// with the end time. A player who still has ships asks for the next round,
						// and one with none goes through StartBattle; BeginBattle is called in
						// both cases.
						if (this.Battle.IsBattleBegun)
						{
							this.m_MainUI.ShowUI = true;
							m_InfoUI.HideUIInfo(endTime);
							//get ship when battle is begun
							if(player.GetShips().Count > 0)
							{
								GameSettings.Instance.Player.RequestStartNextRound();
							}
							else
							{
								this.m_MainUI.StartBattle(player);
							}
							this.m_MainUI.BeginBattle();
						}
						else
						{
							// A battle that has not begun only calls StartBattle.
							this.m_MainUI.StartBattle(player);
						}
					}
					
                }
            }
            // Music is switched only after every player has been built.
            AudioManager.Instance.StopAll();
            AudioManager.Instance.PlayRandomShuffleSound(AudioManager.Instance.BattleMusics);
        }



        protected virtual BattleMission CreateBattle(ISFSObject battleParams)
        {
            int round = battleParams.GetInt("round");
            int duration = battleParams.GetInt("duration");
            string[] objectives = battleParams.GetUtfStringArray("objectives");
            bool battleBegun = battleParams.GetBool("battleBegun");
            // ShowMissionInfo runs before the BattleMission is built and receives the raw
            // parameters together with the objectives and duration.
            this.m_InfoUI = this.ShowMissionInfo(battleParams, objectives, duration);
            BattleMission battle = new BattleMission(objectives, duration, round, battleBegun);

            if (battleParams.ContainsKey("events"))
            {
                ISFSArray mapArray = battleParams.GetSFSArray("events");
                foreach (SFSObject mapObjectData in mapArray)
                {
                    int id = mapObjectData.GetInt("id");
                    // Each map event becomes a spawned map object, stored on the battle under its
                    // id.
                    battle.AddMapObject(id, CreateMapObject(id, mapObjectData));
                }
            }

            if (battleParams.ContainsKey("environments"))
            {
                ISFSArray environmentArray = battleParams.GetSFSArray("environments");
                foreach (SFSObject environment in environmentArray)
                {
                    ObjectTypes objectType = (ObjectTypes)environment.GetInt("objectType");
                    // Only islands are created; any other environment type is skipped.
                    switch (objectType)
                    {
                        case ObjectTypes.Island:
                            this.CreateLand(environment);
                            break;
                    }
                }
            }

            return battle;
        }

        protected virtual BattlePlayer CreatePlayer(SFSObject data)
        {
            int id = data.GetInt("id");
            string heroName = data.GetUtfString("heroName");
            int level = data.GetInt("level");
            int exp = data.GetInt("experience");
            int gold = data.GetInt("gold");
            int maxgold = data.GetInt("maxGold");
            int rum = data.GetInt("rum");
            int maxrum = data.GetInt("maxRum");
            int trophy = data.GetInt("trophy");
            int crystals = data.GetInt("crystals");
            int avatarID = data.GetInt("avatarID");
            string facebookID = data.GetUtfString("facebookID");
            int shipDefencePercent = data.GetInt("shipDefencePercent");
            int shipAttackPercent = data.GetInt("shipAttackPercent");
            BattlePlayer player = new BattlePlayer(id, heroName, level, exp, gold, maxgold, rum, maxrum, trophy, crystals, avatarID, facebookID,shipDefencePercent,shipAttackPercent);

            // The entry must carry passiveSkills. Each key must be a ShipTypes member name or
            // number, because Enum.Parse throws ArgumentException otherwise; its float value
            // becomes that ship type's bonus.
            ISFSObject bufs = data.GetSFSObject("passiveSkills");
            string[] keys = bufs.GetKeys();
            foreach (string key in keys)
            {
                ShipTypes shipType = (ShipTypes)System.Enum.Parse(typeof(ShipTypes), key);
                float bufValue = bufs.GetFloat(key);
                player.AddPassiveSkill(shipType, bufValue);
            }

            // A player without an objects array ends up with no ships or buildings.
            if (data.ContainsKey("objects"))
            {
                ISFSArray objectArray = data.GetSFSArray("objects");
                this.CreatePlayerObjects(player, objectArray);
            }

            return player;
        }

        protected void CreatePlayerObjects(BattlePlayer player, ISFSArray objectsData)
        {
            // Object types without a case, such as islands, are ignored here.
            foreach (SFSObject objectData in objectsData)
            {
                int id = objectData.GetInt("id");
                ObjectTypes objectType = (ObjectTypes)objectData.GetInt("objectType");
                switch (objectType)
                {
                    case ObjectTypes.Structure:
                        BattleObjects.Structure structure = this.CreateStructure(id, objectData);
                        // Builders may return null for objects that should not join the player,
                        // and those are skipped. Health bars are initialised only after the object
                        // has been added.
                        if (structure != null)
                        {
                            player.AddObject(structure);
                            structure.InitHealthBarController();
                        }
                        break;
                    case ObjectTypes.NotDestroyable:
                        // Fixed scenery only marks map cells; nothing is added to the player.
                        this.CreateNotDestroyableStructure(id, objectData);
                        break;
                    case ObjectTypes.Tower:
                        Tower tower = this.CreateTower(id, objectData);
                        if (tower != null)
                        {
                            player.AddObject(tower);
                            tower.InitHealthBarController();
                        }
                        break;
                    case ObjectTypes.Bomb:
                        Bomb bomb = this.CreateBomb(id, objectData);
                        if (bomb != null)
                        {
                            player.AddObject(bomb);
                        }
                        break;
                    case ObjectTypes.Ship:
                        Ship ship = this.CreateShip(id, objectData);
                        // Ships are always added, with no null check.
                        player.AddShip(ship);
                        ship.InitHealthBarController();
                        break;
                }
            }
        }

        protected Structure CreateStructure(int id, SFSObject data)
        {
            StructureTypes structureType = (StructureTypes)(data.GetInt("structureType"));
            int level = data.GetInt("level");
            int health = data.GetInt("health");
            int currentHealth = data.GetInt("currentHealth");
            int expForDestroy = data.GetInt("expForDestroy");
            Point pt = new Point(data.GetInt("ptX"), data.GetInt("ptY"));
            bool objectiveReq = data.GetBool("objectiveReq");
            Vector3 position = MapManager.Instance.GetPositionByCellIndex(pt);
            // A buoy with no health left is not created at all, so it never reaches the map or the
            // player.
            if (structureType == StructureTypes.Buoy && currentHealth <= 0)
            {
                return null;
            }
			GameObject structurePrefab = PrefabsLibrary.Instance.CreateBattlStructure(structureType, level, position);
            Structure structure = structurePrefab.GetComponent<Structure>();
            structure.Init(id, structureType, ObjectTypes.Structure, pt, level, health, currentHealth, expForDestroy, objectiveReq);

            if (data.ContainsKey("deltas"))
            {
                ISFSArray deltaArray = data.GetSFSArray("deltas");
                foreach (SFSObject deltaPoint in deltaArray)
                {
                    int deltaX = deltaPoint.GetInt("pointX");
                    int detalY = deltaPoint.GetInt("pointY");
                    structure.AddDeltaPoint(new Point(deltaX, detalY));
                }
            }

            // Registered after the delta points are collected, so every extra cell the structure
            // covers is passed to the battle map.
            BattleMapManager.BattleInstance.AddObject(structure, pt, structure.GetDeltaPoints());

            // Other destroyed structures are still created and registered, but moved off screen,
            // with debris shown at their cell instead.
            if(currentHealth <= 0)
            {
                structure.transform.position = Constants.sOutOfScreen;
                structure.GetAnimationManager().ShowDebris(position, false);
            }
            return structure;
        }

        protected BaseObject CreateNotDestroyableStructure(int id, SFSObject data)
        {
            StructureTypes structureType = (StructureTypes)(data.GetInt("structureType"));
            int level = data.GetInt("level");
            Point pt = new Point(data.GetInt("ptX"), data.GetInt("ptY"));
            Vector3 position = MapManager.Instance.GetPositionByCellIndex(pt, 1.75f);

			GameObject structurePrefab = PrefabsLibrary.Instance.CreateBattlStructure(structureType, level, position);
            // The anchor cell and every delta cell are marked Hill so they block; the created
            // object is not tracked, and the method returns null.
            MapManager.Instance.SetCellObstacleType(pt, ObstacleType.Hill);

            if (data.ContainsKey("deltas"))
            {
                ISFSArray deltaArray = data.GetSFSArray("deltas");
                foreach (SFSObject deltaPoint in deltaArray)
                {
                    int deltaX = deltaPoint.GetInt("pointX");
                    int detalY = deltaPoint.GetInt("pointY");
                    MapManager.Instance.SetCellObstacleType(new Point(deltaX, detalY), ObstacleType.Hill);
                }
            }
            return null;
        }

        protected Tower CreateTower(int id, SFSObject data)
        {
            int level = data.GetInt("level");
            StructureTypes structureType = (StructureTypes)(data.GetInt("structureType"));
            int health = data.GetInt("health");
            int currentHealth = data.GetInt("currentHealth");
            int expForDestroy = data.GetInt("expForDestroy");
            int shootRadius = data.GetInt("shootRadius");
            int damage = data.GetInt("damage");
            Point pt = new Point(data.GetInt("ptX"), data.GetInt("ptY"));
            Vector3 position = MapManager.Instance.GetPositionByCellIndex(pt);
            bool isUpgrade = data.GetBool("isUpgrade");

            StructureTypes base_type = (StructureTypes)System.Enum.Parse(typeof(StructureTypes), structureType.ToString());

          GameObject towerPrefab = PrefabsLibrary.Instance.CreateBattlStructure(structureType, level, position);
            Tower tower = towerPrefab.GetComponentInChildren<Tower>();
            tower.Init(id, pt, level, health, currentHealth, expForDestroy, string.Empty, structureType, shootRadius, damage);

            // A normal tower is registered on the map and returned. A destroyed one has its
            // animation object moved off screen and debris shown, but it stays registered.
            if (!isUpgrade)
            {
                if (currentHealth <= 0)
                {
                    tower.GetAnimationManager().transform.position = Constants.sOutOfScreen;
                    tower.GetAnimationManager().ShowDebris(position, false);
                }
                BattleMapManager.BattleInstance.AddObject(tower, pt);
                return tower;
            }
            else
            {
                // An upgrade entry only blocks its cell and plays the repair effect; returning
                // null keeps it out of the player's objects.
                BattleMapManager.BattleInstance.SetCellObstacleType(pt, ObstacleType.Hill);
                tower.ShowRepairEffect();
                return null;
            }

        }

        protected Bomb CreateBomb(int id, SFSObject data)
        {
            int currentHealth = data.GetInt("currentHealth");
            // A bomb with no health left is skipped entirely, with no debris. A live bomb gets its
            // delta points but is not registered with BattleMapManager here, unlike structures and
            // towers.
            if (currentHealth > 0)
            {
                StructureTypes structureType = (StructureTypes)(data.GetInt("structureType"));
                int level = data.GetInt("level");
                int health = data.GetInt("health");
                int expForDestroy = data.GetInt("expForDestroy");
                Point pt = new Point(data.GetInt("ptX"), data.GetInt("ptY"));
				
				GameObject structurePrefab = PrefabsLibrary.Instance.CreateBattlStructure(structureType, level, MapManager.Instance.GetPositionByCellIndex(pt));
                Bomb bomb = structurePrefab.GetComponent<Bomb>();				
                bomb.Init(id, structureType, pt, level, health, currentHealth, expForDestroy, false);

                if (data.ContainsKey("deltas"))
                {
                    ISFSArray deltaArray = data.GetSFSArray("deltas");
                    foreach (SFSObject deltaPoint in deltaArray)
                    {
                        int deltaX = deltaPoint.GetInt("pointX");
                        int detalY = deltaPoint.GetInt("pointY");
                        bomb.AddDeltaPoint(new Point(deltaX, detalY));
                    }
                }

                return bomb;
            }
            return null;
        }

        protected virtual Ship CreateShip(int id, SFSObject data)
        {
            Point pt = new Point(data.GetInt("ptX"), data.GetInt("ptY"));
            // Takes the cell from ptX and ptY; the overload below lets callers supply the cell
            // themselves.
            return this.CreateShip(id, pt, data);
        }

        protected Ship CreateShip(int id, Point pt, SFSObject data)
        {
            int level = data.GetInt("level");
            int health = data.GetInt("health");
            int currentHealth = data.GetInt("currentHealth");
            int expForDestroy = data.GetInt("expForDestroy");
            bool objectiveReq = data.GetBool("objectiveReq");
            ShipTypes type = (ShipTypes)(data.GetInt("shipType"));
            string name = data.GetUtfString("shipName");
            int exp = data.GetInt("experience");
            int bodyLevel = data.GetInt("bodyLevel");
            int sailLevel = data.GetInt("sailLevel");
            int moveRadius = data.GetInt("moveRadius");
            int sailColor = data.GetInt("sailColor");
            int sailDecal = data.GetInt("sailDecal");
            int sailDecalColor = data.GetInt("sailDecalColor");
            Vector3 position = MapManager.Instance.GetPositionByCellIndex(pt);
            GameObject prefab = PrefabsLibrary.Instance.GetShipPrefab(type);
            // The prefab for the ship type must carry a ShootShip component, or a Support
            // component for heal types, since GetComponent is used on it directly.
            GameObject shipPrefab = (GameObject)Instantiate(prefab, position, Quaternion.identity);
            Ship ship = null;
            // Heal ships are built as Support, with heal power and added HP. Every other type is a
            // ShootShip, with cannon, powder, range and damage values.
            if (!Shipyard.IsHealShip(type))
            {
                int cannonsLevel = data.GetInt("cannonsLevel");
                int powderLevel = data.GetInt("powderLevel");
                int shootRadius = data.GetInt("shootRadius");
                int damage = data.GetInt("damage");
                ShootShip shootShip = shipPrefab.GetComponent<ShootShip>();
                shootShip.Init(id, ObjectTypes.Ship, pt, level, health, currentHealth, expForDestroy, objectiveReq, name, type, exp, bodyLevel, sailLevel, moveRadius, cannonsLevel, powderLevel, shootRadius, damage,
                    sailColor, sailDecal, sailDecalColor);
                BattleMapManager.BattleInstance.AddObject(shootShip, pt);
                ship = shootShip;
            }
            else
            {
                int healPowerLevel = data.GetInt("healPowerLevel");
                int addHp = data.GetInt("addHp");
                Support healShip = shipPrefab.GetComponent<Support>();
                healShip.Init(id, pt, level, health, currentHealth, expForDestroy, objectiveReq, name, type, exp, bodyLevel, sailLevel, moveRadius, healPowerLevel, addHp,
                    sailColor, sailDecal, sailDecalColor);
                BattleMapManager.BattleInstance.AddObject(healShip, pt);
                ship = healShip;
            }

            // Round events are replayed before plain events. Both run before the destroyed check,
            // so any state they change is counted by that check.
            if (data.ContainsKey("roundEvents"))
            {
                ISFSArray eventArray = data.GetSFSArray("roundEvents");
                foreach (SFSObject eventData in eventArray)
                {
                    this.CreateRoundEvents(ship, eventData);
                }
            }

			if (data.ContainsKey("events"))
			{
				ISFSArray eventArray = data.GetSFSArray("events");
				foreach (SFSObject eventData in eventArray)
				{
					string eventType = eventData.GetUtfString("eventType");
					// Each event is dispatched to the ship by its eventType string along with its
					// full data.
					ship.DoEvent(eventType, eventData);
				}
			}
            // A destroyed ship stays registered on the map, but it is moved off screen and debris
            // is shown at its original position.
            if (ship.IsDestroyed())
            {
                ship.transform.position = Constants.sOutOfScreen;
                ship.GetAnimationManager().ShowDebris(position, false);
            }
            else
            {
                ship.GetAnimationManager().Idle();
            }
            return ship;
        }

        protected void CreateRoundEvents(Ship target, ISFSObject data)
        {
            // The same integer effectType is read as a SkillTypes, EffectTypes or BonusTypes
            // value, depending on the event type.
            EventTypes eventType = (EventTypes)data.GetInt("type");
            int effectType = data.GetInt("effectType");
            switch (eventType)
            {
                case EventTypes.ActiveSkill:

                    SkillTypes skillType = (SkillTypes)effectType;
                    GameObject skillPrefab = BattlePrefabsLibrary.Instance.GetActiveSkillPrefab(skillType);
                    ActiveSkill skill = skillPrefab.GetComponent<ActiveSkill>();
                    skill.ShowEffect(target, data);
                    break;
                case EventTypes.PassiveSkill:
                    EffectTypes passiveSkillType = (EffectTypes)effectType;
                    // Only BreakCannons, Fire and ShellHole are handled, and any other passive
                    // effect is ignored. Fire and ShellHole share RoundDamageEffect, and each
                    // effect is stored on the ship under its raw integer type.
                    switch (passiveSkillType)
                    {
						case EffectTypes.BreakCannons:
							target.AddEffect(effectType, new BreakCannonsEffect(CreateEffect(passiveSkillType, target)));
							break;

						case EffectTypes.Fire:
						case EffectTypes.ShellHole:
							target.AddEffect(effectType, new RoundDamageEffect(CreateEffect(passiveSkillType, target)));
							break;
					}
                    break;
                case EventTypes.Bonus:
                    BonusTypes bonusType = (BonusTypes)effectType;
                    // The bonus comes from BonusManager by type and shows its own effect on the
                    // target, using the event data.
                    BattleBonus bonus = BonusManager.Instance.GetBonus(bonusType);
                    bonus.ShowEffect(target, data);
                    break;
            }


        }
        private GameObject CreateEffect(EffectTypes passiveSkillType, BattleObject target)
        {
            GameObject prefab = BattlePrefabsLibrary.Instance.GetEffectPrefab(passiveSkillType);
            // The effect is created at the target's position and parented to it, so it moves with
            // the ship.
            GameObject peffect = (GameObject)Instantiate(prefab, target.transform.position, Quaternion.identity);
            peffect.transform.parent = target.transform;
            return peffect;
        }

        protected Land CreateLand(SFSObject data)
        {
            Land.LandTypes type = (Land.LandTypes)data.GetInt("islandType");
            Point pt = new Point(data.GetInt("ptX"), data.GetInt("ptY"));
            GameObject prefab = BattlePrefabsLibrary.Instance.GetIslandPrefab(type);
            GameObject landPrefab = (GameObject)Instantiate(prefab, MapManager.Instance.GetPositionByCellIndex(pt), Quaternion.identity);
            Land land = landPrefab.GetComponent<Land>();
            // The island's anchor cell is always marked Hill.
            MapManager.Instance.SetCellObstacleType(pt, ObstacleType.Hill);

            if (data.ContainsKey("deltas"))
            {
                ISFSArray deltaArray = data.GetSFSArray("deltas");
                foreach (SFSObject deltaPoint in deltaArray)
                {
                    int deltaX = deltaPoint.GetInt("pointX");
                    int detalY = deltaPoint.GetInt("pointY");
                    // Delta cells outside the map are dropped: on a map 20 cells wide, x of -1 or
                    // 20 is skipped, while 0 through 19 are marked Hill.
                    if (deltaX >= 0 && deltaX < MapManager.Instance.MapSizeX &&
                        detalY >= 0 && detalY < MapManager.Instance.MapSizeY)
                    {
                        MapManager.Instance.SetCellObstacleType(new Point(deltaX, detalY), ObstacleType.Hill);
                    }
                }
            }

            // The Land is returned without being registered on the battle map, and the caller in
            // CreateBattle does not keep it.
            return land;
        }

        protected MapObject CreateMapObject(int id, ISFSObject data)
        {
            SpawnTypes type = (SpawnTypes)data.GetInt("type");
            // Map events use pointX and pointY for their cell, not the ptX and ptY keys used by
            // player objects.
            int ptX = data.GetInt("pointX");
            int ptY = data.GetInt("pointY");
            Point pt = new Point(ptX, ptY);
            GameObject prefab = BattlePrefabsLibrary.Instance.GetSpawnPrefab(type);
            GameObject spawnPrefab = (GameObject)Instantiate(prefab, MapManager.Instance.GetPositionByCellIndex(pt), Quaternion.identity);
            MapObject spawn = spawnPrefab.GetComponent<MapObject>();
            spawn.Init(id, pt);
            return spawn;

        }

        /// <summary>
        /// Supplies the per-player parameters that the main UI uses to build each player's info
        /// panel.
        /// </summary>
        protected abstract IUICharacterParams GetPlayerParams(BattlePlayer player);

        /// <summary>
        /// Must create and return the mission info panel. It is called once from CreateBattle, and
        /// the result becomes m_InfoUI.
        /// </summary>
        protected abstract BaseUIInfo ShowMissionInfo(ISFSObject data, string[] objectives, int duration);
    }
}
