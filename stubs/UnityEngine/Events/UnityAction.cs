// Stand-in for UnityEngine.Events.UnityAction (Unity engine): the namespace is imported by game files; no member of it is called.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
