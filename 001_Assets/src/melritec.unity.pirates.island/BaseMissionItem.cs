/*
 * Base behaviour for mission markers on the mission-selection map. Awake caches the sprite and
 * routes the button click to a virtual handler. Select moves the shared selection marker from
 * SelectMission onto this item and plays its animation. It then returns the previously selected
 * item to its open state and records this item as the selection. Subclasses supply the sprite base
 * name, the marker offset and the click behaviour, while SetFinish, SetClose, ShowInfo and the
 * click handler are empty here.
 */
using UnityEngine;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.island
{
    public class BaseMissionItem : MonoBehaviour, ISelectMissionItem
    {

        public GameObject AnimationController;
        public SelectMissionPath Path;

        protected bool m_ShowAnimation;
        protected bool m_IsSelected;
        protected bool m_IsFinish;

        protected UISprite m_Sprite;
        protected string m_SpriteBaseName = string.Empty;

        /// <summary>
        /// Stays -1 until assigned through MissionIndex.
        /// </summary>
        protected int m_MissionIndex = -1;

        /// <summary>
        /// Local offset under this item's transform where the shared selection marker is placed;
        /// subclasses set it in Awake.
        /// </summary>
        protected Vector3 m_SelectionPosition = Vector3.zero;

        public bool IsFinish { get { return this.m_IsFinish; } }

        public bool ShowAnimation { set { this.m_ShowAnimation = value; } }
        public int MissionIndex { get { return this.m_MissionIndex; } set { this.m_MissionIndex = value; } }

        protected virtual void Awake()
        {
            this.m_Sprite = GetComponent<UISprite>();
            GetComponent<UIButtonClick>().AddCallback(ClickHanldler);
        }

        public virtual void Select()
        {
            // A repeated select on the current item does nothing, so the marker animation is not
            // restarted.
            if (this.m_IsSelected)
                return;

            GetComponent<BoxCollider>().enabled = true;
            SelectMission.Instance.Selection.transform.parent = transform;
            SelectMission.Instance.Selection.transform.localPosition =  m_SelectionPosition;
            SelectMission.Instance.Selection.GetComponent<Animation>().Play ();

            // The old item is reset before the reference is replaced; its SetOpen clears its
            // selected flag so it can be selected again later.
            if (SelectMission.Instance.SelectedMissionItem != null)
                SelectMission.Instance.SelectedMissionItem.SetOpen();

            SelectMission.Instance.SelectedMissionItem = this;

            this.m_IsSelected = true;
        }

        public virtual void SetFinish()
        {
        }

        public virtual void SetOpen()
        {
            BoxCollider bc = GetComponent<BoxCollider>();
            // Unlike Select, which assumes a BoxCollider exists, this tolerates an item without
            // one.
            if (bc != null &&
                !bc.enabled)
                bc.enabled = true;

            if (this.m_IsSelected)
                this.m_IsSelected = false;
        }

        public virtual void SetClose()
        {
        }

        public virtual void ShowInfo()
        {
        }

        protected virtual void ClickHanldler(object sender)
        {
        }
    }
}
