/*
 * Runs a launcher update in two steps. CheckUpdate reads the JSON config, asks the server for
 * newer versions and sums their size and file count into Updateprogress. UpdateSoft runs on a
 * BackgroundWorker: it downloads each selected version's files into a temp folder under MainDir,
 * copies them into MainDir while backing up any file it overwrites, then writes the newest version
 * back to the config. CheckUpdate must run first, because it sets the shared static state:
 * ConfigPath, cConfigData, updateTool.httpTool and selectionlistVer. listReplacedFile records each
 * placed file so RecoverFile can restore backups and delete added files after a failed or
 * cancelled update.
 */
using AutoUpdate.Database;
using AutoUpdate.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using CSoftwareVersion = AutoUpdate.Database.CFileDatabase.CSoftwareVersion;
using CVerFileList = AutoUpdate.Database.CFileDatabase.CSoftwareVerFile.CVerFileList;

namespace AutoUpdate.UpdateOperations
{
    /// <summary>
    /// 启动器的工具：与更新服务器通讯，启动程序
    /// </summary>
    public class UpdateTool
    {
        /// <summary>
        /// Created by CheckUpdate from the configured server domain once the config has parsed; it
        /// is null before that.
        /// </summary>
        public HttpTool httpTool;

        /// <summary>
        /// 在更新目录中启动程序
        /// </summary>
        /// <param name="exeName">程序名（相对更新目录）</param>
        public void StartExe(string exeName)
        {
            string dir = UpdateFlow.MainDir;
            // WorkingDirectory is set to MainDir so the started program resolves relative paths
            // against the update directory, not the launcher's folder.
            Process.Start(new ProcessStartInfo(Path.Combine(dir, exeName)) { WorkingDirectory = dir });
        }
    }

    /// <summary>
    /// 更新流程：读配置、检查新版本，下载所选版本的文件、备份并替换旧文件、记录新版本；失败时恢复旧文件
    /// </summary>
    public static class UpdateFlow
    {
        /// <summary>
        /// 启动器配置文件名（与启动器放在一起）
        /// </summary>
        public const string ConfigFileName = "StarterConfig.json";
        /// <summary>
        /// Both folders live under MainDir. The temp folder holds downloads and is deleted after
        /// each UpdateSoft run. The backup folder holds overwritten files until the update succeeds
        /// or RecoverFile deletes it.
        /// </summary>
        private const string TempDirName = "UpdateTemp";
        private const string BackupDirName = "UpdateBackup";

        /// <summary>
        /// Replaced only when CheckUpdate reads and parses the config; otherwise it keeps this
        /// default instance, and App still passes its bootstrap to StartExe.
        /// </summary>
        public static CConfigData cConfigData = new CConfigData();
        /// <summary>
        /// 服务器上比当前版本新的版本（由旧到新）
        /// </summary>
        public static List<CSoftwareVersion> listVer = new List<CSoftwareVersion>();
        /// <summary>
        /// 要更新的版本（由旧到新，最后一个为更新后的版本）
        /// </summary>
        public static List<CSoftwareVersion> selectionlistVer = new List<CSoftwareVersion>();
        public static UpdateTool updateTool = new UpdateTool();
        public static UpdateProgress Updateprogress = new UpdateProgress();
        /// <summary>
        /// UpdateSoft sets Updating while it works and the final result afterwards; MainWindow
        /// reads it to decide how its close button behaves.
        /// </summary>
        public static UpdateStatus Updatestatus = UpdateStatus.UpdateOK;

        /// <summary>
        /// 读入的配置文件路径，更新完成后把新版本写回此文件
        /// </summary>
        public static string ConfigPath { get; private set; }

        /// <summary>
        /// 要更新的目录：配置的 main_dir，空即为当前目录
        /// </summary>
        public static string MainDir
        {
            // Path.Combine returns main_dir unchanged when it is absolute, so an absolute main_dir
            // overrides the current directory, while a relative or null one resolves under it. The
            // value is recomputed on each access.
            get { return Path.Combine(Directory.GetCurrentDirectory(), cConfigData.main_dir ?? ""); }
        }

        private static FileTool fileTool = new FileTool();
        private static JsonTool jsonTool = new JsonTool();
        /// <summary>
        /// 已放入更新目录的文件；IsUpdate：替换了旧文件（旧文件在备份目录）
        /// </summary>
        private static List<CVerFileList> listReplacedFile = new List<CVerFileList>();

