using System;

namespace melritec.unity.advertising
{
    public abstract class Advertiser : IAdvertiser
    {
        protected string m_ID;

        protected Advertiser(string id)
        {
            m_ID = id;
        }

        public abstract event Action DidDisplay;
        public abstract event Action DidCache;
        public abstract event Action DidClick;
        public abstract event Action DidClose;
        public abstract event Action DidDismiss;
        public abstract event Func<bool, bool> ShouldDisplay;
        public abstract event Predicate<object> CanDisplay;

        public abstract Action GetDidDisplay { get; }
        public abstract Action GetDidCache { get; }
        public abstract Action GetDidClick { get; }
        public abstract Action GetDidClose { get; }
        public abstract Action GetDidDismiss { get; }
        public abstract Func<bool, bool> GetShouldDisplay { get; }
        public abstract Predicate<object> GetCanDisplay { get; }

        public abstract void Show();
        public abstract void Cache();
        public abstract void AppEnabled();
        public abstract void AppDisabled();

        // No ad network plug-in is subscribed to; the subclasses clear their own events.
        public virtual void ClearPluginEvents()
        {
        }

        public virtual void ClearLocalEvents()
        {
        }
    }
}
