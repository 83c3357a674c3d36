// Stand-in for Sfs2X.Entities.Data.ISFSArray (SmartFoxServer 2X client): see SFSArray.
using System.Collections;

namespace Sfs2X.Entities.Data
{
    public interface ISFSArray : IEnumerable
    {
        int Size();
        int Count { get; }
        bool GetBool(int index);
        int GetInt(int index);
        long GetLong(int index);
        float GetFloat(int index);
        double GetDouble(int index);
        string GetUtfString(int index);
        string GetText(int index);
        ISFSObject GetSFSObject(int index);
        void AddSFSObject(ISFSObject value);
    }
}
