using AutoUpdate.Database;
using AutoUpdate.Tools;
using AutoUpdate.UpdateOperations;
using Stubs;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SafConfig.Tests
{
    /// <summary>
    /// The launcher's update (UpdateFlow) against the update-server stand-in serving three versions.
    /// </summary>
    public sealed class AutoUpdateTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own temp folder.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "autoupdate-" + Guid.NewGuid().ToString("N"));
        private readonly string m_Install;
        private readonly string m_Config;
        private readonly UpdateServer m_Server;

        public AutoUpdateTests()
        {
            string versions = Path.Combine(m_Dir, "versions", "SafConfig");
            Write(Path.Combine(versions, "1.0.0"), "notes.txt", "first release");
            Write(Path.Combine(versions, "1.0.0", "files"), "SafConfig.exe", "exe 1.0");
            Write(Path.Combine(versions, "1.1.0"), "notes.txt", "1.1: new a.dll and series");
            Write(Path.Combine(versions, "1.1.0", "files"), "a.dll", "a 1.1");
            Write(Path.Combine(versions, "1.1.0", "files", "Config", "Series"), "SeriesConfig.json", "series 1.1");
            Write(Path.Combine(versions, "1.2.0"), "notes.txt", "1.2: new program");
            Write(Path.Combine(versions, "1.2.0", "files"), "SafConfig.exe", "exe 1.2");
            m_Install = Path.Combine(m_Dir, "install");
            m_Config = Path.Combine(m_Install, UpdateFlow.ConfigFileName);
            Write(m_Install, "SafConfig.exe", "exe 1.0");
            Write(m_Install, "a.dll", "a 1.0");

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_Server = new UpdateServer(Path.Combine(m_Dir, "versions"), port);
        }

        public void Dispose()
        {
            m_Server.Dispose();
            // Recursive delete removes the versions, the install and any downloaded file.
            Directory.Delete(m_Dir, true);
        }

        [Fact]
        public void Update_ReplacesTheFilesWithTheNewVersionsAndRecordsIt()
        {
            // From 1.0.0, CheckUpdate should list both newer versions oldest first, each with its
            // notes.txt text as content.
            WriteConfig("1.0.0");
            Assert.True(UpdateFlow.CheckUpdate(m_Config));
            Assert.Equal(new[] { "1.1.0", "1.2.0" }, UpdateFlow.listVer.Select(v => v.ver));
            Assert.Equal("1.1: new a.dll and series", UpdateFlow.listVer[0].content);

            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            int percent = -1;
            // The handler keeps the last percentage reported through the worker.
            worker.ProgressChanged += (sender, e) => percent = e.ProgressPercentage;
            UpdateFlow.UpdateSoft(worker);

            Assert.Equal(UpdateStatus.UpdateOK, UpdateFlow.Updatestatus);
            // Each file should hold its newest version: the exe from 1.2.0, a.dll and the nested
            // series file from 1.1.0.
            Assert.Equal("exe 1.2", File.ReadAllText(Path.Combine(m_Install, "SafConfig.exe")));
            Assert.Equal("a 1.1", File.ReadAllText(Path.Combine(m_Install, "a.dll")));
            Assert.Equal("series 1.1", File.ReadAllText(Path.Combine(m_Install, "Config", "Series", "SeriesConfig.json")));
            Assert.Equal(100, percent);
            // Three files are downloaded: two from 1.1.0 plus one from 1.2.0.
            Assert.Equal(3, UpdateFlow.Updateprogress.FileDownedCount);
            Assert.Equal("1.2.0", ReadConfig().version);
        }

        [Fact]
        public void CurrentVersion_GetsNoUpdate()
        {
            WriteConfig("1.2.0");
            string json = "";
            new HttpTool(m_Server.Url.TrimEnd('/')).CheckVersion("SafConfig", "1.2.0", "1.0.0", ref json);
            JsonTool.CJsonCheck check = new JsonTool.CJsonCheck();
            Assert.Equal(1, new JsonTool().ParseJsonString(json, ref check));
            Assert.Equal(JsonTool.CJsonCheck.code_VerNoUpdate, check.code);
            Assert.False(UpdateFlow.CheckUpdate(m_Config));
        }

        [Fact]
        public void ServerFailingMidDownload_LeavesTheOldFilesInPlace()
        {
            WriteConfig("1.0.0");
            Assert.True(UpdateFlow.CheckUpdate(m_Config));

            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.ProgressChanged += (sender, e) => m_Server.Dispose();
            UpdateFlow.UpdateSoft(worker);
            // After the failed update and RecoverFile, the install must hold exactly the 1.0 files
            // again, with no Config folder and the config still at 1.0.0.
            UpdateFlow.RecoverFile();

            Assert.Equal(UpdateStatus.UpdateingProcessErr, UpdateFlow.Updatestatus);
            Assert.Equal("exe 1.0", File.ReadAllText(Path.Combine(m_Install, "SafConfig.exe")));
            Assert.Equal("a 1.0", File.ReadAllText(Path.Combine(m_Install, "a.dll")));
            Assert.False(Directory.Exists(Path.Combine(m_Install, "Config")));
            Assert.Equal("1.0.0", ReadConfig().version);
        }

        [Fact]
        public void DownloadFile_WritesABodySentWithoutALength()
        {
            using LoopbackServer server = new LoopbackServer(body => "exe 1.3");
            // LoopbackServer never sets a content length, so the body arrives without one.
            // DownloadFile is expected to return 1 and write the whole text.
            string path = Path.Combine(m_Dir, "chunked.exe");
            Assert.Equal(1, new HttpTool(server.Url).DownloadFile(server.Url + "f", path, new BackgroundWorker(), new UpdateProgress()));
            Assert.Equal("exe 1.3", File.ReadAllText(path));
        }

        private void WriteConfig(string version)
        {
            CConfigData config = new CConfigData
            {
                name = "SafConfig",
                version = version,
                starter_version = "1.0.0",
                bootstrap = "SafConfig.exe",
                serverDomain = m_Server.Url.TrimEnd('/'),
                main_dir = m_Install
            };
            string json = "";
            new JsonTool().GenerateJsonString(ref json, config);
            File.WriteAllText(m_Config, json);
        }

        private CConfigData ReadConfig()
        {
            // Reads the config back through the same JsonTool, to see which version the update
            // recorded.
            CConfigData config = new CConfigData();
            new JsonTool().ParseJsonString(File.ReadAllText(m_Config), ref config);
            return config;
        }

        private static void Write(string dir, string name, string text)
        {
            // Creates the folder, and any missing parents, before writing, so deep paths need no
            // setup.
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name), text);
        }
    }
}
