// Stand-in machinery (no Unity counterpart): finds script methods by name as Unity does (any visibility, base classes too), cached per type, and calls them logging exceptions.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class LifeCycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_cache = new Dictionary<(Type, string, bool), MethodInfo>();

        static MethodInfo Find(Type type, string name, bool allowArg)
        {
            MethodInfo found;
            if (s_cache.TryGetValue((type, name, allowArg), out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && !m.IsGenericMethod && (count == 0 || allowArg && count == 1 && found == null)) found = m;
                }
            s_cache[(type, name, allowArg)] = found;
            return found;
        }

        internal static bool HasMethod(object target, string name) { return Find(target.GetType(), name, true) != null; }

        internal static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, false);
            return m == null ? null : Invoke(target, m, null);
        }

        internal static object CallWithArg(object target, string name, object arg, bool warnMissing)
        {
            MethodInfo m = Find(target.GetType(), name, true);
            if (m == null)
            {
                if (warnMissing) Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " which couldn't be found.");
                return null;
            }
            return Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
