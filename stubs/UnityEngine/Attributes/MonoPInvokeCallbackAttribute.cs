// Stand-in for AOT.MonoPInvokeCallbackAttribute (Unity engine): marker for native callbacks.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}