        /// <summary>
        /// 读取配置文件并向服务器检查新版本
        /// </summary>
        /// <param name="configPath">配置文件路径</param>
        /// <returns>true：有新版本可以更新</returns>
        public static bool CheckUpdate(string configPath)
        {
            ConfigPath = configPath;
            string strJson = "";
            CConfigData configData = new CConfigData();
            // A method result of 1 means success. Any read or parse failure returns false, so App
            // starts the program without updating, and cConfigData stays untouched.
            if (fileTool.ReadFile(configPath, ref strJson) != 1 || jsonTool.ParseJsonString(strJson, ref configData) != 1 || configData == null)
            {
                return false;
            }
            cConfigData = configData;
            // A new HttpTool is built on each check so it targets the domain from the config just
            // read.
            updateTool.httpTool = new HttpTool(cConfigData.serverDomain);

            JsonTool.CJsonCheck jsonCheck = new JsonTool.CJsonCheck();
            try
            {
                // strJson is reused as the response buffer. Any exception here is logged and
                // treated as no update available.
                updateTool.httpTool.CheckVersion(cConfigData.name, cConfigData.version, cConfigData.starter_version, ref strJson);
            }
            catch (Exception ex)
            {
                fileTool.WriteErrorLog(ex);
                return false;
            }
            // Only the need-update code counts; any other code, or a failed parse, keeps the
            // current version.
            if (jsonTool.ParseJsonString(strJson, ref jsonCheck) != 1 || jsonCheck == null || jsonCheck.code != JsonTool.CJsonCheck.code_VerNeedUpdate)
            {
                return false;
            }
            listVer = jsonCheck.result;
            // A separate list, so changes to the selection leave listVer intact.
            selectionlistVer = new List<CSoftwareVersion>(listVer);
            // Totals cover every available version. For example, versions of 120 KB with 3 files
            // and 80 KB with 2 files give FileSize 200 (KB) and FileCount 5.
            Updateprogress = new UpdateProgress { FileSizeUnit = "KB" };
            foreach (CSoftwareVersion ver in selectionlistVer)
            {
                Updateprogress.FileSize += ver.kb_size;
                Updateprogress.FileCount += ver.file_count;
            }
            return true;
        }

        /// <summary>
        /// 更新（在后台线程运行），结果在 Updatestatus
        /// </summary>
        public static void UpdateSoft(BackgroundWorker backgroundWorker)
        {
            // Returns before any state is cleared or any file touched.
            if (backgroundWorker == null)
            {
                Updatestatus = UpdateStatus.BackgroundWorkerNull;
                return;
            }
            Updatestatus = UpdateStatus.Updating;
            // Cleared on each run so RecoverFile undoes only files placed by this update.
            listReplacedFile.Clear();
            string tempDir = Path.Combine(MainDir, TempDirName);
            try
            {
                // Exceptions that escape Update end as UnknownErr. This method never restores
                // files itself; RecoverFile has to be called separately to undo a failed run.
                Updatestatus = Update(backgroundWorker, tempDir);
            }
            catch (Exception ex)
            {
                fileTool.WriteErrorLog(ex);
                Updatestatus = UpdateStatus.UnknownErr;
            }
            // The temp folder is removed whatever Update returned. Backups stay so RecoverFile can
            // still use them.
            DeleteDir(tempDir);
        }

        /// <summary>
        /// 更新受阻：把备份的旧文件放回，删掉新加的文件
        /// </summary>
        public static void RecoverFile()
        {
            string backupDir = Path.Combine(MainDir, BackupDirName);
            // Walks listReplacedFile, so it undoes exactly the files Update reached. A file that
            // fails to restore is logged, and the remaining files are still processed.
            foreach (CVerFileList file in listReplacedFile)
            {
                try
                {
                    if (file.IsUpdate)
                    {
                        File.Copy(Path.Combine(backupDir, RelativePath(file)), Path.Combine(MainDir, RelativePath(file)), true);
                    }
                    else
                    {
                        File.Delete(Path.Combine(MainDir, RelativePath(file)));
                    }
                }
                catch (Exception ex)
                {
                    fileTool.WriteErrorLog(ex);
                }
            }
            // Emptying the list and deleting the backup folder make a second call do nothing.
            listReplacedFile.Clear();
            DeleteDir(backupDir);
        }

