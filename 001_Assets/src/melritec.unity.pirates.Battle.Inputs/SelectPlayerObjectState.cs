/*
 * Handles input while one of the local player's objects is selected. Selecting a ship highlights
 * the cells it can reach, the cells it can shoot and the cells that are both, then starts a timer
 * that shows its info parameters after a delay. A tap on a highlighted move cell requests a move
 * and blocks input. When the ship's move-end event fires, the ship is reselected if any ship can
 * still act; otherwise the next round is requested. Selecting an enemy or tapping elsewhere hands
 * over to the enemy-select or non-select state.
 */
using System.Collections.Generic;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.timer;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Inputs {
	public class SelectPlayerObjectState : IInputState {
		private static float m_ClickOffset = 1.2f;
		private static float m_ShipInfoShowTime = 1f;

		private readonly InputManager m_InputManager;
		private Vector3 m_ClickPos = Vector3.zero;
		private BattleObjects.BattleObject m_SelectedObject;
		private Timer m_ShowInfoParamsTimer;
		private bool m_ShipInfoParamsShowed;

		public SelectPlayerObjectState(InputManager inputManager) {
			m_InputManager = inputManager;
		}

		public void SelectObject(BattleObjects.BattleObject obj) {
			m_InputManager.UnselectObject();
			// Enemy objects are forwarded to the enemy state, which then handles the same
			// selection.
			if (!obj.GetPlayer().ItsMe()) {
				m_InputManager.SetState(m_InputManager.SelectEnemyObjectState);
				m_InputManager.SelectObject(obj);
			} else {
				m_SelectedObject = obj;
				switch (obj.ObjectType) {
					case BattleObjects.ObjectTypes.Ship:
						Ship ship = (Ship)obj;
						// Stored so the preview state can return to this ship later.
						m_InputManager.SelectPreviewObjectState.PrevSelection = ship;

						Point[] cells = null;
						Point[] shootCells = null;
						Point[] moveShootCells = null;

						// Move cells are computed only while the ship has move radius left. Heal
						// ships get no shoot cells at all.
						if (ship.MoveRadiusLeft > 0) {
							cells = MapManager.Instance.GetCellNeighborsIndexesReachable(obj.MapPosition, ship.MoveRadiusLeft, ship.MoveType);
						}

						if (!Shipyard.IsHealShip(ship.ShipType)) {
							ShootShip healShip = (ShootShip)ship;
							if (healShip.ShootRadiusLeft > 0 && healShip.ShootCountLeft > 0) {
								shootCells = MapManager.Instance.GetCellNeighborsIndexesAttackable(healShip.MapPosition, healShip.ShootRadiusLeft, healShip.ExcludeShootRadius, healShip.ShootType);
							}

							// Cells found in both sets, compared by world position, move to the
							// combined set and are replaced by Point.Unspecified in both arrays.
							// For example, move {A,B} and shoot {B,C} become {A,-}, {-,C} and
							// combined {B}.
							if (cells != null && cells.Length > 0 && shootCells != null && shootCells.Length > 0) {
								var cellsToMask = new List<Point>();
								for (int i = 0; i < cells.Length; i++) {
									for (int j = 0; j < shootCells.Length; j++) {
										var position1 = MapManager.Instance.GetPositionByCellIndex(cells[i]);
										var position2 = MapManager.Instance.GetPositionByCellIndex(shootCells[j]);
										if (position1 == position2) {
											cellsToMask.Add(cells[i]);
											cells[i] = Point.Unspecified;
											shootCells[j] = Point.Unspecified;
										}
									}
								}
								if (cellsToMask.Count > 0) {
									moveShootCells = cellsToMask.ToArray();
								}
							}
						}

						if (cells != null && cells.Length > 0) {
							m_InputManager.HexController.ShowSelectionHexGrid(HexType.Move, cells);
						}
						if (shootCells != null && shootCells.Length > 0) {
							m_InputManager.HexController.ShowSelectionHexGrid(HexType.Shoot, shootCells);
						}
						if (moveShootCells != null && moveShootCells.Length > 0) {
							m_InputManager.HexController.ShowSelectionHexGrid(HexType.MoveShoot, moveShootCells);
						}

						UI.MainUI.Instance.ShowShipUI(ship);

						if (m_ShowInfoParamsTimer == null && !ship.IsDestroyed()) {
							StartShipParamsTimer(ship);
						}
						break;
				}
				// The selection hex is drawn for every own object, whether or not it is a ship.
				m_InputManager.HexController.ShowSelectionHexGrid(HexType.Select, obj.MapPosition);
			}
		}

		private void m_ShowInfoParamsTimer_OnTotalTimeElapsed(Timer sender) {
			if (m_SelectedObject != null) {
				UI.MainUI.Instance.ShowObjectInfoParams(m_SelectedObject);
				m_ShipInfoParamsShowed = true;
			}

			RemoveShipParamsTimer();
		}

		private void StartShipParamsTimer(BattleObjects.BattleObject obj) {
			m_ShowInfoParamsTimer = obj.gameObject.AddComponent<Timer>();
			m_ShowInfoParamsTimer.OnTotalTimeElapsed += m_ShowInfoParamsTimer_OnTotalTimeElapsed;
			m_ShowInfoParamsTimer.Init(m_ShipInfoShowTime);
			m_ShowInfoParamsTimer.StartCountdown();
		}

		private void RemoveShipParamsTimer() {
			if (m_ShowInfoParamsTimer != null) {
				m_ShowInfoParamsTimer.StopCountdown();
				m_ShowInfoParamsTimer.ResetEvents();
				m_ShowInfoParamsTimer = null;
			}
		}

		private void HideShipInfoParams() {
			UI.MainUI.Instance.HideObjectInfoParams();
			m_ShipInfoParamsShowed = false;
		}

		public void UnselectObject() {
			m_InputManager.HexController.ClearSelectionHexGrid();
			UI.MainUI.Instance.HideShipUI();
			m_SelectedObject = null;

			RemoveShipParamsTimer();
			if (m_ShipInfoParamsShowed) {
				HideShipInfoParams();
			}
		}

		public void ClickDown(Vector3 point) {
			m_ClickPos = point;
			RemoveShipParamsTimer();
			if (m_ShipInfoParamsShowed) {
				HideShipInfoParams();
			}
		}

		public void ClickUp(Vector3 point) {
			RemoveShipParamsTimer();
			// An off-screen release, or a tap that misses the selected ship's allowed cells,
			// clears the selection. A drag of 1.2 units or more changes nothing.
			if (point != Constants.sOutOfScreen) {
				if ((point - m_ClickPos).magnitude < m_ClickOffset) {
					Point indx = MapManager.Instance.GetCellIndexByPosition(point);

					if (m_SelectedObject != null && indx != Point.Unspecified) {
						switch (m_SelectedObject.ObjectType) {
							case BattleObjects.ObjectTypes.Ship:
								Ship ship = (Ship)m_SelectedObject;

								// A move needs a cell other than the ship's own that lies in the
								// Move or MoveShoot highlight drawn at selection.
								if (indx != Point.Unspecified && indx != ship.MapPosition && (
									m_InputManager.HexController.checkIfPointInsideSelection(HexType.Move, indx) ||
									m_InputManager.HexController.checkIfPointInsideSelection(HexType.MoveShoot, indx))) {
									// Subscribed before the request so that EndShipMoveHandler
									// runs when the move completes.
									ship.mthMoveEnd += EndShipMoveHandler;

									GameSettings.Instance.Player.RequestMove(ship.ID, indx);
									m_InputManager.UnselectObject();
									m_InputManager.SetState(m_InputManager.BlockSelectState);
									m_InputManager.SelectObject(ship);
								} else {
									//unselect
									m_InputManager.UnselectObject();
									m_InputManager.SetState(m_InputManager.NonSelectState);
								}
								break;
						}
					} else {
						//unselect
						m_InputManager.UnselectObject();
						m_InputManager.SetState(m_InputManager.NonSelectState);
					}
				}
			} else {
				//unselect
				m_InputManager.UnselectObject();
				m_InputManager.SetState(m_InputManager.NonSelectState);
			}
		}

		private void EndShipMoveHandler(Ship ship) {
			// The ship stays selected while any ship can still shoot or move. Otherwise the
			// markers are cleared and the next round is requested, but only while an enemy is
			// alive.
			if (ship.GetPlayer().IsAnyShipCanShoot() || ship.GetPlayer().IsAnyShipCanMove()) {
				m_InputManager.UnselectObject();
				m_InputManager.SetState(m_InputManager.SelectPlayerObjectState);
				m_InputManager.SelectObject(ship);
				m_InputManager.ClickDown(Vector3.zero);
				m_InputManager.ShowAttackMarkers(ship.GetPlayer().PlayerBattle, ship.GetPlayer());
			} else if (ship.GetPlayer().PlayerBattle.IsAnyEnemyAlive(ship.GetPlayer())) {
				BattleObjects.MarkersController.Instance.ClearMarkers();

				GameSettings.Instance.Player.RequestStartNextRound();
			}
		}
	}
}
