/*
 * Lays a hexagon grid over the component's box collider, converting between cell indexes and world
 * positions and storing an obstacle type for each cell. Pathfinding, area and line-of-sight
 * queries are handed to HexagonMap and PathManager. Init, called directly or through SetMapSize,
 * must run before any cell query, because it creates m_map and the world origin m_vect00.
 * InitGridObjs then builds the PathManager that the path methods use. ShowGrid builds visible tile
 * objects under a fresh "Grid" parent, and ClearGrid destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.pirates {
	public class MapManager : MonoBehaviour {
		/// <summary>
		/// Each Awake overwrites this, so the most recently woken component wins.
		/// </summary>
		public static MapManager Instance;
	
		public int MapSizeX;
		public int MapSizeY;
		public Material[] ObscaleMaterials;

		/// <summary>
		/// Default world y used by the one-argument GetPositionByCellIndex.
		/// </summary>
		public float ObjectsHeight = 0.02f;

		public GameObject lblPrefab;
		/// <summary>
		/// Written by GetPathPosition with the world position of the last requested finish cell.
		/// </summary>
		public Vector3 finalPosition;

		[HideInInspector] public HexagonMap m_map = null;
		/// <summary>
		/// World-space corner of the collider at minimum x and maximum z, used as the origin for
		/// map coordinates.
		/// </summary>
		[HideInInspector] public Vector3 m_vect00 = Vector3.zero;

		[HideInInspector] public GameObject GridParent = null;

		/// <summary>
		/// Set by Init; if it is already true at Awake, the path manager is built then.
		/// </summary>
		public bool isInit;
	
		public bool GridShowed {
			get{ return GridParent != null; }
		}
	
		protected PathManager m_path;

		/// <summary>
		/// Path queries need m_path, which is created here only when isInit is already true at wake
		/// time; otherwise InitGridObjs has to be called after Init.
		/// </summary>
		protected virtual void Awake() {
			Instance = this;
			if (isInit) {
				InitGridObjs();
			}
		}

		public void Init() {
			// The collider must be a BoxCollider; the `as` cast yields null for any other collider
			// type, and reading its size then throws.
			BoxCollider col = GetComponent<Collider>() as BoxCollider;
			// Cell geometry is static and shared: flat orientation with size 1.44.
			HexagonCell.Init(HexagonOrientation.Flat, 1.44f);
			// Example: position (10,0,5) with collider size (20,0.1,8) gives m_vect00 = (0,0,9).
			m_vect00 = new Vector3(transform.position.x - col.size.x / 2, transform.position.y, transform.position.z + col.size.z / 2);
			// A new map replaces the old one, discarding every obstacle type stored in it.
			m_map = new HexagonMap(MapSizeX,MapSizeY, HexagonOrientation.Flat, 1.44f);
			isInit = true;
		}
	
		public virtual void InitGridObjs(){
			// The path manager keeps the map it is given here, so call this after Init.
			m_path = new PathManager (m_map);
		}
	
		/// <summary>
		/// Creates one tile per cell and sets its type from the cell's obstacle; cells with None or
		/// any other unlisted type keep the tile's default type.
		/// </summary>
		public void ShowGrid() {
			ClearGrid();
			// Needs a HexGridController in the scene and uses the first entry of its selection
			// prefabs.
			HexGridController grid = FindObjectOfType(typeof(HexGridController)) as HexGridController;
			GridParent = new GameObject ("Grid");
			for(int i = 0; i < MapSizeX; i++) {
				for(int j = 0; j < MapSizeY; j++) {
					Point index = new Point(i,j);
					GameObject gridObject = (GameObject)Instantiate(grid.selectionHexPrefab[0],GetPositionByCellIndex(index), Quaternion.identity);
					gridObject.name = string.Format("{0}_{1}", i, j);
					gridObject.transform.parent = GridParent.transform;
					// The Tile goes on the first Renderer found on the object or its children and
					// records the cell index.
					Tile gridTile = gridObject.GetComponentInChildren<Renderer>().gameObject.AddComponent(typeof(Tile)) as Tile;
					gridTile.X = i;
					gridTile.Y = j;
					ObstacleType type = GetCellObstacleType(index);
					if (type == ObstacleType.Hole){
						gridTile.SetObstale(this,TileType.Flyable);
					} else if (type == ObstacleType.Hill){
						gridTile.SetObstale(this,TileType.Unpassable);
					} else if (type == ObstacleType.Build){
						gridTile.SetObstale(this,TileType.Build);
					} else if (type == ObstacleType.UnitPlacement){
						gridTile.SetObstale(this,TileType.DefenceUnit);
					}
				}
			}
		}
	
		/// <summary>
		/// Creates tiles only for cells whose obstacle type appears in the list, at the given
		/// height, and marks each one Passable. With no types, only an empty "Grid" parent is made;
		/// a type listed twice gives two tiles per matching cell.
		/// </summary>
		public void ShowGrid(float height, params ObstacleType[] type) {
			ClearGrid();
			HexGridController grid = FindObjectOfType(typeof(HexGridController)) as HexGridController;
			GridParent = new GameObject ("Grid");
			for(int i = 0; i < MapSizeX; i++) {
				for(int j = 0; j < MapSizeY; j++) {
					Point index = new Point(i,j);
					for (int y = 0; y < type.Length; y++)
					{
						if(GetCellObstacleType(index) == type[y])
						{
							GameObject gridObject = (GameObject)Instantiate(grid.selectionHexPrefab[0],GetPositionByCellIndex(index, height), Quaternion.identity);
							gridObject.name = string.Format("{0}_{1}", i, j);
							gridObject.transform.parent = GridParent.transform;
							Tile gridTile = gridObject.GetComponentInChildren<Renderer>().gameObject.AddComponent(typeof(Tile)) as Tile;
							gridTile.X = i;
							gridTile.Y = j;
							gridTile.SetObstale(this,TileType.Passable);
						}
					}
				}
			}
		}
	
		public void ClearGrid() {
			if(GridParent == null) return;
			// DestroyImmediate removes the old grid at once, before ShowGrid builds the new one in
			// the same call.
			DestroyImmediate(GridParent);
			GridParent = null;
		}

		/// <summary>
		/// Sizes the collider to Part*sizeX + H wide and Height*sizeY + Height/2 deep, then calls
		/// Init so the origin and map match the new size.
		/// </summary>
		public void SetMapSize(int sizeX, int sizeY){
			MapSizeX   = sizeX;
			MapSizeY   = sizeY;
			HexagonCell.Init(HexagonOrientation.Flat, 1.44f);
			Vector2 v = new Vector2(HexagonCell.Part * sizeX, HexagonCell.Height * sizeY);
			v.y += HexagonCell.Height/ 2;
			v.x += HexagonCell.H;
			
			BoxCollider box = GetComponent<BoxCollider>();
			box.size = new Vector3(v.x, 0.1f, v.y);
			Init();
		}
#region MapCell
		public void SetCellObstacleType(Point idx, ObstacleType type)
		{
			// Indexes as row X, then Y; out-of-range indexes are not checked here.
			m_map.CellsTypeRows[idx.X].Row[idx.Y] = type;
		}
	
		public ObstacleType GetCellObstacleType(Point idx)
		{
			return m_map.CellsTypeRows[idx.X].Row[idx.Y];
		}

		/// <summary>
		/// Unlike SetCellObstacleType, this refuses to overwrite an occupied cell: it logs an error
		/// and leaves the cell unchanged.
		/// </summary>
		public void AddObstacle(Point idx, ObstacleType type) {
			if(m_map.CellsTypeRows[idx.X].Row[idx.Y] != ObstacleType.None) {
				Log.Error(string.Format("MapManager.AddObstacle: error, trying to place some obstacle (type={0}) to cell ({1},{2}) already contains obstacle (type={3})",
					type, idx.X, idx.Y, m_map.CellsTypeRows[idx.X].Row[idx.Y]));
				return;
			}
			m_map.CellsTypeRows[idx.X].Row[idx.Y] = type;
		}

		public bool CheckObstacle(Point idx) {
			return m_map.CellsTypeRows[idx.X].Row[idx.Y] != ObstacleType.None;
		}

		public bool CanPassCell(Point idx, UnitMoveType moveType) {
			return HexagonMap.CanPassCell(moveType, m_map.CellsTypeRows[idx.X].Row[idx.Y]);
		}

		public int CellsDistance(Point p1, Point p2) {
			return HexagonMap.HexMapDistance(p1.X, p1.Y, p2.X, p2.Y);
		}

		public List<Point> GetCellsListOfType(ObstacleType type) {
			List<Point> res = new List<Point>();
			Point tmp = Point.Unspecified;
			ObstacleType tmpType = ObstacleType.None;
			// Scans all j for each i, so results are ordered (0,0), (0,1) and so on.
			for(int i = 0; i < MapSizeX; i++) {
				for(int j = 0; j < MapSizeY; j++) {
					tmp = new Point(i, j);
					tmpType = GetCellObstacleType(tmp);
					if(tmpType == type) {
						res.Add(tmp);
					}
				}
			}
			return res;
		}

		public Point GetCellIndexByPosition(Vector3 pos) {
			// Converts the position relative to m_vect00 with z flipped, so map y grows as world z
			// decreases; off-map positions return Point.Unspecified.
			HexagonCell cell = m_map.FindCellByPosition(pos.x - m_vect00.x, m_vect00.z - pos.z);
		
			if(cell != null) {
				return new Point(cell.I, cell.J);
			}
			return Point.Unspecified;
		}
	
		public Vector3 GetPositionByCellIndex(Point idx, float height) {
			// Out-of-range indexes return the sentinel (-1000,-1000,-1000) instead of throwing.
			if(idx.X < 0 || idx.Y < 0 || idx.X >= m_map.iCount || idx.Y >= m_map.jCount) {
				return new Vector3(-1000,-1000,-1000);
			}
			HexagonCell cell = m_map.HexRows[idx.X].Row[idx.Y];
			// Inverse of GetCellIndexByPosition: world x is origin plus center x, and world z is
			// origin minus center y.
			return new Vector3(m_vect00.x + cell.Center.x, height, m_vect00.z - cell.Center.y);
		}
	
		public Vector3 GetPositionByCellIndex(Point idx) {
			return GetPositionByCellIndex(idx, ObjectsHeight);
		}
#endregion
	
		/// <summary>
		/// Both path methods share m_path and overwrite its start, target and move type before each
		/// Calculate, then read its Steps.
		/// </summary>
		public Point[] GetPathCellIndex (Point start, Point finish, UnitMoveType moveType) {
			m_path.StartPointMap = start;
			m_path.TargetPointMap = finish;
		
			m_path.MoveType = moveType;
			m_path.Calculate();
		
			return m_path.Steps.ToArray();
		}
		public Vector3[] GetPathPosition (Point start, Point finish, UnitMoveType moveType) {
			m_path.StartPointMap = start;
			m_path.TargetPointMap = finish;
		
			m_path.MoveType = moveType;
			// Set before Calculate; if finish is off-map, this holds the sentinel.
			finalPosition = GetPositionByCellIndex(finish);

			m_path.Calculate();
		
			Vector3[] res = new Vector3[m_path.Steps.Count];
			for(int i = 0; i < m_path.Steps.Count; i++) {
				res[i] = GetPositionByCellIndex(m_path.Steps[i]);
			}
		
			return res;
		}
	
		public Vector3[] GetCellNeighbors(Point idx, int radius) {
			// The vector and index variants query the same area and return cells in the same
			// order.
			List<HexagonCell> Cells = m_map.GetCellArea(idx.X,idx.Y, radius, 0, false);

			Vector3[] res = new Vector3[Cells.Count];
			for(int i = 0; i < Cells.Count; i++) {
				res[i] = GetPositionByCellIndex(new Point(Cells[i].I, Cells[i].J));
			}
		
			return res;
		}
	
		public Point[] GetCellNeighborsIndexes(Point idx, int radius) {
			List<HexagonCell> Cells = m_map.GetCellArea(idx.X,idx.Y, radius, 0, false);
		
			Point[] res = new Point[Cells.Count];
			for(int i = 0; i < Cells.Count; i++) {
				res[i] = new Point(Cells[i].I, Cells[i].J);
			}
		
			return res;
		}
	
		public Vector3[] GetCellNeighborsReachable(Point idx, int radius, UnitMoveType moveType) {
			List<HexagonCell> Cells = m_map.GetCellAreaReachable(idx.X,idx.Y, radius, moveType);
		
			Vector3[] res = new Vector3[Cells.Count];
			for(int i = 0; i < Cells.Count; i++) {
				res[i] = GetPositionByCellIndex(new Point(Cells[i].I, Cells[i].J));
			}
		
			return res;
		}

		public Point[] GetCellNeighborsIndexesReachable(Point idx, int radius, UnitMoveType moveType) {
			List<HexagonCell> Cells = m_map.GetCellAreaReachable(idx.X,idx.Y, radius, moveType);
		
			Point[] res = new Point[Cells.Count];
			for(int i = 0; i < Cells.Count; i++) {
				res[i] = new Point(Cells[i].I, Cells[i].J);
			}
		
			return res;
		}

		public Vector3[] GetCellNeighborsAttackable(Point idx, int radius, int excludeRadius, UnitShootType shootType) {
			List<HexagonCell> Cells;
			// Artillery uses the plain area without line of sight; every other shoot type uses the
			// field-of-view area filtered by shootType.
			if(shootType == UnitShootType.Artillery) {
				Cells = m_map.GetCellArea(idx.X,idx.Y, radius, excludeRadius, false);
			} else {
				Cells = m_map.GetFovCellArea(idx.X,idx.Y, radius, excludeRadius, false, shootType);
			}
		
			Vector3[] res = new Vector3[Cells.Count];
			for(int i = 0; i < Cells.Count; i++) {
				res[i] = GetPositionByCellIndex(new Point(Cells[i].I, Cells[i].J));
			}
		
			return res;
		}

		public Point[] GetCellNeighborsIndexesAttackable(Point idx, int radius, int excludeRadius, UnitShootType shootType) {
			List<HexagonCell> Cells;
			if(shootType == UnitShootType.Artillery) {
				Cells = m_map.GetCellArea(idx.X,idx.Y, radius, excludeRadius, false);
			} else {
				Cells = m_map.GetFovCellArea(idx.X,idx.Y, radius, excludeRadius, false, shootType);
			}
		
			Point[] res = new Point[Cells.Count];
			for(int i = 0; i < Cells.Count; i++) {
				res[i] = new Point(Cells[i].I, Cells[i].J);
			}
		
			return res;
		}

		public Point GetCellNeighbourReachable(Point idx, UnitMoveType moveType) {
			// Ground and Fly are swapped for their ignore-units variants so other units do not
			// block the search; other move types pass through unchanged.
			switch(moveType) {
				case UnitMoveType.Ground:
					moveType = UnitMoveType.GroundButIgnoreUnits;
					break;

				case UnitMoveType.Fly:
					moveType = UnitMoveType.FlyButIgnoreUnits;
					break;
			}
			// Searches a fixed radius of 3 and returns the first cell found, or Point.Unspecified
			// when none is reachable.
			List<HexagonCell> Cells = m_map.GetCellAreaReachable(idx.X,idx.Y, 3, moveType);
			if(Cells.Count > 0) {
				return new Point(Cells[0].I, Cells[0].J);
			}
			return Point.Unspecified;
		}

		/// <summary>
		/// Line of sight by shoot type; the overload below checks it by move type.
		/// </summary>
		public bool CheckLOS(Point p1, Point p2, UnitShootType shootType) {
			return m_map.CellsHaveLOS(p1.X, p1.Y, p2.X, p2.Y, shootType);
		}

		public bool CheckLOS(Point p1, Point p2, UnitMoveType moveType) {
			return m_map.CellsHaveLOS(p1.X, p1.Y, p2.X, p2.Y, moveType);
		}
	}
}
