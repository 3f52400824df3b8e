// Stands in for UnityEngine.WWW and WWWForm: there is no network, so a request fails on the next frame (file:// reads the file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int frame;
        bool resolved;
        string err, txt = "";
        byte[] data = new byte[0];

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        /// <summary>
        /// postData and headers are dropped and nothing is sent, unlike Unity, which sends a POST
        /// when post data or a form is given.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) { this.url = url; frame = World.frame; }

        public string url { get; }
        public bool isDone => World.frame > frame;
        public float progress => isDone ? 1f : 0f;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? Resolve().err : null;
        public string text => isDone ? Resolve().txt : "";
        public byte[] bytes => isDone ? Resolve().data : new byte[0];
        public Dictionary<string, string> responseHeaders => new Dictionary<string, string>();
        public void Dispose() { }

        WWW Resolve()
        {
            if (resolved) return this;
            resolved = true;
            err = "Cannot resolve destination host";
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                var path = Uri.UnescapeDataString(url.Substring(7));
                if (File.Exists(path)) { data = File.ReadAllBytes(path); txt = Encoding.UTF8.GetString(data); err = null; }
                else err = "Cannot open file " + path;
            }
            return this;
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var kv in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
