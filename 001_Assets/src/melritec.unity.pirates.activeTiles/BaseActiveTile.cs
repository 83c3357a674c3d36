/*
 * Base for map tiles that act on an object at their point. Init registers the tile with
 * ActiveTileController and DestroyActiveTile unregisters it before destroying its GameObject.
 */
using UnityEngine;

namespace melritec.unity.pirates.activeTiles {
	public abstract class BaseActiveTile : MonoBehaviour {
		public Point MapPosition;

		public void Init(Point mapPoint) {
			MapPosition = mapPoint;
			ActiveTileController.Instance.AddActiveTile(this);
		}
		public void DestroyActiveTile() {
			ActiveTileController.Instance.RemoveActiveTile(this);
			Destroy(gameObject);
		}
		public abstract void DoAction(BaseObject target);
	}
}
