/*
 * Drives a computer-controlled player's turn in a battle as a chain of requests and completion
 * callbacks. StartRound marks this player's hidden bombs and their delta cells as Hill obstacles,
 * then lets towers fire one at a time, resuming through EndTowerShoot until no tower can fire.
 * DoAction then issues one move (resumed by EndShipMove) or one group attack (resumed by
 * EndShipsShoot or ShipDestroyed counting m_ShootCount down), and runs again from those callbacks.
 * When it requests nothing, ActionEnd clears the bomb cells and requests the next round;
 * m_AlreadyMovedShips persists across these calls so each ship is offered a move once per cycle.
 */
using System.Collections.Generic;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Structures;
using melritec.unity.pirates.island;
using UnityEngine;

namespace melritec.unity.pirates.Battle {
    public class AIManager {
        /// <summary>
        /// Number of attacker completions still awaited for the current group attack. It is set to
        /// the attacker count before RequestAttack and decremented by EndShipsShoot or
        /// ShipDestroyed; the decrement that reaches zero resumes DoAction.
        /// </summary>
        private int m_ShootCount;
        /// <summary>
        /// IDs of ships already offered a move in the current cycle. It is not reset per round;
        /// GetNextMoveShipOrNull clears it once its size reaches the number of living ships.
        /// </summary>
        private HashSet<int> m_AlreadyMovedShips = new HashSet<int>();

        public AIManager() {
        }

        public void StartRound(BattlePlayer player) {
            // Hidden bombs (IsVisible false) and their delta cells become Hill for the turn.
            // ActionEnd sets the same cells back to None, so both loops must select the same
            // bombs.
            foreach (BattleObject battleObject in player.GetObjects().Values) {
                if (!battleObject.IsDestroyed() && battleObject.ObjectType == ObjectTypes.Bomb) {
                    Bomb bomb = (Bomb)battleObject;
                    if (!bomb.IsVisible) {
                        MapManager.Instance.SetCellObstacleType(bomb.MapPosition, ObstacleType.Hill);
                        foreach (Point toHill in bomb.GetDeltaPoints()) {
                            MapManager.Instance.SetCellObstacleType(toHill, ObstacleType.Hill);
                        }
                    }
                }
            }
            // Towers act first. DoAction starts here only when TowerShoot requests no shot;
            // otherwise EndTowerShoot continues the chain after the shot.
            if (!TowerShoot(player)) {
                DoAction(player);
            }
        }

        /// <summary>
        /// Repeats the tower check after each tower shot. Example: with two ready towers, the first
        /// fires, this callback lets the second fire, and the next callback finds none and starts
        /// DoAction.
        /// </summary>
        private void EndTowerShoot(Ship ship) {
            BattlePlayer player = ship.GetPlayer();
            if (!TowerShoot(player)) {
                DoAction(player);
            }
        }

