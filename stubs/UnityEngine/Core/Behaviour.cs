// Stand-in for UnityEngine.Behaviour (Unity engine): an enable-able component; drives Awake/OnEnable/OnDisable.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool m_awoken;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_awoken && m_gameObject != null && m_gameObject.activeInHierarchy)
                    LifeCycle.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }

        internal virtual void ActiveChanged(bool active)
        {
            if (active)
            {
                if (!m_awoken)
                {
                    m_awoken = true;
                    EngineLoop.Awoken(this);
                    LifeCycle.Call(this, "Awake");
                }
                if (m_enabled && !m_destroyed && m_gameObject.activeInHierarchy) LifeCycle.Call(this, "OnEnable");
            }
            else if (m_awoken && m_enabled)
            {
                LifeCycle.Call(this, "OnDisable");
            }
        }
    }
}
