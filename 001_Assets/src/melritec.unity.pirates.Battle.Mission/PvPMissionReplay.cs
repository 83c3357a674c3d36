/*
 * Replays a recorded PvP battle. CreateMission loads the timestamped server events into a queue,
 * and Execute plays them one at a time, starting a coroutine that waits for the gap between each
 * event and the next. The CreateBattle event runs the base mission creation, measures the replay
 * length, sets up enemy objectives and points the camera at the enemy placement area. Every other
 * event is passed to an inherited receive handler. The result screen is built from the opposite
 * side's viewpoint, with result, reason, sounds and side titles swapped, and it gains a Replay
 * button that reloads the replay scene.
 */
namespace melritec.unity.pirates.Battle.Mission
{
    using System.Collections;
    using System.Collections.Generic;
    using Battle.UI.Character.Params;
    using Battle.BattleObjects;
    using Battle.BattleObjects.Ships;
    using Battle.BattleObjects.Structures;
    using Battle.Inputs;
    using Battle.Maps;
    using Battle.Objectives;
    using Battle.UI;
    using Battle.UI.UIInfo;
    using playerData;
    using static playerData.ResponseReciver;
    using Sfs2X.Entities.Data;
    using UI.Character;
    using UI.Character.Params;
    using UI.Shop.OnMap.Data;
    using UnityEngine;
    using windows;
    using UI;
    using melritec.unity.pirates.UI;
    using melritec.unity.pirates.UI.Character;
    using melritec.unity.pirates.UI.Character.Params;

    public class PvPMissionReplay : MissionActions
    {
        #region Private variables

        /// <summary>
        /// Passed to the replay info panel as its observed-time value. Because it is static, every
        /// instance shares it.
        /// </summary>
        private static int m_OBSERVED_TIME = 30;

        /// <summary>
        /// Local positions for the result screen's Home button and the cloned Replay button. Both
        /// use a y of -640, so the two buttons sit on one row.
        /// </summary>
        private static Vector3 m_RESULT_SCREEN_HOME_BUTTON_POS = new Vector3(218.4f, -640, 0);
        private static Vector3 m_RESULT_SCTRRN_REW_BUTTON_POS = new Vector3(-225.1f, -640, 0);

        /// <summary>
        /// Sent when the Replay button asks for this battle again. Because it is static, it must
        /// hold the right id before that button is pressed.
        /// </summary>
        public static int REPLAY_ID;

        /// <summary>
        /// Events still to play, in log order. CreateMission fills the queue, and each Execute call
        /// schedules the next dequeue.
        /// </summary>
        private Queue<EventLog> m_Events = new Queue<EventLog>();

        /// <summary>
        /// Values are cast straight from each log's integer eventType, so member order fixes the
        /// numbers (CreateBattle is 0, FinishBattle is 10) and must not change.
        /// </summary>
        private enum EventTypes
        {
            CreateBattle,
            StartBattle,
            BeginBattle,
            EnterBattle,
            CancelBattle,
            Attack,
            Move,
            StartNextRound,
            TimeUp,
            UseSkill,
            FinishBattle
        }

        /// <summary>
        /// One recorded server message: its type, its payload as received, and its timestamp in
        /// milliseconds. Only the difference between two timestamps is used.
        /// </summary>
        private class EventLog
        {
            public EventTypes EventType;

            public ISFSObject EventData;

            public long EventDate;