        private static UpdateStatus Update(BackgroundWorker backgroundWorker, string tempDir)
        {
            string strJson = "";
            CConfigData configData = new CConfigData();
            // The config is re-read from disk rather than copied from cConfigData, so the file
            // written at the end keeps its current fields apart from version.
            if (fileTool.ReadFile(ConfigPath, ref strJson) != 1)
            {
                return UpdateStatus.FileFindErr;
            }
            if (jsonTool.ParseJsonString(strJson, ref configData) != 1 || configData == null)
            {
                return UpdateStatus.FileParseErr;
            }

            //按版本由旧到新下载到临时目录，同名文件以新版本为准
            List<CVerFileList> listFile = new List<CVerFileList>();
            // Versions run oldest first and a file listed by several versions downloads to the
            // same temp path, so the newest copy is the one installed. listFile keeps the first
            // entry per path, which supplies only the path and name.
            foreach (CSoftwareVersion ver in selectionlistVer)
            {
                JsonTool.CJsonGetVerFileList verFileList = new JsonTool.CJsonGetVerFileList();
                try
                {
                    updateTool.httpTool.GetVersionFileList(cConfigData.name, ver.ver, ref strJson);
                }
                catch (WebException ex)
                {
                    fileTool.WriteErrorLog(ex);
                    // A WebException without a response means the server was never reached
                    // (NoInternetErr). One with a response, such as an HTTP error status, is a
                    // file-list error.
                    return ex.Response == null ? UpdateStatus.NoInternetErr : UpdateStatus.GetFileListErr;
                }
                if (jsonTool.ParseJsonString(strJson, ref verFileList) != 1 || verFileList == null)
                {
                    return UpdateStatus.GetFileListErr;
                }
                if (verFileList.code == JsonTool.CJsonGetVerFileList.code_VerNotExit)
                {
                    return UpdateStatus.FileVersionErr;
                }
                if (verFileList.code != JsonTool.CJsonGetVerFileList.code_VerGetListSuccess)
                {
                    return UpdateStatus.GetFileListErr;
                }
                foreach (CVerFileList file in verFileList.result.tag_attachment)
                {
                    string tempPath = Path.Combine(tempDir, RelativePath(file));
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(tempPath));
                        // A result of 0 is treated as cancellation. At this point no file outside
                        // the temp folder has changed and listReplacedFile is still empty.
                        if (updateTool.httpTool.DownloadFile(file.url, tempPath, backgroundWorker, Updateprogress) == 0)
                        {
                            return UpdateStatus.UpdateCancel;
                        }
                    }
                    catch (Exception ex)
                    {
                        fileTool.WriteErrorLog(ex);
                        return UpdateStatus.UpdateingProcessErr;
                    }
                    // A relative path that appears in several versions is installed once.
                    if (!listFile.Exists(f => RelativePath(f) == RelativePath(file)))
                    {
                        listFile.Add(file);
                    }
                }
            }

            //备份旧文件后替换，新文件直接放入
            string backupDir = Path.Combine(MainDir, BackupDirName);
            // Installation starts only after every download has succeeded.
            foreach (CVerFileList file in listFile)
            {
                string mainPath = Path.Combine(MainDir, RelativePath(file));
                string tempPath = Path.Combine(tempDir, RelativePath(file));
                try
                {
                    // IsUpdate is stored on the entry so RecoverFile knows whether to restore a
                    // backup or delete the file.
                    file.IsUpdate = File.Exists(mainPath);
                    if (!file.IsUpdate)
                    {
                        // Recorded before the copy, so a failed copy still gets a delete attempt
                        // in RecoverFile.
                        listReplacedFile.Add(file);
                        Directory.CreateDirectory(Path.GetDirectoryName(mainPath));
                        File.Copy(tempPath, mainPath);
                        continue;
                    }
                    string backupPath = Path.Combine(backupDir, RelativePath(file));
                    Directory.CreateDirectory(Path.GetDirectoryName(backupPath));
                    // The file is backed up before it is recorded, so RecoverFile has a backup for
                    // it. Passing true overwrites a backup left by an earlier run.
                    File.Copy(mainPath, backupPath, true);
                    listReplacedFile.Add(file);
                    // ReplaceFile takes both folders with a trailing separator plus the bare name.
                    // For example, attachment_path sub and name a.dll give MainDir/sub/ and
                    // temp/sub/ with a.dll.
                    string fromDir = Path.GetDirectoryName(mainPath) + Path.DirectorySeparatorChar;
                    string replaceDir = Path.GetDirectoryName(tempPath) + Path.DirectorySeparatorChar;
                    if (fileTool.ReplaceFile(fromDir, replaceDir, file.name) != 1)
                    {
                        return UpdateStatus.UpdateingProcessErr;
                    }
                }
                catch (Exception ex)
                {
                    fileTool.WriteErrorLog(ex);
                    return UpdateStatus.UpdateingProcessErr;
                }
            }

            //记录新版本
            configData.version = selectionlistVer[selectionlistVer.Count - 1].ver;
            if (jsonTool.GenerateJsonString(ref strJson, configData) != 1 || fileTool.WriteFile(ConfigPath, strJson) != 1)
            {
                // When writing fails, the files are already replaced and the backups and list
                // remain, so RecoverFile can still undo them.
                return UpdateStatus.FileGenerateErr;
            }
            // The in-memory version changes only after the file is written, keeping the two in
            // step.
            cConfigData.version = configData.version;
            // Clearing the list before deleting backups means a later RecoverFile leaves the
            // installed files alone.
            listReplacedFile.Clear();
            DeleteDir(backupDir);
            return UpdateStatus.UpdateOK;
        }

        /// <summary>
        /// 文件相对更新目录的路径
        /// </summary>
        private static string RelativePath(CVerFileList file)
        {
            // A null attachment_path puts the file at the root; for example, null and a.dll give
            // a.dll.
            return Path.Combine(file.attachment_path ?? "", file.name);
        }

        private static void DeleteDir(string dir)
        {
            // Failures are logged and swallowed so cleanup never changes the update result.
            try
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
            catch (Exception ex)
            {
                fileTool.WriteErrorLog(ex);
            }
        }
    }
}
