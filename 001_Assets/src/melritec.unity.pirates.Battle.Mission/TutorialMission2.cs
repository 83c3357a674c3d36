/*
 * Runs a scripted battle tutorial on top of SingleMission. Ship placement is driven by events:
 * when the camera auto-zoom ends, a tutorial hand points from the first attack-unit slot to the
 * first placement cell. Each of two placements arrives through AttackUnitPlacer.OnUnitPlace, and
 * the analytics step is sent after the second. In the local player's rounds, a one-time fauna tip
 * or time tip is shown. A mouse click or the timer closes the tip, and ship-control instructions
 * follow. Finishing the battle points an arrow at the result screen's OK button and tracks the
 * final tutorial step.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.windows.informationWindows;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Mission
{
    using System.Collections.Generic;
    using windows;
    using UI;
    using Inputs;
    using BattleObjects;


    public class TutorialMission2 : SingleMission                 //Battle tutorial class
    {
        /// <summary>
        /// Looked up in CreateMission; placement handlers are added to and removed from its
        /// OnUnitPlace event.
        /// </summary>
        private AttackUnitPlacer m_AttackShipPlacerObj=null;
        /// <summary>
        /// Created once as a component on first use and shared by both tips; each tip
        /// re-initialises it.
        /// </summary>
        private Timer m_Timer;
        /// <summary>
        /// Each flag is set when its tip is shown, so each tip appears at most once per mission.
        /// </summary>
        private bool m_ShowFaunaTip;
        private bool m_ShowTimeTip;
        /// <summary>
        /// Kept so that HideTimeToolTip and HideFaunaTip, which run later from a click or the
        /// timer, can pass the player to InstructShipControl.
        /// </summary>
        private BattlePlayer m_Player;

        /// <summary>
        /// Holds the placed ships so their colliders can be re-enabled together after the second
        /// placement.
        /// </summary>
        private List<Ship> m_PlacedUnits = new List<Ship>();
        /// <summary>
        /// Duration handed to Timer.Init for both tips.
        /// </summary>
        private float m_TipShowTime = 10;

        private TutorialInstructions m_Instructions = new TutorialInstructions();

        public TutorialMission2() { }

        /// <summary>
        /// Raised from Update on a left mouse press. The tips subscribe to it so that any click
        /// closes them.
        /// </summary>
        private delegate void ClickHandler(Vector3 pos);
        private event ClickHandler OnClick;

        private void Update()
        {
            // Button 0 is the primary (left) mouse button, and Input.mousePosition is in screen
            // pixels.
            if (Input.GetMouseButtonDown(0))
                if(OnClick != null)
                    OnClick(Input.mousePosition);
        }

        public override void CreateMission(Sfs2X.Entities.Data.ISFSObject data)
        {
            base.CreateMission(data);
            CameraManager.Instance.enabled = true;
            // Disabling the collider stops the return-to-island button from receiving clicks
            // during the tutorial.
            m_AutoControlUI.ButtonToIsland.GetComponent<Collider>().enabled=false;

            // Assumes an AttackUnitPlacer exists in the scene, because the result is used without
            // a check.
            m_AttackShipPlacerObj = (AttackUnitPlacer)FindObjectOfType(typeof(AttackUnitPlacer));
            m_AttackShipPlacerObj.OnUnitPlace += HideFirtPlaceAttackShip;
            // One-shot subscription: the handler removes itself, so the placement hint starts only
            // after the first auto-zoom.
            CameraManager.Instance.OnEndCameraAutoZoom += Instance_OnEndCameraAutoZoom;
            WindowsManager.Instance.EnableEscButton = false;
        }

        protected override UI.UIInfo.BaseUIInfo ShowMissionInfo(Sfs2X.Entities.Data.ISFSObject data, string[] objectives, int duration)
        {
            GameObject info = NGUITools.AddChild(ParentRoot, MissionInfoPrefab);

            UI.UIInfo.UITutorial2Info uiInfo = info.GetComponent<UI.UIInfo.UITutorial2Info>();

            // Expects a "winReward" object holding an int "gold", which is shown as the reward
            // with the objectives and duration.
            Sfs2X.Entities.Data.ISFSObject reward = data.GetSFSObject("winReward");
            int gold = reward.GetInt("gold");

            uiInfo.ShowInfo(objectives, gold, duration);

            return uiInfo;
        }

        private void Instance_OnEndCameraAutoZoom()
        {
            CameraManager.Instance.OnEndCameraAutoZoom -= Instance_OnEndCameraAutoZoom;
            // The camera stays locked while the placement hand is shown and is re-enabled in
            // EnterToBattle.
            CameraManager.Instance.enabled = false;
            InstructctPlaceShip();
        }

        private void InstructctPlaceShip()
        {
            MainUIAttackSelection main = m_MainUI.GetComponent<MainUIAttackSelection>();
            List<Point> pointToPlace = MapManager.Instance.GetCellsListOfType(ObstacleType.UnitPlacement);
            Camera camera = m_MainUI.transform.parent.GetComponent<Camera>();
            // The hand runs from the first selection cell, in UI-camera space, to the world
            // position of the first UnitPlacement cell, in main-camera space.
            TutorialUtils.Instance.ShowTutorialHand(main.AttackUnitSelection.CellsList[0].transform.position, MapManager.Instance.GetPositionByCellIndex(pointToPlace[0]), Camera.main, camera);
        }
        
        void HideFirtPlaceAttackShip(Ship unit)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("HideFirtPlaceAttackShip");
            }
            // The first ship's collider stays off until the second ship is placed.
            unit.gameObject.GetComponent<Collider>().enabled = false;

            // Swapping handlers routes the first placement here and the second to
            // HideSecondPlaceAttackShip.
            m_AttackShipPlacerObj.OnUnitPlace -= HideFirtPlaceAttackShip;
            m_PlacedUnits.Add(unit);
            TutorialUtils.Instance.HideTutorialHand();

            ShowSecondPlaceAttackShip();
        }

        void ShowSecondPlaceAttackShip()
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("ShowSecondPlaceAttackShip");
            }

            m_AttackShipPlacerObj.OnUnitPlace += HideSecondPlaceAttackShip;
            InstructctPlaceShip();
        }

        void HideSecondPlaceAttackShip(Ship unit)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("HideSecondPlaceAttackShip");
            }
            m_AttackShipPlacerObj.OnUnitPlace -= HideSecondPlaceAttackShip;
            m_PlacedUnits.Add(unit);

            // Re-enables both placed ships' colliders, including the one disabled after the first
            // placement.
            foreach (Ship ship in m_PlacedUnits)
            {
                ship.gameObject.GetComponent<Collider>().enabled = true;
            }


            m_PlacedUnits = null;
            TutorialUtils.Instance.HideTutorialHand();
            // The first time through, this is recorded as tutorial Step6 and marked as called. On
            // a replay it is tracked as a restart event named after the step.
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialArrangeShip2))
            {
                analytics.Analytics.TrackTutorialStepAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialArrangeShip2), analytics.Analytics.TutorialSteps.Step6);
                AnalyticsEvents.OneTimeEventCall(AnalyticsEvents.AnalyticsEventTypes.TutorialArrangeShip2);

            }
            else
            {
                analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents), AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialArrangeShip2));
            }
            
            // Runs after either branch, so the tracked event is dispatched in both cases.
            analytics.Analytics.Dispatch();
        }

        protected override void EnterToBattle(Sfs2X.Entities.Data.ISFSObject data, BattlePlayer player)
        {
            base.EnterToBattle(data, player);
            CameraManager.Instance.enabled = true;
            m_AutoControlUI.ShowAutoControlButton = false;
        }

        protected override void StartNextRound(Sfs2X.Entities.Data.ISFSObject data, BattlePlayer player)
        {
            base.StartNextRound(data, player);

            // Tips and instructions run only in the local player's rounds.
            if (player.ItsMe())
            {
                // If spawn data exists but holds no whale or squid, this round shows nothing and
                // the time tip waits for a later round. Example: round one spawns a whale and
                // shows the fauna tip, round two shows the time tip, and round three goes straight
                // to InstructShipControl.
                if (!m_ShowFaunaTip && data.ContainsKey("spawnData"))
                {
                    Sfs2X.Entities.Data.ISFSArray ships = data.GetSFSArray("spawnData");

                    foreach (Sfs2X.Entities.Data.SFSObject ship in ships)
                    {
                        int id = ship.GetInt("id");
                        SpawnTypes type = (SpawnTypes)ship.GetInt("type");
                        Point coordinate = new Point(ship.GetInt("pointX"), ship.GetInt("pointY"));

                        if (type == SpawnTypes.Whale || type == SpawnTypes.Squid)
                        {
                            // Centres the camera on the first whale or squid cell. The break
                            // limits this to one tip per round.
                            CameraManager.Instance.MoveCameraToPosition(MapManager.Instance.GetPositionByCellIndex(coordinate));
                            ShowFaunaTip();
                            m_Player = player;
                            m_ShowFaunaTip = true;
                            break;
                        }
                    }
                }
                else if (!m_ShowTimeTip)
                {
                    m_Player = player;
                    m_ShowTimeTip = true;
                    ShowTimeToolTip();
                }
                else
                {
                    m_Instructions.InstructShipControl(player);
                }
            }
        }

        private void ShowTimeToolTip()
        {
            TutorialUtils.Instance.ShowTutorialGirl("TipTimeInBattle", RelativeDirections.Left);
            // The timer may already exist from the fauna tip; it is reused rather than added
            // twice.
            if (m_Timer == null)
            {
                m_Timer = gameObject.AddComponent<Timer>();
            }
            m_Timer.Init(m_TipShowTime);
            m_Timer.OnTotalTimeElapsed += ShowTimeToolTipOnTotalTimeElapsed;
            m_Timer.StartCountdown();
            // The tip closes on whichever comes first, a click or the timer running out.
            OnClick += ClickOnTimeToolTip;
        }

        private void ClickOnTimeToolTip(Vector3 pos)
        {
            HideTimeToolTip();
        }

        private void ShowTimeToolTipOnTotalTimeElapsed(Timer sender)
        {
            HideTimeToolTip();
        }

        private void HideTimeToolTip()
        {
            m_Timer.StopCountdown();
            // ResetEvents clears the elapsed handler and OnClick loses the click handler, so the
            // other path cannot close the tip a second time.
            m_Timer.ResetEvents();
            OnClick -= ClickOnTimeToolTip;
            TutorialUtils.Instance.HideTutorialGirl();
            // Closing the tip leads straight into ship-control instructions for the stored player.
            m_Instructions.InstructShipControl(m_Player);
        }
        
        private void ShowFaunaTip()
        {
            // Same pattern as the time tip, with the helper shown on the right instead of the
            // left.
            TutorialUtils.Instance.ShowTutorialGirl("FaunaTip", RelativeDirections.Right);

            if (m_Timer == null)
            {
                m_Timer = gameObject.AddComponent<Timer>();
            }
            m_Timer.Init(m_TipShowTime);
            m_Timer.OnTotalTimeElapsed += OnFaunaTimerTotalTimeElapsed;
            m_Timer.StartCountdown();
            OnClick += ClickToAnythingFauna;
        }

        private void ClickToAnythingFauna(Vector3 pos)
        {
            HideFaunaTip();
        }

        private void OnFaunaTimerTotalTimeElapsed(Timer timer)
        {
            HideFaunaTip();
        }

        private void HideFaunaTip()
        {
            m_Timer.StopCountdown();
            m_Timer.ResetEvents();
            OnClick -= ClickToAnythingFauna;
            TutorialUtils.Instance.HideTutorialGirl();
            m_Instructions.InstructShipControl(m_Player);
        }

        protected override void FinishBattle(Sfs2X.Entities.Data.ISFSObject data)
        {
            base.FinishBattle(data);
            UIResultScreen resultScreen = FindObjectOfType<UIResultScreen>();
            // The arrow is shown only if a result screen exists after base.FinishBattle.
            if (resultScreen != null)
            {
                TutorialUtils.Instance.ShowGUITutorialArrow(resultScreen.OkButton.gameObject, RelativeDirections.Top);
            }

            // Same once-only analytics pattern as ship placement, recorded as Step7 or as a
            // restart event.
            if (!AnalyticsEvents.EventCalled(AnalyticsEvents.AnalyticsEventTypes.TutorialFinishSingleBattle))
            {
                analytics.Analytics.TrackTutorialStepAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialFinishSingleBattle), analytics.Analytics.TutorialSteps.Step7);
                AnalyticsEvents.OneTimeEventCall(AnalyticsEvents.AnalyticsEventTypes.TutorialFinishSingleBattle);

            }
            else
            {
                analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialRestartEvents), AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.TutorialFinishSingleBattle));
            }

            analytics.Analytics.Dispatch();
        }
    }
}
