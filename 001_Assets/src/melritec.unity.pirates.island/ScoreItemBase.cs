/*
 * Base for score list rows: it holds a name label and an info parent, and SetData stores the
 * player's account ID, which ID exposes read-only.
 */
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ScoreItemBase : MonoBehaviour
    {
        public UILabel Name;
        public GameObject InfoParent;

        private int m_ID;

        public int ID { get { return m_ID; } }

        protected void SetData(ScoreDataPlayer playerData)
        {
            m_ID = playerData.PlayerAccountID;          
        }

        public virtual void SetOnlineStatus(bool state)
        {
            
        }
    }
}
