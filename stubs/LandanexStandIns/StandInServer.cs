// Part of the stand-ins for the Landanex library: a small HTTP server on 127.0.0.1 that records
// each request it answers, so a run or a test can see what arrived.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Landanex.StandIns
{
    public abstract class StandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> received = new List<string>();

        protected StandInServer(int port)
        {
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public int Port { get; }

        /// <summary>
        /// Answers one request: the reply body, or null for 404. Whatever is written to log is
        /// recorded and printed.
        /// </summary>
        protected abstract string Answer(string path, NameValueCollection query, out string log);

        /// <summary>
        /// Waits until a recorded line satisfies match, and returns it; null once timeout has passed.
        /// </summary>
        public string WaitFor(Func<string, bool> match, int timeout = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeout);
            lock (received)
            {
                while (true)
                {
                    var line = received.Find(l => match(l));
                    var left = end - DateTime.UtcNow;
                    if (line != null || left <= TimeSpan.Zero) return line;
                    Monitor.Wait(received, left);
                }
            }
        }

        public string[] Received
        {
            get { lock (received) return received.ToArray(); }
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    var raw = context.Request.RawUrl;
                    var at = raw.IndexOf('?');
                    var query = HttpUtility.ParseQueryString(at < 0 ? "" : raw.Substring(at + 1));
                    var body = Answer(context.Request.Url.AbsolutePath, query, out var log);
                    if (log != null)
                    {
                        Console.WriteLine(log);
                        lock (received)
                        {
                            received.Add(log);
                            Monitor.PulseAll(received);
                        }
                    }
                    context.Response.StatusCode = body == null ? 404 : 200;
                    var bytes = Encoding.UTF8.GetBytes(body ?? "");
                    context.Response.ContentType = "application/javascript; charset=utf-8";
                    // No connection outlives one answer, so none is left open when the server closes.
                    context.Response.KeepAlive = false;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The caller gave up waiting; the next request is served all the same.
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
