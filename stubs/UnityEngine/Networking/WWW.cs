// Stand-in for Unity's WWW (UnityEngine): a GET to the in-process server stand-in for its host, done the next frame.
using System;
using System.Collections.Generic;
using System.Text;
using UnityStub;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly int _sentFrame = Time.frameCount;
        private byte[] _bytes = new byte[0];
        private bool _isDone;

        private readonly string _url;

        public WWW(string url)
        {
            _url = url;
        }

        public string error { get; private set; }

        // Done from the frame after it was made, when first asked (the coroutine's wait asks every frame).
        public bool isDone
        {
            get
            {
                if (!_isDone && Time.frameCount > _sentFrame)
                {
                    Complete();
                }
                return _isDone;
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }

        // A downloaded image replaces the texture's content; anything else leaves it unchanged.
        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (isDone && error == null && _bytes.Length > 0)
            {
                texture.LoadImage(_bytes);
            }
        }

        public void Dispose()
        {
        }

        private void Complete()
        {
            WebResponse response = WebServers.Send("GET", _url, new Dictionary<string, string>(), null);
            if (response == null)
            {
                error = "Cannot resolve destination host";
            }
            else
            {
                _bytes = response.GetBytes();
                if (response.Status >= 400)
                {
                    error = response.Status + " " + ((System.Net.HttpStatusCode)response.Status);
                }
            }
            _isDone = true;
        }
    }
}
