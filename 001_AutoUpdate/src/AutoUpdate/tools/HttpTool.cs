/*
 * HTTP access to the update server. CheckVersion and GetVersionFileList build query URLs on
 * ServerDomain and read the whole reply into one string through GetResponse. DownloadFile runs on
 * the background worker's thread and streams a file to disk in fixed-size chunks, adding to the
 * shared UpdateProgress and reporting progress after each chunk. Each chunk length also goes into
 * LenList, which the progress view's one-second timer sums and clears to show the download speed.
 */
using AutoUpdate.UpdateOperations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace AutoUpdate.Tools
{
    public class HttpTool
    {
        private HttpWebRequest httpWebRequest;
        private HttpWebResponse httpWebResponse;

        private Stream recvStream;
        public Stream RecvStream
        {
            get { return recvStream; }
        }
        public string ServerDomain { get; set; }

        public List<long> LenList { get; set; } = new List<long>();
        public HttpTool(string serDomain)
        {
            this.ServerDomain = serDomain;
        }

        /// <summary>
        /// Sends a GET with a 10-second timeout and joins the reply's lines without line breaks;
        /// strJson is reset first, any failure is rethrown, and otherwise 1 is returned.
        /// </summary>
        public int GetResponse(string Urlstr, ref string strJson)
        {
            try
            {
                this.httpWebRequest = (HttpWebRequest)WebRequest.Create(Urlstr);
                httpWebRequest.Timeout = 10000;
                this.httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                this.recvStream = this.httpWebResponse.GetResponseStream();

                using (StreamReader sr = new StreamReader(recvStream))
                {
                    String inputjson = "";
                    strJson = "";
                    while ((inputjson = sr.ReadLine()) != null)
                    {
                        strJson += inputjson;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


            return 1;
        }
        public int CheckVersion(string name, string ver, string starter_version, ref string strJson)
        {
            return this.GetResponse(ServerDomain + "/api/upgrades/check?name=" + name + "&version=" + ver + "&starter_ver=" + starter_version, ref strJson);
        }
        public int GetVersionFileList(string name, string ver, ref string strJson)
        {
            return this.GetResponse(ServerDomain + "/api/upgrades/download?name=" + name + "&version=" + ver, ref strJson);
        }
        /// <summary>
        /// Set to false while a chunk length is being added to LenList and back to true afterwards;
        /// the speed timer reads LenList only while this is true.
        /// </summary>
        public volatile bool IsCanWrite;

        /// <summary>
        /// Returns 1 when the file is complete, or 0 when cancellation is pending once the file is
        /// written; it throws on network or disk errors and on a short download.
        /// </summary>
        public int DownloadFile(string url, string filepath, BackgroundWorker backgroundWorker, UpdateProgress state)
        {
            try
            {
                //根据url创建HttpWebRequest对象
                this.httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Proxy = null;
                httpWebRequest.Timeout = 10000;
                //获取响应内容 
                this.httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                Stream st = httpWebResponse.GetResponseStream();
                FileInfo fileinfo = new FileInfo(filepath);

                FileStream so = fileinfo.Open(FileMode.Create);

                // 5 * 60 * 1024 = 307200 bytes per read; a full chunk adds 300.0 to
                // FileDownedSize, which counts kilobytes.
                int packSize = 5 * 60 * 1024;

                byte[] by = new byte[packSize];

                int osize;
                long tsize = 0, allsize = httpWebResponse.ContentLength;
                // ContentLength is -1 when the server sends no length, and then the loop simply
                // reads until the stream ends.
                while (allsize < 0 || tsize < allsize)
                {
                    osize = st.Read(by, 0, packSize);
                    if (osize <= 0)
                    {
                        break;
                    }
                    this.IsCanWrite = false;
                    this.LenList.Add(osize);
                    this.IsCanWrite = true;
                    state.FileDownedSize += osize / 1024.0;
                    if (backgroundWorker.WorkerReportsProgress)
                    {
                        backgroundWorker.ReportProgress(state.FinishedPercent, state);
                    }
                    so.Write(by, 0, osize);
                    tsize += osize;
                }

                st.Close();
                so.Close();
                httpWebResponse.Close();
                // Checked only when the length was known: receiving 600 of 1000 expected bytes
                // means the transfer ended early, and the partial file stays on disk.
                if (allsize >= 0 && tsize < allsize)
                {
                    throw new IOException("Download ended early: " + url);
                }

                // Cancellation is checked only after a whole file is written, so a cancel request
                // still lets the current file finish and be counted.
                state.FileDownedCount++;
                if (backgroundWorker.CancellationPending)
                {
                    return 0;
                }
                else
                {
                    if (backgroundWorker.WorkerReportsProgress)
                    {
                        backgroundWorker.ReportProgress(state.FinishedPercent, state);
                    }
                    return 1;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
