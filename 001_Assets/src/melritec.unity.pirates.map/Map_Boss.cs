/*
 * Sets up a boss battle: loads a stored mission map through the single-player loader and adds a
 * unit whose stats come from BossData. The boss data is static and set through SetBossData, so it
 * must be set before units are created, and it is shared by all instances.
 */
using System;

using UnityEngine;

using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.map
{
	using island;

	public class MapGeneratorBoss : MapGeneratorSingle
	{
		/// <summary>
		/// Stats read by key name from a SmartFoxServer ISFSObject; Enum.Parse throws if bossType
		/// is not a BossTypes name.
		/// </summary>
		public class BossData
		{
			public int Id;
			public BossTypes BossType;
			public int Level;
			public int ShootRadius;
			public int MoveRadius;
			public int Health;
			public int CurrentHealth;
			public int PointX;
			public int PointY;
			public int Damage;

			public BossData(ISFSObject data)
			{
				Id = data.GetInt("id");
				BossType = (BossTypes)Enum.Parse(typeof(BossTypes), data.GetUtfString("bossType"));
				Level = data.GetInt("level");
				ShootRadius = data.GetInt("shootRadius");
				MoveRadius = data.GetInt("moveRadius");
				Health = data.GetInt("health");
				CurrentHealth = data.GetInt("currentHealth");
				PointX = data.GetInt("pointX");
				PointY = data.GetInt("pointY");
				Damage = data.GetInt("damage");
			}
		}

		/// <summary>
		/// Static, so it stays in place across generator instances until SetBossData replaces it.
		/// </summary>
		static BossData m_BossData = null;

		private static string MAP_NAME_PATTERN = "Boss";

		public MapGeneratorBoss() : base()
		{

		}

		public static void SetBossData(BossData data)
		{
			m_BossData = data;
		}

		protected override void GenerateMap()
		{
			// The file name is Boss, the selected region and the mission, joined by underscores.
			MapLoader.MapData md = MapLoader.LoadMapFromFile(string.Format("{0}_{1}_{2}", MAP_NAME_PATTERN, SelectMissionPath.RegionSelected, Mission.MissionSelected));
			LoadMap(md);
		}

		protected override int CreateUnits(playerData.PlayerData player, Faction fact, Point[] spawnPoints)
		{
			// The index returned by the base call picks the spawn point for the boss; this method
			// returns the index after it.
			int spawnIdx = base.CreateUnits(player, fact, spawnPoints);
			Vector3 spawnPos = MapManager.Instance.GetPositionByCellIndex(spawnPoints[spawnIdx]);

			Unit unit = null;
			unit.SetParams(m_BossData.Id, unit.unitType, fact, string.Empty, m_BossData.Level, 0, m_BossData.Health,
				m_BossData.CurrentHealth, m_BossData.MoveRadius, m_BossData.ShootRadius, m_BossData.Damage);

			unit.UnitData_ = new playerData.UnitData( m_BossData.Id, string.Empty, (Battle.BattleObjects.Ships.ShipTypes)unit.unitType, 0,
				m_BossData.Level, m_BossData.Health, m_BossData.CurrentHealth, 0, 0, 0, 0, 0, 33, 0, 28);

			unit.MapPosition = spawnPoints[spawnIdx];
			unit.Init();
			player.AddUnit(unit.UnitData_, false, false);
			SceneManager.Instance.factions[(int)unit.factionId].SetupUnit(unit, unit.MapPosition);

			return ++spawnIdx;
		}
	}
}
