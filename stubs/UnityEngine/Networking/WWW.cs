// Stand-in for UnityEngine's WWW and WWWForm: real HTTP through System.Net.Http, and file:// URLs read local files.
// Nothing calls out: the host name of a URL is rewritten by the environment variable CSD_HOSTS
// ("name=127.0.0.1:5005,other=http://localhost:6000"); a name without a mapping fails with an error, while
// localhost / 127.0.0.1 are used as given. A WWW can be yielded in a coroutine until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        // The fields URL-encoded, as sent with Content-Type application/x-www-form-urlencoded.
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
    }

    public class WWW : YieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        const string FormType = "application/x-www-form-urlencoded";

        readonly object m_Lock = new object();
        readonly string m_Url;
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        AudioClip m_Clip;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, null) { }

        // postData null: GET; else POST (Content-Type from headers, else form-urlencoded).
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) Task.Run(() => ReadFile(uri.LocalPath));
                else
                {
                    var request = BuildRequest(MapHost(uri), postData, headers);
                    Task.Run(() => Send(request));
                }
            }
            catch (Exception e) { Finish(null, e.Message); }
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress only jumps from 0 to 1 when the download ends, unlike Unity's WWW, which
        /// reports fractions while data arrives.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
        internal override bool KeepWaiting { get { return !m_Done; } }

        // An AudioClip named after the file: Loading until the download ends, then Loaded with the length of its mp3 data
        // (Failed when the download failed).
        public AudioClip GetAudioClip(bool threeD)
        {
            lock (m_Lock)
            {
                if (m_Clip == null)
                {
                    m_Clip = new AudioClip { name = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(new Uri(m_Url).AbsolutePath)) };
                    m_Clip.loadState = AudioDataLoadState.Loading;
                    if (m_Done) FillClip();
                }
                return m_Clip;
            }
        }

        static Uri MapHost(Uri uri)
        {
            var host = uri.Host.ToLowerInvariant();
            var map = (Environment.GetEnvironmentVariable("CSD_HOSTS") ?? "").Split(',')
                .Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim().ToLowerInvariant(), p => p[1].Trim(), StringComparer.Ordinal);
            string target;
            if (!map.TryGetValue(host, out target))
            {
                // Only loopback hosts and hosts mapped in CSD_HOSTS are reached, unlike Unity's
                // WWW, which contacts the URL's own host.
                if (uri.IsLoopback) return uri;
                throw new InvalidOperationException("Cannot resolve destination host: " + uri.Host + " (no CSD_HOSTS mapping)");
            }
            var local = new Uri(target.Contains("://") ? target : "http://" + target);
            return new UriBuilder(uri) { Scheme = local.Scheme, Host = local.Host, Port = local.Port }.Uri;
        }

        static HttpRequestMessage BuildRequest(Uri uri, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            string contentType = FormType;
            if (headers != null)
                foreach (var h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            return request;
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await s_Client.SendAsync(request).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception e) { Finish(null, (e.InnerException ?? e).Message); }
            finally { request.Dispose(); }
        }

        void ReadFile(string path)
        {
            try { Finish(File.ReadAllBytes(path), null); }
            catch (Exception e) { Finish(null, "Couldn't open file " + path + ": " + e.Message); }
        }

        void Finish(byte[] body, string error)
        {
            lock (m_Lock)
            {
                m_Bytes = body ?? new byte[0];
                m_Error = error;
                m_Done = true;
                if (m_Clip != null) FillClip();
            }
        }

        void FillClip()
        {
            if (!string.IsNullOrEmpty(m_Error)) { m_Clip.loadState = AudioDataLoadState.Failed; return; }
            // The clip's length is estimated from the first MP3 frame's bit rate over the whole
            // byte count, and no audio is decoded, unlike Unity, which decodes the downloaded data
            // into the clip.
            m_Clip.length = Mp3.Seconds(m_Bytes);
            m_Clip.loadState = AudioDataLoadState.Loaded;
        }
    }

    // The play length of MP3 data: audio bytes over the bit rate of the first MPEG frame (after any ID3v2 tag).
    static class Mp3
    {
        static readonly int[] s_Mpeg1Layer3 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
        static readonly int[] s_Mpeg2Layer3 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };

        internal static float Seconds(byte[] d)
        {
            int start = 0;
            if (d.Length > 10 && d[0] == 'I' && d[1] == 'D' && d[2] == '3')
                start = 10 + ((d[6] & 0x7f) << 21 | (d[7] & 0x7f) << 14 | (d[8] & 0x7f) << 7 | (d[9] & 0x7f));
            for (int i = start; i + 3 < d.Length; i++)
            {
                if (d[i] != 0xff || (d[i + 1] & 0xe0) != 0xe0) continue;
                bool mpeg1 = (d[i + 1] & 0x18) == 0x18;
                int kbps = (mpeg1 ? s_Mpeg1Layer3 : s_Mpeg2Layer3)[d[i + 2] >> 4];
                if (kbps == 0) continue;
                return (d.Length - i) * 8f / (kbps * 1000f);
            }
            return 0f;
        }
    }
}

// The namespace of UnityWebRequest; the code imports it but uses none of its types.
namespace UnityEngine.Networking
{
    internal static class NetworkingNamespace { }
}
