// Stand-in for the update server that the launcher (001_AutoUpdate) asks; the real server can't be had.
// It answers the two calls the launcher makes, from a folder of versions:
//   <versions>/<name>/<version>/notes.txt   the version's change notes
//   <versions>/<name>/<version>/files/...   the version's files, paths relative to the program folder
// GET /api/upgrades/check?name=&version=&starter_ver=  the versions newer than `version`, oldest first
// GET /api/upgrades/download?name=&version=            the files of `version`, each with a url under /files/
// Start: dotnet run --project stubs/UpdateServer -- <versions folder> <port>   (listens on 127.0.0.1)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    /// <summary>
    /// The update server stand-in: an HttpListener on 127.0.0.1 serving a folder of versions.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_VersionsDir;

        public string Url { get; }

        public UpdateServer(string versionsDir, int port)
        {
            m_VersionsDir = Path.GetFullPath(versionsDir);
            Url = "http://127.0.0.1:" + port + "/";
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            Task.Run(Serve);
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: UpdateServer <versions folder> <port>");
                return;
            }
            using UpdateServer server = new UpdateServer(args[0], int.Parse(args[1]));
            Console.WriteLine("update server stand-in on " + server.Url + " serving " + server.m_VersionsDir);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        private async Task Serve()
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
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string name = request.QueryString["name"] ?? "";
            string version = request.QueryString["version"] ?? "";
            string root = request.Url.GetLeftPart(UriPartial.Authority);
            if (path == "/api/upgrades/check")
            {
                Send(context.Response, 200, "application/json", Encoding.UTF8.GetBytes(Check(name, version)));
            }
            else if (path == "/api/upgrades/download")
            {
                Send(context.Response, 200, "application/json", Encoding.UTF8.GetBytes(Download(root, name, version)));
            }
            else if (path.StartsWith("/files/") && File.Exists(FilePath(path)))
            {
                Send(context.Response, 200, "application/octet-stream", File.ReadAllBytes(FilePath(path)));
            }
            else
            {
                Send(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
        }

        /// <summary>
        /// 00 and the newer versions (oldest first); 01 unknown program; 02 unknown version; 04 none newer.
        /// </summary>
        private string Check(string name, string version)
        {
            string error = Unknown(name, version);
            if (error != null)
            {
                return error;
            }
            Version current = Version.Parse(version);
            List<object> newer = new List<object>();
            foreach (string dir in Versions(name).Where(d => Version.Parse(Path.GetFileName(d)) > current))
            {
                string[] files = Files(dir);
                string notes = Path.Combine(dir, "notes.txt");
                newer.Add(new
                {
                    ver = Path.GetFileName(dir),
                    file_count = files.Length,
                    kb_size = KbSize(files),
                    force_update = false,
                    content = File.Exists(notes) ? File.ReadAllText(notes) : ""
                });
            }
            if (newer.Count == 0)
            {
                return Reply("04", "no newer version", null);
            }
            return Reply("00", "newer versions", newer);
        }

        /// <summary>
        /// 00 and the version's files with their urls; 01 unknown program; 02 unknown version; 03 no files.
        /// </summary>
        private string Download(string root, string name, string version)
        {
            string error = Unknown(name, version);
            if (error != null)
            {
                return error;
            }
            string filesDir = Path.Combine(m_VersionsDir, name, version, "files");
            string[] files = Files(Path.Combine(m_VersionsDir, name, version));
            if (files.Length == 0)
            {
                return Reply("03", "the version has no files", null);
            }
            var attachments = files.Select(f =>
            {
                string relative = Path.GetRelativePath(filesDir, f).Replace(Path.DirectorySeparatorChar, '/');
                string dir = Path.GetDirectoryName(relative).Replace(Path.DirectorySeparatorChar, '/');
                return new
                {
                    name = Path.GetFileName(f),
                    url = root + "/files/" + Uri.EscapeDataString(name) + "/" + Uri.EscapeDataString(version) + "/"
                        + string.Join("/", relative.Split('/').Select(Uri.EscapeDataString)),
                    attachment_path = dir,
                    created_at = File.GetLastWriteTime(f).ToString("yyyy-MM-dd HH:mm:ss")
                };
            }).ToList();
            return Reply("00", "file list", new
            {
                name,
                version,
                kb_size = KbSize(files),
                force_update = false,
                tag_attachment = attachments
            });
        }

        /// <summary>
        /// The error reply for a program or version the folder does not hold, else null.
        /// </summary>
        private string Unknown(string name, string version)
        {
            if (name == "" || !Directory.Exists(Path.Combine(m_VersionsDir, name)))
            {
                return Reply("01", "unknown program", null);
            }
            if (!Versions(name).Any(d => Path.GetFileName(d) == version))
            {
                return Reply("02", "unknown version", null);
            }
            return null;
        }

        /// <summary>
        /// The version folders of a program whose names are version numbers, oldest first.
        /// </summary>
        private IEnumerable<string> Versions(string name)
        {
            return Directory.GetDirectories(Path.Combine(m_VersionsDir, name))
                .Where(d => Version.TryParse(Path.GetFileName(d), out _))
                .OrderBy(d => Version.Parse(Path.GetFileName(d)));
        }

        private static string[] Files(string versionDir)
        {
            string filesDir = Path.Combine(versionDir, "files");
            return Directory.Exists(filesDir) ? Directory.GetFiles(filesDir, "*", SearchOption.AllDirectories) : new string[0];
        }

        private static ulong KbSize(string[] files)
        {
            return (ulong)Math.Ceiling(files.Sum(f => new FileInfo(f).Length) / 1024.0);
        }

        /// <summary>
        /// /files/{name}/{version}/{path} to the file in the version's files folder.
        /// </summary>
        private string FilePath(string urlPath)
        {
            string[] parts = urlPath.Substring("/files/".Length).Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (parts.Length < 3)
            {
                return "";
            }
            return Path.Combine(new[] { m_VersionsDir, parts[0], parts[1], "files" }.Concat(parts.Skip(2)).ToArray());
        }

        private static string Reply(string code, string message, object result)
        {
            return JsonSerializer.Serialize(new { code, message, result });
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
