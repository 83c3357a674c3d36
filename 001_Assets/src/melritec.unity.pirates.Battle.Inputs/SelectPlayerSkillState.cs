/*
 * Input state for picking the target of an active skill. SelectSkill stores the skill and marks
 * every object of every player the skill can be used on, tinted enemy or own. SelectObject on a
 * valid target requests the skill and moves the InputManager to its block state until the
 * animation-end event arrives. An invalid target, or certain clicks, fall back to the non-select
 * state with attack markers shown.
 */
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.UI.Character;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Inputs {
	public class SelectPlayerSkillState : IInputState {
		/// <summary>
		/// Distance between press and release positions that separates a click from a drag.
		/// </summary>
		private static float m_ClickOffset = 1.2f;

		private readonly InputManager m_InputManager;
		private readonly UICharacterSkills m_CharacterController;

		private Vector3 m_ClickPos = Vector3.zero;
		private ActiveSkill m_SelectedSkill;
		private bool m_MouseDownClicked;

		public SelectPlayerSkillState(InputManager inputManager, UICharacterSkills characterController) {
			m_InputManager = inputManager;
			m_CharacterController = characterController;
		}

		public void SelectSkill(ActiveSkill skill) {
			m_InputManager.UnselectObject();
			m_SelectedSkill = skill;
			// Seeds the click origin with the skill position, so a release with no recorded press
			// is measured from the skill.
			m_ClickPos = skill.transform.position;

			MarkersController.Instance.ClearMarkers();
			int[] playerIDs = skill.Player.PlayerBattle.GetPlayerIDs();
			foreach (int id in playerIDs) {
				BattlePlayer battlePlayer = skill.Player.PlayerBattle.GetPlayer(id);
				var Objects = battlePlayer.GetObjects();
				foreach (BattleObject obj in Objects.Values) {
					if (skill.CanUse(skill.Player, obj)) {
						MarkersController.Instance.ShowMarker(MapManager.Instance.GetPositionByCellIndex(obj.MapPosition), obj.GetPlayer().ItsEnemy(skill.Player) ? MarkersController.MarkerTypes.Enemy : MarkersController.MarkerTypes.Own);
					}
				}
			}
		}

		public void SelectObject(BattleObject obj) {
			if (m_SelectedSkill.CanUse(m_SelectedSkill.Player, obj)) {
				// Subscribed before the request; the handler removes itself, so each use adds one
				// listener.
				m_SelectedSkill.OnSkillAnimationEnd += m_SelectedSkill_OnSkillAnimationEnd;

				GameSettings.Instance.Player.RequestUseSkill(m_SelectedSkill.Player.ID, m_SelectedSkill.SkillType.ToString(), obj.ID);
				MarkersController.Instance.ClearMarkers();
				m_InputManager.UnselectObject();
				m_InputManager.SetState(m_InputManager.BlockSelectState);
				m_InputManager.SelectObject(obj);
			} else {
				//return to select state and try to select object
				m_InputManager.ShowAttackMarkers(m_SelectedSkill.Player.PlayerBattle, m_SelectedSkill.Player);
				m_InputManager.UnselectObject();
				m_InputManager.SetState(m_InputManager.NonSelectState);
				m_InputManager.SelectObject(obj);
			}
		}

		public void UnselectObject() {
			// Reset so the next release is judged against the skill position again.
			m_MouseDownClicked = false;
			m_CharacterController.UnselectSkill();
			m_SelectedSkill = null;
		}

		public void ClickDown(Vector3 point) {
			m_ClickPos = point;
			m_MouseDownClicked = true;
		}

		public void ClickUp(Vector3 point) {
			// Cancels when the release is off screen, when press and release lie under
			// m_ClickOffset apart (down at 0, up at 1.0 cancels), or when no press was recorded
			// and the release is at least m_ClickOffset from the skill.
			if (point == Constants.sOutOfScreen || 
				(m_MouseDownClicked && (m_ClickPos - point).magnitude < m_ClickOffset || !m_MouseDownClicked && (m_ClickPos - point).magnitude >= m_ClickOffset)) {
				m_InputManager.ShowAttackMarkers(m_SelectedSkill.Player.PlayerBattle, m_SelectedSkill.Player);
				m_InputManager.UnselectObject();
				m_InputManager.SetState(m_InputManager.NonSelectState);
			}
		}

		private void m_SelectedSkill_OnSkillAnimationEnd(ActiveSkill skill) {
			skill.OnSkillAnimationEnd -= m_SelectedSkill_OnSkillAnimationEnd;
			// Returns to free selection while any ship can still move or shoot.
			if (skill.Player.IsAnyShipCanMove() || skill.Player.IsAnyShipCanShoot()) {
				m_InputManager.UnselectObject();
				m_InputManager.SetState(m_InputManager.NonSelectState);
				m_InputManager.ShowAttackMarkers(skill.Player.PlayerBattle, skill.Player);
			} else if (skill.Player.PlayerBattle.IsAnyEnemyAlive(skill.Player)) {
				GameSettings.Instance.Player.RequestStartNextRound();
			}
		}
	}
}
