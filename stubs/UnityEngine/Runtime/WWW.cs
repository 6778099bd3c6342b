// Stand-in for the Unity engine (UnityEngine): WWW reading file:// URLs and http(s) URLs on this machine
// (loopback hosts only; other hosts answer with an error), and Caching (nothing is cached).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string requestUrl;
        Task<byte[]> task;
        byte[] data;
        string failure;
        AssetBundle bundle;

        public WWW(string url) : this(url, null)
        {
        }

        /// <summary>GET, or POST when postData is given.</summary>
        public WWW(string url, byte[] postData)
        {
            requestUrl = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                failure = "<url> malformed";
            }
            else if (uri.IsFile)
            {
                try
                {
                    data = File.ReadAllBytes(uri.LocalPath);
                }
                catch (Exception e)
                {
                    failure = "Couldn't open file " + uri.LocalPath + ": " + e.Message;
                }
            }
            else if ((uri.Scheme == "http" || uri.Scheme == "https") && uri.IsLoopback)
            {
                task = Fetch(uri, postData);
            }
            else
            {
                failure = "Could not resolve host: " + uri.Host;
            }
        }

        async Task<byte[]> Fetch(Uri uri, byte[] postData)
        {
            using (HttpResponseMessage response = postData == null ? await client.GetAsync(uri)
                : await client.PostAsync(uri, new ByteArrayContent(postData)))
            {
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new WebException((int)response.StatusCode + " " + response.ReasonPhrase);
                }
                return body;
            }
        }

        void Finish()
        {
            if (task == null || !task.IsCompleted)
            {
                return;
            }
            if (task.IsFaulted)
            {
                Exception e = task.Exception.GetBaseException();
                failure = e.Message;
            }
            else
            {
                data = task.Result;
            }
            task = null;
        }

        public string url
        {
            get { return requestUrl; }
        }

        public bool isDone
        {
            get
            {
                Finish();
                return task == null;
            }
        }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        /// <summary>Null when the request succeeded (or is still running).</summary>
        public string error
        {
            get
            {
                Finish();
                return failure;
            }
        }

        public byte[] bytes
        {
            get
            {
                Finish();
                return data ?? new byte[0];
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>A texture sized from PNG/JPEG data; an 8x8 texture when the data is no image (as Unity).</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                return t.LoadImage(bytes) ? t : new Texture2D(8, 8);
            }
        }

        /// <summary>
        /// Bundles are built by Unity's editor and can't be read here: a download that succeeded gives an empty
        /// bundle named after the file, one that failed gives null.
        /// </summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && error == null)
                {
                    bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(new Uri(requestUrl).AbsolutePath) };
                }
                return bundle;
            }
        }

        public ThreadPriority threadPriority { get; set; }

        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }
    }

    /// <summary>The download cache: enabled and ready, but nothing is ever cached.</summary>
    public static class Caching
    {
        public static bool enabled
        {
            get { return true; }
        }

        public static bool ready
        {
            get { return true; }
        }

        public static bool IsVersionCached(string url, int version)
        {
            return false;
        }
    }
}
