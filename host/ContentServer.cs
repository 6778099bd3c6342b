// The start's content server: serves host/Content on 127.0.0.1 at the content URL that Util's local setting
// names (http://127.0.0.1:8080/), standing in for the game's content host.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Host
{
    /// <summary>
    /// Answers GET with the file at the URL's path under the content folder (query strings such as ?ts= are
    /// ignored). A request for "name.bzip2" is answered with name.xml (a definition table) or name.csv (a
    /// language file) compressed by the game's own Zipper, as DefinitionController and PriroRex read them.
    /// Anything else missing, such as the binary "name.dat" tables, answers 404, so the loaders fall back to
    /// the .bzip2 form.
    /// </summary>
    public static class ContentServer
    {
        private static HttpListener listener;
        private static string root;

        /// <summary>The folder Start was given, which the start reads its definitions from too.</summary>
        public static string Folder
        {
            get { return root; }
        }

        /// <summary>Serves folder (by default host/Content, found beside or above the running program).</summary>
        public static void Start(int port = 8080, string folder = null)
        {
            root = Path.GetFullPath(folder ?? FindContent());
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            HttpListener running = listener;
            Task.Run(() => Serve(running));
        }

        public static void Stop()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        /// <summary>host/Content, found beside or above the running program.</summary>
        private static string FindContent()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                foreach (string candidate in new[] { Path.Combine(dir.FullName, "Content"), Path.Combine(dir.FullName, "host", "Content") })
                {
                    if (Directory.Exists(Path.Combine(candidate, "Definitions")))
                    {
                        return candidate;
                    }
                }
            }

            throw new DirectoryNotFoundException("No host/Content folder above " + AppContext.BaseDirectory);
        }

        private static async Task Serve(HttpListener running)
        {
            while (running.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await running.GetContextAsync();
                }
                catch (Exception) when (!running.IsListening)
                {
                    return;
                }

                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                byte[] body = context.Request.HttpMethod == "GET" ? Read(Uri.UnescapeDataString(context.Request.Url.AbsolutePath)) : null;
                if (body == null)
                {
                    response.StatusCode = 404;
                }
                else
                {
                    response.ContentType = "application/octet-stream";
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ContentServer: " + context.Request.Url + ": " + e.Message);
                response.StatusCode = 500;
            }

            response.Close();
        }

        /// <summary>The answer to a URL path, or null when there is none.</summary>
        private static byte[] Read(string urlPath)
        {
            string path = Path.Combine(root, urlPath.TrimStart('/'));
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }

            if (path.EndsWith(".bzip2", StringComparison.Ordinal))
            {
                string stem = path.Substring(0, path.Length - ".bzip2".Length);
                foreach (string plain in new[] { stem + ".xml", stem + ".csv" })
                {
                    if (File.Exists(plain))
                    {
                        return Zipper.ZipBytes(File.ReadAllBytes(plain));
                    }
                }
            }

            return null;
        }
    }
}
