// Stand-in for the game's package server (language list, leaderboard list, content lists, quiz
// packages) and for the online flashcard service (flashcard sets by id): a small HTTP server on
// 127.0.0.1 that answers from the files in its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace ContentServer
{
    /// <summary>
    /// Usage: ContentServer [--port N]   (port default 8765; data: the data folder beside the program)
    ///        ContentServer --write-v1 cards.txt out.bytes
    /// Package server, base http://127.0.0.1:port/packages/api/1.0/babel/ : a path is looked up
    /// as data/server/path, or data/server/path.* (babel, reachout, leaderboard/leaderboard,
    /// content/content-Language); packages/id is built from data/cards/id.txt.
    /// Flashcard service, base http://127.0.0.1:port/flashcards/ : paths are looked up the same
    /// way in data/flashcards (2.0/sets/id is 2.0/sets/id.json); relative image urls in a JSON
    /// answer are made absolute against the base. Anything else is 404.
    /// </summary>
    public static class Program
    {
        public const string PackagePrefix = "/packages/api/1.0/babel/";
        public const string FlashcardPrefix = "/flashcards/";

        private static string _data;

        public static int Main(string[] args)
        {
            int port = 8765;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--write-v1" && i + 2 < args.Length)
                {
                    byte[] package = V1Writer.Build(args[i + 1]);
                    string dir = Path.GetDirectoryName(Path.GetFullPath(args[i + 2]));
                    Directory.CreateDirectory(dir);
                    File.WriteAllBytes(args[i + 2], package);
                    Console.Error.WriteLine("wrote " + args[i + 2] + " (" + package.Length + " bytes)");
                    return 0;
                }
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                {
                    i++;
                }
                else
                {
                    Console.Error.WriteLine("usage: ContentServer [--port N] | --write-v1 <cards file> <out file>");
                    return 2;
                }
            }

            Start(port, Path.Combine(AppContext.BaseDirectory, "data"));
            Console.Error.WriteLine("content server, data " + _data);
            Console.Error.WriteLine("package server http://127.0.0.1:" + port + PackagePrefix);
            Console.Error.WriteLine("flashcard service http://127.0.0.1:" + port + FlashcardPrefix);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>Starts serving the data folder on the port (also for a test run in the same process); Stop the listener to end.</summary>
        public static HttpListener Start(int port, string data)
        {
            _data = data;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() => Serve(listener));
            return listener;
        }

        private static async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            int status = 404;
            string type = "text/plain; charset=utf-8";
            byte[] body = null;
            string path = context.Request.Url.AbsolutePath;
            try
            {
                if (path.StartsWith(PackagePrefix))
                {
                    string rel = Uri.UnescapeDataString(path.Substring(PackagePrefix.Length));
                    if (rel.StartsWith("packages/"))
                    {
                        string cards = Find(Path.Combine(_data, "cards"), rel.Substring("packages/".Length) + ".txt");
                        if (cards != null)
                        {
                            body = V1Writer.Build(cards);
                            type = "application/octet-stream";
                        }
                    }
                    else
                    {
                        body = Lookup(Path.Combine(_data, "server"), rel, ref type);
                    }
                }
                else if (path.StartsWith(FlashcardPrefix))
                {
                    string rel = Uri.UnescapeDataString(path.Substring(FlashcardPrefix.Length));
                    body = Lookup(Path.Combine(_data, "flashcards"), rel, ref type);
                    if (body != null && type.StartsWith("application/json"))
                    {
                        Uri baseUri = new Uri(context.Request.Url, FlashcardPrefix);
                        body = AbsoluteImageUrls(body, baseUri);
                    }
                }
                status = body == null ? 404 : 200;
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(e.Message + "\n");
            }
            if (body == null) body = Encoding.UTF8.GetBytes("not found\n");
            Console.Error.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + status + " (" + body.Length + " bytes)");
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = body.Length;
                if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("  answer lost: " + e.Message);
            }
        }

        /// <summary>
        /// The file root/rel, else the one file named rel.* beside it; null when there is none or
        /// rel leaves the root.
        /// </summary>
        private static string Find(string root, string rel)
        {
            if (!Inside(rel)) return null;
            string full = Path.Combine(root, rel);
            if (File.Exists(full)) return full;
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (stem.Length == 0 || !Directory.Exists(dir)) return null;
            List<string> files = new List<string>(Directory.GetFiles(dir, stem + ".*"));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (Path.GetFileNameWithoutExtension(file) == stem) return file;
            }
            return null;
        }

        private static bool Inside(string rel)
        {
            if (rel.StartsWith("/")) return false;
            foreach (string part in rel.Split('/'))
            {
                if (part == "." || part == ".." || part.IndexOfAny(new[] { '\\', '*', '?', ':' }) >= 0) return false;
            }
            return true;
        }

        private static byte[] Lookup(string root, string rel, ref string type)
        {
            string file = Find(root, rel);
            if (file == null) return null;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": type = "application/json; charset=utf-8"; break;
                case ".txt": type = "text/plain; charset=utf-8"; break;
                case ".png": type = "image/png"; break;
                default: type = "application/octet-stream"; break;
            }
            return File.ReadAllBytes(file);
        }

        /// <summary>
        /// A flashcard set names its images by url; a relative url is made absolute against the
        /// service's base address, so the images are fetched from here too.
        /// </summary>
        private static byte[] AbsoluteImageUrls(byte[] json, Uri baseUri)
        {
            JsonNode root = JsonNode.Parse(json);
            JsonArray terms = root is JsonObject ? root["terms"] as JsonArray : null;
            bool changed = false;
            foreach (JsonNode term in terms ?? new JsonArray())
            {
                JsonNode url = term is JsonObject && term["image"] is JsonObject ? term["image"]["url"] : null;
                if (url != null && !Uri.IsWellFormedUriString(url.ToString(), UriKind.Absolute))
                {
                    term["image"]["url"] = new Uri(baseUri, url.ToString()).ToString();
                    changed = true;
                }
            }
            JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            return changed ? Encoding.UTF8.GetBytes(root.ToJsonString(options)) : json;
        }
    }
}
