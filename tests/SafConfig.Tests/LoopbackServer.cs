/*
 * Runs an HttpListener on a free loopback port, with a background loop answering each request in
 * turn. The loop reads the body as UTF-8, records the method and body, and writes what the handler
 * returns without setting a content length. Dispose closes the listener, which makes the pending
 * GetContextAsync throw and ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SafConfig.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 that answers every request through a handler of the test's own.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();

        public string Url { get; }

        /// <summary>
        /// Set by the background loop; tests read it after their request has returned.
        /// </summary>
        public string LastMethod { get; private set; }

        /// <summary>
        /// A concurrent bag, because bodies are added on the listener's task while the test reads
        /// them.
        /// </summary>
        public ConcurrentBag<string> Bodies { get; } = new ConcurrentBag<string>();

        public LoopbackServer(Func<string, string> handler)
        {
            // Port 0 makes the OS pick a free port, which is then released for HttpListener to
            // take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            Task.Run(async () =>
            {
                while (m_Listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await m_Listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    LastMethod = context.Request.HttpMethod;
                    Bodies.Add(body);
                    byte[] answer = Encoding.UTF8.GetBytes(handler(body));
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            m_Listener.Close();
        }
    }
}
