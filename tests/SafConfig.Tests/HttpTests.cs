/*
 * Tests HttpOperator and JsonUpload against local listeners. Post is answered by a LoopbackServer
 * that echoes the body, and the server records the method it saw. CheckConnect is tried against a
 * TcpListener while it is open and again after it stops. JsonUpload is left to run on its timer
 * over a folder until its .json files disappear, and the bodies the server received are then
 * checked.
 */
using HTTP;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SafConfig.Tests
{
    public class HttpTests
    {
        [Fact]
        public void Post_ReturnsTheServersAnswer()
        {
            using LoopbackServer server = new LoopbackServer(body => "echo:" + body);
            Assert.Equal("echo:{\"a\":1}", HttpOperator.Post(server.Url, "{\"a\":1}", "POST", "application/json"));
            Assert.Equal("POST", server.LastMethod);
        }

        [Fact]
        public void CheckConnect_TellsAnOpenPortFromAClosedOne()
        {
            // Port 0 lets the OS choose a free port. CheckConnect must succeed while the listener
            // runs and fail once it has stopped.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Assert.True(HttpOperator.CheckConnect("127.0.0.1", port));
            listener.Stop();
            Assert.False(HttpOperator.CheckConnect("127.0.0.1", port));
        }

        [Fact]
        public void JsonUpload_SendsEveryJsonFileAndDeletesWhatItSent()
        {
            // There are two .json files, one in a subfolder, to show that subfolders are searched.
            // keep.txt and keep.js must be neither sent nor deleted; keep.js checks that an
            // extension beginning like ".json" does not count.
            string dir = Path.Combine(Path.GetTempPath(), "jsonupload-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.json"), "{\"n\":1}");
            File.WriteAllText(Path.Combine(dir, "sub", "b.json"), "{\"n\":2}");
            File.WriteAllText(Path.Combine(dir, "keep.txt"), "text");
            File.WriteAllText(Path.Combine(dir, "keep.js"), "var js;");
            using LoopbackServer server = new LoopbackServer(body => "ok");
            // UploadUrl is static, so it is set before the instance is made and applies to every
            // JsonUpload.
            HTTP.JsonUpload.JsonUpload.UploadUrl = server.Url;

            HTTP.JsonUpload.JsonUpload upload = new HTTP.JsonUpload.JsonUpload(dir);
            // A 50 ms interval makes the timer fire quickly. SpinUntil waits at most 10 seconds
            // for both files to go, and the asserts still run if that time runs out.
            upload.UploadTimer.Interval = 50;
            SpinWait.SpinUntil(() => !File.Exists(Path.Combine(dir, "a.json")) && !File.Exists(Path.Combine(dir, "sub", "b.json")), 10000);
            upload.Dispose();

            Assert.False(File.Exists(Path.Combine(dir, "a.json")));
            Assert.False(File.Exists(Path.Combine(dir, "sub", "b.json")));
            Assert.True(File.Exists(Path.Combine(dir, "keep.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "keep.js")));
            Assert.DoesNotContain("var js;", server.Bodies);
            Assert.Contains("{\"n\":1}", server.Bodies);
            Assert.Contains("{\"n\":2}", server.Bodies);
        }
    }
}
