/*
 * A pooled projectile that flies along a precomputed curve. Init builds the curve and timing,
 * Shoot places the ball at the curve start with its shooter and target, and Update steps it along
 * the points. At the last point it raises OnContact with shooter, target and itself. Release then
 * clears its state, hides the trail, parks it at the end-of-world position and frees its pool
 * node.
 */
using UnityEngine;
using melritec.unity.pirates.Bot;
using melritec.unity.pirates.model;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships.Cannonballs
{
	public class CannonBall : MonoBehaviour
	{
		public delegate void ContactHandler(ShootShip shooter, BattleObject target, CannonBall ball);

		public event ContactHandler OnContact;

		public GameObject 					Trail;
		public float 						BulletSpeed = 5;

		protected int 						m_PathIndex = 1;
		protected BattleObject				m_Target;
		protected ShootShip					m_Shooter;
		protected Vector3[]					m_Path;
		private Vector3 					m_DestPosition = Vector3.zero;
		protected float 					m_TimeBtwPoints;
		protected float 					m_Time;

		private Transform					m_Transform;
		private TrailRenderer				m_TrailRenderer;
		public float                        LifeTime { get; set; }
		public Vector3[]					Path{ get { return m_Path; } }
		public new Transform				transform { get { return m_Transform; }}
		public ObjectPool<CannonBall>.Node  Node { get; set; }

		private void Awake()
		{
			Trail.SetActive(false);
			m_TrailRenderer = Trail.GetComponent<TrailRenderer>();
			m_Transform 	= GetComponent<Transform>();
		}

		/// <summary>
		/// The middle control point sits halfway along the straight line, at the height reached by
		/// following shootDir for half the distance plus addHeight. Flight time is distance over
		/// BulletSpeed, split evenly over the interpolated segments. For example, distance 10 at
		/// speed 5 gives LifeTime 2.
		/// </summary>
		public void Init(Vector3 shootPos, Vector3 destPos, Vector3 shootDir, float addHeight = 0)
		{
			Vector3 dir 		= (destPos - shootPos).normalized;
			float 	dist		= Vector3.Distance(shootPos, destPos);
			float   halfDist	= dist / 2;
			Vector3 midPoint 	= shootPos + dir * halfDist;		
			midPoint.y = (shootPos + shootDir * halfDist).y + addHeight;
			Waypoint.CatmullRom(new Vector3[] { shootPos, midPoint, destPos}, out m_Path, 5);
			LifeTime 			= dist / BulletSpeed;
			m_TimeBtwPoints 	= LifeTime / (m_Path.Length - 1);
		}


		public virtual void Shoot(ShootShip shooter, BattleObject target)
		{
			// Starts at the first path point, because m_PathIndex is 1 after construction or
			// Reset.
			transform.position = m_Path[m_PathIndex - 1];
			if(m_TrailRenderer != null)  m_TrailRenderer.Clear();
			Trail.SetActive(true);
			m_Shooter 		= shooter;
			m_Target 		= target;
			m_DestPosition  = target.transform.position;
		}

		public void Release()
		{
			Reset();
			Trail.SetActive(false);
			transform.position = Constants.sEndOfWorldPos;
			Node.SetFree();
		}

		#region Private methods
		private void Update()
		{
			// The ball moves only between Shoot, which sets the destination, and Reset, which
			// clears it back to zero.
			if (m_DestPosition != Vector3.zero)	UpdatePosition();
		}

		protected virtual void UpdatePosition()
		{
			transform.position = Vector3.Lerp(m_Path[m_PathIndex - 1], m_Path[m_PathIndex],
			                                                 m_Time / m_TimeBtwPoints);

			m_Time += Time.deltaTime;
			if (m_Time >= m_TimeBtwPoints)
			{
				// Carries the overshoot into the next segment instead of dropping it.
				m_Time -= m_TimeBtwPoints;
				if (m_PathIndex < m_Path.Length - 1)
				{
					m_PathIndex++;
				}
				else
				{
					EndOfPoint();
				}
			}
		}

		protected virtual void EndOfPoint()
		{
			RiseOnContact();
			Release();
		}

		protected void Reset()
		{
			m_DestPosition 	= Vector3.zero;
			m_Target 		= null;
			m_Shooter 		= null;
			m_Time			= 0;
			m_PathIndex 	= 1;
		}

		protected void RiseOnContact()
		{
			if (OnContact != null)
			{
				OnContact(m_Shooter, m_Target, this);
			}
		}
		#endregion
	}
}
