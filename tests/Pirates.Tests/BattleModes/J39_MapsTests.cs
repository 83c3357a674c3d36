using System.IO;
using System.Linq;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle.Mission;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class J39_MapsTests
    {
        [Fact]
        public void ShippedMapMarksPlacementCellsRebuildsTheOceanAndShowsRangeHexes()
        {
            Game.Reset();
            MapManager map = SceneSetup.Add<MapManager>("Map", m => m.gameObject.AddComponent<BoxCollider>());
            HexGridMatch ocean = SceneSetup.Add<HexGridMatch>("Ocean");
            HexGridController hexes = SceneSetup.Add<HexGridController>("Hexes");

            MapLoader.MapData data = MapLoader.LoadMapFromFile("Single_Tropics_1");
            map.SetMapSize(data.MapSizeX, data.MapSizeY);
            map.InitGridObjs();
            foreach (Point p in data.GetSpawnPoints(MapLoader.SpawnSide.One))
                map.SetCellObstacleType(p, ObstacleType.UnitPlacement);
            ocean.RebuildOcean(map);

            Assert.Equal(new[] { new Point(1, 3), new Point(1, 4), new Point(2, 3), new Point(2, 4) }, map.GetCellsListOfType(ObstacleType.UnitPlacement));
            Mesh borders = ocean.transform.Find("borders").GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(new Vector3(8 * 2.16f / 2, 0, -8 * 2.49415f / 2), borders.vertices[10]);
            Assert.Equal(48, borders.triangles.Length);
            Vector2 mask = ocean.waterRendererObj.sharedMaterial.GetTextureOffset("_BottomTex");
            Assert.Equal((3 - 128f / 17.28f * 0.35f) / 2, mask.x, 4);

            map.SetCellObstacleType(new Point(2, 2), ObstacleType.Hill);
            map.SetCellObstacleType(new Point(3, 4), ObstacleType.Hole);
            Point[] range = { new Point(2, 2), new Point(2, 3), new Point(3, 4), new Point(2, 4) };
            map.SetCellObstacleType(new Point(2, 4), ObstacleType.Build);
            hexes.ShowSelectionHexGridAttackRange(HexType.Shoot, range);
            Transform shown = GameObject.Find("SelectionGridsHexes").transform.Find("Shoot");
            Assert.Equal(new[] { map.GetPositionByCellIndex(new Point(2, 3)), map.GetPositionByCellIndex(new Point(3, 4)) },
                Enumerable.Range(0, shown.childCount).Select(i => shown.GetChild(i).position));
            Assert.True(hexes.checkIfPointInsideSelection(HexType.Shoot, new Point(2, 2)));

            hexes.ClearSelectionHexGrid();
            Assert.False(hexes.checkIfPointInsideSelection(HexType.Shoot, new Point(2, 2)));
            Assert.All(Enumerable.Range(0, shown.childCount), i => Assert.Equal(Constants.sOutOfScreen, shown.GetChild(i).localPosition));
        }

        [Fact]
        public void SavedMapLoadsBackLandsStructuresAndBothSpawnSides()
        {
            Game.Reset();
            string project = Path.Combine(Path.GetTempPath(), "battle-b-maps");
            string cwd = Directory.GetCurrentDirectory();
            Directory.CreateDirectory(project);
            Directory.SetCurrentDirectory(project);
            try
            {
                var made = new MapLoader.MapData(12, 9);
                made.AddLand(new MapLoader.LandData(Land.LandTypes.Tropics_2_2, new Point(6, 4)));
                made.AddStructure(new MapLoader.StructureData(StructureTypes.Shipyard, 3, new Point(7, 5)));
                made.AddSpawnPoint(MapLoader.SpawnSide.Two, new Point(10, 1));
                made.AddSpawnPoint(MapLoader.SpawnSide.One, new Point(1, 1));
                made.AddSpawnPoint(MapLoader.SpawnSide.One, new Point(1, 2));
                MapLoader.SaveMapToFile("Editor_Test", made);
            }
            finally { Directory.SetCurrentDirectory(cwd); }
            UnityEngine.Resources.DataFolder = Path.Combine(project, "Assets", "Resources");

            MapLoader.MapData map = MapLoader.LoadMapFromFile("Editor_Test");

            Assert.Equal((12, 9), (map.MapSizeX, map.MapSizeY));
            Assert.Equal((Land.LandTypes.Tropics_2_2, new Point(6, 4)), (map.GetLandData().Single().LandType, map.GetLandData().Single().MapPosition));
            MapLoader.StructureData structure = map.GetStructureData().Single();
            Assert.Equal((StructureTypes.Shipyard, 3, new Point(7, 5)), (structure.StructureType, structure.Level, structure.MapPosition));
            Assert.Equal(new[] { new Point(1, 1), new Point(1, 2) }, map.GetSpawnPoints(MapLoader.SpawnSide.One));
            Assert.Equal(new[] { new Point(10, 1) }, map.GetSpawnPoints(MapLoader.SpawnSide.Two));
            Assert.Throws<UnityException>(() => MapLoader.LoadMapFromFile("Single_Glacier_9"));
        }
    }
}
