// Stand-in for Sfs2X.Entities.Data.SFSObject (SmartFoxServer 2X client): a typed key/value container; numeric getters convert between numeric kinds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    public class SFSObject : ISFSObject
    {
        internal readonly Dictionary<string, object> Data = new Dictionary<string, object>();

        public static SFSObject NewInstance() => new SFSObject();

        private object Get(string key) => Data.TryGetValue(key, out var value) ? value : null;

        public bool ContainsKey(string key) => Data.ContainsKey(key);
        public string[] GetKeys() => Data.Keys.ToArray();
        public int Size() => Data.Count;
        public string GetDump() => JsonSerializer.Serialize(Plain(this), new JsonSerializerOptions { WriteIndented = true });
        public bool GetBool(string key) => Convert.ToBoolean(Get(key));
        public int GetInt(string key) => Convert.ToInt32(Get(key));
        public long GetLong(string key) => Convert.ToInt64(Get(key));
        public float GetFloat(string key) => Convert.ToSingle(Get(key));
        public double GetDouble(string key) => Convert.ToDouble(Get(key));
        public string GetUtfString(string key) => (string)Get(key);
        public string GetText(string key) => (string)Get(key);
        public int[] GetIntArray(string key) => SFSObject.ToArray(Get(key), Convert.ToInt32);
        public string[] GetUtfStringArray(string key) => SFSObject.ToArray(Get(key), v => (string)v);
        public ISFSObject GetSFSObject(string key) => (ISFSObject)Get(key);
        public ISFSArray GetSFSArray(string key) => (ISFSArray)Get(key);
        public void PutBool(string key, bool value) => Data[key] = value;
        public void PutInt(string key, int value) => Data[key] = value;
        public void PutLong(string key, long value) => Data[key] = value;
        public void PutFloat(string key, float value) => Data[key] = value;
        public void PutUtfString(string key, string value) => Data[key] = value;
        public void PutIntArray(string key, int[] value) => Data[key] = value;
        public void PutUtfStringArray(string key, string[] value) => Data[key] = value;
        public void PutSFSObject(string key, ISFSObject value) => Data[key] = value;
        public void PutSFSArray(string key, ISFSArray value) => Data[key] = value;

        internal static T[] ToArray<T>(object value, Func<object, T> convert)
        {
            return value == null ? null : value as T[] ?? ((IEnumerable)value).Cast<object>().Select(convert).ToArray();
        }

        internal static object Plain(object value)
        {
            if (value is SFSObject obj)
                return obj.Data.ToDictionary(p => p.Key, p => Plain(p.Value));
            if (value is SFSArray arr)
                return arr.Data.Select(Plain).ToList();
            return value;
        }
    }
}
