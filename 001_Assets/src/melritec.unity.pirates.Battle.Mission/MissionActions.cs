/*
 * Runs a battle's server messages on the client, one at a time. CreateMission registers a handler
 * for each message type, and most handlers wrap their payload in an action and enqueue it. An
 * action runs right away only when the queue was empty; otherwise it waits until the running
 * action calls BattleActionEnd. Moves, attacks, skills, bonuses, round changes and the finish all
 * drive ship animation, camera, audio and UI, then end their action so the next one starts.
 * Derived classes can change behaviour through the virtual overloads, but each executed action
 * must still reach BattleActionEnd.
 */
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.BattleObjects.Bonuses;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.UI;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace melritec.unity.pirates.Battle.Mission
{
    public abstract class MissionActions : MissionCreateObjects
    {
        #region Descriptor
        //------------------------------------
        //operations with missions data
        //------------------------------------
        public enum FinishResult
        {
            /// <summary>
            /// The server sends these as ints, and the cast in FinishBattle maps them by
            /// declaration order: 0 is BattleWin, 1 is BattleLose, 2 is Draw.
            /// </summary>
            BattleWin,
            BattleLose,
            Draw,
        }

        /// <summary>
        /// Also cast from a server int by declaration order, so the members must stay in the order
        /// the server uses.
        /// </summary>
        public enum FinishReason
        {
            ObjectivesComplete,
            ObjectiveLose,
            LoseAllUnits,
            TimeIsUp,
            LeaveBattle,
            OtherPlayerLeaveBattle,
            PlaceShipsTimeIsUp,
            PlayerDisconnected,
            Unknown,
        }

        /// <summary>
        /// Counts the shots from the current Attack action that have not finished animating;
        /// EndShipShoot ends the action when it reaches zero.
        /// </summary>
        protected int m_Shooters = 0;
        #endregion
        #region Actions
        /// <summary>
        /// The head of the queue is the action that is running now. It stays queued until
        /// BattleActionEnd removes it, which is how later actions know to wait.
        /// </summary>
        private Queue<IAction> m_Actions = new Queue<IAction>();

        /// <summary>
        /// The head of the queue is the running action, so an action enqueued behind it only runs
        /// when BattleActionEnd reaches it.
        /// </summary>
        private void AddBattleAction(IAction action)
        {
            m_Actions.Enqueue(action);
            // A count of 1 after the enqueue means the queue was empty and nothing else is
            // running, so the new action starts at once. If a second message arrives while an
            // animation plays, the count is 2 and it waits.
            if (m_Actions.Count <= 1)
            {
                action.Execute();
            }
        }

        /// <summary>
        /// Must be called exactly once for each executed action. Skipping it stalls every later
        /// message, and an extra call would dequeue an action that has not run or fail on an empty
        /// queue.
        /// </summary>
        private void BattleActionEnd()
        {
            // Removes the action that just finished, which is the head. The next head then becomes
            // the running action.
            m_Actions.Dequeue();
            if (m_Actions.Count > 0)
            {
                m_Actions.Peek().Execute();
            }
        }

        /// <summary>
        /// Lets plain and delayed actions share the same queue.
        /// </summary>
        private interface IAction
        {
            void Execute();
        }

        private delegate void ActionDataEvent(ISFSObject data);

        /// <summary>
        /// Pairs a handler with the payload it received, so the handler can run later when the
        /// action reaches the head of the queue.
        /// </summary>
        private class DataAction : IAction
        {
            public ActionDataEvent Event;
            public ISFSObject Data;

            public DataAction(ActionDataEvent event_, ISFSObject data)
            {
                Event = event_;
                Data = data;
            }

            public virtual void Execute()
            {
                Event(Data);
            }

        }

        /// <summary>
        /// Waits a set number of seconds before running the handler, while still holding the head
        /// of the queue, so nothing queued behind it runs during the pause.
        /// </summary>
        private class DelayedDataAction : DataAction
        {
            private MissionActions m_Sender;
            private float m_Delay;

            public DelayedDataAction(ActionDataEvent event_, ISFSObject data, MissionActions sender, float delay) : base(event_, data)
            {
                m_Sender = sender;
                m_Delay = delay;
            }

            /// <summary>
            /// Returns at once; the handler runs in a coroutine on the mission component after the
            /// delay.
            /// </summary>
            public override void Execute()
            {
                // The coroutine runs on the owning MissionActions, so its lifetime follows that
                // component.
                m_Sender.StartCoroutine(ExexuteDelayed());
            }

            private IEnumerator ExexuteDelayed()
            {
                yield return new WaitForSeconds(m_Delay);
                base.Execute();
            }

        }


        #endregion

        /// <summary>
        /// After the base class has built the mission objects, each incoming battle message type is
        /// routed to its handler here.
        /// </summary>
        public override void CreateMission(ISFSObject data)
        {
            base.CreateMission(data);

            // EnterToBattle and TimeUp are not queued; they run as soon as they arrive. Every
            // other handler either queues its work or changes scene.
            GameSettings.Instance.Player.SetEnterToBattleHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(EnterToBattleRecived));
            GameSettings.Instance.Player.SetAttackHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(AttackRecived));
            GameSettings.Instance.Player.SetMoveHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(MoveRecived));
            GameSettings.Instance.Player.SetUseSkillHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(UseSkillRecived));
            GameSettings.Instance.Player.SetUseBonusHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(UseBonusRecived));
            GameSettings.Instance.Player.SetTimeUpHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(TimeUpRecived));
            GameSettings.Instance.Player.SetStartNextRoundHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(StartNextRoundRecived));
            GameSettings.Instance.Player.SetExitFromBattleHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(ExitFromBattleRecived));
            GameSettings.Instance.Player.SetLeaveBattleHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(LeaveBattleRecived));
            GameSettings.Instance.Player.SetFinishBattleHandler(new melritec.unity.pirates.playerData.ResponseReciver.DataRecivedHandler(FinishBattleRecived));

            // A mission created with finishData is already over, so the finish is queued without
            // the usual one-second delay.
            if (data.ContainsKey("finishData"))
            {
                AddBattleAction(new DataAction(FinishBattle, data.GetSFSObject("finishData")));
            }
        }

        #region Enter to battle
        /// <summary>
        /// Runs immediately rather than through the queue, so it can overlap an animation that is
        /// already running.
        /// </summary>
        protected void EnterToBattleRecived(ISFSObject data)
        {
            int playerID = data.GetInt("id");
            BattlePlayer player = Battle.GetPlayer(playerID);
            // Sets a flag on the global Mission type so code outside this class can tell that a
            // battle entry took place.
            melritec.unity.pirates.Mission.EnterToBattle = true;
            EnterToBattle(data, player);
        }

        /// <summary>
        /// Handles a player joining the battle; beginData, if present, also starts the battle
        /// proper.
        /// </summary>
        protected virtual void EnterToBattle(ISFSObject data, BattlePlayer player)
        {
            if (data.ContainsKey("objects"))
            {
                ISFSArray objects = data.GetSFSArray("objects");

                // Another player's ships do not exist on this client yet and must be created. The
                // local player's ships already exist, so only their pending events are replayed on
                // them.
                if (!player.ItsMe())
                {
                    CreatePlayerObjects(player, objects);
                }
                else
                {
                    // Each object's events are applied in array order through DoEvent, keyed by
                    // each event's eventType string.
                    foreach (ISFSObject objData in objects)
                    {
                        if (objData.ContainsKey("events"))
                        {
                            int objID = objData.GetInt("id");
                            BattleObject obj = Battle.GetBattleObject(objID);
                            ISFSArray events = objData.GetSFSArray("events");

                            foreach (ISFSObject eventData in events)
                            {
                                string eventType = eventData.GetUtfString("eventType");
                                obj.DoEvent(eventType, eventData);
                            }
                        }
                    }
                }
            }

            // endBattleDate is passed to the info UI as it arrives, as a long.
            if (data.ContainsKey("beginData"))
            {
                Battle.IsBattleBegun = true;
                ISFSObject beginData = data.GetSFSObject("beginData");
                long endBattleDate = beginData.GetLong("endBattleDate");
                m_InfoUI.HideUIInfo(endBattleDate);
                m_MainUI.BeginBattle();
            }
        }
        #endregion

        #region Move
        /// <summary>
        /// Messages marked battleFinished are dropped, so no move animation is queued once the
        /// battle is over; the same check guards attack, bonus, skill and next-round messages.
        /// </summary>
        protected void MoveRecived(ISFSObject data)
        {
            if (!data.ContainsKey("battleFinished"))
            {
                AddBattleAction(new DataAction(Move, data));
            }
        }

        /// <summary>
        /// Looks up the moving ship by targetID; the cast throws if that object is not a Ship.
        /// </summary>
        protected virtual void Move(ISFSObject data)
        {
            int targetID = data.GetInt("targetID");
            Ship ship = (Ship)Battle.GetBattleObject(targetID);

            Move(data, ship);
        }

        /// <summary>
        /// Sets the remaining move radius to zero on every ship of the mover's player, not only the
        /// ship that moved, so after one move that player has no move radius left on any ship this
        /// turn.
        /// </summary>
        protected virtual void Move(ISFSObject data, Ship ship)
        {
            BattlePlayer player = ship.GetPlayer();

            Dictionary<int, Ship> ships = player.GetShips();
            foreach (Ship playerShip in ships.Values)
            {
                playerShip.SetMoveRadiusLeft(0);
            }

            ISFSObject moveData = data.GetSFSObject("move");
            // The action stays at the head of the queue until the ship reports the end of its move
            // through EndShipMove.
            ship.Move(moveData, EndShipMove);

            // The camera follows only ships that IsShowTargetByCamera accepts, which by default
            // means other players' ships.
            if (IsShowTargetByCamera(player))
            {
                CameraManager.Instance.MoveCameraToPosition(ship.transform.position);
            }
        }

        protected virtual void EndShipMove(Ship ship)
        {
            BattleActionEnd();
        }
        #endregion

        #region Attack
        /// <summary>
        /// Several attacks can arrive in one message; they become a single queued action that ends
        /// when the last shot finishes.
        /// </summary>
        protected void AttackRecived(ISFSObject data)
        {
            if (!data.ContainsKey("battleFinished"))
            {
                AddBattleAction(new DataAction(Attack, data));
            }
        }

        /// <summary>
        /// Starts every shot in the message at once, then updates the shots left for each attacking
        /// player.
        /// </summary>
        protected virtual void Attack(ISFSObject data)
        {
            ISFSArray attacks = data.GetSFSArray("attackData");
            // Set before any Shoot call, because a shot callback could lower it. For example,
            // three attacks set it to 3, and the third EndShipShoot call brings it to 0 and ends
            // the action.
            m_Shooters = attacks.Size();

            // Collects each player who attacked with an object whose type is Ship, so shot counts
            // drop once per player per message, however many of that player's ships fired.
            HashSet<int> updatedPlayers = new HashSet<int>();
            BattleObject lastTarget = null;
            foreach (SFSObject attack in attacks)
            {
                int attackerID = attack.GetInt("attackerID");
                int targetID = attack.GetInt("targetID");

                ShootShip shootShip = (ShootShip)Battle.GetBattleObject(attackerID);
                BattleObject target = Battle.GetBattleObject(targetID);
                lastTarget = target;

                BattlePlayer shipPlayer = shootShip.GetPlayer();
                // Attackers whose ObjectType is not Ship fire without using up the player's shot
                // count.
                if (!updatedPlayers.Contains(shipPlayer.ID) && shootShip.ObjectType == ObjectTypes.Ship)
                {
                    updatedPlayers.Add(shipPlayer.ID);
                }

                ISFSObject attackData = attack.GetSFSObject("attack");
                shootShip.Shoot(target, EndShipShoot, attackData);
            }

            // Decrements the shots left on every non-heal ship of the player, not only the ships
            // that fired. For example, 2 becomes 1 and the ship can still shoot; 1 becomes 0, and
            // its shoot radius is also set to zero.
            foreach (int playerID in updatedPlayers)
            {
                BattlePlayer player = Battle.GetPlayer(playerID);
                Dictionary<int, Ship> ships = player.GetShips();
                foreach (Ship ship in ships.Values)
                {
                    if (!Shipyard.IsHealShip(ship.ShipType))
                    {
                        ShootShip shootShip = (ShootShip)ship;
                        shootShip.SetShootCountLeft(shootShip.ShootCountLeft - 1);
                        if (shootShip.ShootCountLeft <= 0)
                        {
                            shootShip.SetShootRadiusLeft(0);
                        }
                    }
                }

                // Only the last target in the message is framed, and only when it is outside the
                // camera view.
                if (IsShowTargetByCamera(player) && !CameraManager.Instance.MeshIsInCamera(lastTarget.GetComponent<Collider>().bounds))
                {
                    // A camera lower than 20 is also raised to height 20 so the target comes into
                    // view; otherwise only the position changes.
                    if (CameraManager.Instance.transform.localPosition.y < 20)
                    {
                        CameraManager.Instance.MoveCameraToPosition(lastTarget.transform.position, 20);
                    }
                    else
                    {
                        CameraManager.Instance.MoveCameraToPosition(lastTarget.transform.position);
                    }
                }
            }
        }

        /// <summary>
        /// Called once per finished shot. The action ends only on the call that takes the counter
        /// to zero or below.
        /// </summary>
        protected virtual void EndShipShoot(Ship ship)
        {
            m_Shooters--;
            if (m_Shooters <= 0)
            {
                BattleActionEnd();
            }
        }
        #endregion

        #region Bonus
        protected void UseBonusRecived(ISFSObject data)
        {
            if (!data.ContainsKey("battleFinished"))
            {
                AddBattleAction(new DataAction(UseBonus, data));
            }
        }

        /// <summary>
        /// Runs in one step, applying the bonus and ending its action before returning.
        /// </summary>
        protected virtual void UseBonus(ISFSObject data)
        {
            BonusTypes bonusType = (BonusTypes)data.GetInt("effectType");
            int targetID = data.GetInt("targetID");
            int crystal = data.GetInt("crystalCost");

            Ship ship = (Ship)Battle.GetBattleObject(targetID);

            BattlePlayer player = ship.GetPlayer();

            BattleBonus bonus = BonusManager.Instance.GetBonus(bonusType);
            bonus.Use(ship, data);
            // The cost comes off the battle player's crystals. For the local player it also comes
            // off the stored account balance.
            player.RemoveCrystals(crystal);

            if (player.ItsMe())
            {
                // The stored balance is clamped at zero. For example, 5 crystals minus a cost of 8
                // leaves 0 rather than -3.
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = Mathf.Max(
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney - crystal, 0);
            }
            else if (IsShowTargetByCamera(player))
            {
                CameraManager.Instance.MoveCameraToPosition(ship.transform.position);
            }

            // The bonus does not wait for any animation, so the next queued action starts
            // immediately.
            BattleActionEnd();
        }
        #endregion

        #region Time is up
        /// <summary>
        /// Not queued; the default TimeUp does nothing, so derived missions supply any behaviour.
        /// </summary>
        protected void TimeUpRecived(ISFSObject data)
        {
            TimeUp(data);
        }

        protected virtual void TimeUp(ISFSObject data)
        {
        }
        #endregion

        #region UseSkill
        /// <summary>
        /// The action ends when the skill raises OnSkillAnimationEnd, not when Use returns.
        /// </summary>
        protected void UseSkillRecived(ISFSObject data)
        {
            if (!data.ContainsKey("battleFinished"))
            {
                AddBattleAction(new DataAction(UseSkill, data));
            }
        }

        protected virtual void UseSkill(ISFSObject data)
        {
            int playerID = data.GetInt("playerID");
            BattlePlayer player = Battle.GetPlayer(playerID);

            UseSkill(data, player);
        }

        protected virtual void UseSkill(ISFSObject data, BattlePlayer player)
        {
            int targetID = data.GetInt("targetID");
            SkillTypes skillType = (SkillTypes)data.GetInt("skillType");
            BattleObject target = Battle.GetBattleObject(targetID);
            ActiveSkill skill = player.GetSkill(skillType);
            // Subscribing before Use means the handler is in place even if the skill raises the
            // event during Use.
            skill.OnSkillAnimationEnd += skill_OnSkillAnimationEnd;
            skill.Use(target, data);    

            if (IsShowTargetByCamera(player) && !CameraManager.Instance.MeshIsInCamera(target.GetComponent<Collider>().bounds))
            {
                CameraManager.Instance.MoveCameraToPosition(target.transform.position);
            }
        }

        /// <summary>
        /// Ends the skill action when the skill's animation finishes.
        /// </summary>
        protected virtual void skill_OnSkillAnimationEnd(ActiveSkill skill)
        {
            // Unsubscribing keeps the same skill object from ending the queue more than once when
            // it is used again later.
            skill.OnSkillAnimationEnd -= skill_OnSkillAnimationEnd;
            BattleActionEnd();
        }
        #endregion

        #region Strat next round
        protected void StartNextRoundRecived(ISFSObject data)
        {
            if (!data.ContainsKey("battleFinished"))
            {
                // Queued with a half-second delay, so the previous animation gets a short pause
                // before the turn indicators change.
                AddBattleAction(new DelayedDataAction(StartNextRound, data, this, 0.5f));
            }
        }

        protected void StartNextRound(ISFSObject data)
        {
            int playerID = data.GetInt("id");
            BattlePlayer player = Battle.GetPlayer(playerID);
            StartNextRound(data, player);
        }

        /// <summary>
        /// Hands the round to the given player, then updates the turn indicators.
        /// </summary>
        protected virtual void StartNextRound(ISFSObject data, BattlePlayer player)
        {
            Battle.StartNextRound(player, data);

            // Every player except the new active one plays the inactive animation, and the active
            // player plays the active one last.
            int[] AllPlayersIDs = player.PlayerBattle.GetPlayerIDs();
            foreach (int ID in AllPlayersIDs)
            {
                if (ID != player.ID)
                {
                    UICharacter playerInfo = m_MainUI.GetPlayerInfo(ID);
                    playerInfo.PlayTurnInactiveAnimation();
                }
            }

            UICharacter playerInfo_1 = m_MainUI.GetPlayerInfo(player.ID);
            playerInfo_1.PlayTurnActiveAnimation();

            // The round change has no animation to wait for, so the action ends here once the
            // delay has passed.
            BattleActionEnd();
        }
        #endregion

        #region ExitFromBattle
        /// <summary>
        /// An Error key is only logged. success loads the island scene. Any other reply is handled
        /// as finish data.
        /// </summary>
        protected void ExitFromBattleRecived(ISFSObject data)
        {
            if (!data.ContainsKey("Error"))
            {
                if (data.ContainsKey("success"))
                {
                    SceneManager.LoadScene("Player_island");
                }
                else
                {
                    FinishBattleRecived(data);
                }
            }
            else
            {
                Debug.LogError(data.GetUtfString("Error"));
            }
        }
        #endregion

        #region LeaveBattle
        /// <summary>
        /// Same routing as ExitFromBattleRecived, except there is no Error check, so any reply
        /// without success goes to the finish path.
        /// </summary>
        protected void LeaveBattleRecived(ISFSObject data)
        {
            if (data.ContainsKey("success"))
            {
                SceneManager.LoadScene("Player_island");
            }
            else
            {
                FinishBattleRecived(data);
            }
        }
        #endregion

        #region Finish battle 
        /// <summary>
        /// alreadyFinished marks a duplicate finish, so the result screen is not queued a second
        /// time. The finish is delayed by one second so running animations can settle.
        /// </summary>
        protected void FinishBattleRecived(ISFSObject data)
        {
            if (!data.ContainsKey("alreadyFinished"))
            {
                // Unlike the move and attack handlers, this does not check battleFinished.
                AddBattleAction(new DelayedDataAction(FinishBattle, data, this, 1f));
            }
        }

        /// <summary>
        /// Converts the raw ints into the two enums and passes on to the full finish.
        /// </summary>
        protected virtual void FinishBattle(ISFSObject data)
        {
            FinishResult winner = (FinishResult)data.GetInt("finishResult");
            FinishReason reason = (FinishReason)data.GetInt("finishReason");

            FinishBattle(data, winner, reason);
        }

        /// <summary>
        /// Closes the battle UI, freezes the camera and plays the result sound. It then replays
        /// final object events, shows the result screen, copies the final stats into the local
        /// profile and the screen, and passes to the last overload.
        /// </summary>
        protected virtual void FinishBattle(ISFSObject data, FinishResult result, FinishReason reason)
        {
            m_InfoUI.Close();
            m_MainUI.Hide();
            // Camera movement stays blocked after the battle ends.
            CameraManager.BlockMoving = true;
            AudioManager.Instance.StopAll();
            switch (result)
            {
                case FinishResult.BattleWin:
                    {
                        AudioManager.Instance.Play(AudioManager.Instance.WinSound);
                        break;
                    }
                case FinishResult.BattleLose:
                // A draw plays the same sound as a loss.
                case FinishResult.Draw:
                    {
                        AudioManager.Instance.Play(AudioManager.Instance.LoseSound);
                        break;
                    }
            }
            // Each entry lists one player's object events, and DoAction applies each to the object
            // named by targetID. The player id is read but not used here.
            if (data.ContainsKey("playersEventsData"))
            {
                ISFSArray players = data.GetSFSArray("playersEventsData");

                foreach (SFSObject player in players)
                {
                    int playerID = player.GetInt("id");
                    ISFSArray objectsEvents = player.GetSFSArray("objectsEvents");

                    foreach (SFSObject events in objectsEvents)
                    {
                        int targetID = events.GetInt("targetID");
                        BattleObject target = Battle.GetBattleObject(targetID);
                        target.DoAction(events);
                    }
                }
            }

            // Hides any open windows so that only the result screen is shown.
            WindowsManager.Instance.DisableAllWindows();
            BaseWindow resultWindow = BattleWindowsManager.Instance.ShowResultScreen();
            UIResultScreen resultScreen = resultWindow.GetComponent<UIResultScreen>();
            resultScreen.SetResult(result, reason);

            // Each player's row is built from the battle player's stored level and experience,
            // with the server's new values used as the animation target.
            if (data.ContainsKey("playersData"))
            {
                ISFSArray players = data.GetSFSArray("playersData");
                foreach (SFSObject player in players)
                {
                    int playerID = player.GetInt("id");
                    int playerExperience = player.GetInt("experience");
                    int playerLevel = player.GetInt("level");
                    int playerSkillPoints = player.GetInt("skillPoints");

                    BattlePlayer battlePlayer = Battle.GetPlayer(playerID);
                    // Only the local player's profile is updated; other players only appear on the
                    // result screen.
                    if (battlePlayer.ItsMe())
                    {
                        GameSettings.Instance.Player.PlayerCharacter.experience = playerExperience;
                        GameSettings.Instance.Player.PlayerCharacter.level = playerLevel;
                        GameSettings.Instance.Player.PlayerCharacter.skillPoints = playerSkillPoints;
                    }

                    // The name, icon and texture come from the battle UI player info, so that UI
                    // must still exist after Hide.
                    UICharacter uiCharacter = resultScreen.AddPlayer(battlePlayer.ID, GetPlayerParams(battlePlayer).GetName(battlePlayer.HeroName),
                        battlePlayer.Level, battlePlayer.Experience, battlePlayer.Trophy, m_MainUI.GetPlayerInfo(battlePlayer.ID).Icon, m_MainUI.GetPlayerInfo(battlePlayer.ID).Texture.mainTexture);
                    // The experience bar animates only on a gain. For example, an old value of 100
                    // and a new value of 140 animate from 100 to 140, while no change leaves the
                    // bar still.
                    if (playerExperience > battlePlayer.Experience)
                    {
                        uiCharacter.SetExpAnim(battlePlayer.Experience, playerExperience);
                    }

                    ISFSArray ships = player.GetSFSArray("ships");
                    foreach (SFSObject ship in ships)
                    {
                        int shipID = ship.GetInt("id");
                        int shipHealth = ship.GetInt("health");
                        int shipCurrentHealth = ship.GetInt("currentHealth");
                        int shipExperience = ship.GetInt("experience");
                        int shipLevel = ship.GetInt("level");

                        Ship battleShip = battlePlayer.GetShip(shipID);
                        // The gain passed in is the new server experience minus the ship's
                        // experience during the battle. For example, 300 and 250 give a gain of
                        // 50.
                        UIShipInfo uiShip = resultScreen.AddShip(battleShip.ID, battleShip.ShipName, battleShip.ShipType,
                            battleShip.Level, battleShip.Experience, shipExperience - battleShip.Experience,
                            battleShip.Health, battleShip.CurrentHealth);
                        if (battlePlayer.ItsMe())
                        {
                            UnitData unitData = GameSettings.Instance.Player.GetUnit(shipID);
                            unitData.health = shipHealth;
                            unitData.currentHealth = shipCurrentHealth;
                            unitData.experience = shipExperience;
                            unitData.level = shipLevel;

                            // Guild ships show a guild icon and do not count toward the Inventor
                            // achievement.
                            if (unitData.status == UnitStatus.Guild)
                            {
                                uiShip.ShowGuildIcon();
                            }
                            else
                            {
                                // The achievement is only updated after the tutorial, and only
                                // when the new ship level is higher than the progress already
                                // stored.
                                if (GameSettings.Instance.Player.PlayerCharacter.IsTutorialPassed && GameSettings.Instance.Player.PlayerAchivements[16].CurAchivementProgress < shipLevel)
                                {
                                    AchivementData.SetProgressToAchivement(AchivementTypes.Inventor, shipLevel);
                                }
                            }
                        }
                        // The ship's experience bar animates from its in-battle value to the new
                        // one, but only when experience increased.
                        if (shipExperience > battleShip.Experience)
                        {
                            uiShip.SetExpValAnim(battleShip.Level, battleShip.Experience, shipExperience);
                        }
                    }

                    // Read from the top-level data, not from this player entry, so the list is
                    // walked once for every player in playersData, with RemoveUnit called for each
                    // id each time.
                    ISFSArray returnedShips = data.GetSFSArray("returnedShips");
                    if (returnedShips != null)
                    {
                        foreach (SFSObject returnedData in returnedShips)
                        {
                            int returned = returnedData.GetInt("returned");
                            GameSettings.Instance.Player.RemoveUnit(returned);
                        }
                    }
                }
            }

            FinishBattle(data, result, reason, resultScreen);
        }

        /// <summary>
        /// Last step of the finish. An override must still end the action, or the queue stops.
        /// </summary>
        protected virtual void FinishBattle(ISFSObject data, FinishResult result, FinishReason reason, UIResultScreen resultScreen)
        {
            BattleActionEnd();
        }
        #endregion

        /// <summary>
        /// By default the camera follows only other players' actions, since the local player starts
        /// their own.
        /// </summary>
        protected virtual bool IsShowTargetByCamera(BattlePlayer player)
        {
            return !player.ItsMe();
        }
    }
}
