/*
 * Places pooled highlight hex objects on map cells to show selections, with one pool and one
 * stored cell array for each hex type. Awake builds a parent object for each type under one shared
 * root. The Show methods reuse free pooled objects or instantiate new ones from that type's
 * prefab. The Clear methods free the objects and forget the stored cells. Freed objects are moved
 * off screen rather than destroyed, and checkIfPointInsideSelection tests a cell against the array
 * last given to a Show method.
 */
using UnityEngine;

namespace melritec.unity.pirates {
    public class HexGridController : MonoBehaviour {
        /// <summary>
        /// Sizes both arrays and the Awake loop, so selectionHexPrefab needs an entry for every
        /// type index that is shown.
        /// </summary>
        const int HexTypeCount = 16;

        public GameObject[] selectionHexPrefab;
        /// <summary>
        /// Stores the caller's array reference, so later edits the caller makes to that array
        /// change later membership checks.
        /// </summary>
        Point[][] selectionHexGridsPoints = new Point[HexTypeCount][];
        ObjectPool<GameObject>[] selectionHexGridsPools = new ObjectPool<GameObject>[HexTypeCount];

        void Awake() {
            var grids = new GameObject("SelectionGridsHexes");
            for (var i = 0; i < HexTypeCount; i++) {
                selectionHexGridsPools[i] = new ObjectPool<GameObject>();
                // Each pool parent is named after its enum value, which groups the highlights by
                // type in the scene hierarchy.
                selectionHexGridsPools[i].Parent = new GameObject(((HexType)i).ToString());
                selectionHexGridsPools[i].Parent.transform.parent = grids.transform;
            }
        }

        /// <summary>
        /// レンジ表示をクリアします
        /// </summary>
        public void ClearSelectionHexGrid() {
            for (var i = 0; i < HexTypeCount; i++) {
                ClearSelectionHexGrid((HexType)i);
            }
        }

        public void ClearSelectionHexGrid(HexType hexType) {
            // Setting the points to null makes checkIfPointInsideSelection return false for this
            // type until the next Show call.
            selectionHexGridsPools[(int)hexType].FreeForAll();
            selectionHexGridsPoints[(int)hexType] = null;
        }

        public void ShowSelectionHexGrid(HexType hType, Point hexPos) {
            ShowSelectionHexGrid(hType, new Point[] { hexPos });
        }

        public void ShowSelectionHexGrid(HexType hType, Point[] hexPosList) {
            if (hexPosList == null || hexPosList.Length == 0) {
                Log.Warning(string.Format("HexGridController.ShowSelectionHexGrid hexPosList.Length == 0, hType={0}", hType));
                return;
            }
            // Nothing here frees earlier objects, so showing 3 cells and then 2 without clearing
            // leaves 5 highlights visible.
            selectionHexGridsPoints[(int)hType] = hexPosList;
            var pool = selectionHexGridsPools[(int)hType];
            for (var i = 0; i < hexPosList.Length; i++) {
                // Unspecified entries get no highlight but still stay in the stored array.
                if (hexPosList[i] != Point.Unspecified) {
                    var worldPos = MapManager.Instance.GetPositionByCellIndex(hexPosList[i]);
                    // A free pooled object is moved to the cell and marked busy, and a new one is
                    // instantiated only when the pool has none free.
                    var node = pool.GetFreeNode();
                    if (node == null) {
                        var obj = Instantiate(selectionHexPrefab[(int)hType], worldPos, Quaternion.identity);
                        obj.transform.parent = pool.Parent.transform;
                        node = new ObjectPool<GameObject>.Node(obj, true);
                        // The handler hides this object whenever the pool frees it.
                        node.OnNodeFree += OnNodeFree;
                        pool.AddNode(node);
                    } else {
                        node.Obj.transform.position = worldPos;
                        node.SetBusy();
                    }
                }
            }
        }

        public void ShowSelectionHexGridAttackRange(HexType hType, Point[] hexPosList) {
            if (hexPosList == null || hexPosList.Length == 0) {
                Log.Warning(string.Format("HexGridController.ShowSelectionHexGrid hexPosList.Length == 0, hType={0}", hType));
                return;
            }
            // The whole array is stored, including cells that the obstacle filter below skips, so
            // a membership check can return true for a cell with no highlight.
            selectionHexGridsPoints[(int)hType] = hexPosList;
            var pool = selectionHexGridsPools[(int)hType];
            for (var i = 0; i < hexPosList.Length; i++) {
                if (hexPosList[i] != Point.Unspecified) {
                    ObstacleType cellObstacle = MapManager.Instance.GetCellObstacleType(hexPosList[i]);
                    // Only empty, unit-placement and hole cells get a highlight, and any other
                    // obstacle type is skipped.
                    if (cellObstacle == ObstacleType.Empty || cellObstacle == ObstacleType.UnitPlacement || cellObstacle == ObstacleType.Hole) {
                        var worldPos = MapManager.Instance.GetPositionByCellIndex(hexPosList[i]);
                        var node = pool.GetFreeNode();
                        if (node == null) {
                            var obj = Instantiate(selectionHexPrefab[(int)hType], worldPos, Quaternion.identity);
                            obj.transform.parent = pool.Parent.transform;
                            node = new ObjectPool<GameObject>.Node(obj, true);
                            node.OnNodeFree += OnNodeFree;
                            pool.AddNode(node);
                        } else {
                            node.Obj.transform.position = worldPos;
                            node.SetBusy();
                        }
                    }
                }
            }
        }

        #region ObjectPool Stuff
        void OnNodeFree(ObjectPool<GameObject>.Node sender) {
            // The object is positioned relative to its pool parent.
            sender.Obj.transform.localPosition = Constants.sOutOfScreen;
        }
        #endregion

        /// <summary>
        /// Uses a linear scan with Point equality and returns false when this type has nothing
        /// shown.
        /// </summary>
        public bool checkIfPointInsideSelection(HexType hType, Point pt) {
            if (selectionHexGridsPoints[(int)hType] == null) { return false; }
            foreach (var p in selectionHexGridsPoints[(int)hType]) {
                if (p == pt) {
                    return true;
                }
            }
            return false;
        }

    }
}
