// Stand-in for the game's time server: any GET answers the UTC time in milliseconds since 0001-01-01.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TimeServer {
    public static class Program {
        public static void Main(string[] args) {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
            using var server = Server.Start(port);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            Console.WriteLine("Time server listening on " + server.Url);
            stop.Wait();
        }
    }

    // In process too (the tests run it): Start(0) picks a free port, see Url.
    public static class Server {
        public static Running Start(int port) {
            if (port == 0) {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var running = new Running("http://127.0.0.1:" + port + "/");
            Task.Run(running.Loop);
            return running;
        }
    }

    public sealed class Running : IDisposable {
        readonly HttpListener listener = new HttpListener();
        public string Url { get; }

        internal Running(string url) {
            Url = url;
            listener.Prefixes.Add(url);
            listener.Start();
        }

        public void Dispose() => listener.Close();

        internal async Task Loop() {
            while (true) {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch (Exception) { return; } // stopped
                bool get = context.Request.HttpMethod == "GET";
                byte[] body = Encoding.ASCII.GetBytes(get ? (DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond).ToString() : "");
                context.Response.StatusCode = get ? 200 : 405;
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
