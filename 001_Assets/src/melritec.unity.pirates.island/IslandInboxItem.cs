using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.island
{
    public abstract class IslandInboxItem : MonoBehaviour
    {
        public UILabel Title;
        public UILabel Description;

        public abstract void Load(int clickIndex, InboxData data);
    }
}
