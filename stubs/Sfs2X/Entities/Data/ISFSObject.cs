// Stand-in for Sfs2X.Entities.Data.ISFSObject (SmartFoxServer 2X client): see SFSObject.
namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        string[] GetKeys();
        int Size();
        string GetDump();
        bool GetBool(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        string GetText(string key);
        int[] GetIntArray(string key);
        string[] GetUtfStringArray(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);
        void PutBool(string key, bool value);
        void PutInt(string key, int value);
        void PutLong(string key, long value);
        void PutFloat(string key, float value);
        void PutUtfString(string key, string value);
        void PutIntArray(string key, int[] value);
        void PutUtfStringArray(string key, string[] value);
        void PutSFSObject(string key, ISFSObject value);
        void PutSFSArray(string key, ISFSArray value);
    }
}
