// Stand-in for UnityEngine.WWW: reads a file path or file:// URL at once; fetches http(s) with
// HttpClient, its scheme, host and port replaced by WWW_BASE_URL (no setting, no network).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient _Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private readonly Task<byte[]> _Task;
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
                var target = new Uri(new Uri(baseUrl), new Uri(url).PathAndQuery);
                _Task = _Client.GetByteArrayAsync(target);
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

        public bool isDone
        {
            get
            {
                if (_Task == null || _Bytes != null || _Error != null)
                {
                    return true;
                }
                if (!_Task.IsCompleted)
                {
                    return false;
                }
                if (_Task.IsCompletedSuccessfully)
                {
                    _Bytes = _Task.Result;
                }
                else
                {
                    _Error = _Task.Exception?.GetBaseException().Message ?? "request failed";
                }
                return true;
            }
        }

        public string error { get { return isDone ? _Error : null; } }

        public byte[] bytes { get { return isDone ? _Bytes : null; } }

        public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

        public void Dispose() { }
    }
}
