// Stand-in for Unity's WWWForm (UnityEngine): fields sent url-encoded.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in _fields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(WebUtility.UrlEncode(pair.Key)).Append('=').Append(WebUtility.UrlEncode(pair.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
