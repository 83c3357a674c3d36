// Stand-in only (not Unity API): what Unity's editor would have set up for a scene object or a prefab asset. Each
// null serialized field that references a GameObject or a component (or an array/list of them) gets a named child
// carrying that component (a prefab template when the field's name says "Prefab"); strings, lists, arrays and
// [Serializable] classes get Unity's non-null defaults (their reference fields too). Blank art, no content: the host and the tests use it as a scene would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneSetup
    {
        public static int ArrayLength = 8;
        public static int MaxDepth = 3;

        public static T Add<T>(string name = null, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.SetActive(false);
            var c = (T)go.AddComponent(typeof(T));
            if (setup != null) setup(c);
            Fill(c);
            go.SetActive(true);
            return c;
        }

        public static GameObject Prefab<T>(string name = null) where T : Component { return Prefab(typeof(T), name); }

        public static GameObject Prefab(Type type, string name = null)
        {
            var go = new GameObject(name ?? type.Name, true);
            if (type != typeof(Transform) && type != typeof(GameObject))
                Fill(go.AddComponent(type), null, 0, new List<Type>());
            return go;
        }

        public static void Fill(Component c) { Fill(c, null, 0, new List<Type>()); }

        static void Fill(object owner, Component host, int depth, List<Type> path)
        {
            host = owner as Component ?? host;
            Type type = owner.GetType();
            path.Add(type);
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (f.GetValue(owner) != null) continue;
                    object value = Make(f.FieldType, f.Name, host, depth, path);
                    if (value != null) f.SetValue(owner, value);
                }
            }
            path.Remove(type);
        }

        static object Make(Type type, string name, Component owner, int depth, List<Type> path)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                int n = IsReference(e) && owner != null && depth < MaxDepth ? ArrayLength : 0;
                Array a = Array.CreateInstance(e, n);
                for (int i = 0; i < n; i++) a.SetValue(Make(e, name + i, owner, depth, path), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (Array)Make(type.GetGenericArguments()[0].MakeArrayType(), name, owner, depth, path)) list.Add(item);
                return list;
            }
            if (IsReference(type))
            {
                if (owner == null || depth >= MaxDepth || type.IsAbstract || path.Contains(type)) return null;
                if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) return Asset(Prefab(type, name), type);
                var go = new GameObject(name, true);
                go.transform.SetParent(owner.transform, false);
                go.m_template = owner.gameObject.m_template;
                Component c = type == typeof(GameObject) || type == typeof(Transform) ? go.transform : go.AddComponent(type);
                if (!(c is Transform)) Fill(c, null, depth + 1, path);
                return Asset(go, type);
            }
            if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && type.GetConstructor(Type.EmptyTypes) != null && !path.Contains(type) && depth < MaxDepth)
            {
                object value = Activator.CreateInstance(type);
                Fill(value, owner, depth + 1, path);
                return value;
            }
            return null;
        }

        static bool IsReference(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        static object Asset(GameObject go, Type type)
        {
            if (type == typeof(GameObject)) return go;
            return type == typeof(Transform) ? (object)go.transform : go.GetComponent(type);
        }
    }
}
