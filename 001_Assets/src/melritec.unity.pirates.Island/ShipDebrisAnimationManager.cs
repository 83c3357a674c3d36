/*
 * Plays legacy Animation clips for ship debris: it loops the idle clip, stops everything, and on
 * placement spawns a one-off particle effect before the idle clip.
 */
using UnityEngine;

using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Island
{
	public class ShipDebrisAnimationManager : ShipAnimationManager
	{
		protected override void Awake ()
		{
			m_Animation = GetComponent<Animation>();
		}

		public override void Idle ()
		{
			animation.Play("Debris_idle");
		}

		public override void StopAll ()
		{
			animation.Stop();
		}

		public override void PlayPlaced ()
		{
			GameObject placePS = Instantiate(PlacePrefab, transform.position, Quaternion.identity) as GameObject;
			// The effect is destroyed after its longest particle lifetime, so it can finish before
			// removal.
			Destroy(placePS, Utils.GetMaxParticleLifeTime(placePS.transform));
			// The idle clip is queued, so it blends in only after the current clip ends.
			animation.CrossFadeQueued("Debris_idle", defaultBlendTime);
		}
	}
}
