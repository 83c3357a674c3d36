/*
 * Runs a scripted tutorial battle on top of the auto-control mission. CreateMission places the
 * player's ships on fixed cells and locks most of the UI. On the player's first round a welcome
 * tip appears, then the player is asked to press the auto-control button. When the battle
 * finishes, the enemy's skills are fired at the player's ships. Only after every skill animation
 * and the victory tip have ended does the base finish run, and the units other than ShipWhite are
 * removed from player data. Both tips share the one Timer and the OnMouseClick event, and each tip
 * closes on timeout or on the first click.
 */
using melritec.unity.analytics;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.UI.Character.Params;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.UIInfo;

namespace melritec.unity.pirates.Battle.Mission
{
    public class TutorialMission : MissionAutoControl
    {
        /// <summary>
        /// Number of skill animations still running. FinishBattle raises it and each animation end
        /// lowers it.
        /// </summary>
        int m_SkillUsedCount = 0;
        /// <summary>
        /// Finish data kept from FinishBattle until HideResultText passes it to the base class.
        /// </summary>
        ISFSObject m_FinishData = null;
        /// <summary>
        /// Added to the game object on first use, then reused for both tips.
        /// </summary>
        Timer m_Timer;
        /// <summary>
        /// Duration passed to Timer.Init for each tip.
        /// </summary>
        float m_TipShowTime = 10.0f;

        private delegate void ClickHandler(Vector3 pos);
        private event ClickHandler OnMouseClick;

        public TutorialMission()
        {
            
        }

        /// <summary>
        /// Unity calls this each frame. A press of mouse button 0 raises OnMouseClick with the
        /// screen position, which lets the tips close early.
        /// </summary>
        private void Update()
        {
            if(Input.GetMouseButtonDown(0))
            {
                if(OnMouseClick != null)
                {
                    OnMouseClick(Input.mousePosition);
                }
            }
        }

