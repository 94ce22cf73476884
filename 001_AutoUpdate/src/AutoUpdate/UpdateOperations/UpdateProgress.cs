/*
 * Holds the download totals set by CheckUpdate and the running counts of the progress object
 * passed to each download, and turns them into a whole-number percentage.
 */
using System;

namespace AutoUpdate.UpdateOperations
{
    /// <summary>
    /// 更新进度：要下载的文件总大小与个数，已下载的大小与个数
    /// </summary>
    public class UpdateProgress
    {
        /// <summary>
        /// 文件大小的单位（FileSize 与 FileDownedSize 同一单位）
        /// </summary>
        public string FileSizeUnit { get; set; }
        public double FileSize { get; set; }
        public int FileCount { get; set; }
        public double FileDownedSize { get; set; }
        public int FileDownedCount { get; set; }

        /// <summary>
        /// 完成百分比：按已下载大小计算，全部文件下载完即为100
        /// </summary>
        public int FinishedPercent
        {
            get
            {
                // A positive file count that is fully reached is the only way to get 100.
                if (this.FileCount > 0 && this.FileDownedCount >= this.FileCount)
                {
                    return 100;
                }
                // Avoids dividing by zero when no total size is known.
                if (this.FileSize <= 0)
                {
                    return 0;
                }
                // Truncated and capped at 99 until the count completes; for example, 150 of 200 KB
                // gives 75.
                return Math.Min(99, (int)(this.FileDownedSize * 100 / this.FileSize));
            }
        }
    }
}
