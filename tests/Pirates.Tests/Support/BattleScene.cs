// Test support: a battle as the island starts it (BattleData set, level loaded) and the battle scene as the editor holds it.
using System;
using System.IO;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Ships.Cannonballs;
using melritec.unity.pirates.Battle.BattleObjects.Spawns;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.Character;
using melritec.unity.pirates.Battle.UI.Ships;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.UI;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;

namespace Pirates.Tests
{
    public static class BattleScene
    {
        // The server's answer to RequestStart<type>Battle: tests/Pirates.Tests/Battle/Data/<name>.json (SingleMission, BonusMission, BossMission).
        public static ISFSObject Answer(string name)
        {
            return GameServer.FromJson(File.ReadAllText(Path.Combine(Game.Root, "tests", "Pirates.Tests", "Battle", "Data", name + ".json")));
        }

        // Starts the game, then the battle the data describes as the island does (BattleData set, the mission's level loaded),
        // builds the battle scene and runs until the mission is created.
        public static MissionCreateObjects Start(MissionTypes type, ISFSObject data)
        {
            StartGame();
            MissionCreateObjects.BattleData = data;
            Application.LoadLevel(Level(type));
            EngineLoop.Step();
            MissionCreateObjects mission = Build(type);
            EngineLoop.Step();
            return mission;
        }

        // Game.StartGame with the battle's rows added to the shipped info tables (Battle/Data/PlayerData.json: the ships'
        // level-0 sail, powder and cannons, bonus costs, the time-up offers of the bonus and boss missions), run until `until`
        // (default: "Player_island" loaded, not built here); Mission.EnterToBattle cleared then, as IslandManager does.
        // The server's clock is the battles' data's (1700000000000).
        public static PlayerData StartGame(Action<ISFSObject> change = null, Func<bool> until = null)
        {
            Game.StartGame(full =>
            {
                GameServer.Answer("RequestServerTime", GameServer.FromJson("{\"timeMillis\": 1700000000000}"));
                ISFSObject rows = Answer("PlayerData");
                foreach (string table in rows.GetKeys())
                    foreach (ISFSObject row in rows.GetSFSArray(table))
                        full.GetSFSArray(table).AddSFSObject(row);
                if (change != null) change(full);
            }, until);
            Mission.EnterToBattle = false;
            return GameSettings.Instance.Player;
        }

        public static string Level(MissionTypes type)
        {
            switch (type)
            {
                case MissionTypes.SinglePlayer: return "SingleMission_map";
                case MissionTypes.BonusMission: return "Random_map";
                case MissionTypes.BossMission: return "Boss_map";
                case MissionTypes.PvPMission: return "Enemy_island";
                case MissionTypes.MultiPlayer: return "Multiplayer_map";
                case MissionTypes.MultiplayerAI: return "MultiplayerAI_map";
                default: return "PvPTournament_map";
            }
        }

        public static MissionCreateObjects Build(MissionTypes type)
        {
            switch (type)
            {
                case MissionTypes.SinglePlayer: return Build<SingleMission>(typeof(UISinglePlayerInfo), typeof(MainUIAttackSelection));
                case MissionTypes.BonusMission: return Build<BonusMission>(typeof(UIBonusInfo), typeof(MainUIAttackSelection));
                case MissionTypes.BossMission: return Build<BossMission>(typeof(UIBossInfo), typeof(MainUIAttackSelection));
                default: throw new ArgumentException("no scene for " + type);
            }
        }

