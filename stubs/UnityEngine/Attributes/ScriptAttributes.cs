// Stand-in for UnityEngine's script attributes (Unity engine): ExecuteInEditMode, ContextMenu; markers only.
using System;

namespace UnityEngine
{
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
