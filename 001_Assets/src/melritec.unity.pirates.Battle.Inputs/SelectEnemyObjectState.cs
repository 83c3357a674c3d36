/*
 * Handles input while an enemy object is selected. A first tap highlights the enemy's cells, the
 * local ships able to hit it and the damage they could deal. A second tap on the same object
 * requests an attack by all of those ships. Tapping one of the player's own objects hands control
 * to the player-object state through the InputManager. After an attack request, each shooter's
 * shoot-end and destroy events are counted down in CheckRoundEnd, which then either reselects a
 * ship that can still shoot or requests the next round.
 */
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.timer;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Inputs {
	public class SelectEnemyObjectState : IInputState {
		/// <summary>
		/// Largest distance between the press and release points for the release to count as a tap
		/// rather than a drag.
		/// </summary>
		private static float m_ClickOffset = 1.2f;
		/// <summary>
		/// Delay passed to Timer.Init before the info parameters appear.
		/// </summary>
		private static float m_ShipInfoShowTime = 1f;

		private readonly InputManager m_InputManager;
		private Vector3 m_ClickPos = Vector3.zero;
		private BattleObjects.BattleObject m_SelectedObject;
		/// <summary>
		/// Shooter callbacks still expected from the last attack; CheckRoundEnd decrements it once
		/// per shoot-end or destroy event.
		/// </summary>
		private int m_ShootersCount;
		private Timer m_ShowInfoParamsTimer;
		/// <summary>
		/// True only while the info panel opened by the timer is visible, so clicks and unselects
		/// hide it just once.
		/// </summary>
		private bool m_ShipInfoParamsShowed;

		public SelectEnemyObjectState(InputManager inputManager) {
			m_InputManager = inputManager;
		}

		public void SelectObject(BattleObjects.BattleObject obj) {
			// Own objects are handed on: the current selection is cleared, the state is switched,
			// and the same object is selected again in the player state.
			if (obj.GetPlayer().ItsMe()) {
				m_InputManager.UnselectObject();
				m_InputManager.SetState(m_InputManager.SelectPlayerObjectState);
				m_InputManager.SelectObject(obj);
			} else {
				HideShipInfoParams();

				// A second tap on the already selected enemy attacks it. If no ship can attack, it
				// falls back to showing the info panel after the delay.
				if (m_SelectedObject != null && m_SelectedObject == obj) {
					int[] attackersIDs = GetAttackerIDsCanAttackTarget(obj);

					if (attackersIDs.Length > 0) {
						//request attack
						BattleMission battle = obj.GetPlayer().PlayerBattle;

						// Handlers are attached before the request so that each shooter's end of
						// shooting or its destruction reaches CheckRoundEnd.
						foreach (int shooterID in attackersIDs) {
							ShootShip shooter = (ShootShip)battle.GetBattleObject(shooterID);
							shooter.mthShootEnd += EndShipShootHandler;
							shooter.OnDestroy += ShipDestroyHandler;
						}
						m_ShootersCount = attackersIDs.Length;

						GameSettings.Instance.Player.RequestAttack(attackersIDs, obj.ID);
						//unselect all
						BattleObjects.MarkersController.Instance.ClearMarkers();
						m_InputManager.UnselectObject();
						m_InputManager.SetState(m_InputManager.BlockSelectState);
						m_InputManager.SelectObject(obj);
					} else {
						//show info params (time)
						if (m_ShowInfoParamsTimer == null && !obj.IsDestroyed()) {
							StartShipParamsTimer(obj);
						}
					}
				} else {
					m_InputManager.UnselectObject();
					int totalDamage = 0;

					ShootShip[] attackers = GetAttackersCanAttackTarget(obj);
					foreach (ShootShip shooter in attackers) {
						m_InputManager.HexController.ShowSelectionHexGrid(HexType.CanAttack, shooter.MapPosition);
                        // Each attacker adds its damage plus any DoubleDamage bonus, scaled by the
                        // accuracy percent and rounded. For example, damage 10, a bonus of 10 and
                        // a factor of 1.5 add 30.
                        totalDamage += Mathf.RoundToInt((shooter.Damage + (shooter.HasBonusEffect(BonusTypes.DoubleDamage) ? shooter.GetBonusEffect(BonusTypes.DoubleDamage).BonusValue : 0)) * playerData.CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, playerData.CharacterData.HeroParams.Accuracy));
					}

					if (attackers.Length > 0) {
						BattleObjectHealth bObj = obj as BattleObjectHealth;
						if (bObj != null) {
							bObj.HealthBarController.ShowPossibleDemage(totalDamage, bObj.CurrentHealth);
						}
					}

					//select enemy object
					m_InputManager.HexController.ShowSelectionHexGrid(HexType.EnemySelect, obj.MapPosition);

					switch (obj.ObjectType) {
						case ObjectTypes.Bomb:
							BattleObjects.Structures.Bomb bomb = (BattleObjects.Structures.Bomb)obj;
							foreach (Point position in bomb.GetDeltaPoints()) {
								m_InputManager.HexController.ShowSelectionHexGrid(HexType.EnemySelect, position);
							}
							break;
						case ObjectTypes.Structure:
							BattleObjects.Structure structure = (BattleObjects.Structure)obj;
							foreach (Point position in structure.GetDeltaPoints()) {
								m_InputManager.HexController.ShowSelectionHexGrid(HexType.EnemySelect, position);
							}
							break;
						case ObjectTypes.Ship:
							if (m_ShowInfoParamsTimer == null && !obj.IsDestroyed()) {
								StartShipParamsTimer(obj);
							}
							break;
					}

					// Remembered so that the next tap on this same object is treated as an attack.
					m_SelectedObject = obj;
				}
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
			if (m_SelectedObject as BattleObjects.BattleObjectHealth != null) {
				((BattleObjects.BattleObjectHealth)m_SelectedObject).HealthBarController.HidePossibleDmg();
			}

			m_InputManager.HexController.ClearSelectionHexGrid();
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
			// A press at (0,0,0) and a release at (1,0,0.5) are about 1.12 apart, which is under
			// 1.2, so the release counts as a tap. A tap or an off-screen release clears the
			// selection and returns to the non-select state, while longer drags keep it.
			if ((point - m_ClickPos).magnitude < m_ClickOffset || point == Constants.sOutOfScreen) {
				m_InputManager.UnselectObject();
				m_InputManager.SetState(m_InputManager.NonSelectState);
			}
		}

		private ShootShip[] GetAttackersCanAttackTarget(BattleObjects.BattleObject target) {
			var shooters = new System.Collections.Generic.List<ShootShip>();

			// Attackers come from the local player's ships in the target's battle. Heal ships are
			// skipped and the rest are cast to ShootShip.
			BattlePlayer player = target.GetPlayer().PlayerBattle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID);
			var BattleShips = player.GetShips();
			foreach (Ship shipData in BattleShips.Values) {
				if (!island.Shipyard.IsHealShip(shipData.ShipType)) {
					ShootShip shooter = (ShootShip)shipData;
					if (shooter.CanShoot(target))
						shooters.Add(shooter);
				}
			}

			return shooters.ToArray();
		}

		private int[] GetAttackerIDsCanAttackTarget(BattleObjects.BattleObject target) {
			var shootersIDs = new System.Collections.Generic.List<int>();

			ShootShip[] shooters = GetAttackersCanAttackTarget(target);
			foreach (ShootShip shooter in shooters) {
				shootersIDs.Add(shooter.ID);
			}

			return shootersIDs.ToArray();
		}

		private void EndShipShootHandler(Ship ship) {
			CheckRoundEnd(ship);
		}

		private void ShipDestroyHandler(BattleObjects.BattleObject ship) {
			CheckRoundEnd(ship);
		}

		private void CheckRoundEnd(BattleObjects.BattleObject obj) {
			obj.OnDestroy -= ShipDestroyHandler;
			// The count is decremented before the test: with three shooters, the third callback
			// brings it to 0 and ends the wait.
			if (--m_ShootersCount <= 0) {
				// If the shooter's player can still shoot, its ship is reselected in the player
				// state. Otherwise the next round is requested, but only while an enemy is alive.
				if (obj.GetPlayer().IsAnyShipCanShoot()) {
					m_InputManager.UnselectObject();
					m_InputManager.SetState(m_InputManager.SelectPlayerObjectState);
					m_InputManager.SelectObject(obj);
					m_InputManager.ClickDown(Vector3.zero);
					m_InputManager.ShowAttackMarkers(obj.GetPlayer().PlayerBattle, obj.GetPlayer());
				} else if (obj.GetPlayer().PlayerBattle.IsAnyEnemyAlive(obj.GetPlayer())) {
					GameSettings.Instance.Player.RequestStartNextRound();
				}
			}
		}
	}
}
