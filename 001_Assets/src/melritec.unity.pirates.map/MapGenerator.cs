/*
 * Builds a hex map at startup. Awake sets the region and calls GenerateMap, which sizes the grid,
 * picks a border prefab and texture offsets for a few fixed grid sizes, fits the box collider and
 * then initializes MapManager. GenerateMap and GetPlacePoints are virtual, so a subclass can
 * change the size and spawn layout. The remaining methods spawn units, islands and buildings at
 * cell positions taken from MapManager.Instance, so they rely on that grid already being
 * initialized.
 */
using System;
using System.Collections.Generic;
using melritec.unity.pirates.house;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using UnityEngine;
using UnityEngine.UI;

namespace melritec.unity.pirates.map
{
    /// <summary>
    /// This is island map generator
    /// </summary>
    public class MapGenerator : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the generator that woke most recently.
        /// </summary>
        public static MapGenerator Instance;
        GameObject m_Border;

        public List<GameObject> Borders = new List<GameObject>();

        public List<Land> IslandToSpawn = new List<Land>();

        [Serializable]
        public class PlacedBuilding
        {
            public List<IslandBuilding> Buildings;
        };
        
        /// <summary>
        /// Read by the base GetPlacePoints; looking up a faction with no entry throws
        /// KeyNotFoundException.
        /// </summary>
        protected Dictionary<Faction, Point[]> m_SpawnPoints = new Dictionary<Faction, Point[]>();

        /// <summary>
        /// The region is set before the map is generated, and GenerateMap calls into
        /// MapManager.Instance, so that singleton must already be assigned when this runs.
        /// </summary>
        void Awake()
        {
            Instance = this;
            RegionEnvironment.Instance.SetRegion(SelectMissionPath.RegionSelected);
            GenerateMap();
        }