        /// <summary>
        /// Requests at most one tower shot per call and returns true if it did. A tower qualifies
        /// only when alive, able to attack, with ShootRadiusLeft above zero and with a target from
        /// GetTowerTarget.
        /// </summary>
        private bool TowerShoot(BattlePlayer player) {
            Dictionary<int, BattleObject> objects = player.GetObjects();
            foreach (BattleObject battleObject in objects.Values) {
                if (battleObject.ObjectType == ObjectTypes.Tower) {
                    Tower tower = battleObject as Tower;
                    if (!tower.IsDestroyed() && tower.CanAttack() && tower.ShootRadiusLeft > 0) {
                        BattleObject target = GetTowerTarget(tower, player);
                        if (target != null) {
                            // The handler is attached before the request, so the completion
                            // callback is in place when the shot ends.
                            tower.mthShootEnd += EndTowerShoot;
                            // Zeroing ShootRadiusLeft makes this tower fail the ShootRadiusLeft >
                            // 0 check on the next scan, which is what lets the tower loop end.
                            tower.SetShootRadiusLeft(0);
                            tower.SetShootCountLeft(tower.ShootRadiusLeft - 1);
                            // The request goes through GameSettings.Instance.Player, not through
                            // the player argument.
                            GameSettings.Instance.Player.RequestAttack(new[] { tower.ID }, target.ID);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Picks, across all enemy players, the object with the lowest CurrentHealth that
        /// tower.CanShoot accepts. Ties keep the first one found in enumeration order, and the
        /// result is null when nothing qualifies.
        /// </summary>
        private BattleObject GetTowerTarget(Tower tower, BattlePlayer player) {
            int[] playerIds = player.PlayerBattle.GetPlayerIDs();
            BattleObject target = null;
            foreach (int playerId in playerIds) {
                BattlePlayer playerEnemy = player.PlayerBattle.GetPlayer(playerId);
                if (playerEnemy.ItsEnemy(player)) {
                    Dictionary<int, BattleObject> objects = playerEnemy.GetObjects();
                    foreach (BattleObject battleObject in objects.Values) {
                        if (tower.CanShoot(battleObject)) {
                            if (target == null || battleObject.CurrentHealth < target.CurrentHealth) {
                                target = battleObject;
                            }
                        }
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Each call issues at most one move or one group attack request and then returns, relying
        /// on the callbacks to call it again. Only when no request is made does it fall through to
        /// ActionEnd. With no enemy alive, it returns without calling ActionEnd.
        /// </summary>
        protected virtual void DoAction(BattlePlayer player) {
            if (!player.PlayerBattle.IsAnyEnemyAlive(player)) {
                return;
            }
            Ship ship = null;
            // Bounds the do-while loop. With 3 ships the condition gives 2 > 0, 1 > 0, then 0, so
            // there are at most 3 iterations; destroyed ships are included in this count.
            int shipCount = player.GetShips().Count;
            // Computed once before the loop: the ObjectiveRequired enemy that the most own
            // shooters can hit right now. When null, each ship acts alone; when set, other ships
            // are moved into range of it instead.
            BattleObject bestTarget = GetBestTargetToAttack(player);
            do {
                ship = GetNextMoveShipOrNull(player);
                if (ship == null) {
                    break;
                }
                // Without a common target, the ship regroups with its nearest ally if that ally is
                // 3 to 6 cells away. Otherwise shooters go for the nearest target, and heal ships
                // head for the most damaged ally.
                if (bestTarget == null) {
                    Point targetPoint = Point.Unspecified;
                    // The ally search covers ships of every player that is not an enemy, not only
                    // this player.
                    Ship nearestFriendShip = GetNearestAlliasShip(ship);
                    if (nearestFriendShip != null && !nearestFriendShip.HasEffect(ShipEffect.Unstoppable)) {
                        int distance = MapManager.Instance.CellsDistance(nearestFriendShip.MapPosition, ship.MapPosition);
                        // Example: an ally at distance 4 leads to a move toward it; at distance 2
                        // or 7 the ship acts on targets instead.
                        if (distance <= 6 && distance >= 3) {
                            targetPoint = GetMoveTargetPoint(ship, nearestFriendShip);
                        }
                        else {
                            // Ships that are not heal ships are treated as ShootShip here and in
                            // the other branches below.
                            if (!Shipyard.IsHealShip(ship.ShipType)) {
                                ShootShip shootShip = ship as ShootShip;
                                if (shootShip.ShootRadiusLeft > 0) {
                                    BattleObject target = GetNearestTarget(shootShip);
                                    if (target != null) {
                                        // A target within remaining shoot radius becomes
                                        // bestTarget and no move is requested. Later iterations
                                        // then take the helper-moving branch, and after the loop
                                        // the group attack fires at it.
                                        if (MapManager.Instance.CellsDistance(shootShip.MapPosition, target.MapPosition) <= shootShip.ShootRadiusLeft) {
                                            bestTarget = target;
                                        }
                                        else {
                                            targetPoint = GetMoveTargetPointShootDistance(shootShip, target);
                                        }
                                    }
                                }
                            }
                            else {
                                Ship target = GetHealTarget(ship);
                                if (target == null) {
                                    // Continue in a do-while jumps to the loop condition. The ship
                                    // stays marked in m_AlreadyMovedShips and the remaining count
                                    // still drops.
                                    continue;
                                }
                                targetPoint = GetMoveTargetPoint(ship, target);
                            }
                        }
                    }
                    else {
                        // With no ally at all, shooters engage the nearest target, while heal
                        // ships retreat from it.
                        BattleObject nearestTarget = GetNearestTarget(ship);
                        if (nearestTarget != null) {
                            if (!Shipyard.IsHealShip(ship.ShipType)) {
                                ShootShip shootShip = ship as ShootShip;
                                if (shootShip.ShootRadiusLeft > 0) {
                                    if (MapManager.Instance.CellsDistance(shootShip.MapPosition, nearestTarget.MapPosition) <= shootShip.ShootRadiusLeft) {
                                        bestTarget = nearestTarget;
                                    }
                                    else {
                                        targetPoint = GetMoveTargetPointShootDistance(shootShip, nearestTarget);
                                    }
                                }
                            }
                            else {
                                targetPoint = Retreat(ship, nearestTarget.MapPosition);
                            }
                        }

                    }
                    // A move request ends this call, and EndShipMove resumes DoAction after the
                    // move. The ship was already marked by GetNextMoveShipOrNull.
                    if (targetPoint != Point.Unspecified) {
                        ship.mthMoveEnd += EndShipMove;
                        GameSettings.Instance.Player.RequestMove(ship.ID, targetPoint);
                        return;
                    }
                }
                else {
                    // With a common target, the helper to move is chosen from the other living
                    // ships instead of the ship just picked. The choice is a shooter that cannot
                    // yet shoot bestTarget, or a heal ship that has a heal target.
                    int bestDamage = 0;
                    Dictionary<int, Ship> ships = player.GetShips();
                    Point targetPoint = Point.Unspecified;
                    Ship bestShip = null;
                    foreach (Ship shootShip in ships.Values) {
                        if (shootShip.ID == ship.ID || shootShip.IsDestroyed()) {
                            continue;
                        }
                        if (!Shipyard.IsHealShip(shootShip.ShipType)) {
                            int distance = MapManager.Instance.CellsDistance(shootShip.MapPosition, bestTarget.MapPosition);
                            ShootShip aliveShootShip = (ShootShip)shootShip;
                            if (!aliveShootShip.CanShoot(bestTarget)) {
                                // The bestShip == null clause takes the first eligible shooter
                                // even when it cannot reach. A later shooter replaces it only if
                                // reachable with higher Damage. Example: first chosen with Damage
                                // 10; a reachable one with 8 does not replace it, one with 12
                                // does.
                                if (((distance <= aliveShootShip.MoveRadiusLeft + aliveShootShip.ShootRadiusLeft) && aliveShootShip.Damage > bestDamage) || bestShip == null) {
                                    bestShip = aliveShootShip;
                                    targetPoint = GetMoveTargetPointShootDistance(aliveShootShip, bestTarget);
                                    bestDamage = aliveShootShip.Damage;
                                }
                            }
                        }
                        else {
                            // A heal ship with a heal target overrides any earlier choice, but
                            // leaves bestDamage unchanged for the shooters that follow.
                            Ship healTarget = GetHealTarget(shootShip);
                            if (healTarget != null) {
                                bestShip = shootShip;
                                targetPoint = GetMoveTargetPoint(shootShip, healTarget);
                            }
                        }
                    }
                    if (bestShip != null && targetPoint != Point.Unspecified) {
                        // The helper is marked by hand because it did not come from
                        // GetNextMoveShipOrNull.
                        m_AlreadyMovedShips.Add(bestShip.ID);
                        bestShip.mthMoveEnd += EndShipMove;
                        GameSettings.Instance.Player.RequestMove(bestShip.ID, targetPoint);
                        return;
                    }
                }
            }
            while (ship != null && --shipCount > 0);
            if (bestTarget != null) {
                // Group attack on bestTarget with every shooter that can reach it now, as listed
                // by GetAttackersCanAttackTarget.
                List<ShootShip> attackers = GetAttackersCanAttackTarget(player, bestTarget);
                if (bestTarget != null && attackers != null && attackers.Count > 0) {
                    foreach (ShootShip attacker in attackers) {
                        // Each attacker counts down once, either when its shot ends or when it is
                        // destroyed.
                        attacker.mthShootEnd += EndShipsShoot;
                        attacker.OnDestroy += ShipDestroyed;
                    }
                    int[] ids = GetAttackerIDs(attackers);
                    // Example: 3 attackers set the count to 3; after three completions it reaches
                    // 0 and DoAction runs again.
                    m_ShootCount = ids.Length;
                    GameSettings.Instance.Player.RequestAttack(ids, bestTarget.ID);
                    return;
                }
            }
            // Reached only when this call requested neither a move nor an attack.
            ActionEnd(player);
        }

        /// <summary>
        /// Restores the bomb cells marked as Hill in StartRound before requesting the next round.
        /// </summary>
        private void ActionEnd(BattlePlayer player) {
            foreach (BattleObject battleObject in player.GetObjects().Values) {
                if (!battleObject.IsDestroyed() && battleObject.ObjectType == ObjectTypes.Bomb) {
                    Bomb bomb = (Bomb)battleObject;
                    if (!bomb.IsVisible) {
                        MapManager.Instance.SetCellObstacleType(bomb.MapPosition, ObstacleType.None);
                        foreach (Point toHill in bomb.GetDeltaPoints()) {
                            MapManager.Instance.SetCellObstacleType(toHill, ObstacleType.None);
                        }
                    }
                }
            }
            GameSettings.Instance.Player.RequestStartNextRound();
        }

        /// <summary>
        /// Continuation after a requested move; the next action is chosen from the new positions.
        /// </summary>
        private void EndShipMove(Ship ship) {
            DoAction(ship.GetPlayer());
        }

        private void EndShipsShoot(Ship ship) {
            // Detaching OnDestroy stops an attacker that has already fired from counting down a
            // second time if it is destroyed later.
            ship.OnDestroy -= ShipDestroyed;
            if (--m_ShootCount <= 0) {
                DoAction(ship.GetPlayer());
            }
        }

        /// <summary>
        /// Counts an attacker's destruction as its completion, so the chain still resumes when that
        /// attacker cannot report a finished shot.
        /// </summary>
        private void ShipDestroyed(BattleObject ship) {
            ship.OnDestroy -= ShipDestroyed;
            if (--m_ShootCount <= 0) {
                DoAction(ship.GetPlayer());
            }
        }

        /// <summary>
        /// Returns the first living, unmarked ship with MoveRadiusLeft above zero and marks it.
        /// Returns null when no such ship remains.
        /// </summary>
        private Ship GetNextMoveShipOrNull(BattlePlayer player) {
            Dictionary<int, Ship> ships = player.GetShips();
            // Example: 4 ships with 1 destroyed and 3 IDs marked clears the set, so every ship is
            // offered again. The check compares counts only, and the set may still hold IDs of
            // ships destroyed after being marked.
            if (m_AlreadyMovedShips.Count >= (ships.Count - GetDestroyedShipsCount(player))) {
                m_AlreadyMovedShips.Clear();
            }
            foreach (Ship ship in ships.Values) {
                if (!m_AlreadyMovedShips.Contains(ship.ID) && !ship.IsDestroyed()  && ship.MoveRadiusLeft > 0) {
                    m_AlreadyMovedShips.Add(ship.ID);
                    return ship;
                }
            }
            return null;
        }

        private int GetDestroyedShipsCount(BattlePlayer player) {
            int destroyed = 0;
            Dictionary<int, Ship> ships = player.GetShips();
            foreach (Ship ship in ships.Values) {
                if (ship.IsDestroyed()) {
                    ++destroyed;
                }
            }
            return destroyed;
        }

        /// <summary>
        /// The strict &gt; keeps the first target on ties. Because maxAttackers starts at 0, a
        /// target nobody can hit is never chosen, and the result is null when no ObjectiveRequired
        /// target has an attacker.
        /// </summary>
        private static BattleObject GetBestTargetToAttack(BattlePlayer player) {
            int maxAttackers = 0;
            BattleObject bestTarget = null;
            int[] playerIds = player.PlayerBattle.GetPlayerIDs();
            foreach (int playerId in playerIds) {
                BattlePlayer playerEnemy = player.PlayerBattle.GetPlayer(playerId);
                if (playerEnemy.ItsEnemy(player)) {
                    Dictionary<int, BattleObject> objects = playerEnemy.GetObjects();
                    foreach (BattleObject target in objects.Values) {
                        if (!target.IsDestroyed()) {
                            List<ShootShip> attackers = GetAttackersCanAttackTarget(player, target);
                            if (attackers != null) {
                                if (attackers.Count > maxAttackers && target.ObjectiveRequired) {
                                    bestTarget = target;
                                    maxAttackers = attackers.Count;
                                }
                            }
                        }
                    }
                }
            }
            return bestTarget;
        }

        /// <summary>
        /// Collects shooters for which CanShoot accepts the target. For a structure, it also adds
        /// any shooter with a delta cell in the ring above ExcludeShootRadius and up to
        /// ShootRadiusLeft. Example: with exclude 1 and radius 4, a cell at distance 3 counts but
        /// cells at 1 or 5 do not.
        /// </summary>
        private static List<ShootShip> GetAttackersCanAttackTarget(BattlePlayer player, BattleObject target) {
            List<ShootShip> attackers = new List<ShootShip>();
            Dictionary<int, Ship> ships = player.GetShips();
            foreach (Ship ship in ships.Values) {
                if (!Shipyard.IsHealShip(ship.ShipType)) {
                    ShootShip shootShip = (ShootShip)ship;
                    if (shootShip.CanShoot(target)) {
                        attackers.Add(shootShip);
                    }
                    else if (target.ObjectType == ObjectTypes.Structure) {
                        Structure structure = (Structure)target;
                        Point[] toStructCells = structure.GetDeltaPoints();
                        foreach (Point cell in toStructCells) {
                            int distance = MapManager.Instance.CellsDistance(shootShip.MapPosition, cell);
                            if (distance <= shootShip.ShootRadiusLeft && distance > shootShip.ExcludeShootRadius) {
                                attackers.Add(shootShip);
                                // Stops after the first qualifying cell so a shooter is added only
                                // once.
                                break;
                            }
                        }
                    }
                }
            }
            return attackers;
        }

        /// <summary>
        /// Keeps the order of the attacker list.
        /// </summary>
        private static int[] GetAttackerIDs(List<ShootShip> ships) {
            List<int> attackers = new List<int>();
            foreach (ShootShip ship in ships) {
                attackers.Add(ship.ID);
            }
            return attackers.ToArray();
        }

        /// <summary>
        /// Measures distance as path length from the target to the reachable cell
        /// GetMoveTargetPoint picks, ignoring zero-length paths. The first pass covers
        /// ObjectiveRequired targets; other targets are searched only if that pass finds nothing.
        /// </summary>
        private static BattleObject GetNearestTarget(Ship ship) {
            BattleObject targetReturn = null;
            int minDistance = int.MaxValue;
            BattlePlayer player = ship.GetPlayer();
            int[] playerIds = player.PlayerBattle.GetPlayerIDs();
            foreach (int playerId in playerIds) {
                BattlePlayer playerEnemy = player.PlayerBattle.GetPlayer(playerId);
                if (playerEnemy.ItsEnemy(player)) {
                    Dictionary<int, BattleObject> objects = playerEnemy.GetObjects();
                    foreach (BattleObject target in objects.Values) {
                        if (!target.IsDestroyed() && target.ObjectiveRequired) {
                            Point targetMovePoint = GetMoveTargetPoint(ship, target);
                            int distance = MapManager.Instance.GetPathPosition(target.MapPosition, targetMovePoint, ship.MoveType).Length;
                            if (distance > 0 && distance < minDistance) {
                                targetReturn = target;
                                minDistance = distance;
                            }
                            else if (target.ObjectType == ObjectTypes.Structure) {
                                Structure structure = (Structure)target;
                                Point[] toStructCells = structure.GetDeltaPoints();
                                foreach (Point toStruct in toStructCells) {
                                    int cellStructDistance = MapManager.Instance.GetPathCellIndex(toStruct, targetMovePoint, ship.MoveType).Length;
                                    if (cellStructDistance > 0 && cellStructDistance < minDistance) {
                                        minDistance = cellStructDistance;
                                        targetReturn = target;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Fallback pass over targets that are not ObjectiveRequired, used only when the first
            // pass found nothing; structure delta cells are not considered here.
            if (targetReturn == null) {
                minDistance = int.MaxValue;
                foreach (int playerId in playerIds) {
                    BattlePlayer playerEnemy = player.PlayerBattle.GetPlayer(playerId);
                    if (playerEnemy.ItsEnemy(player)) {
                        Dictionary<int, BattleObject> objects = playerEnemy.GetObjects();
                        foreach (BattleObject target in objects.Values) {
                            if (!target.IsDestroyed() && !target.ObjectiveRequired) {
                                Point targetMovePoint = GetMoveTargetPoint(ship, target);
                                int distance = MapManager.Instance.GetPathPosition(target.MapPosition, targetMovePoint, ship.MoveType).Length;
                                if (distance > 0 && distance < minDistance) {
                                    targetReturn = target;
                                    minDistance = distance;
                                }
                            }
                        }
                    }
                }
            }
            return targetReturn;
        }

        /// <summary>
        /// Uses straight cell distance from the ship rather than path length. Unlike
        /// GetNearestTarget there is no greater-than-zero filter, so a target at distance 0 counts.
        /// </summary>
        protected static BattleObject GetNearestShootTarget(Ship ship) {
            BattleObject target = null;
            int minDistance = int.MaxValue;
            BattlePlayer player = ship.GetPlayer();
            int[] playerIds = player.PlayerBattle.GetPlayerIDs();
            foreach (int playerId in playerIds) {
                BattlePlayer playerEnemy = player.PlayerBattle.GetPlayer(playerId);
                if (playerEnemy.ItsEnemy(player)) {
                    Dictionary<int, BattleObject> objects = playerEnemy.GetObjects();
                    foreach (BattleObject targetBattle in objects.Values) {
                        if (!targetBattle.IsDestroyed() && targetBattle.ObjectiveRequired) {
                            int distance = MapManager.Instance.CellsDistance(ship.MapPosition, targetBattle.MapPosition);
                            if (distance < minDistance) {
                                target = targetBattle;
                                minDistance = distance;
                            }
                            else if (targetBattle.ObjectType == ObjectTypes.Structure) {
                                Structure structure = (Structure)targetBattle;
                                Point[] toStructCells = structure.GetDeltaPoints();
                                foreach (Point toStruct in toStructCells) {
                                    int cellStructDistance = MapManager.Instance.CellsDistance(ship.MapPosition, toStruct);
                                    if (cellStructDistance < minDistance) {
                                        minDistance = cellStructDistance;
                                        target = targetBattle;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Nearest living ship of any non-enemy player by cell distance, excluding obj itself by
        /// ID. Returns null when there is none.
        /// </summary>
        private static Ship GetNearestAlliasShip(BattleObject obj) {
            int minDistance = int.MaxValue;
            Ship target = null;
            BattlePlayer player = obj.GetPlayer();
            int[] playerIds = player.PlayerBattle.GetPlayerIDs();
            foreach (int playerId in playerIds) {
                BattlePlayer friendlyPlayer = player.PlayerBattle.GetPlayer(playerId);
                if (!friendlyPlayer.ItsEnemy(player)) {
                    Dictionary<int, Ship> ships = friendlyPlayer.GetShips();
                    foreach (Ship ship in ships.Values) {
                        if (!ship.IsDestroyed() && ship.ID != obj.ID) {
                            int distance = MapManager.Instance.CellsDistance(ship.MapPosition, obj.MapPosition);
                            if (distance < minDistance) {
                                target = ship;
                                minDistance = distance;
                            }
                        }
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Among the cells reachable within MoveRadiusLeft, picks the one with the shortest path to
        /// the target or to any structure delta cell. Zero-length paths are skipped, and the result
        /// stays Unspecified if every path is empty.
        /// </summary>
        private static Point GetMoveTargetPoint(Ship moveShip, BattleObject target) {
            Point[] cellFrom = MapManager.Instance.GetCellNeighborsIndexesReachable(moveShip.MapPosition, moveShip.MoveRadiusLeft, moveShip.MoveType);
            Point targetMovePoint = Point.Unspecified;
            int minDistance = int.MaxValue;
            for (int i = 0; i < cellFrom.Length; i++) {
                int distance = MapManager.Instance.GetPathCellIndex(target.MapPosition, cellFrom[i], moveShip.MoveType).Length;
                if (distance > 0 && distance < minDistance) {
                    minDistance = distance;
                    targetMovePoint = cellFrom[i];
                }
                if (target.ObjectType == ObjectTypes.Structure) {
                    Structure structure = (Structure)target;
                    Point[] toStructCells = structure.GetDeltaPoints();
                    foreach (Point toStruct in toStructCells) {
                        int cellStructDistance = MapManager.Instance.GetPathCellIndex(toStruct, cellFrom[i], moveShip.MoveType).Length;
                        if (cellStructDistance > 0 && cellStructDistance < minDistance) {
                            minDistance = cellStructDistance;
                            targetMovePoint = cellFrom[i];
                        }
                    }
                }
            }
            return targetMovePoint;
        }

        private static Point GetMoveTargetPointShootDistance(ShootShip ship, BattleObject target) {
            Point[] cellFrom = MapManager.Instance.GetCellNeighborsIndexesReachable(ship.MapPosition, ship.MoveRadiusLeft, ship.MoveType);
            Point targetMovePoint = Point.Unspecified;
            int minDistance = int.MaxValue;
            foreach (Point cell in cellFrom) {
                // Path length minus one. A path of length 1 gives 0 and is skipped by the
                // greater-than-zero check.
                int distance = MapManager.Instance.GetPathCellIndex(target.MapPosition, cell, ship.MoveType).Length - 1;
                // The check compares Max(distance, ShootRadiusLeft) but stores the raw distance.
                // Example, radius 3, distances 5, 2, 1: 5 is taken, then 2 (max 3 < 5), while 1
                // fails (3 < 2 is false). Once a cell within radius is stored, later cells win
                // only through structure cells.
                if (distance > 0 && Mathf.Max(distance, ship.ShootRadiusLeft) < minDistance) {
                    minDistance = distance;
                    targetMovePoint = cell;
                }
                if (target.ObjectType == ObjectTypes.Structure) {
                    Structure structure = (Structure)target;
                    Point[] toStructCells = structure.GetDeltaPoints();
                    foreach (Point toStruct in toStructCells) {
                        int cellStructDistance = MapManager.Instance.GetPathCellIndex(toStruct, cell, ship.MoveType).Length - 1;
                        if (cellStructDistance > 0 && cellStructDistance < minDistance) {
                            minDistance = cellStructDistance;
                            targetMovePoint = cell;
                        }
                    }
                }
            }
            return targetMovePoint;
        }

        /// <summary>
        /// Picks the reachable cell farthest from target by straight cell distance, keeping the
        /// first on ties. Since maxDistance starts at 0, the result stays Unspecified when no
        /// reachable cell is farther than 0.
        /// </summary>
        private static Point Retreat(Ship ship, Point target) {
            Point[] cellFrom = MapManager.Instance.GetCellNeighborsIndexesReachable(ship.MapPosition, ship.MoveRadiusLeft, ship.MoveType);
            Point targetMovePoint = Point.Unspecified;
            int maxDistance = 0;
            for (int i = 0; i < cellFrom.Length; i++) {
                int distance = MapManager.Instance.CellsDistance(target, cellFrom[i]);
                if (distance > maxDistance) {
                    maxDistance = distance;
                    targetMovePoint = cellFrom[i];
                }
            }
            return targetMovePoint;
        }

        /// <summary>
        /// Chooses the allied ship missing the most health (Health minus CurrentHealth), excluding
        /// itself, destroyed ships, and ships within one cell. Because maxHelth starts at 0,
        /// undamaged ships are never chosen, and the result is null if no ally is damaged.
        /// </summary>
        private static Ship GetHealTarget(Ship ship) {
            Ship healTarget = null;
            BattlePlayer player = ship.GetPlayer();
            int[] playerIds = player.PlayerBattle.GetPlayerIDs();
            int maxHelth = 0;
            foreach (int playerId in playerIds) {
                BattlePlayer playerFriend = player.PlayerBattle.GetPlayer(playerId);
                if (!ship.GetPlayer().ItsEnemy(playerFriend)) {
                    Dictionary<int, Ship> ships = playerFriend.GetShips();
                    foreach (Ship shipFriend in ships.Values) {
                        if (shipFriend.ID != ship.ID && !shipFriend.IsDestroyed() && shipFriend.Health - shipFriend.CurrentHealth > maxHelth && MapManager.Instance.CellsDistance(ship.MapPosition, shipFriend.MapPosition) > 1) {
                            healTarget = shipFriend;
                            maxHelth = shipFriend.Health - shipFriend.CurrentHealth;
                        }
                    }
                }
            }
            return healTarget;
        }
    }
}
