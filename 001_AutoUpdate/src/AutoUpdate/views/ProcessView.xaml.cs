/*
 * Download screen for the update. The constructor fills in the totals from
 * UpdateFlow.Updateprogress, starts a three-second image rotation timer, starts the
 * resource-defined background worker that runs UpdateFlow.UpdateSoft, and starts a one-second
 * speed timer. Progress reports carry the shared UpdateProgress object into the bar and the
 * counters. On completion, UpdateFlow.Updatestatus decides between a message followed by rollback,
 * a jump to the website, or the finish button. Dispose only requests cancellation, and the window
 * closes once the completion handler sees the forced-exit flag.
 */
using AutoUpdate.UpdateOperations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace AutoUpdate.Views
{
    /// <summary>
    /// ProcessView.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessView : UserControl
    {
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private DispatcherTimer dispatcherTimerspeed = new DispatcherTimer();
        private DispatcherTimer dispatcherTimerpicture = new DispatcherTimer();

        private List<BitmapImage> bmList = new List<BitmapImage>();
        public ProcessView()
        {
            InitializeComponent();            
            this.LogoImage.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/Ads/Logo.ico", UriKind.RelativeOrAbsolute));

            this.FileSizeUnitText.Text = UpdateFlow.Updateprogress.FileSizeUnit;
            this.FileSizeText.Text = UpdateFlow.Updateprogress.FileSize.ToString("0.00");
            this.FileCountText.Text = UpdateFlow.Updateprogress.FileCount.ToString();

            this.SoftwareName.Text = UpdateFlow.cConfigData.name;

            // Empty image paths are skipped, and each path is resolved against the application's
            // launch folder.
            for (int i=0; i < UpdateFlow.cConfigData.listBitmapPath.Count; i++)
            {
                string bitmapPath = UpdateFlow.cConfigData.listBitmapPath[i].bitmapPath;
                if (!string.IsNullOrEmpty(bitmapPath))
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri("pack://siteoforigin:,,,/"+ bitmapPath, UriKind.RelativeOrAbsolute);
                    // Decoding at 800 pixels wide keeps memory low while the height scales in
                    // proportion, and Freeze makes the image read-only and usable from any thread.
                    bitmap.DecodePixelWidth = 800;
                    bitmap.EndInit();
                    bitmap.Freeze();
                    bmList.Add(bitmap);
                }
            }

            // Rotation starts only when at least one image loaded, so PictureChange never indexes
            // an empty list.
            if (bmList.Count > 0)
            {
                this.Ads.Source = bmList[this.index];
                this.dispatcherTimerpicture.Tick += new EventHandler(this.PictureChange);
                this.dispatcherTimerpicture.Interval = new TimeSpan(0, 0, 3);
                this.dispatcherTimerpicture.Start();
            }

            backgroundWorker = (System.ComponentModel.BackgroundWorker)this.FindResource("backgroundWorker");
            backgroundWorker.RunWorkerAsync();

            this.dispatcherTimerspeed.Tick += new EventHandler(this.DownSpeed);
            this.dispatcherTimerspeed.Interval = new TimeSpan(0, 0, 1);
            this.dispatcherTimerspeed.Start();
        }
        /// <summary>
        /// Only asks the worker to stop and flags a forced exit; the completion handler closes the
        /// window later, once UpdateSoft returns.
        /// </summary>
        public void Dispose()
        {
            backgroundWorker.CancelAsync();
            this.IsForceExit = true;
        }

        /// <summary>
        /// Sums the chunk lengths recorded since the last tick and clears them, which gives bytes
        /// per second: chunks of 307200 and 102400 bytes show 400.00kb/s. While the download thread
        /// is adding a length the tick is skipped, and those lengths are counted at the next tick.
        /// </summary>
        private void DownSpeed(object sender, EventArgs e)
        {
            long value = 0;
            if (UpdateFlow.updateTool.httpTool.IsCanWrite)
            {
                foreach (long len in UpdateFlow.updateTool.httpTool.LenList)
                {
                    value += len;
                }
                UpdateFlow.updateTool.httpTool.LenList.Clear();
                DownloadSpeed.Text = ((double)(value / (double)1024)).ToString("0.00")+ "kb/s";
            }
        }

        private void PictureChange(object sender, EventArgs e)
        {
            // Shows the current image and then advances, wrapping to 0 after the last one: with
            // three images, successive ticks show 0, 1, 2, 0.
            this.Ads.Source = this.bmList[this.index];

            this.index++;
            if (this.index == this.bmList.Count)
            {
                this.index = 0;
            }
        }
        private int index = 0;
        /// <summary>
        /// Set by Dispose so that the completion handler closes the window after the worker ends.
        /// </summary>
        private bool IsForceExit = false;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string bootstrap = UpdateFlow.cConfigData.bootstrap;
            UpdateFlow.updateTool.StartExe(bootstrap);

            Global.MainWindow[0].Close();
        }
        /// <summary>
        /// Runs on a worker thread, so the update flow must report to the screen through the worker
        /// rather than touch controls directly.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            UpdateFlow.UpdateSoft(this.backgroundWorker);

        }

        private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Branches on the status UpdateFlow set, not on e.Error; each listed error shows a
            // message and then jumps to the shared default path.
            switch (UpdateFlow.Updatestatus)
            {
                case UpdateStatus.FileFindErr:
                    new MessageWindow("更新失败", "找不到配置文件StarterConfig.json", "确定");
                    goto default;
                case UpdateStatus.FileParseErr:
                    new MessageWindow("更新失败", "解析配置文件StarterConfig.json失败", "确定");
                    goto default;
                case UpdateStatus.FileGenerateErr:
                    new MessageWindow("更新失败", "生成配置文件时遇到一个问题", "确定");
                    goto default;
                case UpdateStatus.NoInternetErr:
                    new MessageWindow("更新失败", "网络连接已断开", "确定");
                    goto default;
                case UpdateStatus.GetFileListErr:
                    new MessageWindow("更新失败", "从服务器获取文件更新列表时遇到一个问题", "确定");
                    goto default;
                case UpdateStatus.UpdateingProcessErr:
                    new MessageWindow("更新失败", "下载替换文件时遇到一个问题", "确定");
                    goto default;
                case UpdateStatus.UnknownErr:
                    new MessageWindow("更新失败", "出现一个未知错误", "确定");
                    goto default;
                case UpdateStatus.FileVersionErr:
                    new MessageWindow("更新失败", UpdateFlow.cConfigData.serverDomain + "中不存在"+ UpdateFlow.cConfigData.name+ UpdateFlow.cConfigData.version + "\r\n请重新从官网下载", "确定");
                    // A missing server version opens the configured web address in the default
                    // browser and closes the window without restoring files or showing the finish
                    // button.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(UpdateFlow.cConfigData.webAddr) { UseShellExecute = true });
                    this.backgroundWorker.Dispose();
                    this.dispatcherTimerspeed.Stop();
                    this.dispatcherTimerpicture.Stop();
                    Global.MainWindow[0].Close();
                    break;
                // UpdateOK and the statuses without a case of their own, such as Updating,
                // UpdateCancel or BackgroundWorkerNull, also land here.
                case UpdateStatus.UpdateOK:
                //更新受阻，启动旧版本
                default:
                    // Any status other than UpdateOK counts as a failed update: RecoverFile is
                    // called, the finish button is relabelled to start the old program, and the
                    // status is reset to UpdateOK.
                    if (UpdateFlow.Updatestatus != UpdateStatus.UpdateOK)
                    {
                        UpdateFlow.Updatestatus = UpdateStatus.UpdateOK;
                        UpdateFlow.RecoverFile();
                        UpdateFinish.Content = "启动旧版本程序";
                    }
                    this.backgroundWorker.Dispose();
                    this.dispatcherTimerspeed.Stop();
                    this.dispatcherTimerpicture.Stop();
                    this.Updating.Visibility = Visibility.Hidden;
                    this.UpdateFinish.Visibility = Visibility.Visible;
                    if (bmList.Count > 0)
                    {
                        this.Ads.Source = bmList[0];
                    }
                    // A forced exit requested by Dispose closes the window now that the worker has
                    // finished, and the flag is cleared first.
                    if (this.IsForceExit)
                    {
                        this.IsForceExit = false;
                        Global.MainWindow[0].Close();
                    }
                    break;
            }
        }

        private void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // The user state is the UpdateProgress instance passed by DownloadFile; reports
            // without one leave the display unchanged.
            UpdateProgress state = e.UserState as UpdateProgress;
            if (state != null)
            {
                this.ProgressBarAll.Value = state.FinishedPercent;
                this.ProgressTextAll.Text = state.FinishedPercent + "%";

                this.FileSizeDownText.Text = state.FileDownedSize.ToString("0.00");
                this.FileCountDownText.Text = state.FileDownedCount.ToString();
            }
        }
    }
}
