// Stand-in for the game's web servers (version check, profile cloud save, speed-hack check, purchase verification):
// small working replacements behind one HTTP listener on 127.0.0.1, routed by path (see ServerRoutes.cs).
//   string hosts = LocalServers.Start();   // "appservices.example=127.0.0.1:port,..." for CSD_HOSTS
//   LocalServers.Settings.AndroidVersion = 2; ...; LocalServers.Stop();
// Settings come from servers.json in the data folder (CSD_DATA, else ./data) when it exists; the profile store is
// the file server-profiles.json beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Servers
{
    public class ServerSettings
    {
        public int AndroidVersion = 1;           // the version numbers the version server serves
        public int IosVersion = 1;
        public float MinPollSeconds = 4.5f;      // the shortest honest time between two speed-check polls
    }

    public static class LocalServers
    {
        // The fixed server names in the game's code that these replacements answer for.
        public static readonly string[] HostNames = { "appservices.example", "timecheck.example", "iapverify.example", "services.iapverify.example" };

        static HttpListener s_Listener;
        // What the servers were asked, "METHOD /path", in order of the answers.
        public static readonly List<string> Requests = new List<string>();
        public static ServerSettings Settings { get; private set; }
        public static string Folder { get; private set; }
        public static bool Running { get { return s_Listener != null && s_Listener.IsListening; } }

        // Starts the servers on a free port and returns the CSD_HOSTS mapping for them.
        public static string Start(string folder = null)
        {
            Stop();
            lock (Requests) Requests.Clear();
            Folder = folder ?? Environment.GetEnvironmentVariable("CSD_DATA") ?? "data";
            Directory.CreateDirectory(Folder);
            var file = Path.Combine(Folder, "servers.json");
            Settings = File.Exists(file) ? JsonConvert.DeserializeObject<ServerSettings>(File.ReadAllText(file)) : new ServerSettings();
            for (int attempt = 0; ; attempt++)
            {
                int port = FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { listener.Start(); }
                catch (HttpListenerException) { if (attempt < 5) continue; throw; }
                s_Listener = listener;
                new Thread(() => Serve(listener)) { IsBackground = true, Name = "LocalServers" }.Start();
                return string.Join(",", HostNames.Select(h => h + "=127.0.0.1:" + port));
            }
        }

        public static void Stop()
        {
            var listener = s_Listener;
            s_Listener = null;
            if (listener != null) listener.Close();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        static void Answer(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                var request = context.Request;
                string text;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
                body = ServerRoutes.Answer(request.HttpMethod, request.Url.AbsolutePath, Form(request.Url.Query.TrimStart('?')), Form(text), ref status);
                lock (Requests) Requests.Add(request.HttpMethod + " " + request.Url.AbsolutePath);
            }
            catch (Exception e) { status = 500; body = e.Message; }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        // An application/x-www-form-urlencoded body or query string, in field order.
        static List<KeyValuePair<string, string>> Form(string text)
        {
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(Unescape(p[0]), p.Length > 1 ? Unescape(p[1]) : ""))
                .ToList();
        }

        static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
    }
}