        public override void CreateMission(ISFSObject data)
        {
            MapManager.Instance.InitGridObjs();
            base.CreateMission(data);

            // Start cells are handed out in the order PlayerUnits.Values yields the units, one
            // cell per unit. The player can therefore have at most three units; a fourth would
            // index past the array.
            Point[] meStartPos = new Point[] { new Point(6, 9), new Point(5, 9), new Point(4, 10) };
            Dictionary<int, Point> shipsStartPositions = new Dictionary<int, Point>();
            int counter = 0;
            BattlePlayer mePlayer = Battle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID);
            foreach (UnitData unitData in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                Point startMapPosition = meStartPos[counter++];
                shipsStartPositions.Add(unitData.id, startMapPosition);
                GameObject ship = PrefabsLibrary.Instance.GetShipPrefab(unitData.shipType);
                GameObject sprite = GameObject.Instantiate(ship, MapManager.Instance.GetPositionByCellIndex(startMapPosition), Quaternion.identity) as GameObject;
                // Every ship takes its speed from the sail upgrade. Heal ships also get heal
                // power. The others get damage from the gunpowder upgrade and shoot radius from
                // the cannons upgrade.
                int speed = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.Sail, unitData.sailUpgradeLvl).Value;
                if (Shipyard.IsHealShip(unitData.shipType))
                {
                    int healPower = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.HealPower, unitData.healPowerUpgradeLvl).Value;
                    Support shipBattle = sprite.GetComponent<Support>();
                    shipBattle.Init(unitData.id, startMapPosition, unitData.level, unitData.health, unitData.currentHealth, 0, true, unitData.unitName, unitData.shipType,
                        unitData.experience, unitData.bodyUpgradeLvl, unitData.sailUpgradeLvl, speed, unitData.healPowerUpgradeLvl, healPower,
                    unitData.sailColor, unitData.sailDecal, unitData.sailDecalColor);
                    mePlayer.AddShip(shipBattle);
                    shipBattle.InitHealthBarController();
                    shipBattle.GetAnimationManager().Idle();
                    BattleMapManager.BattleInstance.AddObject(shipBattle, startMapPosition);
                }
                else
                {
                    int damage = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.GunPowder, unitData.powderUpgradeLvl).Value;
                    int shootRadius = ShipUpgrater.GetUpgrade(unitData.shipType, UpgradeTypes.Cannons, unitData.cannonsUpgradeLvl).Value;
                    ShootShip shipBattle = sprite.GetComponent<ShootShip>();
                    shipBattle.Init(unitData.id, ObjectTypes.Ship, startMapPosition, unitData.level, unitData.health, unitData.currentHealth, 0, true, unitData.unitName, unitData.shipType,
                        unitData.experience, unitData.bodyUpgradeLvl, unitData.sailUpgradeLvl, speed, unitData.cannonsUpgradeLvl, unitData.powderUpgradeLvl, damage, shootRadius,
                        unitData.sailColor, unitData.sailDecal, unitData.sailDecalColor);
                    mePlayer.AddShip(shipBattle);
                    shipBattle.InitHealthBarController();
                    shipBattle.GetAnimationManager().Idle();
                    BattleMapManager.BattleInstance.AddObject(shipBattle, startMapPosition);
                }
            }            
            // The auto-control button stays off until ShowAutoControl enables it. The island
            // button, the Esc button and camera input stay locked for the tutorial.
            m_AutoControlUI.EnableAutoControlButton = false;
            m_AutoControlUI.ButtonToIsland.GetComponent<Collider>().enabled = false;
            // Sends the chosen start cell for each unit id.
            GameSettings.Instance.Player.RequestEnterToBattle(shipsStartPositions);
            WindowsManager.Instance.EnableEscButton = false;
            CameraManager.DisableInput(true);
            // On the first run the tutorial start step is recorded and marked as called. Later
            // runs record a restart event that names the same step. The auto-battle and finish
            // steps follow the same pattern.
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialStartIslandAttack))
            {
                Analytics.TrackTutorialStepAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialStartIslandAttack), Analytics.TutorialSteps.Start);
                AnalyticsEvents.OneTimeEventCall(AnalyticsEvents.AnalyticsEventTypes.TutorialStartIslandAttack);
            }
            else
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents), AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialStartIslandAttack));
            }
            Analytics.Dispatch();  
        }
        /// <summary>
        /// The local player's first round starts the tutorial tips. Every other player gets an AI
        /// controller.
        /// </summary>
        protected override BattlePlayer CreatePlayer(SFSObject data)
        {
            BattlePlayer created = base.CreatePlayer(data);
            if (created.ItsMe())
            {
                created.OnStartNextRound += StartFirstRound;                
            }
            else
            {
                AddAutoControl(created, new AIManager());
            }
            return created;
        }
        private void StartFirstRound(BattlePlayer player)
        {
            // Unsubscribing here means the welcome tip shows only on the first round.
            player.OnStartNextRound -= StartFirstRound;
            ShowWelcomeText();
        }
        

        /// <summary>
        /// The tip closes on whichever comes first, the timer running out or a mouse click. Both
        /// paths go through HideWelcomeText.
        /// </summary>
        private void ShowWelcomeText()
        {
            TutorialUtils.Instance.ShowTutorialGirl("Tutorial_1IslandAttack", RelativeDirections.Left);
            if (m_Timer == null)
            {
                m_Timer = gameObject.AddComponent<Timer>();
            }
            m_Timer.OnTotalTimeElapsed += ShowWelcomeText_OnTotalTimeElapsed;
            m_Timer.Init(m_TipShowTime);
            m_Timer.StartCountdown();
            OnMouseClick += HideTutorialGirl_OnMouseClick;
        }
        private void ShowWelcomeText_OnTotalTimeElapsed(Timer sender)
        {
            HideWelcomeText();
        }
        private void HideTutorialGirl_OnMouseClick(Vector3 pos)
        {
            HideWelcomeText();
        }
        /// <summary>
        /// Removes the click handler and stops and resets the timer, so the other closing path
        /// cannot run a second time. It then moves on to the auto-control prompt.
        /// </summary>
        private void HideWelcomeText()
        {
            OnMouseClick -= HideTutorialGirl_OnMouseClick;
            m_Timer.StopCountdown();
            m_Timer.ResetEvents();
            TutorialUtils.Instance.HideTutorialGirl();

            ShowAutoControl();
        }
        /// <summary>
        /// Points an arrow at the auto-control icon and enables the button that CreateMission
        /// disabled. HideAutoControl removes the click handler again.
        /// </summary>
        private void ShowAutoControl()
        {
            TutorialUtils.Instance.ShowTutorialGirl("TutorialAutoBattle", RelativeDirections.Left);
            TutorialUtils.Instance.ShowGUITutorialArrow(m_AutoControlUI.ButtonAutoControlIcon.gameObject, RelativeDirections.Top);
            m_AutoControlUI.ButtonAutoControl.OnMouseUpClick += ButtonAutoControl_OnMouseUpClick;
            m_AutoControlUI.EnableAutoControlButton = true;
        }

        /// <summary>
        /// A press ends the prompt before the auto-battle step is recorded, so later presses no
        /// longer reach this handler.
        /// </summary>
        void ButtonAutoControl_OnMouseUpClick(object sender)
        {
            HideAutoControl();
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialAutoBattleOn))
            {
                Analytics.TrackTutorialStepAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialAutoBattleOn), Analytics.TutorialSteps.Step1);
                AnalyticsEvents.OneTimeEventCall(AnalyticsEvents.AnalyticsEventTypes.TutorialAutoBattleOn);
            }
            else
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents), AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialAutoBattleOn));
            }
            Analytics.Dispatch();  
        }

        private void HideAutoControl()
        {
            m_AutoControlUI.ButtonAutoControl.OnMouseUpClick -= ButtonAutoControl_OnMouseUpClick;
            m_AutoControlUI.EnableAutoControlButton = false;
            TutorialUtils.Instance.HideTutorialGirl();
            TutorialUtils.Instance.HideTutorialMovingObject();
        }
        /// <summary>
        /// Builds the tutorial info panel under ParentRoot from MissionInfoPrefab. It shows the
        /// objectives and the gold from the win reward in data.
        /// </summary>
        protected override BaseUIInfo ShowMissionInfo(ISFSObject data, string[] objectives, int duration)
        {
            GameObject uiMissionInfoObject = NGUITools.AddChild(ParentRoot, MissionInfoPrefab);
            UITutorialInfo uiMissionInfo = uiMissionInfoObject.GetComponent<UITutorialInfo>();

            ISFSObject winReward = data.GetSFSObject("winReward");
            int goldReward = winReward.GetInt("gold");
            ((BaseUIInfo)uiMissionInfo).ShowInfo(objectives, goldReward);
            return uiMissionInfo;
        }

        /// <summary>
        /// The local player gets avatar-based params; any other player gets single-character
        /// params.
        /// </summary>
        protected override IUICharacterParams GetPlayerParams(BattlePlayer player)
        {
            if (player.ItsMe())
            {
                return new UIPlayerCharacterParams(player.AvatarID);
            }
            return new melritec.unity.pirates.Battle.UI.Character.Params.UISingleCharacterParams();
        }
        /// <summary>
        /// Puts every enemy skill on a stack. It fires one skill at each of the player's ships
        /// other than ShipWhite until the stack runs out, with 1000 damage in the skill data.
        /// base.FinishBattle is not called here. It runs in HideResultText once all skill
        /// animations and the victory tip have ended.
        /// </summary>
        protected override void FinishBattle(ISFSObject data)
        {
            Stack<BattleObjects.ActiveSkills.ActiveSkill> enemySkillsStack = new Stack<BattleObjects.ActiveSkills.ActiveSkill>();
            BattlePlayer mePlayer = Battle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID);
            int[] playersIds = Battle.GetPlayerIDs();
            foreach (int pId in playersIds)
            {
                BattlePlayer player = Battle.GetPlayer(pId);
                if (player.ItsEnemy(mePlayer))
                {
                    Dictionary<BattleObjects.SkillTypes, BattleObjects.ActiveSkills.ActiveSkill>.ValueCollection enemySkills = player.GetSkills();
                    foreach (BattleObjects.ActiveSkills.ActiveSkill skill in enemySkills)
                    {
                        enemySkillsStack.Push(skill);
                    }
                }
            }

            Vector3 cameraPosition = Vector3.zero;
            Dictionary<int, Ship> ptShips = mePlayer.GetShips();
            foreach (Ship ship in ptShips.Values)
            {
                if (ship.ShipType != ShipTypes.ShipWhite && enemySkillsStack.Count > 0)
                {
                    ISFSObject skillData = SFSObject.NewInstance();
                    ISFSObject dmgData = SFSObject.NewInstance();
                    dmgData.PutInt("damage", 1000);
                    skillData.PutSFSObject("damageData", dmgData);
                    BattleObjects.ActiveSkills.ActiveSkill skillToUse = enemySkillsStack.Pop();
                    skillToUse.OnSkillAnimationEnd += skillToUse_OnSkillAnimationEnd;
                    m_SkillUsedCount++;
                    skillToUse.Use(ship, skillData);
                    // Each ship that is hit adds half its position. Two ships give their midpoint:
                    // ships at (2,0,0) and (4,0,0) give (3,0,0). With one ship the camera goes to
                    // half of that ship's position.
                    cameraPosition += ship.transform.position * 0.5f;
                }
            }
            
            CameraManager.Instance.MoveCameraToPosition(cameraPosition);
            m_FinishData = data;
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialFinishIslandAttack))
            {
                Analytics.TrackTutorialStepAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialFinishIslandAttack), Analytics.TutorialSteps.Step2);
                AnalyticsEvents.OneTimeEventCall(AnalyticsEvents.AnalyticsEventTypes.TutorialFinishIslandAttack);
            }
            else
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents), AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialFinishIslandAttack));
            }
            Analytics.Dispatch();             
        }

        /// <summary>
        /// On a win the gold reward is added, capped at MaxGold. Example: 900 gold plus 200 with a
        /// cap of 1000 gives 1000, but the result screen and analytics still report 200. A loss or
        /// a draw shows no reward. After the base call, the OK button's animation is switched off
        /// and the tutorial points at the button.
        /// </summary>
        protected override void FinishBattle(ISFSObject data, MissionActions.FinishResult result, MissionActions.FinishReason reason, UIResultScreen resultScreen)
        {
            switch (result)
            {
                case MissionActions.FinishResult.BattleWin:
                    ISFSObject winReward = data.GetSFSObject("winReward");
                    int goldReward = winReward.GetInt("gold");
                    GameSettings.Instance.Player.PlayerResources.Gold = Mathf.Min(
                        GameSettings.Instance.Player.PlayerResources.Gold + goldReward,
                        GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);
                    resultScreen.SetSingleReward(true, goldReward);
                    Analytics.TrackCurrencyAccrualAnalytics(goldReward, "gold", Analytics.AccuralTypes.Earned);
                    break;
                case MissionActions.FinishResult.BattleLose:
                case MissionActions.FinishResult.Draw:
                    resultScreen.SetSingleReward(false, 0);
                    break;
            }
            base.FinishBattle(data, result, reason, resultScreen);
            resultScreen.OkButton.gameObject.GetComponent<Animation>().enabled = false;
            TutorialScreen.Instance.StartTutorial(resultScreen.OkButton.gameObject, RelativeDirections.Top);
        }

        /// <summary>
        /// The decrement happens before the check. With two skills fired, the first animation end
        /// leaves 1 and the second leaves 0, which shows the victory tip once.
        /// </summary>
        void skillToUse_OnSkillAnimationEnd(BattleObjects.ActiveSkills.ActiveSkill skill)
        {
            if(--m_SkillUsedCount <= 0)
            {
                ShowResultText();
            }
        }
        /// <summary>
        /// Uses the same timeout-or-click pattern as the welcome tip and reuses the same timer.
        /// </summary>
        private void ShowResultText()
        {
            TutorialUtils.Instance.ShowTutorialGirl("Tutorial_1IslandVictory", RelativeDirections.Left);
            if (m_Timer == null)
            {
                m_Timer = gameObject.AddComponent<Timer>();
            }
            m_Timer.OnTotalTimeElapsed += ShowResultText_OnTotalTimeElapsed;
            m_Timer.Init(m_TipShowTime);
            m_Timer.StartCountdown();
            OnMouseClick += ShowResultText_OnMouseClick;
        }
        private void ShowResultText_OnTotalTimeElapsed(Timer sender)
        {
            HideResultText();
        }
        private void ShowResultText_OnMouseClick(Vector3 pos)
        {
            HideResultText();
        }
        /// <summary>
        /// Closes the tip, then runs the deferred base finish with the saved data.
        /// </summary>
        private void HideResultText()
        {
            OnMouseClick -= ShowResultText_OnMouseClick;
            m_Timer.StopCountdown();
            m_Timer.ResetEvents();
            TutorialUtils.Instance.HideTutorialGirl();
            base.FinishBattle(m_FinishData);
            //удалить из базы убитые корабли
            List<int> deshipUnitsIds = new List<int>();
            // Ids are gathered first and removed in a second loop, so no unit is removed while
            // PlayerUnits.Values is being enumerated. ShipWhite units are kept.
            foreach (UnitData unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (unit.shipType != ShipTypes.ShipWhite)
                {
                    deshipUnitsIds.Add(unit.id);
                }
            }
            for (int i = 0; i < deshipUnitsIds.Count; i++)
            {
                GameSettings.Instance.Player.RemoveUnit(deshipUnitsIds[i]);
            }
        }
    }
}
