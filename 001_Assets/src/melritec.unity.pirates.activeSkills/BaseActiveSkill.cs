/*
 * Shared state and flow for the active skills: a static settings table, cooldown counting per
 * caster turn, animation flags and the server request. SetActiveSkillParams must fill the table
 * before any skill is built, because each constructor reads its cooldown from it and subscribes to
 * SceneManager's turn event. Damage and heal skills call RequestSkillData, then poll
 * isRequestSended in coroutines before applying the value the reply set. Calling this class's
 * GetCast restarts the cooldown. SetAnimationStart and SetAnimationEnd bracket the visual, and the
 * end is reported through OnSkillAnimationEnd.
 */
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.activeSkills {

	public abstract class BaseActiveSkill {

		public delegate void SkillEventHandler(BaseActiveSkill sender);
		/// <summary>
		/// Raised on each caster turn while the cooldown runs, after the decrement.
		/// </summary>
		public event SkillEventHandler OnSkillCooldown;
		public event SkillEventHandler OnSkillAnimationEnd;

		public ActiveSkillType SkillType;
		public Faction CastFaction;
		public bool isPositive;
		/// <summary>
		/// Caster turns left before reuse; zero or below means available.
		/// </summary>
		protected int m_CooldownLeft;
		/// <summary>
		/// True from RequestSkillData until the server reply arrives; subclasses wait on it in
		/// coroutines.
		/// </summary>
		protected bool m_RequestSended;
		private bool m_isAnimationPlayed;

		public int CooldownLeft { get { return m_CooldownLeft; } }
		public bool SkillAvailableToUse { get { return m_CooldownLeft <= 0; } }
		public bool isAnimationPlayed { get { return m_isAnimationPlayed; } }
		public bool isRequestSended { get { return m_RequestSended; } }

		//Settings
		private static ActiveSkillParam[] m_ActiveSkillParams;

		/// <summary>
		/// The cooldown starts running here, so a newly created skill is unusable until its
		/// caster's turns count it down.
		/// </summary>
		public BaseActiveSkill(ActiveSkillType skillType, Faction castFaction, bool isPositiveEffect) {
			SkillType = skillType;
			CastFaction = castFaction;
			isPositive = isPositiveEffect;
			m_isAnimationPlayed = false;
			m_RequestSended = false;

			SetCooldownHandler();
		}

		/// <summary>
		/// True once the hero level reaches the threshold, e.g. OpenAtHeroLevel 5 passes at level
		/// 5.
		/// </summary>
		public static bool isSkillAvailable(ActiveSkillType skillType, int characterLvl) {
			return GetActiveSkillParam(skillType).OpenAtHeroLevel <= characterLvl;
		}

		#region // Settings Read
		public static void SetActiveSkillParams(ISFSArray data) {
			// Indexed by enum value, so the entries must cover values 0 to Count-1. A type whose
			// value is Count or more throws IndexOutOfRangeException, and a type that is not sent
			// leaves a null slot.
			m_ActiveSkillParams = new ActiveSkillParam[data.Count];
			foreach (SFSObject t in data) {
				// Enum.Parse throws if the name matches no ActiveSkillType member.
				ActiveSkillType atype = (ActiveSkillType)Enum.Parse(typeof(ActiveSkillType), t.GetUtfString("activeSkillType"));
				int openLvl = t.GetInt("openAtHeroLevel");
				int skillValue = t.GetInt("effectValue");
				int skillValueDisp = t.GetInt("effectDispPercent");
				int cooldown = t.GetInt("coolDown");
				m_ActiveSkillParams[(int)atype] = new ActiveSkillParam(openLvl, skillValue, skillValueDisp, cooldown);
			}
		}

		public static ActiveSkillParam GetActiveSkillParam(ActiveSkillType skillType) {
			return m_ActiveSkillParams[(int)skillType];
		}
		#endregion

		#region // Create

		/// <summary>
		/// Returns null for a type with no case here.
		/// </summary>
		public static BaseActiveSkill CreateSkill(ActiveSkillType skillType, Faction fact) {
			switch (skillType) {
				case ActiveSkillType.Meteorite:
					return new MeteoriteSkill(fact);
				case ActiveSkillType.Lightning:
					return new LightningSkill(fact);
				case ActiveSkillType.Kraken:
					return new KrakenSkill(fact);
				case ActiveSkillType.DevilFish:
					return new DevilFishSkill(fact);
				case ActiveSkillType.Healing:
					return new HealingSkill(fact);
				case ActiveSkillType.Recovery:
					return new RecoverySkill(fact);
				case ActiveSkillType.Freeze:
					return new FrezzeSkill(fact);
				case ActiveSkillType.Petrification:
					return new PetrificationSkill(fact);
				case ActiveSkillType.WetPowder:
					return new WetPowderSkill(fact);
				case ActiveSkillType.Luck:
					return new LuckSkill(fact);
				case ActiveSkillType.Influence:
					return new InfluenceSkill(fact);
				default:
					return null;
			}
		}

		#endregion

		/// <summary>
		/// Restarts the cooldown only when the cast is allowed. Subclasses that wait for the server
		/// call this later, when the effect lands.
		/// </summary>
		public virtual bool GetCast(BaseObject target) {
			if (CanCast(target)) {
				SetCooldownHandler();
				return true;
			}
			return false;
		}

		public virtual bool CanCast(BaseObject target) {
			// Default target rule: any live object outside the caster's faction.
			return target.factionId != CastFaction && !target.IsDead;
		}

		#region // Cooldown
		private void SetCooldownHandler() {
			SceneManager.Instance.OnStartNextTurn += new SceneManager.StartNextTurnHandler(StartTextTurnHandler);
			m_CooldownLeft = GetActiveSkillParam(SkillType).Cooldown;
		}

		private void ReleaseCooldownHandler() {
			// Removing a new delegate instance works because delegates compare equal by target and
			// method.
			SceneManager.Instance.OnStartNextTurn -= new SceneManager.StartNextTurnHandler(StartTextTurnHandler);
		}

		/// <summary>
		/// Counts only the caster's own turns. With Cooldown 3 the value goes 2, 1, 0 over three
		/// such turns; at 0 the skill becomes available and the subscription is removed. A Cooldown
		/// of 0 is available at once and drops to -1 on the next caster turn.
		/// </summary>
		protected void StartTextTurnHandler(Faction fact) {
			if (fact == CastFaction) {
				m_CooldownLeft--;
				if (OnSkillCooldown != null) {
					OnSkillCooldown(this);
				}
				if (m_CooldownLeft <= 0) {
					ReleaseCooldownHandler();
				}
			}
		}
		#endregion

		#region // Play/Stop Animation
		protected void SetAnimationStart() {
			m_isAnimationPlayed = true;
		}

		protected void SetAnimationEnd() {
			m_isAnimationPlayed = false;
			if (OnSkillAnimationEnd != null) {
				OnSkillAnimationEnd(this);
			}
		}
		#endregion

		#region // Request from server
		protected void RequestSkillData(int targetID) {
			m_RequestSended = true;
			// The reply goes to the virtual UseActiveSkillReciveHandler, whose overrides store the
			// value before the flag is cleared.
			GameSettings.Instance.Player.RequestUseActiveSkill(UseActiveSkillReciveHandler, SkillType.ToString(), targetID);
		}

		protected virtual void UseActiveSkillReciveHandler(SFSObject data) {
			m_RequestSended = false;
		}
		#endregion

		/// <summary>
		/// Runs on whatever MonoBehaviour the caller starts it on and ends the animation after the
		/// delay.
		/// </summary>
		protected IEnumerator AnimationEndCoroutine(float delay) {
			yield return new WaitForSeconds(delay);
			SetAnimationEnd();
		}

		#region // Settings Class
		/// <summary>
		/// One row of server settings. Some skills read SkillValue as a round count or a shot
		/// count.
		/// </summary>
		public class ActiveSkillParam {
			public int OpenAtHeroLevel;
			public int SkillValue;
			public int SkillValueDisp;
			public int Cooldown;

			public ActiveSkillParam(int openAtHeroLevel, int skillValue, int skillValueDisp, int cooldown) {
				OpenAtHeroLevel = openAtHeroLevel;
				SkillValue = skillValue;
				SkillValueDisp = skillValueDisp;
				Cooldown = cooldown;
			}
		}
		#endregion
	}
}
