using System;

namespace melritec.unity.advertising
{
    public interface IAdvertiser
    {
        event Action DidDisplay;
        event Action DidCache;
        event Action DidClick;
        event Action DidClose;
        event Action DidDismiss;
        event Func<bool, bool> ShouldDisplay;
        event Predicate<object> CanDisplay;

        Action GetDidDisplay { get; }
        Action GetDidCache { get; }
        Action GetDidClick { get; }
        Action GetDidClose { get; }
        Action GetDidDismiss { get; }
        Func<bool, bool> GetShouldDisplay { get; }
        Predicate<object> GetCanDisplay { get; }

        void Show();
        void Cache();
        void ClearPluginEvents();
        void ClearLocalEvents();
        void AppEnabled();
        void AppDisabled();
    }
}
