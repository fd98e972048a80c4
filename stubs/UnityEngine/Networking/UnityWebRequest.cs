// Stand-in for Unity's UnityWebRequest, its async operation and DownloadHandler (UnityEngine.Networking):
// the request reaches the in-process server stand-in for its host on the next frame.
using System;
using System.Collections.Generic;
using System.Text;
using UnityStub;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] _data = new byte[0];

        public byte[] data
        {
            get { return _data; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_data); }
        }

        public void Dispose()
        {
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // Done from the frame after the request was sent, when isDone is first read (the coroutine's wait reads it).
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly int _sentFrame = Time.frameCount;
        internal Action complete;

        internal override void Poll()
        {
            if (Time.frameCount > _sentFrame)
            {
                complete();
                isDone = true;
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private byte[] _body;
        private UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.downloadHandler = new DownloadHandlerBuffer();
            request._body = formData != null ? formData.data : new byte[0];
            if (formData != null)
            {
                foreach (KeyValuePair<string, string> header in formData.headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }
            }
            return request;
        }

        /// <summary>
        /// Any name is stored here and a later value for the same name replaces the earlier one,
        /// while Unity throws an ArgumentException for a null or empty header name.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            _headers[name] = value;
        }

        public UnityWebRequestAsyncOperation Send()
        {
            if (_operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent");
            }
            _operation = new UnityWebRequestAsyncOperation();
            _operation.complete = Complete;
            return _operation;
        }

        private void Complete()
        {
            WebResponse response = WebServers.Send(method, url, _headers, _body);
            if (response == null)
            {
                isNetworkError = true;
                error = "Cannot resolve destination host";
            }
            else
            {
                if (downloadHandler != null)
                {
                    downloadHandler._data = response.GetBytes();
                }
                if (response.Status >= 400)
                {
                    error = "Generic/unknown HTTP error";
                }
            }
        }

        /// <summary>
        /// Does nothing in this stub, while Unity's Dispose aborts a request that is still running
        /// and frees the request's native resources and its handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
