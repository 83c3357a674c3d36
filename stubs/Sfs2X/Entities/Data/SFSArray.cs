// Stand-in for Sfs2X.Entities.Data.SFSArray (SmartFoxServer 2X client): a typed list; numeric getters convert between numeric kinds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sfs2X.Entities.Data
{
    public class SFSArray : ISFSArray
    {
        internal readonly List<object> Data = new List<object>();

        public static SFSArray NewInstance() => new SFSArray();

        private object Get(int index) => Data[index];

        public int Size() => Data.Count;
        public int Count => Data.Count;
        public IEnumerator GetEnumerator() => Data.GetEnumerator();
        public bool GetBool(int index) => Convert.ToBoolean(Get(index));
        public int GetInt(int index) => Convert.ToInt32(Get(index));
        public long GetLong(int index) => Convert.ToInt64(Get(index));
        public float GetFloat(int index) => Convert.ToSingle(Get(index));
        public double GetDouble(int index) => Convert.ToDouble(Get(index));
        public string GetUtfString(int index) => (string)Get(index);
        public string GetText(int index) => (string)Get(index);
        public ISFSObject GetSFSObject(int index) => (ISFSObject)Get(index);
        public void AddSFSObject(ISFSObject value) => Data.Add(value);
    }
}
