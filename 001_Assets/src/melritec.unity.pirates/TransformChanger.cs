/*
 * Component that moves a transform's position or scales its local scale over a given time. When
 * time runs out it calls the end handler once and can remove itself. Both destinations start at
 * Constants.sEndOfWorldPos, which marks them as unset, and a set position destination takes
 * precedence over scale.
 */
using UnityEngine;

namespace melritec.unity.pirates 
{
	public class TransformChanger : MonoBehaviour
	{
		public delegate void EndTransformChangeHandler(object sender);

		private Vector3 m_DestPos = Constants.sEndOfWorldPos;
		private Vector3 m_DestScale = Constants.sEndOfWorldPos;
		private Vector3 m_StartVal;

		private float m_Time;
		private float m_TotalTime;

		private bool m_DestroyOnEnd = true;
		private EndTransformChangeHandler m_EndChangeHandler;
		
		void Update () 
		{
			// A total time of zero means idle. Move and Scale start the animation by setting a
			// positive total.
			if(m_TotalTime > 0)
			{
				m_Time += Time.deltaTime;
				if(m_DestPos != Constants.sEndOfWorldPos)
                {
                    // The fraction is elapsed time over total time. For example, 0.5 s of a 2 s
                    // move gives 0.25. Vector3.Lerp clamps the fraction at 1, so an overshooting
                    // frame lands exactly on the target.
                    transform.position = Vector3.Lerp (m_StartVal, m_DestPos, m_Time/m_TotalTime);
                }
                else if(m_DestScale != Constants.sEndOfWorldPos)
                {
                    transform.localScale = Vector3.Lerp(m_StartVal, m_DestScale, m_Time / m_TotalTime);
                }
				if(m_Time >= m_TotalTime)
				{
					m_TotalTime = 0;
					m_Time = 0;
					// The handler is cleared after it is called, so it fires only once per
					// animation.
					if(m_EndChangeHandler != null)
					{
						m_EndChangeHandler ( this);
						m_EndChangeHandler = null;
					}
					if(m_DestroyOnEnd)
						Destroy (this);
				}
			}
		}

		public void Move(Vector3 destPos, float time, bool destroyComponentOnEnd, EndTransformChangeHandler endHandler)
		{
			// The animation starts from the transform's current value.
			m_StartVal = transform.position;
			m_DestPos = destPos;
			
			Init (time, destroyComponentOnEnd, endHandler);
		}

		public void Scale(Vector3 destScale, float time, bool destroyComponentOnEnd, EndTransformChangeHandler endHandler)
		{
			m_StartVal = transform.localScale;
			m_DestScale = destScale;
			
			Init (time, destroyComponentOnEnd, endHandler);
		}
		/// <summary>
		/// Setting the total time last is what starts Update interpolating.
		/// </summary>
		private void Init(float time, bool destroyComponentOnEnd, EndTransformChangeHandler endHandler)
		{
			m_DestroyOnEnd = destroyComponentOnEnd;
			m_EndChangeHandler = endHandler;
			
			m_TotalTime = time;
		}
	}
}
