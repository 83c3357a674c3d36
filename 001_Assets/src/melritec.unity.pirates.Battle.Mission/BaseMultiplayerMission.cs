/*
 * Multiplayer layer over BaseMission that ties the battle flow to a UI info object holding the
 * turn, placement and reconnection timers and the objective progress. On creation it marks the
 * spawn cells, frames them with the camera and routes server battle messages to its handler. The
 * turn timer starts each round, pauses when a move, attack or skill begins and resumes when that
 * action ends. Objectives are created once the battle is under way. Disconnect and return messages
 * toggle the affected player's indicator and the reconnection timer.
 */
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.Objectives;
using melritec.unity.pirates.Battle.UI.Character.Params;
using melritec.unity.pirates.Battle.UI.UIInfo;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.UI.Character.Params;
using melritec.unity.pirates.ui.shipManager;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Mission
{
    public abstract class BaseMultiplayerMission : BaseMission
    {
        /// <summary>
        /// Private internal enum, specific with multiplayer MissionManager
        /// </summary>
        private enum BattleMessageTypes { USER_DISCONNECTED, USER_RETURN_TO_GAME };

        /// <summary>
        /// Counts EnterToBattle notifications received by this mission.
        /// </summary>
        private int m_EnterToBattlePlayers;
        /// <summary>
        /// Must be set through SetMultiplayerUIInfo before CreateMission, because CreateMission and
        /// every timer override dereference it.
        /// </summary>
        private BaseUIMultiplayerInfo m_MultiplayerInfo;

        protected BaseMultiplayerMission()
            : base()
        { }

        protected void SetMultiplayerUIInfo(BaseUIMultiplayerInfo info)
        {
            m_MultiplayerInfo = info;
        }

        public override void CreateMission(ISFSObject data)
        {
            // The hex cell layout is set before grid objects are created and before spawn cells
            // are turned into world positions.
            HexagonCell.Init(HexagonOrientation.Flat, 1.44f);

            MapManager.Instance.InitGridObjs();

            if (data.ContainsKey("playerSpawnPoints"))
            {
                Vector3 averageSpawnPoint = Vector3.zero;
                ISFSArray playerPoints = data.GetSFSArray("playerSpawnPoints");
                // Each spawn cell is reserved for unit placement and its world position added to a
                // sum; for example, cells at (0,0,0) and (10,0,4) average to (5,0,2), where the
                // camera moves before the zoom action.
                foreach (SFSObject point in playerPoints)
                {
                    Point spawnPoint = new Point(point.GetInt("pointX"), point.GetInt("pointY"));
                    MapManager.Instance.SetCellObstacleType(spawnPoint, ObstacleType.UnitPlacement);
                    averageSpawnPoint += MapManager.Instance.GetPositionByCellIndex(spawnPoint);
                }

                //navigate camera to the map center
                CameraManager.Instance.AddActionMove(averageSpawnPoint / playerPoints.Count, 0.5f, 0.0f);
                CameraManager.Instance.AddActionZoom(20.0f, 1.0f, null);

                //here we wait for ending camera actions
                CameraManager.Instance.OnCamActionsExecuteDelayExpired += new Action(EnableCamera);
                CameraManager.Instance.LaunchCameraActions();
            }

            base.CreateMission(data);

            // From here on, the server's battle messages go to BattleMessageHandler.
            GameSettings.Instance.Player.SetBattleMessageHandler(new DataRecivedHandler(BattleMessageHandler));

            // A round of 0 or less means units are still being placed, so only the placement timer
            // starts; with a round already under way, the local player's objectives are created at
            // once.
            if (Battle.Round <= 0)
            {
                //start placement timer for all players
                m_MultiplayerInfo.StartPlaceUnitTimer();
            }
            else
            {
                //все игоки в сборе - можно создавать цели
                CreateObjectives(Battle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID), Battle.Objectives);
            }
        }

        private void EnableCamera()
        {
            CameraManager.BlockMoving = false;
            CameraManager.BlockRotation = false;
            CameraManager.BlockZooming = false;
            UIAttackUnitSelection.AttackSelectionInstance.EnableInput = true;
        }

        /// <summary>
        /// The turn timer starts before the base round logic and is told whether the turn belongs
        /// to the local player.
        /// </summary>
        protected override void StartNextRound(ISFSObject data, BattlePlayer player)
        {
            //starting player's timer
            m_MultiplayerInfo.StartTurnTimer(player.ItsMe());

            base.StartNextRound(data, player);
        }

        /// <summary>
        /// Counts each player entering. For the local player, it removes the placement timer's
        /// event and zooms back to CameraHeight, re-enabling input when that finishes. Objectives
        /// are created whenever the battle has begun at this point.
        /// </summary>
        protected override void EnterToBattle(ISFSObject data, BattlePlayer player)
        {
            //увеличиваем кол-во игроков, вошедших в бой
            m_EnterToBattlePlayers++;

            base.EnterToBattle(data, player);

            if (player.ItsMe())
            {
                //remove current place unit timer
                m_MultiplayerInfo.RemovePlaceUnitsTimerTimeElapsedEvent();
                //return camera to its position
                CameraManager.Instance.AddActionZoom(CameraManager.CameraHeight, 0.5f, null);

                //here we wait for ending camera actions
                CameraManager.Instance.OnCamActionsExecuteDelayExpired += new Action(EnableCamera);
                CameraManager.Instance.LaunchCameraActions();
            }

            if (Battle.IsBattleBegun)
            {
                //все игоки в сборе - можно создавать цели
                CreateObjectives(Battle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID), Battle.Objectives);
            }
        }

        protected override IUICharacterParams GetPlayerParams(BattlePlayer player)
        {
            // Only the local player gets player params; every other player, hostile or not, is
            // shown with enemy params.
            if (player.ItsMe())
            {
                return new UIPlayerCharacterParams(player.AvatarID);
            }

            return new UIEnemyCharacterParams(player.AvatarID);
        }

        /// <summary>
        /// Move, Attack and UseSkill pause the turn timer, and EndShipMove, EndShipShoot and
        /// skill_OnSkillAnimationEnd resume it, so the timer stands still while an action plays
        /// out.
        /// </summary>
        protected override void Move(ISFSObject data, Ship ship)
        {
            base.Move(data, ship);
            m_MultiplayerInfo.PauseTurnTimer();
        }

        protected override void EndShipMove(Ship ship)
        {
            m_MultiplayerInfo.ResumeTurnTimer();
            base.EndShipMove(ship);
        }

        protected override void Attack(ISFSObject data)
        {
            m_MultiplayerInfo.PauseTurnTimer();
            base.Attack(data);
        }

        protected override void EndShipShoot(Ship ship)
        {
            m_MultiplayerInfo.ResumeTurnTimer();
            base.EndShipShoot(ship);
        }

        protected override void UseSkill(ISFSObject data, BattlePlayer player)
        {
            m_MultiplayerInfo.PauseTurnTimer();
            base.UseSkill(data, player);
        }

        protected override void skill_OnSkillAnimationEnd(BattleObjects.ActiveSkills.ActiveSkill skill)
        {
            m_MultiplayerInfo.ResumeTurnTimer();
            base.skill_OnSkillAnimationEnd(skill);
        }

        /// <summary>
        /// Only the KillAllUnitsProgress name is recognized, and other names are ignored; the
        /// progress handler is attached before Initalize so any progress reported during it reaches
        /// the UI.
        /// </summary>
        protected void CreateObjectives(BattlePlayer player, string[] objectives)
        {
            foreach (string obj in objectives)
            {
                switch (obj)
                {
                    case "KillAllUnitsProgress":
                        KillAllUnitsProgressObjective dragonObj = new KillAllUnitsProgressObjective(player.PlayerBattle, player);
                        dragonObj.OnProgressChanged += new KillAllUnitsProgressObjective.ProgressHandler(ObjectiveProgressChanged);

                        dragonObj.Initalize();
                        break;
                }
            }
        }

        private void ObjectiveProgressChanged(float progress)
        {
            m_MultiplayerInfo.SetProgress(progress);
        }

        private void BattleMessageHandler(SFSObject data)
        {
            // The int is cast to the private enum, so 0 is USER_DISCONNECTED and 1 is
            // USER_RETURN_TO_GAME; any other value matches no case and is ignored.
            BattleMessageTypes messageType = (BattleMessageTypes)data.GetInt("message");
            int playerID = data.GetInt("playerID");

            switch (messageType)
            {
                // A disconnect pauses the turn timer, starts a reconnection countdown from the
                // message's duration and marks the player as disconnected. A return stops the
                // countdown and clears the mark but does not resume the turn timer here.
                case BattleMessageTypes.USER_DISCONNECTED:
                    //pause the timer
                    m_MultiplayerInfo.PauseTurnTimer();
                    m_MultiplayerInfo.StartReconectionTimer(data.GetInt("duration"));

                    UICharacter character = m_MainUI.GetPlayerInfo(playerID);
                    character.ShowPlayerDisconnected(true);

                    melritec.unity.analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleDisconnect));

                    break;
                case BattleMessageTypes.USER_RETURN_TO_GAME:
                    m_MultiplayerInfo.StopReconectionTimer();
                    m_MainUI.GetPlayerInfo(playerID).ShowPlayerDisconnected(false);
                    break;
            }
        }
    }
}
