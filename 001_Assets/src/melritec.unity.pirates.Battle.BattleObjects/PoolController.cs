/*
 * Registry of cannonball pools keyed by name, reached through the static Instance that Awake sets.
 * Each new pool gets its own parent GameObject named after its key.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships.Cannonballs;

namespace melritec.unity.pirates.Battle.BattleObjects
{
	public class PoolController : MonoBehaviour
	{
		public static PoolController Instance;
		private Dictionary<string, ObjectPool<CannonBall>> m_CannonBallPools = new Dictionary<string, ObjectPool<CannonBall>>();

		private void Awake()
		{
			Instance = this;
		}

		public bool HaveCannonBallPool(string cannonBallName)
		{
			return m_CannonBallPools.ContainsKey(cannonBallName);
		}

		public ObjectPool<CannonBall> CreateCannonBallPool(string cannonBallName)
		{
			ObjectPool<CannonBall> cannonBallPool = new ObjectPool<CannonBall>();
			cannonBallPool.Parent = new GameObject("CannonBallPool_" + cannonBallName);
			// Dictionary.Add throws if the name already has a pool, so check HaveCannonBallPool
			// first.
			m_CannonBallPools.Add(cannonBallName, cannonBallPool);
			return cannonBallPool;
		}

		public ObjectPool<CannonBall> GetCannonBallPool(string cannonBallName)
		{
			// The indexer throws KeyNotFoundException for a name with no pool.
			return m_CannonBallPools[cannonBallName];
		}
	}
}
