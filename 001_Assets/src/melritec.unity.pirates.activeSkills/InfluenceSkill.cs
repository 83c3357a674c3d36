/*
 * Takes control of an enemy unit for a number of the caster's turns. GetCast starts the effect and
 * the server request. After 2 s and the reply, WaitCast flags the unit, counts it against its
 * original faction and moves it into the caster's faction list. The turn handler is subscribed
 * while m_AbductedUnits is non-empty; it counts each capture down and returns the unit when its
 * count reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using melritec.unity.pirates.units;
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.activeSkills {
	public class InfluenceSkill : BaseActiveSkill {
		public int RoundDuration = 1;
		/// <summary>
		/// Captures still held. The turn handler is attached exactly while this list is non-empty.
		/// </summary>
		private List<StolenUnit> m_AbductedUnits = new List<StolenUnit>();

		public class StolenUnit {
			public Unit CurUnit;
			public Faction FromFaction;
			public int RoundLeft { get; set; }

			public StolenUnit(Unit unit, Faction faction, int roundLeft) {
				CurUnit = unit;
				FromFaction = faction;
				RoundLeft = roundLeft;
			}
		}

		public InfluenceSkill(Faction castFaction)
			: base(ActiveSkillType.Influence, castFaction, false) {
				// SkillValue is the capture length in caster turns.
				RoundDuration = GetActiveSkillParam(ActiveSkillType.Influence).SkillValue;
			}
		public override bool GetCast(BaseObject target) {
			if (base.GetCast(target)) {
				SetAnimationStart();
				// Clears the current unit selection before the target changes sides.
				InputManager.Instance.SelectUnit(null, false);
				RequestSkillData(target.Id);
				GameObject prefab = GameObject.Instantiate(ActiveSkillEffectsLibrary.Instance.InfluencePrefab, target.transform.position, Quaternion.identity) as GameObject;
				float effectLength = Utils.GetMaxParticleLifeTime(prefab.transform);
				GameObject.Destroy(prefab, effectLength);
				target.StartCoroutine(WaitCast(2f, target));
				return true;
			}
			return false;
		}

		public override bool CanCast(BaseObject target) {
			if (base.CanCast(target) && target.objType == ObjectType.Unit) {
				Unit unit = target as Unit;
				return !unit.isAbduct;
			}
			return false;
		}

		private IEnumerator WaitCast(float delay, BaseObject target) {
			yield return new WaitForSeconds(delay);
			while (m_RequestSended) {
				yield return null;
			}
			
			Unit u = target as Unit;
			u.isAbduct = true;
			u.AbductFaction = u.factionId;
			// Subscribes on the first capture only, so the handler is attached once however many
			// units are held.
			if (m_AbductedUnits.Count == 0) {
				SceneManager.Instance.OnStartNextTurn += AbductShipSkill_OnStartNextRound;
			}
			SceneManager.Instance.factions[(int)u.factionId].AbductedUnitsCount++;
			Log.Info("Abducted: " + SceneManager.Instance.factions[(int)u.factionId].AbductedUnitsCount);
			m_AbductedUnits.Add(new StolenUnit(u, u.factionId, RoundDuration));

			// u.factionId is still the original faction here; SwitchUnitFaction then changes it.
			SwitchUnitFaction(u, u.factionId, CastFaction);
			SetAnimationEnd();
		}

		private void AbductShipSkill_OnStartNextRound(Faction fact) {
			if (CastFaction == fact) {
				for (int i = 0; i < m_AbductedUnits.Count; i++) {
					m_AbductedUnits[i].RoundLeft--;
					// With RoundDuration 2 the count goes 1, then 0, so the unit returns at the
					// start of the caster's second turn after capture.
					if (m_AbductedUnits[i].RoundLeft <= 0) {
						// Notifies the server of the release; the reply only clears the request
						// flag.
						RequestSkillData(m_AbductedUnits[i].CurUnit.Id);
						SwitchUnitFaction(m_AbductedUnits[i].CurUnit, m_AbductedUnits[i].CurUnit.factionId, m_AbductedUnits[i].FromFaction);
						SceneManager.Instance.factions[(int)m_AbductedUnits[i].FromFaction].AbductedUnitsCount--;
						Log.Info("Released: " + SceneManager.Instance.factions[(int)m_AbductedUnits[i].FromFaction].AbductedUnitsCount);
						m_AbductedUnits[i].CurUnit.isAbduct = false;
						m_AbductedUnits.RemoveAt(i);
						// Steps back so the element shifted into slot i is not skipped.
						i--;
						if (m_AbductedUnits.Count == 0) {
							SceneManager.Instance.OnStartNextTurn -= AbductShipSkill_OnStartNextRound;
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves the unit between faction lists and sets factionId. Callers pass the unit's current
		/// faction as from.
		/// </summary>
		private void SwitchUnitFaction(Unit u, Faction from, Faction to) {
			SceneManager.Instance.factions[(int)from].Units.Remove(u);
			SceneManager.Instance.factions[(int)to].Units.Add(u);
			u.factionId = to;
			u.RestoreRoundSettings();
		}
	}
}
