/*
 * Runs a small HTTP server on a free loopback port. A background thread accepts requests and hands
 * each to the thread pool. There Serve looks the path up among the added routes, then among the
 * fixed statuses, and otherwise answers 404. A Range header of the form bytes=N- is recorded in
 * Ranges and answered with 206 and the body from offset N. Routes and statuses are read and
 * written under a single lock, so Add, Page and Status may be called while requests are being
 * served.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// Serves pages and media from this machine (127.0.0.1), with byte ranges as a resumed
    /// download asks for them.
    /// </summary>
    public sealed class MediaServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Keys are absolute paths with a leading slash: Add("a.mp4", ...) serves /a.mp4. A later
        /// Add for the same path replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, (string Type, byte[] Body)> _routes = new Dictionary<string, (string, byte[])>();
        /// <summary>
        /// Guarded by the _routes lock. A path present in both tables is served from _routes.
        /// </summary>
        private readonly Dictionary<string, int> _statuses = new Dictionary<string, int>();
        private readonly string _prefix;

        public MediaServer()
        {
            // Port 0 lets the operating system pick a free port. The probe is stopped so the
            // listener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _prefix = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(_prefix);
            _listener.Start();
            // A background thread does not keep the process alive after the tests end, even if the
            // server is never disposed.
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Every Range header received, in arrival order. Writes lock the list itself.
        /// </summary>
        public List<string> Ranges { get; } = new List<string>();

        public string Url(string path) => _prefix + path;

        public void Page(string path, string html) => Add(path, "text/html", Encoding.UTF8.GetBytes(html));

        public void Add(string path, string type, byte[] body)
        {
            lock (_routes) _routes["/" + path] = (type, body);
        }

        /// <summary>
        /// A path that answers only this status (one not added answers 404).
        /// </summary>
        public void Status(string path, int status)
        {
            lock (_routes) _statuses["/" + path] = status;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Blocks until a request arrives. Once Dispose closes the listener it throws,
                    // and the loop ends.
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Each request runs on the pool, so writing a large body does not hold up
                // accepting the next request.
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                (string Type, byte[] Body) route;
                bool found;
                lock (_routes) found = _routes.TryGetValue(context.Request.Url.AbsolutePath, out route);
                if (!found)
                {
                    // Both lookups use AbsolutePath, so a query string never affects which route
                    // or status matches.
                    lock (_routes) context.Response.StatusCode = _statuses.TryGetValue(context.Request.Url.AbsolutePath, out var status) ? status : 404;
                    context.Response.Close();
                    return;
                }
                var start = 0;
                var range = context.Request.Headers["Range"];
                if (range != null)
                {
                    lock (Ranges) Ranges.Add(range);
                    // Only the open-ended form is parsed. For example, "bytes=1000-" on a
                    // 4096-byte body gives start 1000, status 206, "Content-Range: bytes
                    // 1000-4095/4096" and 3096 bytes written.
                    start = int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
                    context.Response.StatusCode = 206;
                    context.Response.AddHeader("Content-Range", $"bytes {start}-{route.Body.Length - 1}/{route.Body.Length}");
                }
                context.Response.ContentType = route.Type;
                context.Response.ContentLength64 = route.Body.Length - start;
                context.Response.OutputStream.Write(route.Body, start, route.Body.Length - start);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away (a paused download).
            }
        }
    }
}
