using System;
using TalriNix.SDK.Components;

namespace TalriNix.SDK.Tools
{
    public static class Strings
    {
        public static string getProperty(string name)
        {
            if (!Natives.Available())
                return CoreCmp.Propertys != null ? CoreCmp.Propertys.getUserProperty(name) : null;

            var writer = new Utils.IntPtrWriter();
            writer.allocateString(name);
            IntPtr value = Natives.stringsGetPropertyStr(writer.ptr());
            writer.release();
            return new Utils.IntPtrReader(value).readString();
        }
    }
}
