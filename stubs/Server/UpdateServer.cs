// Stand-in for the game's update server and CDN: answers the route request and serves the
// packed files (with resumable Range requests) over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
    public class UpdateServer
    {
        public int Port;
        // Every request as one line; lock the list to read it while the server runs.
        public List<string> Requests = new List<string>();

        string _root;
        HttpListener _listener;
        Thread _thread;

        public UpdateServer(string root, int port)
        {
            _root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root));
            Port = port;
        }

        public void Start()
        {
            if (Port == 0)
            {
                TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                Port = ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
            }
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            _thread = new Thread(Loop);
            _thread.IsBackground = true;
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Close();
            _listener = null;
            _thread.Join(1000);
        }

        void Loop()
        {
            HttpListener listener = _listener;
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(ctx);
                }
                catch (Exception e)
                {
                    Console.WriteLine("server error: " + e.Message);
                }
                finally
                {
                    try
                    {
                        ctx.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            HttpListenerResponse resp = ctx.Response;
            if (req.HttpMethod == "POST")
            {
                string body;
                using (StreamReader sr = new StreamReader(req.InputStream, Encoding.UTF8))
                {
                    body = sr.ReadToEnd();
                }
                Log("POST " + req.RawUrl + " " + body);
                Write(resp, 200, "text/plain", Encoding.UTF8.GetBytes("ok"));
                return;
            }

            Log("GET " + req.RawUrl);
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            if (path == "/route")
            {
                string host = "http://127.0.0.1:" + Port;
                string json = "{\"ret_code\":0,\"cvm\":\"" + host + "/cvm\",\"cdn\":\"" + host + "/cdn\"}";
                Write(resp, 200, "application/json", Encoding.UTF8.GetBytes(json));
                return;
            }

            string full = Path.GetFullPath(Path.Combine(_root, path.TrimStart('/')));
            if (!full.StartsWith(_root + Path.DirectorySeparatorChar) || !File.Exists(full))
            {
                Write(resp, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                return;
            }
            byte[] data = File.ReadAllBytes(full);
            string range = req.Headers["Range"];
            if (range != null && range.StartsWith("bytes=") && range.EndsWith("-"))
            {
                // "bytes=N-": the rest of the file from N (nothing when N is at or past the end).
                long start = Math.Min(long.Parse(range.Substring(6, range.Length - 7)), data.Length);
                byte[] rest = new byte[data.Length - start];
                Array.Copy(data, start, rest, 0, rest.Length);
                if (rest.Length > 0)
                {
                    resp.AddHeader("Content-Range", "bytes " + start + "-" + (data.Length - 1) + "/" + data.Length);
                }
                Write(resp, 206, "application/octet-stream", rest);
                return;
            }
            Write(resp, 200, "application/octet-stream", data);
        }

        void Log(string line)
        {
            lock (Requests)
            {
                Requests.Add(line);
            }
            Console.WriteLine(line.Replace("\r", "\\r").Replace("\n", "\\n"));
        }

        static void Write(HttpListenerResponse resp, int status, string contentType, byte[] data)
        {
            resp.StatusCode = status;
            resp.ContentType = contentType;
            resp.ContentLength64 = data.Length;
            resp.OutputStream.Write(data, 0, data.Length);
        }
    }
}