        /// <summary>
        /// Compares every pair and returns true on the first point in pts that equals one of the
        /// faction's place points; an empty pts gives false.
        /// </summary>
        public bool PointsInsideSpawnPoints(Faction fact, params Point[] pts)
        {
            Point[] points = GetPlacePoints(fact);
            for (int i = 0; i < points.Length; i++)
            {
                for (int j = 0; j < pts.Length; j++)
                {
                    if (points[i] == pts[j])
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public virtual Point[] GetPlacePoints(Faction fact)
        {
            return m_SpawnPoints[fact];
        }

        protected virtual void GenerateMap()
        {
            // The default map is 8 columns by 8 rows.
            GenerateMap(8, 8);
        }

        protected void GenerateMap(int xSize, int ySize)
        {
            HexagonCell.Init(HexagonOrientation.Flat, 1.44f);
            // Collider footprint in world units: Part per column plus one H across, and Height per
            // row plus half a row down. For 8x8 that is 8*Part + H by 8.5*Height.
            Vector2 textorSize = new Vector2(HexagonCell.Part * xSize, HexagonCell.Height * ySize);
            textorSize.y += HexagonCell.Height / 2;
            textorSize.x += HexagonCell.H;

            // Renderer.material returns this renderer's own material instance, so the offsets set
            // below affect only this map.
            Material _hexMaterial = GetComponent<Renderer>().material;

            // Only these seven size pairs get a border prefab and tuned texture values. Any other
            // size leaves m_Border null on a first call, so no border is spawned and the material
            // keeps its current offsets. The 14x12 case needs Borders to hold at least six
            // entries.
            if (xSize == 8 && ySize == 8)
            {
                m_Border = Borders[0];
                _hexMaterial.SetTextureOffset("_HexTex", new Vector2(-0.57f, -0.23f));
                _hexMaterial.SetTextureScale("_BottomTex", new Vector2(2.3f, 2.1f));
                _hexMaterial.SetTextureOffset("_BottomTex", new Vector2(-0.65f, -0.55f));
            }
            else if (xSize == 9 && ySize == 9)
            {
                m_Border = Borders[1];
                _hexMaterial.SetTextureOffset("_HexTex", new Vector2(-0.325f, -0.23f));
                _hexMaterial.SetTextureScale("_BottomTex", new Vector2(2f, 1.9f));
                _hexMaterial.SetTextureOffset("_BottomTex", new Vector2(-0.5f, -0.45f));
            }
            else if (xSize == 12 && ySize == 10)
            {
                m_Border = Borders[2];
                _hexMaterial.SetTextureOffset("_HexTex", new Vector2(-0.57f, -0.23f));
                _hexMaterial.SetTextureScale("_BottomTex", new Vector2(1.6f, 1.7f));
                _hexMaterial.SetTextureOffset("_BottomTex", new Vector2(-0.3f, -0.35f));
            }
            else if (xSize == 12 && ySize == 11)
            {
                m_Border = Borders[3];
                _hexMaterial.SetTextureOffset("_HexTex", new Vector2(-0.57f, 0.025f));
                _hexMaterial.SetTextureScale("_BottomTex", new Vector2(1.6f, 1.5f));
                _hexMaterial.SetTextureOffset("_BottomTex", new Vector2(-0.3f, -0.25f));
            }
            else if (xSize == 12 && ySize == 12)
            {
                m_Border = Borders[3];
                _hexMaterial.SetTextureOffset("_HexTex", new Vector2(-0.57f, -0.23f));
                _hexMaterial.SetTextureScale("_BottomTex", new Vector2(1.6f, 1.4f));
                _hexMaterial.SetTextureOffset("_BottomTex", new Vector2(-0.3f, -0.2f));
            }
            else if (xSize == 8 && ySize == 6)
            {
                m_Border = Borders[4];
                _hexMaterial.SetTextureOffset("_HexTex", new Vector2(-0.57f, -0.23f));
                _hexMaterial.SetTextureScale("_BottomTex", new Vector2(2.3f, 2.6f));
                _hexMaterial.SetTextureOffset("_BottomTex", new Vector2(-0.65f, -0.8f));
            }
            else if (xSize == 14 && ySize == 12)
            {
                m_Border = Borders[5];
                _hexMaterial.SetTextureOffset("_HexTex", new Vector2(-0.57f, 0.025f));
                _hexMaterial.SetTextureScale("_BottomTex", new Vector2(1.4f, 1.4f));
                _hexMaterial.SetTextureOffset("_BottomTex", new Vector2(-0.2f, -0.2f));
            }

            if (m_Border != null)
            {
                // The copy is parented to the map and reset to its local origin so it lines up
                // with the grid.
                var tmpb = Instantiate(m_Border) as GameObject;
                tmpb.transform.parent = gameObject.transform;
                tmpb.transform.localPosition = Vector3.zero;
            }

            BoxCollider baseCollider = GetComponent<BoxCollider>();

            baseCollider.size = new Vector3(textorSize.x, 0.1f, textorSize.y);            

            // MapManager is set up only after the collider is sized, and Init runs before
            // InitGridObjs.
            MapManager.Instance.Init();
            MapManager.Instance.InitGridObjs();
        }

        /// <summary>
        /// Gives each unit one spawn point, in the order PlayerUnits yields its values. spawnPoints
        /// must hold at least as many points as the player has units, or the indexer throws. Each
        /// unit is placed, initialized and then registered with the faction entry indexed by its
        /// factionId. Returns how many units were created.
        /// </summary>
        protected virtual int CreateUnits(PlayerData player, Faction fact, Point[] spawnPoints)
        {
            int num = 0;
            
            foreach (UnitData d in player.PlayerUnits.Values)
            {
                Vector3 pos = MapManager.Instance.GetPositionByCellIndex(spawnPoints[num]);
                Unit unit = Unit.Instantiate(d, pos, Quaternion.identity, fact);
                unit.MapPosition = spawnPoints[num];
                unit.Init();
				SceneManager.Instance.factions[(int)unit.factionId].SetupUnit(unit,unit.MapPosition);
                num++;
            }

            return num;
        }

        /// <summary>
        /// The enum value is used directly as an index into IslandToSpawn, so the list order must
        /// match Land.LandTypes.
        /// </summary>
        public Land CretaeIsland(MapManager map, Land.LandTypes islandType, Point pt)
        {
            var tile = map.GetPositionByCellIndex(pt);
            Land ln = Instantiate(IslandToSpawn[(int)islandType], tile, Quaternion.identity) as Land;
            ln.MapPosition = pt;
            return ln;
        }

        public IslandBuilding CreateBuilding(MapManager map, PlaceStructureType structureType, int level, Point pt)
        {
            var tile = map.GetPositionByCellIndex(pt);

            StructureClass curClass = GetBuildingClass(structureType);

            string path = string.Empty;
            
            string strName = structureType.ToString();

            string home = PrefabsLibrary.GetBuildingHomePath(curClass, strName);

            // Non-decoration prefabs are found by name and level: a Shipyard at level 2 loads
            // "<home>/Shipyard Lvl_2". Decorations ignore the level and load "<home>/Decoration
            // <name>".
            if (curClass != StructureClass.Decorations)
            {
                path = string.Format("{0}/{2} Lvl_{3}", home, strName, strName, level);
            }
            else
            {   
                path = string.Format("{0}/Decoration {1}", home, strName);
            }
            
            // Resources.Load returns null for an unknown path, which makes Instantiate fail. The
            // loaded prefab must carry an IslandBuilding component.
            var obj = Instantiate(UnityEngine.Resources.Load(path), tile, Quaternion.identity) as GameObject;
            var bld = obj.GetComponent<IslandBuilding>();
            bld.MapPosition = pt;
            bld.CurLevel = level;
            return bld;
        }

        /// <summary>
        /// Ports and shipyards map to Buildings, and bombs, buoys and towers map to Defence. Every
        /// other value falls through to Decorations.
        /// </summary>
        StructureClass GetBuildingClass(PlaceStructureType sType)
        {
              switch (sType)
              {
                  case PlaceStructureType.PiratePort:
                  case PlaceStructureType.Shipyard:
                      return StructureClass.Buildings;
                  case PlaceStructureType.BigBomb:
                  case PlaceStructureType.SmallBomb:
                  case PlaceStructureType.Buoy:
                  case PlaceStructureType.MortarTower:
                  case PlaceStructureType.CannonTower:
                      return StructureClass.Defence;
                  default:
                      return StructureClass.Decorations;
              }
        }
    }
}
