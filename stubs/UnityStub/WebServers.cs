// Stand-in for the network: web requests go to in-process server stand-ins registered by host name
// (UnityStub), and the SDK stand-ins' answers wait for the next frame.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace UnityStub
{
    public class WebRequestInfo
    {
        public string Method;
        public string Host;
        public string Path;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public byte[] Body = new byte[0];
    }

    public class WebResponse
    {
        public int Status = 200;
        public string Text;
        public byte[] Bytes;

        internal byte[] GetBytes()
        {
            return Bytes ?? Encoding.UTF8.GetBytes(Text ?? string.Empty);
        }
    }

    public static class WebServers
    {
        private static readonly Dictionary<string, Func<WebRequestInfo, WebResponse>> _servers =
            new Dictionary<string, Func<WebRequestInfo, WebResponse>>(StringComparer.OrdinalIgnoreCase);

        public static void Register(string host, Func<WebRequestInfo, WebResponse> handler)
        {
            _servers[host] = handler;
        }

        public static void ResetStub()
        {
            _servers.Clear();
        }

        // Hands the request to the stand-in serving the URL's host; null when no stand-in serves it.
        internal static WebResponse Send(string method, string url, Dictionary<string, string> headers, byte[] body)
        {
            Uri uri;
            Func<WebRequestInfo, WebResponse> handler;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !_servers.TryGetValue(uri.Host, out handler))
            {
                return null;
            }
            WebRequestInfo info = new WebRequestInfo();
            info.Method = method.ToUpperInvariant();
            info.Host = uri.Host;
            info.Path = Uri.UnescapeDataString(uri.AbsolutePath);
            foreach (KeyValuePair<string, string> header in headers)
            {
                info.Headers[header.Key] = header.Value;
            }
            info.Body = body ?? new byte[0];
            string contentType;
            if (info.Headers.TryGetValue("Content-Type", out contentType) && contentType.StartsWith("application/x-www-form-urlencoded"))
            {
                info.Form = ParseUrlEncoded(Encoding.UTF8.GetString(info.Body));
            }
            return handler(info) ?? new WebResponse { Status = 500, Text = string.Empty };
        }

        private static Dictionary<string, string> ParseUrlEncoded(string text)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                result[Decode(key)] = Decode(value);
            }
            return result;
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }

    // Runs the stand-ins' deferred work (answers, callbacks) in the Update of the frame after it was asked for,
    // on a hidden object kept out of every scene, as the SDKs do with their own callback objects.
    internal static class NextFrame
    {
        private class Job
        {
            public int Frame;
            public Action Action;
        }

        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                RunDue();
            }
        }

        private static readonly List<Job> _jobs = new List<Job>();
        private static Runner _runner;

        internal static void Run(Action action)
        {
            if (_runner == null)
            {
                GameObject go = new GameObject("StubCallbacks");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            _jobs.Add(new Job { Frame = Time.frameCount, Action = action });
        }

        private static void RunDue()
        {
            List<Job> due = _jobs.FindAll(j => j.Frame < Time.frameCount);
            _jobs.RemoveAll(j => j.Frame < Time.frameCount);
            foreach (Job job in due)
            {
                job.Action();
            }
        }

        public static void ResetStub()
        {
            _jobs.Clear();
            _runner = null;
        }
    }
}
