// Stand-in for UnityEngine.WWWForm (Unity engine): url-encoded form fields.
using System;
using System.Collections;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder m_body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_body.Length > 0) m_body.Append('&');
            m_body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(m_body.ToString()); } }

        public Hashtable headers { get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
    }
}
