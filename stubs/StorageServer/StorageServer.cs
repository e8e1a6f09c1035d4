// Stand-in for the game's file storage servers (OVH and Azure; unreachable here): a small static
// HTTP file server on 127.0.0.1 over one folder. Tests start it on a free port; by hand:
//   dotnet run --project stubs -- --root FOLDER [--port 8080]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace StorageServer
{
    public sealed class FileServer : IDisposable
    {
        readonly HttpListener m_Listener = new HttpListener();
        readonly string m_Root;

        public FileServer(string root, int port = 0)
        {
            m_Root = Path.GetFullPath(root);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            m_Listener.Prefixes.Add(Url + "/");
            m_Listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; private set; }
        readonly ConcurrentDictionary<string, int> m_Requests = new ConcurrentDictionary<string, int>();

        // How many times a path was asked for, such as "/v1/AUTH_studio/crosspromo/a.unity3d".
        public int RequestsFor(string path) { return m_Requests.TryGetValue(path, out var n) ? n : 0; }

        async Task Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await m_Listener.GetContextAsync(); }
                catch (Exception) { return; }
                m_Requests.AddOrUpdate(context.Request.Url.AbsolutePath, 1, (k, n) => n + 1);
                var path = Path.GetFullPath(Path.Combine(m_Root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                var response = context.Response;
                if (path.StartsWith(m_Root) && File.Exists(path))
                {
                    var bytes = File.ReadAllBytes(path);
                    response.ContentLength64 = bytes.Length;
                    await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                }
                else response.StatusCode = 404;
                response.Close();
            }
        }

        public void Dispose() { m_Listener.Close(); }

        static int Main(string[] args)
        {
            string root = null;
            int port = 8080;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--root") root = args[i + 1];
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
            }
            if (root == null) { Console.Error.WriteLine("usage: --root FOLDER [--port 8080]"); return 2; }
            var server = new FileServer(root, port);
            Console.WriteLine("serving " + Path.GetFullPath(root) + " at " + server.Url + " until stopped");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
