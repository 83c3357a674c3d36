// Stand-in for UnityEngine.WWW (Unity engine): performs the request for the caller's http(s)/file URL; its results wait for the answer, so a coroutine that yields it goes on with it; an image's texture is a blank placeholder, as all art.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<byte[]> m_task;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            this.url = url;
            m_task = Task.Run(() => Fetch(url, postData, headers));
        }

        static async Task<byte[]> Fetch(string url, byte[] postData, Hashtable headers)
        {
            var uri = new Uri(url);
            if (uri.IsFile) return File.ReadAllBytes(uri.LocalPath);
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (DictionaryEntry h in headers) request.Content.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value);
            }
            HttpResponseMessage response = await s_client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }

        public string url { get; }
        public bool isDone { get { ((IAsyncResult)m_task).AsyncWaitHandle.WaitOne(); return true; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone && m_task.IsFaulted ? m_task.Exception.InnerException.Message : null; } }
        public byte[] bytes { get { return isDone && m_task.Status == TaskStatus.RanToCompletion ? m_task.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return new Texture2D(); } }
    }
}
