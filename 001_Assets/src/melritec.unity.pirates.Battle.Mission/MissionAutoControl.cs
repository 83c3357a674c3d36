/*
 * Adds automatic control to a battle mission: a player is automated while its ID maps to an AI
 * manager, which plays that player's rounds. A UI button switches this on or off for the local
 * player. The "autobattle" PlayerPrefs key keeps the choice, and it is restored when a mission is
 * created after the battle has begun. At each round start the camera position is saved on other
 * players' turns and restored on the local player's manual turn. Finishing the battle clears all
 * entries and the key.
 */
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.Inputs;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Mission
{
    public abstract class MissionAutoControl : MissionActions
    {
        /// <summary>
        /// Keyed by player ID. Being present here is what IsPlayerOnAutoControl tests, and
        /// Dictionary.Add throws on a duplicate ID.
        /// </summary>
        private Dictionary<int, AIManager> m_AutoControlPlayers = new Dictionary<int, AIManager>();
        /// <summary>
        /// Vector3.zero means nothing has been saved yet, and StartNextRound skips the camera
        /// restore while it stays zero.
        /// </summary>
        private Vector3 m_PrevCamPos = Vector3.zero;
        /// <summary>
        /// Holds the camera's y position, which is passed back to MoveCameraToPosition as the zoom
        /// value.
        /// </summary>
        private float m_PrevZoomValue;
        protected melritec.unity.pirates.Battle.UI.MainUIAutocontrol m_AutoControlUI;


        public override void CreateMission(ISFSObject data)
        {
            base.CreateMission(data);

            m_AutoControlUI = m_MainUI.GetComponent<melritec.unity.pirates.Battle.UI.MainUIAutocontrol>();
            m_AutoControlUI.ButtonAutoControl.OnMouseUpClick += ButtonAutoControl_OnMouseUpClick;

            if (Battle.IsBattleBegun && PlayerPrefs.HasKey("autobattle"))
            {
                m_AutoControlUI.EnableAutoControl();
                EnableAutoControl(Battle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID));
            }
        }

        protected override void StartNextRound(ISFSObject data, BattlePlayer player)
        {
            base.StartNextRound(data, player);

            // On another player's turn, remember where the local camera was so it can return there
            // later.
            if (!player.ItsMe())
            {
                m_PrevZoomValue = CameraManager.Instance.transform.position.y;
                m_PrevCamPos = CameraManager.Instance.GetScreenCenter();
            }
            else
            {
                // The camera only goes back on a manual turn. EnableCameraControl runs when the
                // move ends, to lift the camera blocks.
                if (!IsPlayerOnAutoControl(player.ID) && m_PrevCamPos != Vector3.zero)
                {
                    CameraManager.Instance.OnEndCameraAutoMove += EnableCameraControl;
                    CameraManager.Instance.MoveCameraToPosition(m_PrevCamPos, m_PrevZoomValue);
                }
            }

            if (IsPlayerOnAutoControl(player.ID))
            {
                // Switching the UI flag off takes effect here, at the local player's next round.
                // Until then the AI manager keeps playing.
                if (player.ItsMe() && !m_AutoControlUI.PlayerAutoControl)
                {
                    DisableAutoControl(player);
                }
                else
                {
                    m_AutoControlPlayers[player.ID].StartRound(player);
                }
            }
        }

        void EnableCameraControl()
        {
            CameraManager.BlockZooming = false;
            CameraManager.BlockRotation = false;
            CameraManager.BlockMoving = false;
        }

        protected override void FinishBattle(ISFSObject data)
        {
            // Clearing the entries and the key means the next battle starts with manual control.
            m_AutoControlPlayers.Clear();
            base.FinishBattle(data);
            PlayerPrefs.DeleteKey("autobattle");
        }

        protected bool IsPlayerOnAutoControl(int playerID)
        {
            return m_AutoControlPlayers.ContainsKey(playerID);
        }

        private void ButtonAutoControl_OnMouseUpClick(object sender)
        {
            // Enabling requires moving input to be on. When the player is already automated, a
            // click only deletes the saved key once the UI flag is off, and removal from the
            // dictionary waits for StartNextRound.
            if (!m_AutoControlPlayers.ContainsKey(GameSettings.Instance.Player.PlayerCharacter.ID))
            {
                if (InputManager.Instance.EnableMovingInput)
                {
                    BattlePlayer player = Battle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID);
                    EnableAutoControl(player);

                    PlayerPrefs.SetInt("autobattle", 1);
                    PlayerPrefs.Save();
                }
            }
            else
            {
                if (!m_AutoControlUI.PlayerAutoControl)
                {
                    PlayerPrefs.DeleteKey("autobattle");
                    PlayerPrefs.Save();
                }
            }
        }

        protected void AddAutoControl(BattlePlayer player, AIManager aiManager)
        {
            m_AutoControlPlayers.Add(player.ID, aiManager);
        }

        protected void RemoveAutoControl(int playerID)
        {
            m_AutoControlPlayers.Remove(playerID);
        }

        private void EnableAutoControl(BattlePlayer player)
        {
            // A new AIManagerSkills is made for each enable.
            AIManagerSkills skillManager = new AIManagerSkills();
            AddAutoControl(player, skillManager);
            if (player.ItsMe())
            {
                // The local player's round starts at once only if a ship can move or shoot.
                // Markers and selection are cleared and input is blocked first, so manual clicks
                // can't interfere with the AI.
                if (player.IsAnyShipCanMove() || player.IsAnyShipCanShoot())
                {
                    MarkersController.Instance.ClearMarkers();
                    InputManager.Instance.UnselectObject();
                    InputManager.Instance.SetState(InputManager.Instance.BlockSelectState);
                    InputManager.Instance.SelectObject(null);
                    skillManager.StartRound(player);
                }
            }
        }

        private void DisableAutoControl(BattlePlayer player)
        {
            RemoveAutoControl(player.ID);
        }

        protected override bool IsShowTargetByCamera(BattlePlayer player)
        {
            // The camera also shows targets for any automated player.
            return base.IsShowTargetByCamera(player) || IsPlayerOnAutoControl(player.ID);
        }
    }
}
