// Stand-in for Sfs2X.Core.SFSErrorCodes (SmartFoxServer 2X client): message templates for the server's error codes.
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public static class SFSErrorCodes
    {
        private static readonly Dictionary<int, string> m_Messages = new Dictionary<int, string>();

        public static void SetErrorMessage(int code, string message)
        {
            m_Messages[code] = message;
        }

        internal static string GetErrorMessage(int code, string arg)
        {
            return m_Messages.TryGetValue(code, out var template) ? string.Format(template, arg) : arg;
        }
    }
}