        // The battle scene's objects: the mission (with its info and UI prefabs) and the managers the battle engine reaches.
        // map: what the scene's map holds before it wakes (a baked map: size, placement cells), when the mission loads none.
        public static T Build<T>(Type infoPrefab, Type uiPrefab, Action<BattleMapManager> map = null) where T : MissionCreateObjects
        {
            GameObject camera = SceneSetup.Add<CameraManager>("Main Camera", c =>
            {
                c.gameObject.AddComponent<Camera>();
                c.gameObject.tag = "MainCamera";
                c.transform.position = new Vector3(0, CameraManager.CameraHeight, -10);
                c.transform.rotation = Quaternion.Euler(60, 0, 0);
            }).gameObject;
            SceneSetup.Add<BattleMapManager>("Map", m =>
            {
                m.gameObject.AddComponent<BoxCollider>();
                if (map != null) map(m);
            });
            SceneSetup.Add<InputManager>("InputManager", i =>
            {
                i.CameraController = camera.GetComponent<CameraManager>();
                SceneSetup.Fill(i.gameObject.AddComponent<HexGridController>());
            });
            SceneSetup.Add<BattleWindowsManager>("BattleWindowsManager", w =>
            {
                SceneSetup.Fill(w.gameObject.AddComponent<StringShow>());
                w.ResultScreenPrefab = Prefab<UIResultScreenSocial>(r =>
                {
                    r.CharacherInfoPrefab = Prefab<UICharacter>();
                    r.ShipInfoPrefab = Prefab<UIShipInfoResult>();
                    foreach (GameObject star in r.Stars) star.SetActive(false);
                    foreach (GameObject star in r.StarsBackground) star.SetActive(false);
                }).GetComponent<UIResultScreen>();
            });
            SceneSetup.Add<melritec.unity.pirates.replay.ReplayManager>();
            SceneSetup.Add<PopUpTextManager>();
            SceneSetup.Add<ObjectInfoController>();
            SceneSetup.Add<ShipCustomizer>("ShipCustomizer", c => c.Decals = Array.ConvertAll(new int[39], i => (Texture)new Texture2D(1, 1)));
            SceneSetup.Add<MarkersController>();
            SceneSetup.Add<PoolController>();
            MeshRenderer water = new GameObject("Water", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            HexGridMatch grid = SceneSetup.Add<HexGridMatch>("HexGrid", g => g.waterRendererObj = water);
            SceneSetup.Add<RegionEnvironment>("Environment", e =>
            {
                e.WaterRendererObj = water;
                e.RegionsWaters = new[] { new Material((Shader)null), new Material((Shader)null) };
                e.ReginosSky = new[] { new Material((Shader)null), new Material((Shader)null) };
            });
            SceneSetup.Add<BattlePrefabsLibrary>("BattlePrefabsLibrary", l =>
            {
                l.ActiveSkillsPrefabs = new GameObject[(int)SkillTypes.Max];
                for (int i = 0; i < l.ActiveSkillsPrefabs.Length; i++)
                    l.ActiveSkillsPrefabs[i] = SkillView(typeof(ActiveSkill).Assembly.GetType(typeof(ActiveSkill).Namespace + "." + (SkillTypes)i + "Skill"));
                l.BossPrefabs = new GameObject[Enum.GetValues(typeof(BossMission.BossTypes)).Length];
                for (int i = 0; i < l.BossPrefabs.Length; i++)
                    l.BossPrefabs[i] = BossView((BossMission.BossTypes)i == BossMission.BossTypes.SupportBoss ? typeof(SupportBossShip) : typeof(BossShip));
                l.BonusPrefabs = Array.ConvertAll(new int[BonusTypes.Max - BonusTypes.Heal], i => Prefab<Animation>());
                // SpawnTypes names Squid and Whale; the map's other objects follow them: rum barrel 2, treasure 3.
                l.SpawnPrefabs = new[] { Prefab<SquidSpawn>(m => m.MonsterPrefab = Prefab<ParticleSystem>()),
                    Prefab<WhaleSpawn>(m => m.MonsterPrefab = Prefab<Animation>()), Prefab<RumBarrel>(), Prefab<TreasureGold>() };
                foreach (GameObject spawn in l.SpawnPrefabs) spawn.AddComponent<Animation>();
                l.IslandPrefabs = Array.ConvertAll(new int[Enum.GetValues(typeof(Land.LandTypes)).Length], i => Prefab<Land>());
            });
            UIRoot root = SceneSetup.Add<UIRoot>("UI Root", r => new GameObject("Camera", typeof(Camera)).transform.SetParent(r.transform, false));
            return SceneSetup.Add<T>("Mission", m =>
            {
                m.ParentRoot = root.gameObject;
                m.MissionInfoPrefab = Buttons(SceneSetup.Prefab(infoPrefab));
                var timer = m.MissionInfoPrefab.GetComponent<UITimerInfo>();
                if (timer != null) timer.TimeUpAnimation.clip = new AnimationClip { length = 1 };
                m.UIPrefab = MainUIView(uiPrefab);
                var single = m as BaseSingleMission;
                if (single != null) single.HexGridObj = grid;
            });
        }

        // The mission's UI prefab: MainUI with its player info prefab (UICharacterSkills), ship info and, for a mission where the
        // player places ships, the attack selection with its placer.
        static GameObject MainUIView(Type uiPrefab)
        {
            GameObject view = Buttons(SceneSetup.Prefab(uiPrefab));
            MainUI main = view.GetComponent<MainUI>();
            main.PlayerInfoPrefab = main.EnemyInfoPrefab = Prefab<UICharacterSkills>(c => c.gameObject.AddComponent<Animation>());
            main.ShipInfoPrefab = Prefab<UIShipInfoBonuses>(info =>
            {
                Array.Resize(ref info.BonusButtons, BonusTypes.Max - BonusTypes.Heal);
                for (int i = 0; i < info.BonusButtons.Length; i++)
                {
                    UIBattleBonus bonus = info.BonusButtons[i];
                    bonus.BonusType = BonusTypes.Heal + i;
                    UnityEngine.Object.DestroyImmediate(bonus.BuyButton.gameObject);
                    bonus.BuyButton = bonus.gameObject.AddComponent<melritec.unity.pirates.UIButtonClick>();
                }
            });
            var selection = view.GetComponent<MainUIAttackSelection>();
            if (selection != null)
            {
                UIAttackUnitSelection ships = selection.AttackUnitSelection;
                ships.gameObject.AddComponent<melritec.unity.pirates.island.AttackUnitPlacer>();
                ships.UICellPrefab = Prefab<UIShipManagerCell>(c =>
                {
                    UnityEngine.Object.DestroyImmediate(c.BoxCollider.gameObject);
                    c.BoxCollider = c.gameObject.AddComponent<BoxCollider2D>();
                });
                ships.UIUnitPrefab = Prefab<UIShipManagerUnit>();
                ships.gameObject.SetActive(false);
                ships.transform.localPosition = new Vector3(0, -300, 0);
                ships.AllUnitsPanel.baseClipRegion = new Vector4(0, 0, 20, 4);
                ships.UnitCountTextPrefab = ships.GuildUnitCountTextPrefab = Prefab<UILabel>();
            }
            return view;
        }

        // A battle that has begun with my ships on the map (Battle/Data/Fleet.json: ship 1 Scout at 1,3, ship 2 Light at 1,4),
        // as the game comes back to it; Start sends RequestStartNextRound for it.
        public static ISFSObject Begun(string name)
        {
            ISFSObject data = Answer(name);
            data.GetSFSObject("missionParam").PutBool("battleBegun", true);
            data.GetSFSObject("missionParam").PutInt("round", 1);
            data.PutLong("endBattleDate", 1700000600000);
            data.GetSFSArray("playersData").GetSFSObject(0).PutSFSArray("objects", Answer("Fleet").GetSFSArray("objects"));
            return data;
        }

        // A begun battle (default: Begun("SingleMission")) at the start of my turn: the server answers the RequestStartNextRound
        // with my id; the round starts 0.5 s later.
        public static MissionCreateObjects MyTurn(ISFSObject data = null, MissionTypes type = MissionTypes.SinglePlayer)
        {
            MissionCreateObjects mission = Start(type, data ?? Begun("SingleMission"));
            GameServer.Push("ResponseStartNextRound", GameServer.FromJson("{\"id\": 1}"));
            EngineLoop.Run(10);
            return mission;
        }

        // A finger tap on a map cell, through the battle InputManager (touch began, ended; the ray hits the map there).
        public static void Tap(Point cell)
        {
            Vector2 at = Camera.main.WorldToScreenPoint(MapManager.Instance.GetPositionByCellIndex(cell));
            Input.touches = new[] { new Touch { position = at, phase = TouchPhase.Began } };
            EngineLoop.Step();
            Input.touches = new[] { new Touch { position = at, phase = TouchPhase.Ended } };
            EngineLoop.Step();
            Input.touches = new Touch[0];
        }

        // The first ship card of the placement dragged onto a map cell (mouse down on the card, over the cell, up): the placer puts
        // the ship there.
        public static void PlaceShip(UIAttackUnitSelection selection, Point to)
        {
            Input.mousePosition = selection.SelectionPanel.root.GetComponentInChildren<Camera>().WorldToScreenPoint(selection.CellsList[0].transform.position);
            Input.MouseButtons.Add(0);
            Input.MouseButtonsDown.Add(0);
            EngineLoop.Step();
            Input.MouseButtonsDown.Clear();
            Input.mousePosition = Camera.main.WorldToScreenPoint(MapManager.Instance.GetPositionByCellIndex(to));
            EngineLoop.Step();
            Input.MouseButtons.Clear();
            Input.MouseButtonsUp.Add(0);
            EngineLoop.Step();
            Input.MouseButtonsUp.Clear();
            Input.mousePosition = Vector3.zero;
            EngineLoop.Run(10);
        }

        static GameObject Prefab<T>(Action<T> setup = null) where T : Component
        {
            GameObject view = Buttons(SceneSetup.Prefab<T>());
            if (setup != null) setup(view.GetComponent<T>());
            return view;
        }

        // A boss as the library holds it: the ship with its animation manager, health bar, cannonball and guns.
        static GameObject BossView(Type boss)
        {
            GameObject view = SceneSetup.Prefab(boss);
            view.AddComponent<BoxCollider>();
            view.AddComponent<MeshFilter>();
            var ship = view.GetComponent<BattleObjectHealth>();
            ship.HealthBatPrefab = Prefab<melritec.unity.pirates.Battle.BattleObjects.HealthBarController>();
            var anim = (ShipAnimationManager)boss.GetField("AnimManager").GetValue(ship);
            anim.gameObject.AddComponent<Animation>();
            anim.ShadowObj.AddComponent<ParticleSystem>();
            anim.DebrisPrefab.AddComponent<Animation>();
            var shooter = ship as ShootShip;
            if (shooter != null)
            {
                shooter.CannonBallPrefab = Prefab<CannonBall>();
                var gun = new GameObject("Cannon", typeof(Animation));
                gun.transform.SetParent(view.transform, false);
                shooter.ShootPositions = new[] { new ShootShip.ShootingPos { ShootDir = view.transform, Cannons = new[] { gun.transform } } };
            }
            return view;
        }

        // A skill card: the skill with its click handler and collider on the card itself; its effect is animated (1 s).
        static GameObject SkillView(Type skill)
        {
            GameObject view = SceneSetup.Prefab(skill);
            var card = view.GetComponent<ActiveSkill>();
            UnityEngine.Object.DestroyImmediate(card.ClickHandler.gameObject);
            card.ClickHandler = view.AddComponent<melritec.unity.pirates.UIButtonClick>();
            view.AddComponent<BoxCollider>();
            card.EffectPrefab = Prefab<Animation>(a => a.clip = new AnimationClip { length = 1 });
            if (card is DevilFishSkill) SceneSetup.Fill(card.EffectPrefab.AddComponent<DevilFish>());
            return view;
        }

        // NGUI buttons as the editor holds them: a collider, a background sprite and the button's animation.
        static GameObject Buttons(GameObject view)
        {
            foreach (var button in view.GetComponentsInChildren<melritec.unity.pirates.UIButtonClick>(true))
            {
                button.gameObject.AddComponent<BoxCollider>();
                button.gameObject.AddComponent<Animation>();
                new GameObject("Background", typeof(UISprite)).transform.SetParent(button.transform, false);
            }
            return view;
        }
    }
}
