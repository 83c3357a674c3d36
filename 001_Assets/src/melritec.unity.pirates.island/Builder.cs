/*
 * Runs the island's builder hut. It keeps a static upgrade table indexed by level, loaded from an
 * SFS array, and a pool of builder pirates that walk to buildings under construction.
 * SetBuilderHutUpgradesData must run before OnAwake, because OnAwake reads the table at CurLevel
 * and copies its cost, time and port level into the base building fields. BuilderStateSendToBuild
 * sends the main pirate, or spawns an additional one, and records it in a static dictionary keyed
 * by the target building's CurID. The pause and finish calls look the pirate up in that
 * dictionary, and SetPirates restores the pool and re-registers busy additional builders.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.ui;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables.structures;

namespace melritec.unity.pirates.island
{
	public class Builder : IslandBuilding 
	{
		/// <summary>
		/// Set by both OnAwake and OnAwakeOnShowIsland, so it refers to the hut awakened most
		/// recently.
		/// </summary>
		public static Builder Instance;

		public IslandPirateBuilderController PiratePrefab;
		public GameObject StartPosition;

		public GameObject AddPirateCreatePositionn;
		public GameObject AddPirateStartPosition;

		/**
		 * Таблица изменения параметров для постройки
		 */
		private static BuilderHutUpgradesData[] m_BuilderHutUpgradesData;

		/**
		 * Параметры текущего улучшения
		 * */
		private BuilderHutUpgradesData m_CurrentUpgrade;
		/// <summary>
		/// The main builder, created in CreatePirates or taken from the restored list in
		/// SetPirates.
		/// </summary>
		private IslandPirateBuilderController m_Pirate;

		/// <summary>
		/// Holds every builder of this hut, main and additional.
		/// </summary>
		private List<IslandPirateBuilderController> m_Pirates = new List<IslandPirateBuilderController>();
		/// <summary>
		/// Static, so every hut instance shares it; each building CurID maps to at most one working
		/// pirate.
		/// </summary>
		private static Dictionary<int, IslandPirateBuilderController> m_BuildersOnBuilding = new Dictionary<int, IslandPirateBuilderController>();

		public IslandPirateBuilderController P
		{
			get {  return m_Pirate; }
		}


		public static Dictionary<int, IslandPirateBuilderController> BuildersOnBuilding
		{
			get { return m_BuildersOnBuilding; }
		}


		/**
		 * Доступно ли следующее улучшение
		 */ 
		public bool NextGradeIsAvaliable {
			get{
				// Levels are 1-based, so with a 3-entry table levels 1 and 2 have a next grade and
				// level 3 does not.
				return CurLevel < m_BuilderHutUpgradesData.Length;
			}
		}

		/**
		 * Текущее улучшение постройки
		 */
		public BuilderHutUpgradesData CurrentUpgrade {
		    get{ return m_CurrentUpgrade; }
		}

		/**
		 * Следующее улучшение постройки
		 */
		public BuilderHutUpgradesData NextUpgrade {
			get{
				if (NextGradeIsAvaliable) {
					// Level CurLevel + 1 reads array index CurLevel.
					return Builder.GetBuilderHuthUpgradeData(CurLevel + 1);
				}
				return null;
			}
		}
		
		public BuilderHutUpgradesData MaxUpgrade {
			get{
				// Passing the table length as the level returns the last entry.
				return Builder.GetBuilderHuthUpgradeData(m_BuilderHutUpgradesData.Length);
			}
		}


		/**
		 * Загружаем таблицу изменения параметров для постройки
		 */
		public static void SetBuilderHutUpgradesData(Sfs2X.Entities.Data.ISFSArray data)
		{
			// Replaces any earlier table; each element is cast to SFSObject by the foreach.
			m_BuilderHutUpgradesData = new BuilderHutUpgradesData[data.Count];
			int i = 0;
			foreach(Sfs2X.Entities.Data.SFSObject dataProject in data)
			{
				// The element index is evaluated before ++i, so with i = 0 entry 0 is built with
				// level 1, entry 1 with level 2, and so on.
				m_BuilderHutUpgradesData[i] = new BuilderHutUpgradesData(dataProject, ++i);
			}
		}
		
		/**
		 * Получаем параметры улучшения 
		 */
		public static BuilderHutUpgradesData GetBuilderHuthUpgradeData(int level)
		{
		    // Level 1 maps to index 0; level 0 or a level above the table length throws
		    // IndexOutOfRangeException.
		    return m_BuilderHutUpgradesData[level - 1];
		}


		public override void OnAwake()
		{
			Instance = this;


			base.OnAwake();

			// Needs the static table loaded and CurLevel set by base.OnAwake.
			m_CurrentUpgrade = GetBuilderHuthUpgradeData(CurLevel);

			m_BuildCost = m_CurrentUpgrade.BuildCost;
			m_BuildTime = m_CurrentUpgrade.BuildTime;

			// At the top level NextUpgrade is null, so the upgrade cost, time, port level and
			// m_NextGrade are left as they were.
			if (NextUpgrade != null) {
				m_UpgradeCost = NextUpgrade.BuildCost;
				m_UpgradeTime = NextUpgrade.BuildTime;
				m_PortLvl     = NextUpgrade.PortLvl;

				m_NextGrade = NextGradeIsAvaliable;
			}

			m_ResourceType = m_CurrentUpgrade.BuildResourceType;
		}

		public override void OnAwakeOnShowIsland()
		{
			Instance = this;

			base.OnAwakeOnShowIsland();

			// Refreshes only the current upgrade entry; the cost and time fields are not recopied
			// here.
			m_CurrentUpgrade = GetBuilderHuthUpgradeData(CurLevel);
		}
		
		protected override void CreateMainMenu()
		{
			// The menu is built once; later calls return early while entries exist.
			if(m_menuList.Count > 0)
				return;
			
			base.CreateMainMenu();

			SetMainMenuPosition();

		}

		public override void OnApplyBuildingComplete()
		{
			base.OnApplyBuildingComplete();
	    }

		public override void CreatePirates()
		{
			// The main builder starts at StartPosition with its navigation agent disabled before
			// the animation starts.
			m_Pirate = Instantiate(PiratePrefab) as IslandPirateBuilderController;
			m_Pirate.gameObject.transform.position = StartPosition.transform.position;

		    m_Pirate.StartPosition = StartPosition.transform.position;
		    m_Pirate.Agent.enabled = false;

			m_Pirate.StartAnimation();

			m_Pirates.Add(m_Pirate);
		}

	    /// <summary>
	    /// Spawns an extra builder at the create point; its home is the separate additional start
	    /// point, and it is flagged as additional.
	    /// </summary>
	    IslandPirateBuilderController AddPirate()
	    {
            IslandPirateBuilderController pirate = Instantiate(PiratePrefab) as IslandPirateBuilderController;
            pirate.gameObject.transform.position = AddPirateCreatePositionn.transform.position;

            pirate.StartPosition = AddPirateStartPosition.transform.position;
            pirate.AdditionalBuilder = true;

            m_Pirates.Add(pirate);

            return pirate;
	    }

	    /// <summary>
	    /// After the hut moves, every builder gets its home reset by type; only idle ones recompute
	    /// their path home.
	    /// </summary>
	    protected override void FinishMoving()
	    {
	        foreach (IslandPirateBuilderController pirate in m_Pirates)
	        {
	            if (pirate.AdditionalBuilder)
	            {
	                pirate.StartPosition = AddPirateStartPosition.transform.position;
	            }
	            else
	            {
                    pirate.StartPosition = StartPosition.transform.position;
                }

	            if (!pirate.IsOcupited)
	            {
	                pirate.UpdateHomePath();
	            }
	        }
	    }

        /// <summary>
        /// Returns a new upcast list, so callers changing it do not change m_Pirates.
        /// </summary>
        protected override List<IslandPirateController> GetPirates()
        {
	        var toReturn = new List<IslandPirateController>();

	        foreach (IslandPirateBuilderController pirate in m_Pirates)
	        {
	            toReturn.Add(pirate);
	        }

            return toReturn;
        }

	    /// <summary>
	    /// Appends to m_Pirates without clearing it; the cast throws if an element is not a
	    /// builder, and if several are non-additional, the last one becomes the main builder.
	    /// </summary>
	    public override void SetPirates(List<IslandPirateController> pirateList)
	    {
	        foreach (IslandPirateController piratePirate in pirateList)
	        {
	            IslandPirateBuilderController pirate = (IslandPirateBuilderController)piratePirate;
	            
	            m_Pirates.Add(pirate);
	            if (!pirate.AdditionalBuilder)
	            {
	                Debug.Log("Main builder");

	                m_Pirate = pirate;
	                m_Pirate.StartPosition = StartPosition.transform.position;

                    if (!m_Pirate.IsOcupited)
	                {
	                    m_Pirate.UpdateHomePath();
                        Debug.Log("Main builder update home path");
                    }
	            }
	            else
	            {
	                pirate.StartPosition = AddPirateStartPosition.transform.position;
                    Debug.Log("Add builder");

	                if (!pirate.IsOcupited)
	                {
                        pirate.UpdateHomePath();
                        Debug.Log("Add builder update home path");
                    }
	                else
	                {
                        Debug.Log("Add builder building " + pirate.Building + " " + pirate.Building.CurID);
                        // A busy additional builder is registered under its building's CurID
                        // unless that id is already present; a busy main builder is not registered
                        // here.
                        if (!m_BuildersOnBuilding.ContainsKey(pirate.Building.CurID))
                        {
                            m_BuildersOnBuilding.Add(pirate.Building.CurID, pirate);
                            Debug.Log("Add buidlder add to dictionary " + pirate.Building.CurID);

                        }
                    }
	            }
	        }
	    }

        /// <summary>
        /// The main builder is used when idle; otherwise a new additional pirate is spawned on
        /// every call. Dictionary.Add throws if the building's CurID is already registered.
        /// </summary>
        public void BuilderStateSendToBuild(IslandBuilding building)
		{
	        if (!m_Pirate.IsOcupited)
	        {
                m_BuildersOnBuilding.Add(building.CurID, m_Pirate);
                m_Pirate.StartBuilding(building);
	        }
		    else
		    {
                IslandPirateBuilderController additionalPirate = AddPirate();
                m_BuildersOnBuilding.Add(building.CurID, additionalPirate);
                additionalPirate.StartBuilding(building);
		    }
		}

		public void BuilderStatePauseBuilding(IslandBuilding building, bool isPaused)
		{
		    // Buildings with no registered builder are ignored.
		    if (m_BuildersOnBuilding.ContainsKey(building.CurID))
                m_BuildersOnBuilding[building.CurID].PauseBuilding(building, isPaused);
		}

		public void BuilderStateFinishBuilding(IslandBuilding building)
		{
		    // Stopping the builder and then removing the entry frees the CurID for a later send.
		    if (m_BuildersOnBuilding.ContainsKey(building.CurID))
            {
                m_BuildersOnBuilding[building.CurID].StopBuilding();
                m_BuildersOnBuilding.Remove(building.CurID);
		    }
		    else
		    {
		        Debug.Log("ERROR");
		    }
		}

        /// <summary>
        /// Removes the pirate only from the list; any dictionary entry for it stays.
        /// </summary>
        public void RemovePirate(IslandPirateBuilderController p)
        {
            if(m_Pirates.Contains(p))
                m_Pirates.Remove(p);
        }

        /// <summary>
        /// Adds the builder count at the current, next and maximum levels to the base upgrade view.
        /// </summary>
        protected override BuildingUpgrade ShowUpgradeInfo(object sender )
	    {
	        var toReturn = base.ShowUpgradeInfo(sender);

            toReturn.ShowBuildingUpgrade(this, 
                new BuildingParamTypes[] { BuildingParamTypes.Builder },
                new int[] { m_CurrentUpgrade.BuildersCount }, 
                new int[] { NextUpgrade.BuildersCount }, 
                new int[] { MaxUpgrade.BuildersCount });

	        return toReturn;
	    }

        /// <summary>
        /// Shows the builder count at the current and the maximum level.
        /// </summary>
        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            return new BuildingInfo.InfoParams(new BuildingParamTypes[] { BuildingParamTypes.Builder },
                new int[] { m_CurrentUpgrade.BuildersCount },
                new int[] { MaxUpgrade.BuildersCount });
        }
    }
} // namespace
