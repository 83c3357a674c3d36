/*
 * A Scout owned by the local player, alive and with its passive skill, reveals enemy bombs within
 * a radius taken from that skill. It rechecks visibility at round start and after each cell
 * change. It adds or removes itself as a bomb observer as bombs enter or leave range, and tracks
 * the observed ids so each bomb gets one add and one matching remove. On destruction it releases
 * every bomb it still observes.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Structures;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public class Scout : ShootShipAnim
	{
		/// <summary>
		/// Ids of enemy bombs this Scout currently observes. Each id here has exactly one
		/// AddObserver call on its bomb that is not yet matched by a RemoveObserver.
		/// </summary>
		private HashSet<int> m_VisibleBombIDs = new HashSet<int>();

		public void Init(int id, Point mapPos, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq, string shipName, int exp, int bodyLevel, int sailLevel, int moveRadius, 
						int cannonsLevel, int gunPowderLevel, int shootRadius, int damage, int sailColor, int sailDecal, int sailDecalColor)
		{
			base.Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, objectiveReq, shipName, ShipTypes.Scout, exp, bodyLevel, sailLevel, moveRadius, cannonsLevel, gunPowderLevel, shootRadius,
				 damage, sailColor, sailDecal, sailDecalColor);
		}

		public override void RestoreRoundSettings()
		{
			base.RestoreRoundSettings();

			BattlePlayer player = GetPlayer();
			if (!IsDestroyed() && player != null && player.ItsMe() && player.GetPassiveSkill(ShipType) > 0f)
			{
				// Runs after the base round reset, so the check uses the round's current position
				// and state.
				CheckBombs();
			}
		}

		public override void SetPosition(Point pt)
		{
			base.SetPosition(pt);
			// Runs after the base has moved the ship on the battle map and updated MapPosition.
			if (GetPlayer().ItsMe() && !IsDestroyed() && GetPlayer().GetPassiveSkill(ShipType) > 0f)
			{
				CheckBombs();
			}
		}

		protected override void DestroyTarget()
		{
			// Every bomb still observed is released before the base destroy, so no bomb is left
			// counting a dead Scout as its observer.
			foreach (int id in m_VisibleBombIDs)
			{
				Bomb bomb = GetPlayer().PlayerBattle.GetBattleObject(id) as Bomb;
				bomb.RemoveObserver();
			}
			m_VisibleBombIDs.Clear();
			base.DestroyTarget();
		}

		private void CheckBombs()
		{
			int[] ids = GetPlayer().PlayerBattle.GetPlayerIDs();
			foreach (int playerId in ids)
			{
				BattlePlayer player = GetPlayer().PlayerBattle.GetPlayer(playerId);
				// Bombs of the local player are skipped; only other players' objects are scanned.
				if (!player.ItsMe())
				{
					Dictionary<int, BattleObject> battleObjectDict = player.GetObjects();
					foreach (BattleObject battleObject in battleObjectDict.Values)
					{
						if (battleObject.ObjectType == ObjectTypes.Bomb && !battleObject.IsDestroyed())
						{
							Bomb bomb = battleObject as Bomb;
							if (IsVisible(bomb))
							{
								if (!m_VisibleBombIDs.Contains(bomb.ID))
								{
									bomb.AddObserver();
									m_VisibleBombIDs.Add(bomb.ID);
								}
							}
							else if (m_VisibleBombIDs.Contains(bomb.ID))
							{
								bomb.RemoveObserver();
								m_VisibleBombIDs.Remove(bomb.ID);
							}
						}
					}
				}
			}
		}

		private bool IsVisible(Bomb bomb)
		{
			// The passive value times 100 gives the radius in cells. For example, 0.03 gives a
			// radius of 3, and 0.024 rounds to 2.
			int radius = Mathf.RoundToInt(GetPlayer().GetPassiveSkill(ShipType) * 100f);
			// A bomb counts as visible if any of its delta points, or its own cell, is within the
			// radius.
			foreach (Point point in bomb.GetDeltaPoints())
			{
				if (MapManager.Instance.CellsDistance(MapPosition, point) <= radius)
				{
					return true;
				}
			}
			return MapManager.Instance.CellsDistance(MapPosition, bomb.MapPosition) <= radius;
		}

	}
}