            public EventLog(EventTypes eventType, ISFSObject eventData, long eventDate)
            {
                EventType = eventType;
                EventData = eventData;
                EventDate = eventDate;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Queues every entry of the logs array in order and starts playback with the first one.
        /// The logs must hold at least one entry, because Dequeue on an empty queue throws.
        /// </summary>
        public override void CreateMission(ISFSObject data)
        {
            ISFSArray logs = data.GetSFSArray("logs");
            foreach (SFSObject log in logs)
            {
                EventTypes eventType = (EventTypes)log.GetInt("eventType");
                ISFSObject eventData = log.GetSFSObject("eventData");
                long eventDate = log.GetLong("eventDate");
                m_Events.Enqueue(new EventLog(eventType, eventData, eventDate));
            }
            Execute(m_Events.Dequeue());
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Creates the battle through the base class and then flags it as a replay.
        /// </summary>
        protected override BattleMission CreateBattle(ISFSObject battleParams)
        {
            BattleMission battleMission = base.CreateBattle(battleParams);
            battleMission.IsReplay = true;
            return battleMission;
        }

        /// <summary>
        /// For other players, a ship's sail is brightened when its color equals the sail color of
        /// any of the local player's units, looked up by that unit's sail setting and ship type.
        /// For the local player, bombs are hidden while their root objects are switched on.
        /// </summary>
        protected override BattlePlayer CreatePlayer(SFSObject data)
        {
            BattlePlayer battlePlayer = base.CreatePlayer(data);
            if (!battlePlayer.ItsMe())
            {
                Dictionary<int, Ship> ships = battlePlayer.GetShips();
                foreach (Ship ship in ships.Values)
                {
                    foreach (UnitData unitData in GameSettings.Instance.Player.PlayerUnits.Values)
                    {
                        if (ShipCustomizer.GetSailColorByID(unitData.sailColor, unitData.shipType) == ship.GetSailColor())
                        {
                            Color color = ship.GetSailColor();
                            // Multiplying scales all four channels, so a red of 0.4 becomes 0.864.
                            // Alpha is scaled as well, which is why it is reset to 1.
                            color *= 2.16f;
                            color.a = 1;
                            ship.SetSailColor(color);
                        }
                    }
                }
            }
            else
            {
                foreach (BattleObject battleObject in battlePlayer.GetObjects().Values)
                {
                    if (battleObject.ObjectType == ObjectTypes.Bomb)
                    {
                        Bomb bomb = battleObject as Bomb;
                        bomb.SetVisible(false);
                        bomb.RootObj.SetActive(true);
                    }
                }
            }
            return battlePlayer;
        }

        /// <summary>
        /// Handles a recorded time-up. The info panel must be a UITimerInfoBuyTime, and the event's
        /// leftTime is applied through TimeBought with 0 as the second argument.
        /// </summary>
        protected override void TimeUp(ISFSObject data)
        {
            UITimerInfoBuyTime timeInfo = (UITimerInfoBuyTime)m_InfoUI;
            int timerValue = data.GetInt("leftTime");
            timeInfo.TimeBought(timerValue, 0);
        }

        /// <summary>
        /// Builds the replay's result screen from the side opposite to the recorded one. It applies
        /// any final object events, adds Home and Replay buttons, flips the result and reason, and
        /// fills in player and ship rows. Rewards are then added by the four-argument overload.
        /// </summary>
        protected override void FinishBattle(ISFSObject data, FinishResult result, FinishReason reason)
        {
            m_InfoUI.Close();
            m_MainUI.Hide();
            // Camera movement is blocked from here on. EnableCamera, which lifts the block, is
            // hooked only to the camera actions started at battle creation.
            CameraManager.BlockMoving = true;
            AudioManager.Instance.StopAll();
            switch (result)
            {
                case FinishResult.BattleWin:
                case FinishResult.Draw:
                    AudioManager.Instance.Play(AudioManager.Instance.LoseSound);
                    break;
                case FinishResult.BattleLose:
                    AudioManager.Instance.Play(AudioManager.Instance.WinSound);
                    break;
            }

            // Optional final per-object events. Each targetID must name an existing battle object,
            // whose DoAction receives the whole entry.
            if (data.ContainsKey("playersEventsData"))
            {
                ISFSArray playersEventsData = data.GetSFSArray("playersEventsData");
                foreach (SFSObject playerData in playersEventsData)
                {
                    int playerId = playerData.GetInt("id");
                    ISFSArray objectsEvents = playerData.GetSFSArray("objectsEvents");
                    foreach (SFSObject objectEvents in objectsEvents)
                    {
                        int objectId = objectEvents.GetInt("targetID");

                        BattleObject battleObject = Battle.GetBattleObject(objectId);
                        battleObject.DoAction(objectEvents);
                    }
                }
            }

            WindowsManager.Instance.DisableAllWindows();
            // The existing OK button becomes the Home button on the right. A copy of it becomes
            // the Replay button on the left.
            BaseWindow resultScreenWindow = BattleWindowsManager.Instance.ShowResultScreen();
            UIResultScreen resultScreen = resultScreenWindow.GetComponent<UIResultScreen>();
            resultScreen.OkButton.GetComponent<Animation>().enabled = false;
            resultScreen.OkButton.transform.localPosition = m_RESULT_SCREEN_HOME_BUTTON_POS;
            resultScreen.ButtonOkText.text = LocalizationManager.GetText("GoHomeBattleButtonTitle");

            // The copy is added under the OK button's parent so it shares the same layout. Its
            // click handler asks for this replay again.
            GameObject newButtonObj = NGUITools.AddChild(resultScreen.OkButton.transform.parent.gameObject, resultScreen.OkButton.gameObject);
            newButtonObj.transform.localPosition = m_RESULT_SCTRRN_REW_BUTTON_POS;
            UIButtonClick buttonClick = newButtonObj.GetComponent<UIButtonClick>();
            buttonClick.OnMouseUpClick += Rewind_Button_OnMouseUpClick;
            UILabel buttonTitle = newButtonObj.GetComponentInChildren<UILabel>();
            buttonTitle.text = LocalizationManager.GetText("Replay");

            // Swaps the world positions of the attack and defence titles, with temp holding the
            // first position.
            Vector3 temp = resultScreen.AttackShipsTitle.transform.position;
            resultScreen.AttackShipsTitle.transform.position = resultScreen.DefenceShipsTitle.transform.position;
            resultScreen.DefenceShipsTitle.transform.position = temp;

            // Maps the recorded reason to the other side's reason. ObjectivesComplete becomes
            // LoseAllUnits, while LoseAllUnits or ObjectiveLose becomes ObjectivesComplete, and
            // LeaveBattle becomes OtherPlayerLeaveBattle. TimeIsUp stays as it is, and any reason
            // not listed shows as Unknown.
            FinishReason reason2 = FinishReason.Unknown;
            switch (reason)
            {
                case FinishReason.LeaveBattle:
                    reason2 = FinishReason.OtherPlayerLeaveBattle;
                    break;
                case FinishReason.ObjectiveLose:
                case FinishReason.LoseAllUnits:
                    reason2 = FinishReason.ObjectivesComplete;
                    break;
                case FinishReason.ObjectivesComplete:
                    reason2 = FinishReason.LoseAllUnits;
                    break;
                case FinishReason.TimeIsUp:
                    reason2 = reason;
                    break;
            }
            // Flips the result: BattleWin shows as BattleLose, Draw stays Draw, and every other
            // result shows as BattleWin.
            resultScreen.SetResult(result == FinishResult.Draw ? FinishResult.Draw : (result == FinishResult.BattleWin ? FinishResult.BattleLose : FinishResult.BattleWin), reason2);

            // Each entry's id must match a player already in the battle, and each ship id must
            // match a ship of that player. Rows show the battle's current values; the entry's
            // experience is used only to animate gains.
            ISFSArray playersData = data.GetSFSArray("playersData");
            foreach (SFSObject playerData in playersData)
            {
                int playerId = playerData.GetInt("id");
                int experience = playerData.GetInt("experience");
                int level = playerData.GetInt("level");
                int skillPoints = playerData.GetInt("skillPoints");

                BattlePlayer player = Battle.GetPlayer(playerId);
                UICharacter uiPlayer = resultScreen.AddPlayer(player.ID, GetPlayerParams(player).GetName(player.HeroName),
                    player.Level, player.Experience, player.Trophy, this.m_MainUI.GetPlayerInfo(player.ID).Icon,
                    this.m_MainUI.GetPlayerInfo(player.ID).Texture.mainTexture);
                // Animates only on a gain. With 120 current and 150 recorded, the bar runs from
                // 120 to 150; an equal or lower value leaves it still.
                if (experience > player.Experience)
                {
                    uiPlayer.SetExpAnim(player.Experience, experience);
                }

                ISFSArray ships = playerData.GetSFSArray("ships");
                foreach (SFSObject shipData in ships)
                {
                    int id = shipData.GetInt("id");
                    int health = shipData.GetInt("health");
                    int currentHealth = shipData.GetInt("currentHealth");
                    int experience2 = shipData.GetInt("experience");
                    int level2 = shipData.GetInt("level");

                    Ship ship = player.GetShip(id);
                    // The gained-experience argument is a difference: 300 recorded against 250
                    // current gives 50. It can be zero or negative.
                    UIShipInfo shipInfo = resultScreen.AddShip(ship.ID, ship.ShipName, ship.ShipType,
                        ship.Level, ship.Experience, experience2 - ship.Experience, ship.Health, ship.CurrentHealth);

                    if (experience2 > ship.Experience)
                    {
                        shipInfo.SetExpValAnim(ship.Level, ship.Experience, experience2);
                    }
                }
            }

            // A virtual call that reaches the override below, unless a subclass overrides it, and
            // that override shows rewards before the base finish logic runs.
            FinishBattle(data, result, reason, resultScreen);
        }

        private void Rewind_Button_OnMouseUpClick(object sender)
        {
             // Asks for the same replay by REPLAY_ID. The response arrives in BattleReplayRecived.
             GameSettings.Instance.Player.RequestBattleReplay(BattleReplayRecived, REPLAY_ID);
        }

        void BattleReplayRecived(SFSObject data)
        {
            // Playback restarts through a fresh scene load rather than by resetting this object.
            // The data is placed in the static holder before the load.
            MissionCreateObjects.BattleData = data;
            Application.LoadLevel("Enemy_Island_replay");
        }

        /// <summary>
        /// Rewards are shown from the opposite side. A recorded win shows the win reward as
        /// negative amounts, along with the stars taken. A recorded loss or draw shows the lose
        /// reward's trophies. Any other result adds nothing here.
        /// </summary>
        protected override void FinishBattle(ISFSObject data, FinishResult result, FinishReason reason, UIResultScreen resultScreen)
        {
            switch (result)
            {
                case FinishResult.BattleWin:
                    ISFSObject winReward = data.GetSFSObject("winReward");
                    int gold = winReward.GetInt("gold");
                    int rum = winReward.GetInt("rum");
                    int trophy = winReward.GetInt("trophy");
                    // The amounts are negated, so a gold reward of 500 shows as -500. The first
                    // argument is false here and true for a loss or draw.
                    resultScreen.SetPVPReward(false, -gold, -rum, -trophy);

                    int stars = data.GetInt("takenStars");
                    resultScreen.ShowStars(stars);
                    break;
                case FinishResult.BattleLose:
                case FinishResult.Draw:
                    ISFSObject loseReward = data.GetSFSObject("loseReward");
                    int trophy2 = loseReward.GetInt("trophy");
                    resultScreen.SetPVPReward(true, 0, 0, trophy2);
                    break;
            }
            base.FinishBattle(data, result, reason, resultScreen);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Plays one event. CreateBattle does the setup work, and the other handled types go to
        /// their receive handler; types without a case, such as StartBattle or CancelBattle, do
        /// nothing. If events remain, the next one is then scheduled after the recorded gap, so
        /// playback runs as a chain of coroutines until the queue is empty.
        /// </summary>
        private void Execute(EventLog event_)
        {
            switch (event_.EventType)
            {
                case EventTypes.CreateBattle:
                    base.CreateMission(event_.EventData);
                    long eventDate = event_.EventDate;
                    long replayDuration = 0;
                    // Adds up the gaps between consecutive remaining events, which equals the last
                    // date minus this one. Dates of 1000, 4000 and 9400 give 3000 + 5400 = 8400
                    // ms, shown as 8 seconds after rounding.
                    foreach (EventLog log in m_Events)
                    {
                        replayDuration += (log.EventDate - eventDate);
                        eventDate = log.EventDate;
                    }
                    PvPReplayUI replayUI = m_MainUI.GetComponent<PvPReplayUI>();
                    replayUI.SetReplayDurationTime(Mathf.RoundToInt(replayDuration / 1000f));
                    int[] playerIDs = Battle.GetPlayerIDs();
                    // Objectives are created only for players other than the local one.
                    foreach (int id in playerIDs)
                    {
                        BattlePlayer player = Battle.GetPlayer(id);
                        if (!player.ItsMe())
                        {
                            CreateObjectives(player, Battle.Objectives);
                        }
                    }
                    // Finds the placement cell with the largest z, moves the camera to one unit
                    // less in z, then zooms. The list must not be empty, because its first cell
                    // seeds the search.
                    List<Point> enemyPlacementCells = MapManager.Instance.GetCellsListOfType(ObstacleType.UnitPlacement);
                    Vector3 position = MapManager.Instance.GetPositionByCellIndex(enemyPlacementCells[0]);
                    foreach (Point p in enemyPlacementCells)
                    {
                        Vector3 tmp = MapManager.Instance.GetPositionByCellIndex(p);
                        if (tmp.z > position.z)
                            position = tmp;
                    }
                    position.z--;
                    CameraManager.Instance.AddActionMove(position, 0.5f, 0);
                    CameraManager.Instance.AddActionZoom(20f, 1f, null);
                    // Camera controls are unlocked by EnableCamera once the queued camera actions'
                    // delay expires.
                    CameraManager.Instance.OnCamActionsExecuteDelayExpired += EnableCamera;
                    CameraManager.Instance.LaunchCameraActions();
                    // The placement cells are cleared to None only after their positions have been
                    // read for the camera.
                    foreach (Point p in enemyPlacementCells)
                    {
                        MapManager.Instance.SetCellObstacleType(p, ObstacleType.None);
                    }
                    // Input is put into the block-select state with no object selected.
                    InputManager.Instance.SetState(InputManager.Instance.BlockSelectState);
                    InputManager.Instance.SelectObject(null);
                    break;
                case EventTypes.EnterBattle:
                    EnterToBattleRecived(event_.EventData);
                    break;
                case EventTypes.BeginBattle:
                    long endBattleDate = event_.EventData.GetLong("endBattleDate");
                    // The event's endBattleDate is handed to the info panel when the battle
                    // begins.
                    m_InfoUI.HideUIInfo(endBattleDate);
                    break;
                case EventTypes.Move:
                    MoveRecived(event_.EventData);
                    break;
                case EventTypes.Attack:
                    AttackRecived(event_.EventData);
                    break;
                case EventTypes.StartNextRound:
                    StartNextRoundRecived(event_.EventData);
                    break;
                case EventTypes.TimeUp:
                    TimeUpRecived(event_.EventData);
                    break;
                case EventTypes.UseSkill:
                    UseSkillRecived(event_.EventData);
                    break;
                case EventTypes.FinishBattle:
                    FinishBattleRecived(event_.EventData);
                    break;
            }
            if (m_Events.Count > 0)
            {
                // The delay is the next event's date minus this one's, in seconds: a gap of 2500
                // ms becomes 2.5 s. The next event is only peeked here and is removed when the
                // wait ends.
                StartCoroutine(WaitAndDequeue((m_Events.Peek().EventDate - event_.EventDate) / 1000f));
            }
        }

        /// <summary>
        /// Waits the given seconds, then dequeues and plays the next event, which may schedule
        /// another wait.
        /// </summary>
        private IEnumerator WaitAndDequeue(float delay)
        {
            yield return new WaitForSeconds(delay);
            Execute(m_Events.Dequeue());
        }

        /// <summary>
        /// The local player gets player character params and every other player gets enemy params,
        /// both built from the avatar id.
        /// </summary>
        protected override IUICharacterParams GetPlayerParams(BattlePlayer player)
        {
            if (player.ItsMe())
            {
                return new UIPlayerCharacterParams(player.AvatarID);
            }
            else
            {
                return new UIEnemyCharacterParams(player.AvatarID);
            }
        }

        /// <summary>
        /// Builds the replay info panel from the win reward's gold, rum and trophy, the lose
        /// reward's trophy, the duration, the observed time and timeUpCount. The data must contain
        /// both winReward and loseReward.
        /// </summary>
        protected override BaseUIInfo ShowMissionInfo(ISFSObject data, string[] objectives, int duration)
        {
            GameObject uiInfoObj = NGUITools.AddChild(ParentRoot, MissionInfoPrefab);
            UIPvPReplayInfo missionInfo = uiInfoObj.GetComponent<UIPvPReplayInfo>();

            ISFSObject winReward = data.GetSFSObject("winReward");
            int gold = winReward.GetInt("gold");
            int rum = winReward.GetInt("rum");
            int trophy = winReward.GetInt("trophy");
            ISFSObject loseReward = data.GetSFSObject("loseReward");
            int trophy2 = loseReward.GetInt("trophy");

            int timeUpCount = data.GetInt("timeUpCount");
            missionInfo.ShowInfo(objectives, gold, rum, trophy, trophy2, duration, m_OBSERVED_TIME, timeUpCount);

            return missionInfo;
        }

        /// <summary>
        /// For each name, creates the matching objective for the given player, subscribes to its
        /// status changes and initializes it. Only the three names below are mapped, so the array
        /// must contain no other names.
        /// </summary>
        protected void CreateObjectives(BattlePlayer player, string[] objectives)
        {
            foreach (string objective in objectives)
            {
                BattleObjective battleObjective = null;

                switch (objective)
                {
                    case "KillAllUnits":
                        battleObjective = new KillAllUnitsObjective(player.PlayerBattle, player);
                        break;
                    case "SaveAllUnits":
                        battleObjective = new SaveAllUnitsObjective(player.PlayerBattle, player);
                        break;
                    case "DestroyBuilding":
                        battleObjective = new DestroyBuildingObjective(player.PlayerBattle, player);
                        break;
                }

                battleObjective.OnObjectiveStatusChanged += objective_OnObjectiveStatusChanged;
                battleObjective.Initalize();
            }
        }

        /// <summary>
        /// Turns an objective's status into a star update on the info panel, which must be a
        /// UIPvPInfo. CantComplete marks the star unobtainable, Succeeded obtains it and Failed
        /// loses it; other statuses change nothing.
        /// </summary>
        private void objective_OnObjectiveStatusChanged(MissionObjectiveTypes objectiveType, MissionObjectiveStatus status)
        {
            UIPvPInfo missionInfo = (UIPvPInfo)m_InfoUI;
            switch (status)
            {
                case MissionObjectiveStatus.CantComplete:
                    missionInfo.ObtainStar(UITimerAndStarsInfo.ObtainStarsTypes.Unobtain, objectiveType.ToString());
                    break;
                case MissionObjectiveStatus.Succeeded:
                    missionInfo.ObtainStar(UITimerAndStarsInfo.ObtainStarsTypes.ObtainStar, objectiveType.ToString());
                    break;
                case MissionObjectiveStatus.Failed:
                    missionInfo.ObtainStar(UITimerAndStarsInfo.ObtainStarsTypes.LostStar, objectiveType.ToString());
                    break;
            }
        }

        /// <summary>
        /// Runs when the camera actions' delay expires and lifts the move, rotation and zoom
        /// blocks.
        /// </summary>
        private void EnableCamera()
        {
            CameraManager.BlockMoving = false;
            CameraManager.BlockRotation = false;
            CameraManager.BlockZooming = false;
        }

        #endregion
    }
}
