/*
 * Plays the online battle against a computer opponent. Every player that is not the local one gets
 * an AI controller, and its server-driven actions are replayed after random delays. Before the
 * battle has begun, the AI's ships are hidden for 8 to 19 seconds; m_AIShipPlacing and
 * m_EndDateShowShips record that window, and EnterToBattle and StartNextRound wait out whatever is
 * left of it. Move, Attack and UseSkill hand the local player's actions straight to the base
 * mission and start a coroutine for the AI's.
 */
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.BonusBox;
using System;
using melritec.unity.pirates.Common;
using melritec.unity.pirates.Battle.UI.UIElements;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.BattleObjects.BonusBox.Effects;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;


namespace melritec.unity.pirates.Battle.Mission
{
	public class MultiplayerMissionAI : MultiplayerMission
	{
		/// <summary>
		/// True while the AI's ships are hidden; cleared by the reveal coroutine or by
		/// FinishBattle.
		/// </summary>
		private bool		m_AIShipPlacing = false;
		/// <summary>
		/// Time.time at which the hidden ships reappear.
		/// </summary>
		private float		m_EndDateShowShips = 0f;

		public MultiplayerMissionAI()
		{
		}

		private IEnumerator DelayedShowShips(int playerID, float delay)
		{
			yield return new WaitForSeconds(delay);

			// If FinishBattle cleared the flag during the wait, the ships stay hidden.
			if (m_AIShipPlacing)
			{
				Dictionary<int, Ship> ships = Battle.GetPlayer(playerID).GetShips();

				foreach (var ship in ships.Values)
				{
					ship.gameObject.SetActive(true);
					ship.HealthBarController.gameObject.SetActive(true);
				}

				m_AIShipPlacing = false;
			}
		}

		protected override BattlePlayer CreatePlayer(SFSObject data)
		{
			BattlePlayer player = base.CreatePlayer(data);

			if (player.ItsMe() == false)
			{
				AddAutoControl(player, new AIManagerSkills());

				if (Battle.IsBattleBegun == false)
				{
					m_AIShipPlacing = true;

					Dictionary<int, Ship> ships = player.GetShips();

					foreach (var ship in ships.Values)
					{
						ship.gameObject.SetActive(false);
						ship.HealthBarController.gameObject.SetActive(false);
					}

					// With int arguments Range returns whole seconds from 8 to 19, the maximum
					// excluded.
					float delay = UnityEngine.Random.Range(8, 20);
					// At Time.time 100 with a delay of 12, the ships show at 112.
					m_EndDateShowShips = UnityEngine.Time.time + delay;

					StartCoroutine(DelayedShowShips(player.ID, delay));
				}
			}

			return player;
		}

		// AI
		protected override void EnterToBattle(ISFSObject data, BattlePlayer player)
		{
			// Entering at 105 with an end of 112 waits 7 seconds; a zero or negative remainder
			// enters at once.
			float showShipsDelay = m_EndDateShowShips - UnityEngine.Time.time;

			if (m_AIShipPlacing && showShipsDelay > 0.0f)
			{
				StartCoroutine(DelayedEnterToBattle(data, player, showShipsDelay));
			}
			else
			{
				base.EnterToBattle(data, player);
			}
		}

		private IEnumerator DelayedEnterToBattle(ISFSObject data, BattlePlayer player, float delay)
		{
			// Delaying for AI players
			yield return new WaitForSeconds(delay);

			base.EnterToBattle(data, player);
		}

		// AI
		protected override void Move(ISFSObject data, Ship ship)
		{
			// The AI's move runs after 1 to 3 whole seconds, since the int Range excludes 4.
			if (ship.GetPlayer().ItsMe() == true)
			{
				// normal move
				base.Move(data, ship);
			}
			else
			{
				//delay for AI
				StartCoroutine(DelayedMove(data, ship, UnityEngine.Random.Range(1, 4)));
			}
		}

		private IEnumerator DelayedMove(ISFSObject data, Ship ship, float delay)
		{
			// Delaying for AI players
			yield return new WaitForSeconds(delay);

			base.Move(data, ship);
		}

		// AI
		protected override void Attack(ISFSObject data)
		{
			ISFSArray attackData = data.GetSFSArray("attackData");

			// Only the first entry's attacker is checked because of the break; the whole packet
			// goes to the base once, now or after 1 or 2 seconds.
			foreach (SFSObject obj in attackData)
			{
				int attackerID = obj.GetInt("attackerID");
				BattleObject attacker = Battle.GetBattleObject(attackerID);

				if (attacker.GetPlayer().ItsMe() == true)
				{
					// normal attack
					base.Attack(data);
				}
				else
				{
					// delay for AI
					StartCoroutine(DelayedAttack(data, UnityEngine.Random.Range(1, 3)));
				}

				break;
			}
		}

		private IEnumerator DelayedAttack(ISFSObject data, float delay)
		{
			// Delaying for AI players
			yield return new WaitForSeconds(delay);

			base.Attack(data);
		}

		// AI
		protected override void UseSkill(ISFSObject data, BattlePlayer player)
		{
			// The AI's skill waits 1 to 3 whole seconds.
			if (player.ItsMe() == true)
			{
				// normal skill
				base.UseSkill(data, player);
			}
			else
			{
				// delay for AI
				StartCoroutine(DelayedUseSkill(data, player, UnityEngine.Random.Range(1, 4)));
			}
		}

		private IEnumerator DelayedUseSkill(ISFSObject data, BattlePlayer player, float delay)
		{
			// Delaying for AI players
			yield return new WaitForSeconds(delay);

			base.UseSkill(data, player);
		}

		// AI
		protected override void StartNextRound(ISFSObject data, BattlePlayer player)
		{

			// Uses the same remaining-window rule as EnterToBattle, so a round cannot start while
			// the AI's ships are still hidden.
			float showShipsDelay = m_EndDateShowShips - UnityEngine.Time.time;

			if (m_AIShipPlacing && showShipsDelay > 0.0f)
			{
				StartCoroutine(DelayedStartNextRound(data, player, showShipsDelay));
			}
			else
			{
				base.StartNextRound(data, player);
			}
		}

		private IEnumerator DelayedStartNextRound(ISFSObject data, BattlePlayer player, float delay)
		{
			// Delaying for AI players
			yield return new WaitForSeconds(delay);

			base.StartNextRound(data, player);
		}


		protected override void FinishBattle(ISFSObject data)
		{
			// Clearing the flag keeps a pending reveal from showing ships and lets later
			// EnterToBattle and StartNextRound calls run without waiting.
			m_AIShipPlacing = false;

			base.FinishBattle(data);
		}
	}
}
