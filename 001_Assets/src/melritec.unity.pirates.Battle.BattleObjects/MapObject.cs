/*
 * Abstract map entity whose Init stores an id and map point. Subclasses define what DoAction does
 * in a battle.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects
{
	public abstract class MapObject : MonoBehaviour
	{
		protected int 		m_ID;
		protected Point		m_MapPoint;
		public abstract void DoAction(BattleMission battle, ISFSObject data);
		public void Init(int id, Point mapPoint)
		{
			m_ID		= id;
			m_MapPoint 	= mapPoint;
		}
	}
}
