/*
 * A cannonball that faces along its path. On firing it looks at the next path point. Each frame it
 * slerps its center pivot toward the current segment's direction by the fraction of that segment
 * already flown.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships.Cannonballs
{
	public class CannonArrow : CannonBall
	{
		public GameObject CenterPivot;

		public CannonArrow() {}
		public override void Shoot(ShootShip shooter, BattleObject target)
		{
			transform.forward = m_Path[m_PathIndex] - transform.position;
			base.Shoot(shooter, target);
		}

		protected override void UpdatePosition ()
		{
			base.UpdatePosition ();
			CenterPivot.transform.rotation = Quaternion.Slerp(CenterPivot.transform.rotation,
				Quaternion.LookRotation(m_Path[m_PathIndex] - m_Path[m_PathIndex - 1], Vector3.up),
				m_Time / m_TimeBtwPoints);
		}
	}
}
