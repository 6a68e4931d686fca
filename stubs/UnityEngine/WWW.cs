// Stand-in for the Unity engine: UnityEngine.WWW and WWWForm. file:// URLs (and plain paths) are read from disk and
// http(s) URLs fetched with HttpClient, in a background task; isDone turns true when the answer is in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        readonly Task task;
        volatile bool done;
        byte[] data;
        string errorText;
        Dictionary<string, string> headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            System.Threading.Interlocked.Increment(ref EngineLoop.Fetching);
            task = Task.Run(() => Fetch(url, postData, headers));
        }

        public string url { get; private set; }
        // Done as the fetch is counted off (EngineLoop.Fetching), so that the frame after it sees it done.
        public bool isDone { get { return done; } }
        /// <summary>
        /// Only 0 before the answer is in and 1 after it, unlike Unity, whose progress passes
        /// through the values in between as the transfer goes on.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }

        public string error { get { return isDone ? errorText : null; } }
        public byte[] bytes { get { Wait(); return data ?? new byte[0]; } }
        public string text { get { var b = bytes; return Encoding.UTF8.GetString(b); } }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                if (error == null) tex.LoadImage(bytes);
                return tex;
            }
        }

        public AssetBundle assetBundle { get { return errorText == null ? AssetBundle.CreateFromMemoryImmediate(bytes) : null; } }

        public AudioClip audioClip { get { return GetAudioClip(false); } }
        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }

        /// <summary>
        /// threeD, stream and audioType are ignored and nothing is decoded from the downloaded
        /// bytes. The clip only gets a name from the URL and reports ready once the fetch has ended
        /// without error. Unity's GetAudioClip, by contrast, builds the clip's audio from the data
        /// with those settings.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            return new AudioClip { name = Path.GetFileNameWithoutExtension(url ?? ""), ready = () => isDone && errorText == null };
        }

        // Unity's WWW getters block until the transfer is over.
        void Wait() { try { task.Wait(); } catch (AggregateException) { } }

        async Task Fetch(string address, byte[] postData, Dictionary<string, string> requestHeaders)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(address, UriKind.Absolute, out uri) || uri.IsFile)
                {
                    var path = uri != null && uri.IsFile ? uri.LocalPath : address;
                    if (!File.Exists(path)) { errorText = "Couldn't open file " + path; return; }
                    data = File.ReadAllBytes(path);
                    return;
                }
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (requestHeaders != null)
                    foreach (var h in requestHeaders)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (var response = await client.SendAsync(request))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    foreach (var h in response.Headers.Concat(response.Content.Headers))
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorText = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                done = true;
                System.Threading.Interlocked.Decrement(ref EngineLoop.Fetching);
            }
        }

        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }

        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public WWWForm() { headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }

        public Dictionary<string, string> headers { get; private set; }

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data
        {
            get
            {
                return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
            }
        }
    }
}
