/*
 * Identity and ownership for objects on the battle map. ID and ObjectType are fixed through Init,
 * while MapPosition stays public and can change.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects
{
    public class BaseObject : MonoBehaviour
    {
        public Point MapPosition;

        private int m_ID;
        public int ID { get { return m_ID; } }

        private ObjectTypes m_ObjectType;
        public ObjectTypes ObjectType { get { return m_ObjectType; } }

        public void Init(int id, ObjectTypes objectType, Point mapPt)
        {
            m_ID = id;
            m_ObjectType = objectType;
            MapPosition = mapPt;
        }
        
        private BattlePlayer m_ControlledPlayer;

        public virtual void SetPlayer(BattlePlayer player)
        {
            m_ControlledPlayer = player;
        }

        public BattlePlayer GetPlayer()
        {
            return m_ControlledPlayer;
        }

        public bool IsEnemy(BaseObject other)
        {
            // Compares player references. Two objects with no player are not enemies, and `other`
            // must not be null.
            return m_ControlledPlayer != other.m_ControlledPlayer;
        }
    }
}
