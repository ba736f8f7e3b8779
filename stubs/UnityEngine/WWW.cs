// Stand-in for UnityEngine.WWW: reads a file path or file:// URL, or fetches http(s) with HttpClient
// (its scheme, host and port replaced by WWW_BASE_URL; no setting, no network), done when made.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Holds the bytes or the error from the one load made in the constructor, and the getters only
    /// return them.
    /// </summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient _Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private byte[] _Bytes;
        private string _Error;

        public WWW(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var baseUrl = Environment.GetEnvironmentVariable("WWW_BASE_URL");
                if (string.IsNullOrEmpty(baseUrl))
                {
                    _Error = "Cannot connect to destination host (no WWW_BASE_URL)";
                    return;
                }
                try
                {
                    _Bytes = _Client.GetByteArrayAsync(new Uri(new Uri(baseUrl), new Uri(url).PathAndQuery)).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    _Error = e.Message;
                }
                return;
            }
            var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            if (File.Exists(path))
            {
                _Bytes = File.ReadAllBytes(path);
            }
            else
            {
                _Error = "Couldn't open file " + path;
            }
        }

        public bool isDone { get { return true; } }

        public string error { get { return _Error; } }

        public byte[] bytes { get { return _Bytes; } }

        public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

        /// <summary>
        /// Does nothing here, while Unity's WWW disposes of its request.
        /// </summary>
        public void Dispose() { }
    }
}
