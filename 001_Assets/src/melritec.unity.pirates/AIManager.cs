/*
 * Runs the computer-controlled side's turn in a turn-based grid battle. DoTurn starts the
 * processUnits coroutine, which sorts all living units into the AI's own side and its opponents,
 * casts any usable active skills, then moves at most one unit and fires one group volley before
 * calling the turn-end callback. The static helpers do the target picking and pathfinding for that
 * coroutine, all in whole-cell distances from MapManager. Init must run before DoTurn, because it
 * sets the faction, the difficulty and the skill controller that the turn reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.activeSkills;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.inGame;

namespace melritec.unity.pirates
{
	public class AIManager : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so the last AIManager to wake is the one other code reaches through this
		/// field.
		/// </summary>
		public static AIManager Instance;

		/// <summary>
		/// The AI-controlled faction whose units take turns. It stays null until Init, and DoTurn
		/// does nothing while it is null.
		/// </summary>
		private FactionManager _faction;

		/// <summary>
		/// Rebuilt at the start of every turn: _enemies holds living units of every faction other
		/// than Faction.AI, and _allies holds the AI faction's living units.
		/// </summary>
		private readonly List<Unit> _enemies = new List<Unit>();
		private readonly List<Unit> _allies = new List<Unit>();

		/// <summary>
		/// Static, so it is shared with the static targeting helpers. Init always sets it to Hard,
		/// which turns on the widened shoot radius, the kill-first filter and the class priority
		/// table in GetShootTarget.
		/// </summary>
		private static MissionDifficulty _dfclt;
		/// <summary>
		/// Round-robin cursor into _faction.Units. It persists between turns, so each turn
		/// continues from the unit after the last one chosen.
		/// </summary>
		private int m_MoveIndex;


		/// <summary>
		/// Taken from UIInfoBar in Init; its ActiveSkills list is walked at the start of each turn
		/// outside dungeon missions.
		/// </summary>
		private EnemyActiveSkillController m_ActiveSkillController;

		/// <summary>
		/// Class preference tables: a lower number means a more wanted target.
		/// GetBestPriorityTarget picks the row by the shooter's unitType cast to int, so only
		/// classes whose value is 0–4 have a row, and both target classes must be among the six
		/// keys of that row.
		/// </summary>
		private static Dictionary<UnitClassType, int>[] Priorities = {
			new Dictionary<UnitClassType, int> {
				{UnitClassType.Artillery, 0},
				{UnitClassType.Scout, 1},
				{UnitClassType.Support, 2},
				{UnitClassType.Heavy, 3},
				{UnitClassType.Light, 4},
				{UnitClassType.Assault, 5}
			},
			new Dictionary<UnitClassType, int> {
				{UnitClassType.Assault, 0},
				{UnitClassType.Scout, 1},
				{UnitClassType.Heavy, 2},
				{UnitClassType.Artillery, 3},
				{UnitClassType.Support, 4},
				{UnitClassType.Light, 5}
			},
			new Dictionary<UnitClassType, int> {
				{UnitClassType.Artillery, 0},
				{UnitClassType.Assault, 1},
				{UnitClassType.Scout, 2},
				{UnitClassType.Heavy, 3},
				{UnitClassType.Support, 4},
				{UnitClassType.Light, 5}
			},
			new Dictionary<UnitClassType, int> {
				{UnitClassType.Assault, 0},
				{UnitClassType.Scout, 1},
				{UnitClassType.Artillery, 2},
				{UnitClassType.Support, 3},
				{UnitClassType.Heavy, 4},
				{UnitClassType.Light, 5}
			},
			new Dictionary<UnitClassType, int> {
				{UnitClassType.Scout, 0},
				{UnitClassType.Artillery, 1},
				{UnitClassType.Assault, 2},
				{UnitClassType.Support, 3},
				{UnitClassType.Heavy, 4},
				{UnitClassType.Light, 5}
			}
		};

		#region Init

		/// <summary>
		/// Called once when the AI turn is over, including the early end when the faction at index
		/// 1 has no living units.
		/// </summary>
		public delegate void TurnEndDelegate();

		void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Must run before DoTurn. It reads UIInfoBar.Instance, so the info bar has to exist by
		/// then.
		/// </summary>
		public void Init(FactionManager faction)
		{
			_dfclt = MissionDifficulty.Hard;
			_faction = faction;

			m_ActiveSkillController = UIInfoBar.Instance.EnemyActiveSkillController;
		}
		#endregion

		#region AI Moving

		/// <summary>
		/// Player movement input is switched off before the coroutine starts. The coroutine itself
		/// never turns it back on; it ends by invoking mth.
		/// </summary>
		public void DoTurn(TurnEndDelegate mth)
		{
			if (_faction == null)
			{
				Log.Info("AIManager.DoTurn faction manager is null");
				return;
			}

			InputManager.Instance.EnableMovingInput = false;
			StartCoroutine(processUnits(mth));
		}

		/// <summary>
		/// Order per turn: a short delay, rebuild both lists, use skills, maybe end early, pick the
		/// round-robin unit, then one move and at most one group shot. After every move the attack
		/// plan is recomputed, because positions have changed.
		/// </summary>
		IEnumerator processUnits(TurnEndDelegate mth)
		{

			yield return new WaitForSeconds(0.3f);

			Unit moveUnit = null;
			Vector3[] path = null;
			List<Unit> attackers = null;
			BaseObject target = null;


			_enemies.Clear();
			_allies.Clear();

			// Classification is by faction id only, so every non-AI faction counts as an opponent.
			foreach (FactionManager fm in SceneManager.Instance.factions)
			{
				foreach (Unit u in fm.Units)
				{
					if (u.IsDead)
						continue;
					if (fm.FactionId == Faction.AI)
						_allies.Add(u);
					else
						_enemies.Add(u);
				}
			}
			// Skills are skipped in dungeon missions. Otherwise each available skill is tried once
			// in list order.
			if (Mission.GameType != MissionGameType.Dungeon)
			{
				foreach (BaseActiveSkill skill in m_ActiveSkillController.ActiveSkills)
				{
					if (skill.SkillAvailableToUse)
					{
						BaseObject rndtarget = null;
						// Positive skills such as heals aim at the AI's own units, and all others
						// aim at its opponents.
						if (skill.isPositive)
						{
							rndtarget = GetActiveSkillTarget(skill.SkillType, _allies);
						}
						else
						{
							rndtarget = GetActiveSkillTarget(skill.SkillType, _enemies);
						}
						if (rndtarget != null)
						{
							if (skill.GetCast(rndtarget))
							{
								CameraManager.Instance.MoveCameraToPosition(rndtarget.transform.position);
								Log.Info("Use skill: " + skill.GetType());
								while (skill.isAnimationPlayed)
									yield return new WaitForSeconds(0.2f);
								// If the mission status check fails after the skill animation, the
								// coroutine stops without calling mth and without marking the
								// skill as used.
								if (!Mission.Instance.CheckMissionStatus(null))
									yield break;
								m_ActiveSkillController.ActiveSkillUsed(skill);
							}
						}
					}
				}
			}

			// When the faction at index 1 has no living units left, the turn ends right after the
			// skills, with no movement or shooting.
			if (SceneManager.Instance.factions[1].AliveUnitsCount <= 0)
			{
				if (mth != null)
				{
					mth();
				}
				yield break;
			}

			// Advances the round-robin cursor, so the first unit considered is the one after the
			// previous turn's mover.
			SetNextUnit(out moveUnit);

			// Computes the best shared target before anything moves. A null target means no AI
			// unit can currently hit any opponent.
			attackers = GetBestTargetToAttack(_enemies, out target);
			int unitsCount = _faction.Units.Count;
			// The loop finishes after one pass via the final break. Only the continue branches go
			// round again: each picks the next unit and decrements unitsCount, so at most
			// Units.Count tries are made to find a unit that has a usable path.
			while (unitsCount > 0)
			{
				// Artillery standing next to an opponent (1 cell or less) first steps to the
				// reachable cell farthest from it, then re-plans the attack.
				if (moveUnit.unitType == UnitClassType.Artillery)
				{
					Unit nearestTarget = GetNearestTarget(moveUnit, _enemies);
					int distToTarget = MapManager.Instance.CellsDistance(nearestTarget.MapPosition, moveUnit.MapPosition);
					if (distToTarget <= 1)
					{
						Point newPt = Retreat(moveUnit, GetNearestTarget(moveUnit, _enemies).MapPosition);
						path = GetPathToMoveTarget(moveUnit, newPt);
						if (path == null)
						{
							SetNextUnit(out moveUnit);
							unitsCount--;
							continue;
						}
						path = GetPathFragmentToMove(path, moveUnit);
						moveUnit.Move(path, null);
						while (moveUnit.IsMoving)
							yield return new WaitForSeconds(0.2f);
						attackers = GetBestTargetToAttack(_enemies, out target);
						if (target == null)
							break;
					}
				}

				// No attack is possible. Example: the nearest own unit is 4 cells away, which lies
				// in the 3–6 band, so the mover closes up on it. At 2 or 8 cells it instead heads
				// to firing distance of the nearest opponent.
				if (target == null)
				{

					Unit nearest = GetNearestTarget(moveUnit, _allies);
					// Stays 0 when there is no other own unit, which falls outside the 3–6 band
					// and leads to the else branch.
					int distance = 0;
					if (nearest != null)
					{
						distance = MapManager.Instance.CellsDistance(nearest.MapPosition, moveUnit.MapPosition);
					}
					if (distance <= 6 && distance >= 3)
					{
						path = GetPathToNearest(moveUnit, new[] { nearest });
						if (path == null)
						{
							SetNextUnit(out moveUnit);
							unitsCount--;
							continue;
						}
					}
					else
					{
						// A support unit with no other own unit to stay near backs away from the
						// nearest opponent instead of advancing.
						if (nearest == null && moveUnit.unitType == UnitClassType.Support)
						{
							Point newPt = Retreat(moveUnit, GetNearestTarget(moveUnit, _enemies).MapPosition);
							path = GetPathToMoveTarget(moveUnit, newPt);
						}
						else
							path = GetPathToNearestFarDistance(moveUnit, _enemies);
						if (path == null)
						{
							SetNextUnit(out moveUnit);
							unitsCount--;
							continue;
						}
					}


					if (path != null)
					{
						path = GetPathFragmentToMove(path, moveUnit);
						moveUnit.Move(path, null);
						while (moveUnit.IsMoving)
							yield return new WaitForSeconds(0.2f);
						attackers = GetBestTargetToAttack(_enemies, out target);
					}
				}
				else
				{
					// A target exists. This swaps the mover for the highest-damage other own unit
					// that can reach the target's distance but cannot shoot it now, because it is
					// out of shoot range or has no line of sight. If none qualifies, the
					// round-robin unit moves.
					int maxDmg = 0;
					foreach (Unit u in _allies)
					{
						if (u != moveUnit && maxDmg < u.damage)
						{
							int dist = MapManager.Instance.CellsDistance(u.MapPosition, target.MapPosition);
							if (dist <= u.CurMoveRadius)
							{
								if (dist > u.CurShootRadius || !MapManager.Instance.CheckLOS(u.MapPosition, target.MapPosition, u.ShootType))
								{
									moveUnit = u;
									maxDmg = u.damage;
								}
							}
						}
					}
					if (moveUnit != null)
					{
						// wantAttack is true, so only firing cells with line of sight to the
						// target are accepted.
						path = GetPathToTargetFarDistance(moveUnit, target, true);
						path = GetPathFragmentToMove(path, moveUnit);
						if (path == null)
						{
							SetNextUnit(out moveUnit);
							unitsCount--;
							continue;
						}
						moveUnit.Move(path, null);
						while (moveUnit.IsMoving)
							yield return new WaitForSeconds(0.2f);
						attackers = GetBestTargetToAttack(_enemies, out target);
					}
				}

				break;
			}

			// All units in attackers fire together at target through Unit.Shoot, and the coroutine
			// waits until the group volley ends.
			if (attackers != null)
			{
				if (attackers.Count > 0)
				{
					if (target != null)
					{
						Unit.Shoot(attackers, target, null, true);
						while (Unit.GroupIsShooting)
							yield return new WaitForSeconds(0.2f);
					}
				}

			}

			if (mth != null)
			{
				mth();
			}
		}

		/// <summary>
		/// Cycles from the cell after m_MoveIndex and wraps at the end, skipping dead units. It
		/// needs at least one unit that is not dead, since the loop only stops on a living one.
		/// Example: 3 units, cursor 2, unit 0 dead → the cursor goes to 0 (dead), then 1, and
		/// returns unit 1.
		/// </summary>
		void SetNextUnit(out Unit mover)
		{
			if (_faction.Units.Count <= 0)
			{
				mover = null;
				return;
			}

			do
			{
				m_MoveIndex++;
				if (m_MoveIndex >= _faction.Units.Count)
				{
					m_MoveIndex = 0;
				}
			} while (_faction.Units[m_MoveIndex].IsDead);


			mover = _faction.Units[m_MoveIndex];

		}

		/// <summary>
		/// Writes val into dest at each point's X and Y, so every point must lie within dest's
		/// bounds.
		/// </summary>
		static void SetPoints(Point[] source, int[,] dest, int val)
		{
			for (int i = 0; i < source.Length; i++)
			{
				dest[source[i].X, source[i].Y] = val;
			}
		}

		/// <summary>
		/// Uses List.Contains, so each insertion is a linear scan, and entries already present keep
		/// their place.
		/// </summary>
		static void AddRangeNoDuplicate(List<Unit> list, IEnumerable<Unit> src)
		{
			foreach (Unit u in src)
			{
				if (!list.Contains(u))
					list.Add(u);
			}
		}

		static void AddRangeNoDuplicate(List<Building> list, IEnumerable<Building> src)
		{
			foreach (Building b in src)
			{
				if (!list.Contains(b))
					list.Add(b);
			}
		}

		/// <summary>
		/// Returns targetA only if its class ranks strictly lower in the shooter's row, so on a tie
		/// targetB is kept.
		/// </summary>
		static Unit GetBestPriorityTarget(Unit u, Unit targetA, Unit targetB)
		{
			return Priorities[(int)u.unitType][targetA.unitType] < Priorities[(int)u.unitType][targetB.unitType] ? targetA : targetB;
		}

		/// <summary>
		/// Найти лучший shoot таргет из списка enemies.
		/// </summary>
		/// <param name="u">юнит который будет стрелять</param>
		/// <param name="enemies">список юнитов среди которых проходит поиск</param>
		/// <returns>цель для стрельбы или null</returns>
		public static Unit GetShootTarget(Unit u, IEnumerable<Unit> enemies)
		{
			// Returns a captain at once. With one or no candidate it returns that candidate or
			// null. From Normal up, the radius also adds the move radius, and a target counts if
			// it has line of sight or is reachable by CanMoveToTarget. On Hard the choice narrows
			// to units this shot can kill, then follows class priority; otherwise the nearest
			// candidate wins.
			Unit target = null;
			int dist = 0;
			int shootRadius = u.CurShootRadius;
			List<Unit> filteredTargets = new List<Unit>();

			if (_dfclt >= MissionDifficulty.Normal)
			{
				// Example: shoot radius 3 and move radius 2 give a search radius of 5, so targets
				// the unit could reach and then shoot are included.
				shootRadius += u.CurMoveRadius;
			}

			foreach (Unit w in enemies)
			{
				dist = MapManager.Instance.CellsDistance(u.MapPosition, w.MapPosition);
				if (w != null && !w.IsDead && dist <= shootRadius)
				{
					if (MapManager.Instance.CheckLOS(u.MapPosition, w.MapPosition, u.ShootType)
					    || CanMoveToTarget(u, w, shootRadius))
					{
						if (w.isCaptain)
							return w;
						filteredTargets.Add(w);
						target = w;
					}
				}
			}

			if (filteredTargets.Count <= 1)
				return target;

			if (_dfclt >= MissionDifficulty.Normal)
			{
				if (_dfclt >= MissionDifficulty.Hard)
				{
					if (filteredTargets.Count > 1)
					{
						var killableTargets = GetCanDestroyTargets(u, filteredTargets);
						//kill only
						if (killableTargets.Count > 0)
						{
							filteredTargets = killableTargets;
						}
					}
					if (filteredTargets.Count > 1)
					{
						target = GetPriorityTarget(u, filteredTargets);
						return target;
					}
				}
			}

			// Reached below Hard, or when the Hard filters leave a single candidate.
			target = filteredTargets.Count > 1 ? GetNearestTarget(u, filteredTargets) : filteredTargets[0];
			return target;
		}

		/// <summary>
		/// Skips dead buildings, buildings with no map cell, and buildings out of range or without
		/// line of sight. The first building that passes is returned, since both branches of the
		/// match leave the loop.
		/// </summary>
		static Building GetShootTarget(Unit u, IEnumerable<Building> enemyBlds)
		{
			Building target = null;

			foreach (Building w in enemyBlds)
			{
				if (w == null || w.IsDead)
					continue;
				if (w.MapPosition == Point.Unspecified)
					continue;
				if (MapManager.Instance.CellsDistance(u.MapPosition, w.MapPosition) > u.CurShootRadius || !MapManager.Instance.CheckLOS(u.MapPosition, w.MapPosition, u.ShootType))
					continue;
				if (target == null || w.CurHealth < target.CurHealth)
				{
					target = w;
					if (_dfclt <= MissionDifficulty.Easy)
						return target;
					break;
				}
			}

			return target;
		}

		/// <summary>
		/// Returns the most damaged living own unit, other than u and bonus units, within a
		/// difficulty-based cell radius (3, 4 on Normal, 5 on Hard) and below full health. Returns
		/// null if no unit qualifies.
		/// </summary>
		static Unit GetHealTarget(Unit u, IEnumerable<Unit> list)
		{
			Unit target = null;
			int hp = int.MaxValue;
			int distTreshold = 3;
			if (_dfclt == MissionDifficulty.Normal)
			{
				distTreshold = 4;
			}
			else if (_dfclt == MissionDifficulty.Hard)
			{
				distTreshold = 5;
			}

			foreach (Unit l in list)
			{
				if (l == null)
					continue;
				if (l == u)
					continue;
				if (l.IsDead)
					continue;
				if (l.unitType == UnitClassType.BonusUnit)
					continue;
				if (MapManager.Instance.CellsDistance(u.MapPosition, l.MapPosition) > distTreshold)
					continue;
				if (l.CurHealth >= hp)
					continue;

				if (l.CurHealth >= l.health)
					continue;
				target = l;
				hp = l.CurHealth;
			}

			return target;
		}

		/// <summary>
		/// The path array ends at the mover's own cell, so it is read from its tail. The first loop
		/// walks toward the destination through passable cells, up to move radius + 1 points. The
		/// second loop trims back while the last chosen point is flagged by CheckObstacle. Example:
		/// Length 10, radius 3 → cells 8, 7 and 6 are checked; if all pass, index is 4 and elements
		/// 6–9 are returned.
		/// </summary>
		public static Vector3[] GetPathFragmentToMove(Vector3[] path, Unit mover)
		{
			if (path == null)
				return null;
			Vector3[] path1 = null;
			int dist = System.Math.Min(mover.CurMoveRadius + 1, path.Length);
			int index = 1;
			//Определить последний обсервабл поинт
			for (; index < dist; index++)
			{
				if (!MapManager.Instance.CanPassCell(MapManager.Instance.GetCellIndexByPosition(path[path.Length - index - 1]), mover.MoveType))
				{
					break;
				}
			}
			//Идти назад пока поинты обсервабл
			for (; index > 1; --index)
			{
				if (!MapManager.Instance.CheckObstacle(MapManager.Instance.GetCellIndexByPosition(path[path.Length - index])))
				{
					break;
				}
			}

			// The result always has at least one point, the mover's own cell, so Length < 2 means
			// no actual step.
			path1 = new Vector3[index];
			System.Array.Copy(path, path.Length - index, path1, 0, index);
			return path1;
		}

		/// <summary>
		/// Находит путь к ближайшей цели на самой дальней доступной дистанции стрельбы.
		/// </summary>
		static Vector3[] GetPathToNearestFarDistance(Unit u, IEnumerable<Unit> list)
		{
			// Finds the nearest living unit other than u. It returns null if there is none or if
			// it is already adjacent (1 cell or less); otherwise it plans a firing-distance
			// approach with no line-of-sight requirement.
			int dist;
			int distMin = int.MaxValue;
			Unit unitBestMatch = null;
			Unit u1 = null;
			IEnumerator<Unit> i = list.GetEnumerator();
			do
			{
				if (!i.MoveNext())
					break;
				u1 = i.Current;

				if (u1 == null)
					continue;
				if (u1 == u)
					continue;
				if (u1.IsDead)
					continue;
				dist = MapManager.Instance.CellsDistance(u.MapPosition, u1.MapPosition);
				if (dist < distMin)
				{
					distMin = dist;
					unitBestMatch = u1;
				}
			} while (true);

			if (unitBestMatch == null || distMin <= 1)
			{
				return null;
			}

			return GetPathToTargetFarDistance(u, unitBestMatch, false);
		}


		/// <summary>
		/// Tries rings around the target from the full shoot radius inward: a cell is on ring d
		/// when its X or Y differs from the target's by exactly d. The shortest path to any cell on
		/// the outermost ring that has one wins, which keeps the mover as far away as it can shoot.
		/// Returns null if no ring yields a path.
		/// </summary>
		public static Vector3[] GetPathToTargetFarDistance(Unit u, BaseObject target, bool wantAttack)
		{
			Vector3[] cur = null;
			Point[] neighbors = MapManager.Instance.GetCellNeighborsIndexes(target.MapPosition, u.CurShootRadius);
			Vector3[] p;
			int distMin = int.MaxValue;
			for (int distFar = u.CurShootRadius; distFar > 0; distFar--)
			{
				for (int i = 0; i < neighbors.Length; i++)
				{
					if (neighbors[i].X != target.MapPosition.X + distFar && neighbors[i].Y != target.MapPosition.Y + distFar
					    && neighbors[i].X != target.MapPosition.X - distFar && neighbors[i].Y != target.MapPosition.Y - distFar)
						continue;

					if (wantAttack)
					{
						if (!MapManager.Instance.CheckLOS(neighbors[i], target.MapPosition, u.ShootType))
							continue;
					}

					p = MapManager.Instance.GetPathPosition(u.MapPosition, neighbors[i], u.MoveType);
					// An empty array from GetPathPosition means the cell cannot be reached.
					if (p.Length > 0)
					{
						if (p.Length < distMin)
						{
							cur = p;
							distMin = p.Length;
						}
					}
				}
				if (cur != null)
				{
					break;
				}
			}

			return cur;
		}
		/// <summary>
		/// Найти ближайщий юнит из списка. С возможной наложкой по радиусу
		/// </summary>
		static Vector3[] GetPathToNearest(Unit u, IEnumerable<Unit> list)
		{
			return GetPathToNearest(u, list, int.MaxValue);
		}

		/// <summary>
		/// Picks the nearest living unit within maxDist, then the shortest path to one of its
		/// neighbouring cells that needs at most maxDist steps (Length − 1). It first plans while
		/// ignoring units. If that path cannot yield a real step after GetPathFragmentToMove, it
		/// plans again with the unit's own move type.
		/// </summary>
		static Vector3[] GetPathToNearest(Unit u, IEnumerable<Unit> list, int maxDist)
		{
			Vector3[] cur = null;
			int dist;

			int distMin = int.MaxValue;
			Unit near = null;

			foreach (var u1 in list)
			{
				if (u1 == null)
					continue;
				if (u1 == u)
					continue;
				if (u1.IsDead)
					continue;
				dist = MapManager.Instance.CellsDistance(u.MapPosition, u1.MapPosition);
				if (dist > maxDist)
					continue;
				if (dist < distMin)
				{
					distMin = dist;
					near = u1;
				}
			}

			// An already adjacent target (distance 1 or less) needs no path, so null is returned.
			if (near == null || distMin <= 1)
			{
				return cur;
			}

			//path to target
			Point[] neighbors = MapManager.Instance.GetCellNeighborsIndexes(near.MapPosition, 1);
			Vector3[] p;
			int minLength = int.MaxValue;
			//set move type
			UnitMoveType mt = u.MoveType;
			if (u.MoveType == UnitMoveType.Ground) {
				mt = UnitMoveType.GroundButIgnoreUnits;
			}
			if (u.MoveType == UnitMoveType.Fly) {
				mt = UnitMoveType.FlyButIgnoreUnits;
			}
			foreach (var t in neighbors)
			{
				p = MapManager.Instance.GetPathPosition(u.MapPosition, t, mt);
				if (p.Length > 0)
				{
					//need move
					if (p.Length < minLength && p.Length - 1 <= maxDist)
					{
						cur = p;
						minLength = p.Length;
					}
				}
			}
			//bad path
			if (cur != null && GetPathFragmentToMove(cur, u).Length < 2)
			{
				cur = null;
				minLength = int.MaxValue;
				foreach (var t in neighbors)
				{
					p = MapManager.Instance.GetPathPosition(u.MapPosition, t, u.MoveType);
					if (p.Length > 0)
					{
						//need move
						if (p.Length < minLength && p.Length - 1 <= maxDist)
						{
							cur = p;
							minLength = p.Length;
						}
					}
				}
			}
			return cur;
		}

		/// <summary>
		/// Among cells u can reach this turn, returns the one farthest from target. If none is
		/// farther than 0 cells, Point.Zero is returned.
		/// </summary>
		static Point Retreat(Unit u, Point target)
		{
			Point[] availablePoints = MapManager.Instance.GetCellNeighborsIndexesReachable(u.MapPosition, u.CurMoveRadius, u.MoveType);
			Point nearestPt = Point.Zero;
			int maxDist = 0;
			for (int i = 0; i < availablePoints.Length; i++)
			{
				var currentDist = MapManager.Instance.CellsDistance(target, availablePoints[i]);
				if (currentDist > maxDist)
				{
					maxDist = currentDist;
					nearestPt = availablePoints[i];
				}
			}
			return nearestPt;
		}

		/// <summary>
		/// Returns null if u already stands on target. Otherwise it tries three plans in order: a
		/// direct path with the real move type, a direct path ignoring units, then the shortest
		/// path to a cell next to target while ignoring units. The result is null if all three
		/// fail.
		/// </summary>
		static Vector3[] GetPathToMoveTarget(Unit u, Point target)
		{
			if (u.MapPosition == target)
			{return null;}
			Vector3[] cur = null;
			UnitMoveType mt = u.MoveType;
			if (u.MoveType == UnitMoveType.Ground) {
				mt = UnitMoveType.GroundButIgnoreUnits;
			}
			if (u.MoveType == UnitMoveType.Fly) {
				mt = UnitMoveType.FlyButIgnoreUnits;
			}

			cur = MapManager.Instance.GetPathPosition(u.MapPosition, target, u.MoveType);
			if (cur != null && cur.Length > 0)
			{
				return cur;
			}
			cur = MapManager.Instance.GetPathPosition(u.MapPosition, target, mt);
			if (cur != null && cur.Length > 0)
			{
				return cur;
			}

			cur = null;
			Point[] neighbors = MapManager.Instance.GetCellNeighborsIndexes(target, 1);
			Vector3[] cur1;
			int minLength = int.MaxValue;
			foreach (var t in neighbors)
			{
				cur1 = MapManager.Instance.GetPathPosition(u.MapPosition, t, mt);
				if (cur1.Length > 0)
				{
					//need move
					if (cur1.Length < minLength)
					{
						cur = cur1;
						minLength = cur1.Length;
					}
				}
			}
			return cur;
		}

		/// <summary>
		/// Найти путь к ближайшему зданию из списка
		/// </summary>
		static Vector3[] GetPathToNearest(Unit u, IEnumerable<Building> list)
		{
			return GetPathToNearest(u, list, int.MaxValue);
		}

		/// <summary>
		/// Same planning as the unit overload. A building with no map cell gets distance
		/// int.MaxValue, which never beats the initial distMin, so it is never chosen.
		/// </summary>
		static Vector3[] GetPathToNearest(Unit u, IEnumerable<Building> list, int maxDist)
		{
			Vector3[] cur = null;
			int dist;

			int distMin = int.MaxValue;
			Building near = null;

			foreach (Building u1 in list)
			{
				if (u1 == null)
					continue;
				if (u1.IsDead)
					continue;
				dist = int.MaxValue;
				if (u1.MapPosition != Point.Unspecified)
				{
					if (MapManager.Instance.CellsDistance(u.MapPosition, u1.MapPosition) < dist)
					{
						dist = MapManager.Instance.CellsDistance(u.MapPosition, u1.MapPosition);
					}
				}
				if (dist > maxDist)
					continue;
				if (dist < distMin)
				{
					distMin = dist;
					near = u1;
				}
			}

			if (near == null || distMin <= 1)
			{
				return cur;
			}

			//path to target
			UnitMoveType mt = u.MoveType;
			if (u.MoveType == UnitMoveType.Ground) {
				mt = UnitMoveType.GroundButIgnoreUnits;
			}
			if (u.MoveType == UnitMoveType.Fly) {
				mt = UnitMoveType.FlyButIgnoreUnits;
			}

			Vector3[] cur1;
			int minLength = int.MaxValue;
			Point[] neighbors = MapManager.Instance.GetCellNeighborsIndexes(near.MapPosition, 1);
			foreach (var t in neighbors)
			{
				cur1 = MapManager.Instance.GetPathPosition(u.MapPosition, t, mt);
				if (cur1.Length > 0)
				{
					//need move
					if (cur1.Length < minLength && cur1.Length - 1 <= maxDist)
					{
						cur = cur1;
						minLength = cur1.Length;
					}
				}
			}
			//bad path
			if (cur != null && GetPathFragmentToMove(cur, u).Length < 2)
			{
				cur = null;
				minLength = int.MaxValue;
				neighbors = MapManager.Instance.GetCellNeighborsIndexes(near.MapPosition, 1);
				foreach (var t in neighbors)
				{
					cur1 = MapManager.Instance.GetPathPosition(u.MapPosition, t, u.MoveType);
					if (cur1.Length > 0)
					{
						//need move
						if (cur1.Length < minLength && cur1.Length - 1 <= maxDist)
						{
							cur = cur1;
							minLength = cur1.Length;
						}
					}
				}
			}
			return cur;
		}

		/// <summary>
		/// distMin is overwritten by every qualifying entry, so the result is the distance of the
		/// last building within maxDist in enumeration order. It is -1 when none qualifies.
		/// </summary>
		static int GetDistanceToNearest(Unit u, IEnumerable<Building> list, int maxDist)
		{
			int dist;

			int distMin = -1;

			foreach (Building u1 in list)
			{
				if (u1 == null)
					continue;
				if (u1.IsDead)
					continue;
				dist = int.MaxValue;
				if (u1.MapPosition != Point.Unspecified)
				{
					if (MapManager.Instance.CellsDistance(u.MapPosition, u1.MapPosition) < dist)
					{
						dist = MapManager.Instance.CellsDistance(u.MapPosition, u1.MapPosition);
					}
				}
				if (dist > maxDist)
					continue;
				distMin = dist;
			}

			return distMin;
		}

		/// <summary>
		/// Same rule as the building overload: the last qualifying unit's distance, or -1 when none
		/// qualifies, with u itself excluded.
		/// </summary>
		static int GetDistanceToNearest(Unit u, IEnumerable<Unit> list, int maxDist)
		{
			int dist;

			int distMin = -1;

			foreach (Unit u1 in list)
			{
				if (u1 == null)
					continue;
				if (u1 == u)
					continue;
				if (u1.IsDead)
					continue;
				dist = MapManager.Instance.CellsDistance(u.MapPosition, u1.MapPosition);
				if (dist > maxDist)
					continue;
				distMin = dist;
			}

			return distMin;
		}

		/// <summary>
		/// Keeps targets whose current health is strictly below u's damage. Example: damage 30
		/// keeps a target at 29 but not one at 30.
		/// </summary>
		static List<Unit> GetCanDestroyTargets(Unit u, List<Unit> targets)
		{
			List<Unit> filteredTargets = new List<Unit>();
			for (int i = 0; i < targets.Count; i++)
			{
				if (targets[i].CurHealth < u.damage)
				{
					filteredTargets.Add(targets[i]);
				}
			}

			return filteredTargets;
		}

		/// <summary>
		/// Folds the list through GetBestPriorityTarget, skipping dead units. On equal rank the
		/// earlier unit is kept.
		/// </summary>
		static Unit GetPriorityTarget(Unit u, List<Unit> targets)
		{
			Unit target = null;
			for (int i = 0; i < targets.Count; i++)
			{
				if (targets[i].IsDead) continue;
				target = target == null ? targets[i] : GetBestPriorityTarget(u, targets[i], target);
			}

			return target;
		}

		/// <summary>
		/// Skips u and dead units, and keeps the first unit among equal distances. Returns null for
		/// an empty list.
		/// </summary>
		static Unit GetNearestTarget(Unit u, List<Unit> targets)
		{
			int minDist = int.MaxValue;
			Unit target = null;
			for (int i = 0; i < targets.Count; i++)
			{
				int dist = MapManager.Instance.CellsDistance(u.MapPosition, targets[i].MapPosition);
				if (targets[i] != u && !targets[i].IsDead && dist < minDist)
				{
					target = targets[i];
					minDist = dist;
				}
			}

			return target;
		}

		/// <summary>
		/// Unit.GetUnitsCanAttackEnemies maps each opponent to the AI units able to hit it. The
		/// opponent with the most attackers wins. On a tie, the newer opponent replaces the current
		/// choice if its attackers' summed cannon value (upgrade value × accuracy percent, rounded)
		/// reaches its current health. attackerDmgSum stays 0, so that case also needs CurHealth
		/// above 0. Example: two opponents with 2 attackers each, sums 40 and the second at 35 HP →
		/// the second is chosen.
		/// </summary>
		static List<Unit> GetBestTargetToAttack(List<Unit> enemies, out BaseObject target)
		{
			Dictionary<Unit, List<Unit>>  unitsByEnemies = Unit.GetUnitsCanAttackEnemies(Faction.AI, enemies);
			List<Unit> unitForAttack = null;
			int attackers = 0;
			int attackerDmgSum = 0;
			target = null;
			foreach (Unit enemy in unitsByEnemies.Keys)
			{
				if (unitsByEnemies[enemy].Count > attackers)
				{
					attackers = unitsByEnemies[enemy].Count;
					unitForAttack = unitsByEnemies[enemy];
					target = enemy;
				}
				else if (unitsByEnemies[enemy].Count == attackers)
				{
					int sum2 = 0;
					for (int i = 0; i < unitsByEnemies[enemy].Count; i++)
					{
						Unit u = unitsByEnemies[enemy][i];
						sum2 += Mathf.RoundToInt(ShipUpgrater.GetUpgrade(u.unitType, UpgradeTypes.Cannons, u.UnitData_.cannonsUpgradeLvl).Value * CharacterData.GetHeroParamPercent(CharacterData.HeroParams.Accuracy, u.factionId));
					}
					if (sum2 >= enemy.CurHealth && enemy.CurHealth > attackerDmgSum)
					{
						attackers = unitsByEnemies[enemy].Count;
						unitForAttack = unitsByEnemies[enemy];
						target = enemy;
					}
				}
			}
			return unitForAttack;
		}

		/// <summary>
		/// Returns the shortest reachable path to any of pts using the mover's own move type, or
		/// null when none is reachable.
		/// </summary>
		static Vector3[] GetPathToClosestPoint(Point[] pts, Unit mover)
		{
			Vector3[] path = null;
			Vector3[] p;
			int pathDist = int.MaxValue;
			foreach (Point pt in pts)
			{
				p = MapManager.Instance.GetPathPosition(mover.MapPosition, pt, mover.MoveType);
				if (p.Length > 0)
				{
					//need move
					if (p.Length < pathDist)
					{
						path = p;
						pathDist = p.Length;
					}
				}

			}
			return path;
		}

		/// <summary>
		/// Returns the nearest point that u has line of sight to, or Point.Unspecified when none
		/// has it.
		/// </summary>
		static Point GetNearestPoint(Point[] pts, Unit u)
		{
			int distMin = int.MaxValue;
			Point target = Point.Unspecified;
			for (int i = 0; i < pts.Length; i++)
			{
				int dist = MapManager.Instance.CellsDistance(pts[i], u.MapPosition);
				if (dist < distMin)
				{
					if (!MapManager.Instance.CheckLOS(u.MapPosition, pts[i], u.ShootType))
						continue;
					distMin = dist;
					target = pts[i];
				}
			}
			return target;
		}

		/// <summary>
		/// True when some cell next to target can be reached in at most maxDist steps, where steps
		/// = path.Length − 1. Example: a 4-point path is 3 steps, which passes for maxDist 3.
		/// </summary>
		static bool CanMoveToTarget(Unit u, Unit target, int maxDist)
		{
			//Get best neighbourhood point accesibility
			Point[] availableTargetPosition = MapManager.Instance.GetCellNeighborsIndexes(target.MapPosition, 1);
			for (int i = 0; i < availableTargetPosition.Length; i++)
			{
				var path = MapManager.Instance.GetPathPosition(u.MapPosition, availableTargetPosition[i], u.MoveType); //length must be count steps
				if (path.Length > 0 && path.Length - 1 <= maxDist)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Chooses a skill target from targets by skill type; types without a case return null.
		/// </summary>
		static BaseObject GetActiveSkillTarget(ActiveSkillType skillType, List<Unit> targets)
		{
			BaseObject target = null;
			switch (skillType) {
			case ActiveSkillType.Meteorite :
			case ActiveSkillType.Lightning :
			case ActiveSkillType.Kraken :
			case ActiveSkillType.DevilFish :
				int damage = BaseActiveSkill.GetActiveSkillParam(skillType).SkillValue;
				// Lowest roll of the skill's damage. Example: value 100 with spread 20 gives 100 −
				// 20 = 80.
				int minDamage = damage - Mathf.RoundToInt(damage * (BaseActiveSkill.GetActiveSkillParam(skillType).SkillValueDisp / 100f));
				foreach (BaseObject u in targets) {
					// Moves to a weaker unit, or to a stronger one if even the lowest roll would
					// finish it.
					if (target == null || u.CurHealth < target.CurHealth || target != null && u.CurHealth > target .CurHealth && minDamage >= u.CurHealth) {
						target = u;
					}
				}
				break;
			case ActiveSkillType.Freeze :
			case ActiveSkillType.Petrification :
				foreach (BaseObject u in targets) {
					// Prefers higher damage, but an artillery unit replaces any non-support choice
					// and a support unit always replaces, so the last support unit in the list
					// wins.
					if (target == null || (u as Unit).damage > (target as Unit).damage || ((u as Unit).unitType == UnitClassType.Artillery && (target == null || (target as Unit).unitType != UnitClassType.Support)) || ((u as Unit).unitType == UnitClassType.Support)) {
						target = u;
					}
				}
				break;
			case ActiveSkillType.WetPowder:
				foreach (BaseObject u in targets)
				{
					// Picks the unit with the highest damage; on equal damage the first one is
					// kept.
					if (target == null || (u as Unit).damage > (target as Unit).damage)
					{
						target = u;
					}
				}
				break;
			case ActiveSkillType.Influence :
				foreach (BaseObject u in targets) {
					// Picks the unit with the most current health.
					if (target == null || u.CurHealth > target.CurHealth) {
						target = u;
					}
				}
				break;
			case ActiveSkillType.Healing:
			case ActiveSkillType.Recovery :
				// Only damaged units qualify (CurHealth below health), and the most damaged one
				// wins.
				foreach (BaseObject u in targets) {
					if (u.CurHealth < u.health) {
						if (target == null || u.CurHealth < target.CurHealth) {
							target = u;
						}
					}
				}
				break;
			case ActiveSkillType.Luck :
				foreach (BaseObject u in targets) {
					// Picks the healthiest unit that is not of the Support class.
					if ((target == null || u.CurHealth > target.CurHealth) && (u as Unit).unitType != UnitClassType.Support) {
						target = u;
					}
				}
				break;
			
			}
			return target;
		}
		#endregion
	}
}
