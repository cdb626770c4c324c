// Stand-in for the Unity engine's WWW (UnityEngine): http(s) downloads in the background through one HttpClient, file:// reads from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Starts its load in the constructor: an http or https url downloads on a background task that
    /// counts in PendingCount until it sets isDone, while any other url is read from disk before
    /// the constructor returns, so isDone is already true.
    /// </summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static int _pending;

        private volatile bool _isDone;
        private byte[] _bytes = new byte[0];
        private string _error;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        // Downloads not finished yet, for a host that waits for the network.
        public static int PendingCount
        {
            get { return Volatile.Read(ref _pending); }
        }

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Interlocked.Increment(ref _pending);
                Task.Run(() => Download(url));
            }
            else
            {
                ReadFile(url);
            }
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress
        {
            // Jumps from 0 to 1 on completion, whereas Unity's WWW reports fractions in between
            // during a download.
            get { return _isDone ? 1f : 0f; }
        }

        // null while loading and when all went well.
        public string error
        {
            get { return _isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return _isDone ? _bytes : new byte[0]; }
        }

        // Only the status line, as "STATUS"; empty while loading and when no answer came.
        public Dictionary<string, string> responseHeaders
        {
            get { return _isDone ? _headers : new Dictionary<string, string>(); }
        }

        // Nothing is held beyond the download itself, which runs to its end.
        public void Dispose()
        {
        }

        // A clip named after the file; nothing is decoded.
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            return new AudioClip(Path.GetFileNameWithoutExtension(url));
        }

        private async Task Download(string address)
        {
            try
            {
                using (HttpResponseMessage response = await Client.GetAsync(address))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    _headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    if (response.IsSuccessStatusCode)
                    {
                        _bytes = body;
                    }
                    else
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e is TaskCanceledException ? "Timed out" : e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                _isDone = true;
                Interlocked.Decrement(ref _pending);
            }
        }

        private void ReadFile(string address)
        {
            try
            {
                string path = address;
                if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    path = Uri.UnescapeDataString(path.Substring("file://".Length));
                    while (path.StartsWith("//"))
                    {
                        path = path.Substring(1);
                    }
                }
                _bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                _error = "Couldn't open file " + address + ": " + e.Message;
            }
            _isDone = true;
        }
    }
}
