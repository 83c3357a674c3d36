/*
 * Guides the player through a tutorial turn: it picks which of the player's ships to prompt next,
 * and whether the prompt is to select it, move it or attack with it. InstructShipControl chooses
 * the ship and the target, then calls ShowSelectShip, ShowMoveSelection or ShowAttack, and each of
 * these puts the InputManager into a tutorial input state. The selection, move-end and shoot-end
 * callbacks call InstructShipControl again, so the guidance loops until no ship can act. Four
 * flags make each tip appear once per instance.
 */
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.Tutorial.Inputs;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates.Battle.Mission
{
    public class TutorialInstructions
    {
        /// <summary>
        /// Each flag is set the first time its tip is shown and is never cleared, so each tip shows
        /// at most once for the life of this object.
        /// </summary>
        bool m_SelectUnitShow = false;
        bool m_MoveInfoShow = false;
        bool m_AttackInfoShow = false;
        bool m_BuildingInfoShowed = false;

        public TutorialInstructions()
        {
        }
        /// <summary>
        /// The method only checks selectedObj for null. Null means the player must first select a
        /// ship; non-null means a ship was just selected, so the move prompt follows. The first
        /// pass looks for a shot. If there is none, the second pass moves toward the nearest living
        /// enemy object.
        /// </summary>
        public void InstructShipControl(BattlePlayer player, BattleObject selectedObj = null)
        {
            int maxTargetPossibleForMove = 0;
            BattleObject bestTarget = null;
            ShootShip selectedShip = null;
            int[] pIDs = player.PlayerBattle.GetPlayerIDs();
            Dictionary<int, Ship> playerShips = player.GetShips();
            //find enemy shoot target which can be shoot with reselect ship
            foreach (int playerID in pIDs)
            {
                BattlePlayer targetPlayer = player.PlayerBattle.GetPlayer(playerID);
                if (targetPlayer.ItsEnemy(player))
                {
                    foreach (Ship selected in playerShips.Values)
                    {
                        if (!Shipyard.IsHealShip(selected.ShipType))
                        {
                            ShootShip shootShip = (ShootShip)selected;
                            Dictionary<int, BattleObject> targets = targetPlayer.GetObjects();
                            int shootCounter = 0;
                            foreach (BattleObject target in targets.Values)
                            {
                                if (shootShip.CanShoot(target))
                                {
                                    shootCounter++;
                                    // shootCounter restarts for each ship and each enemy player.
                                    // The record is taken at the target that pushes a ship past
                                    // the best count so far, so bestTarget is that target and not
                                    // the ship's first one. Example: ship A can shoot t1, giving
                                    // max 1 and target t1. Ship B can shoot t2 and t3, so its
                                    // count passes 1 only at t3, giving ship B and target t3.
                                    if (shootCounter > maxTargetPossibleForMove)
                                    {
                                        maxTargetPossibleForMove = shootCounter;
                                        selectedShip = shootShip;
                                        bestTarget = target;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // When a target can be shot, another ship is moved up first. This is the nearest
            // non-heal ship, other than the shooter, that still has move radius left and cannot
            // yet shoot that target. The attack prompt runs only when no such ship exists.
            if (bestTarget != null)
            {
                ShootShip nearestShip = null;
                int minDist = int.MaxValue;
                foreach (Ship otherShip in playerShips.Values)
                {
                    if (!Shipyard.IsHealShip(otherShip.ShipType))
                    {
                        ShootShip anotherShootShip = (ShootShip)otherShip;
                        if (otherShip.ID != selectedShip.ID && anotherShootShip.MoveRadiusLeft > 0  && !anotherShootShip.CanShoot(bestTarget))
                        {
                            int dist = MapManager.Instance.CellsDistance(anotherShootShip.MapPosition, bestTarget.MapPosition);
                            if (dist < minDist)
                            {
                                nearestShip = anotherShootShip;
                                minDist = dist;
                            }
                        }
                    }
                }
                if (nearestShip != null)
                {
                    if(selectedObj == null)
                    {
                        ShowSelectShip(nearestShip);
                    }
                    else
                    {
                        ShowMoveSelection(nearestShip, bestTarget);
                    }
                }
                else
                {
                    ShowAttack(selectedShip, bestTarget);
                }
            }
            else
            {
                ShootShip nearestShip = null;
                BattleObject bestMoveTarget = null;

                // No shot is possible, so the method picks the closest pair, by cell distance, of
                // a player's non-heal ship with move left and a non-destroyed enemy object. The
                // strict less-than keeps the first pair found on ties.
                int minDist = int.MaxValue;
                foreach (int playerID in pIDs)
                {
                    BattlePlayer targetPlayer = player.PlayerBattle.GetPlayer(playerID);
                    if (targetPlayer.ItsEnemy(player))
                    {
                        foreach (Ship selShip in playerShips.Values)
                        {
                            if (!Shipyard.IsHealShip(selShip.ShipType))
                            {
                                ShootShip shootShip = (ShootShip)selShip;
                                Dictionary<int, BattleObject> targets = targetPlayer.GetObjects();
                                foreach (BattleObject target in targets.Values)
                                {
                                    int dist = MapManager.Instance.CellsDistance(selShip.MapPosition, target.MapPosition);
                                    if (!target.IsDestroyed() && (selShip.MoveRadiusLeft > 0) && dist < minDist)
                                    {
                                        minDist = dist;
                                        nearestShip = shootShip;
                                        bestMoveTarget = target;
                                    }
                                }
                            }
                        }
                    }
                }
                if (bestMoveTarget != null)
                {
                    if(selectedObj == null)
                    {
                        ShowSelectShip(nearestShip);
                    }
                    else
                    {
                        ShowMoveSelection(nearestShip, bestMoveTarget);
                    }
                }
                else
                {
                    Debug.Log("EMPTY");
                }
            }
        }


        /// <summary>
        /// Shows the select tip once, then switches input to a tutorial select state. Its selection
        /// callback calls InstructShipControl again with the chosen object. The old selection is
        /// cleared before the state change, and the suggested ship is selected after it.
        /// </summary>
        private void ShowSelectShip(Ship ship)
        {
            Debug.Log("ShowSelectShip");
            if (!m_SelectUnitShow)
            {
                TutorialUtils.Instance.ShowTutorialGirl("SelectUnitIngame", RelativeDirections.Left);
                m_SelectUnitShow = true;
            }
            TutorialSelectMoveObjectState selectState = new TutorialSelectMoveObjectState(InputManager.Instance);
            selectState.OnObjectSelect += selectState_OnObjectSelect;
            InputManager.Instance.UnselectObject();
            InputManager.Instance.SetState(selectState);
            InputManager.Instance.SelectObject(ship);
        }

        /// <summary>
        /// The owner of the selected object is passed as the player. Because the object is
        /// non-null, InstructShipControl goes to the move prompt instead of asking for a selection
        /// again.
        /// </summary>
        void selectState_OnObjectSelect(BattleObject obj)
        {
            InstructShipControl(obj.GetPlayer(), obj);
        }

        private void ShowMoveSelection(ShootShip moveShip, BattleObject target)
        {
            if (!m_MoveInfoShow)
            {
                m_MoveInfoShow = true;
                TutorialUtils.Instance.ShowTutorialGirl("MoveInGame", RelativeDirections.Right);
            }
            // The target cell comes from the ship's shoot range and move range. It is
            // Point.Unspecified when no cell qualifies.
            Point pt = GetMoveTargetPointShootDistance(moveShip, target);
            TutorialMoveObjectState moveState = new TutorialMoveObjectState(InputManager.Instance, pt);
            InputManager.Instance.SetState(moveState);
            InputManager.Instance.SelectObject(moveShip);
            
            // Removing before adding keeps one subscription even when the same ship is prompted
            // again, because removing a handler that is not there does nothing.
            moveShip.mthMoveEnd -= EndShipMoveHandler;
            moveShip.mthMoveEnd += EndShipMoveHandler;
        }
        /// <summary>
        /// The loop goes on while any of the player's ships can shoot or move. When none can and an
        /// enemy is still alive, the next round is requested.
        /// </summary>
        private void EndShipMoveHandler(Ship ship)
        {           
            if (ship.GetPlayer().IsAnyShipCanShoot() || ship.GetPlayer().IsAnyShipCanMove())
            {
                InstructShipControl(ship.GetPlayer(), null);
            }
            else
            {
                if (ship.GetPlayer().PlayerBattle.IsAnyEnemyAlive(ship.GetPlayer()))
                {
                    GameSettings.Instance.Player.RequestStartNextRound();
                }
            }
        }
        /// <summary>
        /// Shows the ship tip or the structure tip once per kind, then scripts the input. The
        /// attacker is selected under the normal player-object select state and a click at
        /// Vector3.zero is sent. After that the tutorial shoot state is entered and the target is
        /// selected in it.
        /// </summary>
        private void ShowAttack(ShootShip attacker, BattleObject target)
        {
            if (target.ObjectType == ObjectTypes.Ship && !m_AttackInfoShow)
            {
                m_AttackInfoShow = true;
                TutorialUtils.Instance.ShowTutorialGirl("AttackInGame", RelativeDirections.Right);
            }
            else if (target.ObjectType == ObjectTypes.Structure && !m_BuildingInfoShowed)
            {
                m_BuildingInfoShowed = true;
                TutorialUtils.Instance.ShowTutorialGirl("SelectShipyardAndPort", RelativeDirections.Left);
            }
            attacker.mthShootEnd -= EndShipShoot;
            attacker.mthShootEnd += EndShipShoot;
            InputManager.Instance.UnselectObject();
            InputManager.Instance.SetState(InputManager.Instance.SelectPlayerObjectState);
            InputManager.Instance.SelectObject(attacker);
            InputManager.Instance.ClickDown(Vector3.zero);

            TutorialSelectShootObjectState shootState = new TutorialSelectShootObjectState(InputManager.Instance);
            InputManager.Instance.SetState(shootState);
            InputManager.Instance.SelectObject(target);
            
        }
        /// <summary>
        /// Prompts again only while some ship can still shoot. Unlike the move handler, it never
        /// requests the next round.
        /// </summary>
        private void EndShipShoot(Ship ship)
        {
            if (ship.GetPlayer().IsAnyShipCanShoot())
            {
                InstructShipControl(ship.GetPlayer(), null);
            }
        }
        /// <summary>
        /// Among the target's neighbour cells within the ship's remaining shoot radius, picks the
        /// free cell closest to the ship. It then cuts the move down to what the ship can reach
        /// this turn. It returns Point.Unspecified when every such cell is an obstacle.
        /// </summary>
        private static Point GetMoveTargetPointShootDistance(ShootShip ship, BattleObject target)
        {
            Point[] targetNeigbors = MapManager.Instance.GetCellNeighborsIndexes(target.MapPosition, ship.ShootRadiusLeft);
            int minDist = int.MaxValue;
            Point movePt = Point.Unspecified;
            for (int i = 0; i < targetNeigbors.Length; i++)
            {
                int dist = MapManager.Instance.CellsDistance(targetNeigbors[i], ship.MapPosition);
                if (dist < minDist && !MapManager.Instance.CheckObstacle(targetNeigbors[i]))
                {
                    minDist = dist;
                    movePt = targetNeigbors[i];
                }
            }
            if (movePt != Point.Unspecified)
            {
                return GetPointToMove(ship, movePt);
            }
            return movePt;
        }
        /// <summary>
        /// Walks the path to movePt and keeps the path cell farthest from the ship whose cell
        /// distance is still within MoveRadiusLeft. Example: with move radius 3 and path cells at
        /// distances 1, 2, 3 and 4, the cell at distance 3 is returned. The distance starts at 0
        /// and must strictly grow, so the ship's own cell is never picked. A path with no cell in
        /// range gives Point.Unspecified.
        /// </summary>
        private static Point GetPointToMove(Ship ship, Point movePt)
        {
            //что сделать, чтоб он дошел до самой дальней точки
            Point[] mPath = MapManager.Instance.GetPathCellIndex(ship.MapPosition, movePt, ship.MoveType);
            Point retPoint = Point.Unspecified;
            int distance = 0;
            foreach (Point pt in mPath)
            {
                int dist = MapManager.Instance.CellsDistance(ship.MapPosition, pt);
                if (dist <= ship.MoveRadiusLeft && dist > distance)
                {
                    retPoint = pt;
                    distance = dist;
                }
            }
            return retPoint;
        }
    }
}
