/*
 * Wraps text and binary file access and the Win32 open and save dialogs, reporting outcomes
 * through RES_FileSystem. Backslashes in paths become the platform separator before use. Reads
 * return FileNotExist for a missing file instead of throwing. Writes create the parent folder and
 * replace any existing file. Other I/O errors propagate as exceptions.
 */
using System;
using System.IO;
using System.Text;

namespace LocalTool.Tools
{
    /// <summary>
    /// 文件读写工具
    /// </summary>
    public class FileSystem
    {
        /// <summary>
        /// 文件操作结果
        /// </summary>
        public enum RES_FileSystem
        {
            OK,
            FileNotExist,
            Error
        }

        /// <summary>
        /// 路径分隔符按本机转换
        /// </summary>
        private static string LocalPath(string path)
        {
            // On Windows the separator is already a backslash, so nothing changes; elsewhere a\b
            // becomes a/b.
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// 读取文本文件 (UTF-8)
        /// </summary>
        public RES_FileSystem ReadFile(string path, ref string content)
        {
            return ReadFile(path, ref content, Encoding.UTF8);
        }

        /// <summary>
        /// 按指定编码读取文本文件
        /// </summary>
        public RES_FileSystem ReadFile(string path, ref string content, Encoding encoding)
        {
            // content keeps its previous value when the file is missing.
            if (!File.Exists(LocalPath(path)))
            {
                return RES_FileSystem.FileNotExist;
            }
            content = File.ReadAllText(LocalPath(path), encoding);
            return RES_FileSystem.OK;
        }

        /// <summary>
        /// 读取二进制文件
        /// </summary>
        public RES_FileSystem ReadFile(string path, out byte[] data)
        {
            // data is null when the file is missing.
            data = null;
            if (!File.Exists(LocalPath(path)))
            {
                return RES_FileSystem.FileNotExist;
            }
            data = File.ReadAllBytes(LocalPath(path));
            return RES_FileSystem.OK;
        }

        /// <summary>
        /// 写文本文件 (UTF-8), 目录不存在时创建
        /// </summary>
        public RES_FileSystem WriteFile(string path, string content)
        {
            // GetByteCount equals the encoded array's length, so all of the text is written. No
            // byte-order mark is added because the bytes come straight from GetBytes.
            return WriteFile(path, Encoding.UTF8.GetBytes(content), Encoding.UTF8.GetByteCount(content));
        }

        /// <summary>
        /// 写二进制文件的前 length 个字节, 目录不存在时创建
        /// </summary>
        public RES_FileSystem WriteFile(string path, byte[] data, int length)
        {
            // GetFullPath resolves a bare file name against the current directory, so
            // GetDirectoryName returns a real folder even in that case.
            string dir = Path.GetDirectoryName(Path.GetFullPath(LocalPath(path)));
            Directory.CreateDirectory(dir);
            // FileMode.Create truncates an existing file, so no bytes from an older, longer file
            // remain after the new data.
            using (FileStream fs = new FileStream(LocalPath(path), FileMode.Create, FileAccess.Write))
            {
                // length must not exceed data.Length, or Write throws.
                fs.Write(data, 0, length);
            }
            return RES_FileSystem.OK;
        }

        /// <summary>
        /// 打开文件对话框, 取消时返回 ""
        /// </summary>
        public string OpenFileDialog(string initialDirectory, string filter, string title)
        {
            return ShowDialog(new Microsoft.Win32.OpenFileDialog(), initialDirectory, filter, title);
        }

        /// <summary>
        /// 保存文件对话框, 取消时返回 ""
        /// </summary>
        public string SaveFileDialog(string initialDirectory, string filter, string title)
        {
            return ShowDialog(new Microsoft.Win32.SaveFileDialog(), initialDirectory, filter, title);
        }

        private static string ShowDialog(Microsoft.Win32.FileDialog dialog, string initialDirectory, string filter, string title)
        {
            dialog.InitialDirectory = initialDirectory;
            dialog.Filter = filter;
            dialog.Title = title;
            // ShowDialog returns a nullable bool; both false and null give an empty string.
            return dialog.ShowDialog() == true ? dialog.FileName : "";
        }
    }
}
