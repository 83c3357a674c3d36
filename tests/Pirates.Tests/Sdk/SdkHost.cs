using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using TalriNix.SDK.Components;
using TalriNix.SDK.UnitySDK;
using UnityEngine;

namespace Pirates.Tests.Sdk
{
    // The SDK tests' host: a fresh scene, the shipped SDK settings (kdsch) with the port of a local listener on 127.0.0.1, and that listener.
    sealed class SdkHost : IDisposable
    {
        public const string Analytics = "/external/api/analytics", Constants = "/external/api/game/get_constants";
        public static readonly string Shipped = Path.GetFullPath(Path.Combine(Here(), "../../../002_Source/StreamingAssets"));
        readonly HttpListener m_listener = new HttpListener();
        readonly string m_folder;
        readonly List<(string Url, string Body)> m_requests = new List<(string, string)>();
        public readonly Dictionary<string, string> Answers = new Dictionary<string, string>();

        public SdkHost(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
        {
            EngineLoop.Reset();
            Application.platform = platform;
            typeof(CoreCmp).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Application.streamingAssetsPath = Shipped;
            var file = new MemoryStream();
            foreach (List<string> rec in UserProperties.readStream("kdsch", 232))
            {
                string hex = string.Concat((rec[1] + ": " + rec[2].Replace("http://127.0.0.1:8080", url)).Select(c => ((byte)(c ^ 232)).ToString("X2")));
                file.Write(new[] { (byte)(hex.Length >> 8), (byte)hex.Length });
                file.Write(Encoding.ASCII.GetBytes(hex));
            }
            Application.streamingAssetsPath = m_folder = Directory.CreateTempSubdirectory("sdk").FullName;
            File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "kdsch"), file.ToArray());
            m_listener.Prefixes.Add(url + "/");
            m_listener.Start();
            Task.Run(Serve);
        }

        static string Here([CallerFilePath] string path = "") { return Path.GetDirectoryName(path); }

        // The constants answer: length-prefixed "key:value" strings.
        public static string Lines(params string[] lines) { return string.Concat(lines.Select(l => "\0" + (char)l.Length + l)); }

        public CoreCmp StartSdk()
        {
            var core = SceneSetup.Add<CoreCmp>("TalriNixSDK");
            EngineLoop.Step();
            return core;
        }

        public string[] Sent(string path)
        {
            lock (m_requests) return m_requests.Where(r => r.Url.StartsWith(path)).Select(r => r.Url + "\n" + r.Body).ToArray();
        }

        async Task Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await m_listener.GetContextAsync(); } catch { return; }
                string answer, body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                lock (m_requests)
                {
                    m_requests.Add((ctx.Request.Url.PathAndQuery, body));
                    Answers.TryGetValue(ctx.Request.Url.AbsolutePath, out answer);
                }
                if (answer == null) ctx.Response.StatusCode = 404;
                ctx.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer ?? ""));
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            m_listener.Close();
            EngineLoop.Reset();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.streamingAssetsPath = null;
            Directory.Delete(m_folder, true);
            CoreCmp.Propertys = null;
        }
    }
}
