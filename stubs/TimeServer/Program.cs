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

    // In process too (the tests run it): Start(0) picks a free port, see Port.
    public static class Server {
        public static Running Start(int port) {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var running = new Running(listener);
            Task.Run(() => running.Loop());
            return running;
        }
    }

    public sealed class Running : IDisposable {
        readonly TcpListener listener;
        internal Running(TcpListener listener) { this.listener = listener; }
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public string Url => "http://127.0.0.1:" + Port + "/";
        public void Dispose() => listener.Stop();

        internal async Task Loop() {
            while (true) {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); } catch (Exception) { return; } // stopped
                _ = Task.Run(() => Answer(client));
            }
        }

        static void Answer(TcpClient client) {
            using (client) {
                try {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    var request = new StringBuilder();
                    var buffer = new byte[4096];
                    while (!request.ToString().Contains("\r\n\r\n") && request.Length < 65536) {
                        int n = stream.Read(buffer, 0, buffer.Length);
                        if (n <= 0) break;
                        request.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    }
                    bool get = request.ToString().StartsWith("GET ", StringComparison.Ordinal);
                    string body = get ? (DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond).ToString() : "";
                    string head = get ? "200 OK" : "405 Method Not Allowed";
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 " + head + "\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                    stream.Write(reply, 0, reply.Length);
                } catch (Exception) { } // a client that went away
            }
        }
    }
}
