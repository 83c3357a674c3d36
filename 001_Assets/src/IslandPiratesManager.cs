/*
 * Singleton that spawns the island's pirates and supplies their random walk targets.
 * GeneratePirate tops the population up to the count Port allows, scaled down by the quality
 * level. It instantiates random prefabs at random build cells and starts each pirate's animation.
 * GetRandomPosition, which the pirates use for wandering, picks a random cell whose obstacle type
 * is Build and converts it to a world position through MapManager.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.quality;

public class IslandPiratesManager : MonoBehaviour 
{
	public static IslandPiratesManager Instance;

	private List<IslandPirateController> m_IslandPirateList = new List<IslandPirateController>();
	public List<IslandPirateController> IslandPirateList
	{
		get
		{
			return m_IslandPirateList;
		}
	}

    private GameObject target;

    private int m_LastPriorityLevel = 0;

	void Awake()
	{
		Instance = this;
	}
	
	public void GeneratePirate()
	{
		if(m_IslandPirateList.Count >= Port.Instance.IslandPiratesCountAvailable)
        {
            return;
        }

		int curCount = m_IslandPirateList.Count;
		// Example: 10 allowed and 2 existing gives 8 to add. At LowQuality that becomes 8 / 3 = 2
		// by integer division, while HightQuality or any unlisted level keeps 8.
		int piratesCount = Port.Instance.IslandPiratesCountAvailable - curCount;

		if(QualityManager.Instance != null)
		{
			switch(QualityManager.Instance.CurQualityLevel)
			{
				case QualityLevels.VeryLowQuality: piratesCount /= 4; break;
				case QualityLevels.LowQuality: piratesCount /= 3; break;
				case QualityLevels.MiddleQuality: piratesCount /= 2; break;
				case QualityLevels.HightQuality: break;
			}
		}
		
        for (int i = 0; i < piratesCount; i++)
        {
            int rnd = Random.Range(0, PrefabsLibrary.Instance.piratesPrefabs.Length);

            IslandPirateController newPirate = (IslandPirateController)Instantiate(PrefabsLibrary.Instance.piratesPrefabs[rnd]);
            newPirate.transform.position = GetRandomPosition();

            // Each new pirate takes the next value from a counter that is never reset, so
            // priorities keep rising across calls.
            newPirate.Agent.avoidancePriority = m_LastPriorityLevel++;

            m_IslandPirateList.Add(newPirate);

            newPirate.StartAnimation();

            // Names continue from the existing count, for example Pirate_2, Pirate_3.
            newPirate.gameObject.name = "Pirate_" + (curCount + i);
        }
	}

	public Vector3 GetRandomPosition()
	{
		return MapManager.Instance.GetPositionByCellIndex(GetPoint(), 1.75f);
	}

    private Point GetPoint()
    {
		List<Point> availableCells = new List<Point>();

		foreach(Point point in IslandManager.Instance.BuildTypeCells)
		{
			if(MapManager.Instance.GetCellObstacleType(point) == ObstacleType.Build)
			{
				availableCells.Add(point);
			}
		}

		// With no Build cells the list is empty, Random.Range returns 0 and the indexing throws.
		int rnd = Random.Range(0, availableCells.Count);

		return availableCells[rnd];
    }
}
