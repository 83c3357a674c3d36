/*
 * Contract for locally held player data: named int and string parameters with removal, a current
 * time, and paired save and load calls for the character, units, defence units, buildings,
 * resources, maximum resource amounts, inventory, achievements and reports. Some save methods take
 * one record, while others save the whole set.
 */
using melritec.unity.pirates.playerData;
using System;

namespace melritec.unity.pirates.playerData
{
	public interface IPlayerDataController
	{
		void SetPlayer(PlayerData player);
		DateTime GetTime();

		void SetInt(string paramName, int val);
		void SetString(string paramName, string val);

		int GetInt(string paramName);
		string GetString(string paramName);

		void RemoveParam(string paramName);

		void SaveCharacterData();
		void LoadCharacterData();

		void SaveUnitData(UnitData unit);
		void SaveUnitsData();
		void LoadUnitsData();

		void SaveDefenceUnitsData();
		void LoadDefenceUnitsData();

		void SaveBuildingData(BuildingData buildingData);
		void SaveBuildingsData();
		void LoadBuildingsData();

		void SavePlayerResources();
		void LoadPlayerResources();

		void SavePlayerMaxResourcesAmount();
		void LoadPlayerMaxResourcesAmount();

		void SavePlayerInventoryItems();
		void LoadPlayerInventoryItems();

		void SavePlayerAchievement(AchivementData achivement);
		void LoadPlayerAchievements();

		void SaveReportInfo(ReportData reportData);
		void LoadReportInfo();

		/// <summary>
		/// Takes a range as two int indices, minimum first; LoadRegionMissionsInfo takes a single
		/// region index.
		/// </summary>
		void LoadScoreInfo(int minIndex, int maxIndex);

		void LoadRegionMissionsInfo(int regionIndex);
	}
}
