/*
 * Periodically uploads the .json files found under a folder tree and removes the ones that were
 * sent. A timer starts each pass on a BackgroundWorker. DoWork gathers the files recursively into
 * _FileList, posts each file's text to UploadUrl through HttpOperator.Post, and records the
 * successes in DeleteFileList. The completion handler then deletes those files and restarts the
 * timer. Construction also purges files older than the shelf life.
 */
using LocalTool.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Timers;

namespace HTTP.JsonUpload
{
    public class JsonUpload
    {
        /// <summary>
        /// Fires every 60000 ms (one minute). It is stopped while a pass runs and restarted only by
        /// the completion handler, so passes never overlap.
        /// </summary>
        public Timer UploadTimer;

        BackgroundWorker m_Worker = new BackgroundWorker();
        public List<FileInfo> _FileList = new List<FileInfo>();
        List<FileInfo> DeleteFileList = new List<FileInfo>();
        string m_path;
        /// <summary>
        /// Age limit in days for DeleteOldFiles: a file is removed once its creation time lies more
        /// than 60 days back, so a file 60.5 days old is deleted and one exactly 60 days old is
        /// kept.
        /// </summary>
        int Shelflife = 60;
        /// <summary>
        /// 上传服务器地址
        /// </summary>
        public static string UploadUrl = "https://mini.upload-service.example/api/buckets/";
        
        public JsonUpload(string path)
        {

            UploadTimer = new Timer();
            UploadTimer.Elapsed += UploadTimer_Elapsed;
            UploadTimer.Interval = 60000;
            m_Worker.DoWork += M_Worker_DoWork;
            m_Worker.RunWorkerCompleted += M_Worker_RunWorkerCompleted;
            UploadTimer.Start();
            m_path = path;
            // Runs once, at construction, and only on files directly in path, not in its
            // subdirectories.
            DeleteOldFiles(path,Shelflife);
        }

        private void UploadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping before RunWorkerAsync matters, because calling it while the worker is still
            // busy throws InvalidOperationException.
            UploadTimer.Stop();
            m_Worker.RunWorkerAsync();
        }

        private void M_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only files whose upload raised no exception were added to DeleteFileList, so failed
            // files stay on disk for the next pass.
            for (int i = 0; i < DeleteFileList.Count; i++)
            {
                try
                {
                    FileSystem localFileSystem = new FileSystem();
                    File.Delete(DeleteFileList[i].FullName);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }

            UploadTimer.Start();
        }

        private void M_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Clearing first is required because GetallFile appends to _FileList and returns that
            // same list; without it, earlier files would be posted again.
            _FileList.Clear();
            _FileList = GetallFile(m_path, ".json");
            DeleteFileList = new List<FileInfo>();
            for (int i = 0; i < _FileList.Count; i++)
            {
                try
                {
                    FileSystem localFileSystem = new FileSystem();
                    string key = "";
                    localFileSystem.ReadFile(_FileList[i].FullName, ref key);
                    // HttpWebRequest throws a WebException for error status codes, so such a file
                    // skips the Add below and is retried later.
                    System.Diagnostics.Trace.WriteLine(HttpOperator.Post(UploadUrl, key, "POST", "HTTP"));
                    DeleteFileList.Add(_FileList[i]);
                }
                catch(Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }
        }

        public void Dispose()
        {
            UploadTimer.Stop();
        }
        public List<FileInfo> GetallFile(String path, String extName)
        {
            if (!String.IsNullOrWhiteSpace(path))
            {
                if (Directory.Exists(path))
                {
                    GetallfilesOfDir(path, extName);
                }
                else
                {
                    // A missing directory is created and nothing is collected, so the caller gets
                    // the list as it was, which DoWork has just emptied.
                    Directory.CreateDirectory(path);
                }
            }

            return _FileList;
        }
        //递归获取所有文件
        private void GetallfilesOfDir(String path, String extName)
        {
            try
            {
                String[] filesofSubDirs = Directory.GetDirectories(path);
                DirectoryInfo curDir = new DirectoryInfo(path);
                FileInfo[] filesofSubDir = curDir.GetFiles();
                if (filesofSubDir.Length != 0 || filesofSubDirs.Length != 0)
                {
                    foreach (FileInfo file in filesofSubDir)
                    {
                        // Extension is compared case-insensitively and includes the dot, so
                        // ".json" matches data.JSON but not data.json.bak.
                        if (file.Extension.Length > 0 && string.Equals(file.Extension, extName, StringComparison.OrdinalIgnoreCase))
                        { _FileList.Add(file); }
                    }
                    foreach (String subDir in filesofSubDirs)
                    {
                        GetallfilesOfDir(subDir, extName);
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }

        //删除指定天数的文件
        private void DeleteOldFiles(string dir, int days)
        {
            try
            {
                if (!Directory.Exists(dir) || days < 1) return;

                DateTime now = DateTime.Now;

                foreach (var filePath in Directory.GetFileSystemEntries(dir).Where(f => File.Exists(f)))
                {
                    DateTime createDate = File.GetCreationTime(filePath);
                    long interval = now.Ticks - createDate.Ticks;
                    TimeSpan t = new TimeSpan(interval);

                    if (t.TotalDays > days)
                    {
                        File.Delete(filePath);
                    }
                }

            }
            catch (Exception e)
            { }
        }
    }
}
