/*
 * Registry of active tiles keyed by map point. Each registered point is mirrored into MapManager
 * as a Bonus misc marker, and UseActiveTile runs the action of the tile at a point, doing nothing
 * if there is none.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.pirates.activeTiles {
	public class ActiveTileController : MonoBehaviour {
		public static ActiveTileController Instance;

		private Dictionary<Point, BaseActiveTile> m_ActiveTiles = new Dictionary<Point, BaseActiveTile>();

		private void Awake() {
			Instance = this;
		}

		public bool isAnyTileAtPoint(Point pt) {
			if (m_ActiveTiles.ContainsKey(pt)) {
				return true;
			}
			return false;
		}

		public void UseActiveTile(BaseObject target, Point pt) {
			if (m_ActiveTiles.ContainsKey(pt)) {
				m_ActiveTiles[pt].DoAction(target);
			}
		}

		public void AddActiveTile(BaseActiveTile tile) {
			try {
				// Dictionary.Add throws on a duplicate point before SetMiscBusy runs, so the
				// existing tile stays and the map is unchanged; the catch logs the point and every
				// key.
				m_ActiveTiles.Add(tile.MapPosition, tile);
				MapManager.Instance.SetMiscBusy(tile.MapPosition, MiscType.Bonus);
			} catch (System.ArgumentException) {
				Log.Warning(tile.MapPosition);
				foreach (Point pt in m_ActiveTiles.Keys) {
					Log.Info(pt);
				}
			}
		}

		public void RemoveActiveTile(BaseActiveTile tile) {
			// Clears the marker even if the point was not registered.
			m_ActiveTiles.Remove(tile.MapPosition);
			MapManager.Instance.SetMiscBusy(tile.MapPosition, MiscType.None);
		}
	}
}
