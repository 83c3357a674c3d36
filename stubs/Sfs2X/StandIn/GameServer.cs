// The game-server stand-in (not part of Sfs2X): answers "RequestX" with "ResponseX" from a test's answer or ResponseX.json in DataFolder, on the connection that asked; RequestServerTime, by default, with this machine's clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X.StandIn
{
    public static class GameServer
    {
        private static readonly Dictionary<string, ISFSObject> m_Answers = new Dictionary<string, ISFSObject>();
        private static readonly Dictionary<string, Queue<ISFSObject>> m_OnceAnswers = new Dictionary<string, Queue<ISFSObject>>();

        public static string DataFolder = Environment.GetEnvironmentVariable("PIRATES_SERVER_DATA");
        public static bool RefuseConnect;
        public static readonly List<(string Name, ISFSObject Params)> Requests = new List<(string Name, ISFSObject Params)>();
        public static LoginRequest Login { get; internal set; }
        internal static short? LoginErrorCode;
        internal static string LoginErrorMessage;
        internal static SmartFox Client;

        public static void Answer(string request, ISFSObject answer)
        {
            m_Answers[request] = answer;
        }

        public static void AnswerOnce(string request, ISFSObject answer)
        {
            if (!m_OnceAnswers.TryGetValue(request, out var answers))
                m_OnceAnswers[request] = answers = new Queue<ISFSObject>();
            answers.Enqueue(answer);
        }

        public static void RefuseLogin(short code, string message)
        {
            LoginErrorCode = code;
            LoginErrorMessage = message;
        }

        public static void Drop(string reason)
        {
            Client?.Lose(reason);
        }

        public static void Push(string cmd, ISFSObject parameters)
        {
            Push(Client, cmd, parameters);
        }

        private static void Push(SmartFox client, string cmd, ISFSObject parameters)
        {
            if (client != null && client.IsConnected)
                client.Dispatch(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", parameters);
        }

        public static void Reset()
        {
            m_Answers.Clear();
            m_OnceAnswers.Clear();
            Requests.Clear();
            Login = null;
            RefuseConnect = false;
            LoginErrorCode = null;
            LoginErrorMessage = null;
            Client = null;
        }

        public static ISFSObject FromJson(string json)
        {
            using (var doc = JsonDocument.Parse(json))
                return (ISFSObject)FromJson(doc.RootElement);
        }

        internal static void Receive(SmartFox client, string request, ISFSObject parameters)
        {
            Requests.Add((request, parameters));
            if (!request.StartsWith("Request"))
                return;
            var response = "Response" + request.Substring("Request".Length);
            ISFSObject answer;
            if (m_OnceAnswers.TryGetValue(request, out var once) && once.Count > 0)
                answer = once.Dequeue();
            else if (!m_Answers.TryGetValue(request, out answer))
            {
                if (request == "RequestServerTime")
                {
                    answer = new SFSObject();
                    answer.PutLong("timeMillis", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                }
                else
                {
                    var file = DataFolder == null ? null : Path.Combine(DataFolder, response + ".json");
                    if (file == null || !File.Exists(file))
                        return;
                    answer = FromJson(File.ReadAllText(file));
                }
            }
            Push(client, response, answer);
        }

        private static object FromJson(JsonElement json)
        {
            switch (json.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new SFSObject();
                    foreach (var p in json.EnumerateObject())
                        obj.Data[p.Name] = FromJson(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    var arr = new SFSArray();
                    foreach (var e in json.EnumerateArray())
                        arr.Data.Add(FromJson(e));
                    return arr;
                case JsonValueKind.String:
                    return json.GetString();
                case JsonValueKind.Number:
                    return json.TryGetInt32(out var i) ? i : json.TryGetInt64(out var l) ? (object)l : json.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
