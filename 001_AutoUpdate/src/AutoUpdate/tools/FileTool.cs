/*
 * File and directory helpers for the updater. The read, write, find and replace methods return an
 * int code instead of throwing: 1 for success, -1 for a caught exception, and 0 where the file was
 * not found. The copy, delete and create-directory methods rethrow instead, and they take paths
 * relative to the current working directory, which they prefix themselves. FindFile and
 * ReplaceFile join directory and file name by plain concatenation, so their directory arguments
 * need a trailing separator. The byte read and write methods share one stream field, so one
 * instance should not serve two threads at once.
 */
using System;
using System.IO;
using System.Net;

namespace AutoUpdate.Tools
{
    public class FileTool
    {
        /// <summary>
        /// 读取Json文件并得到string类型的Json格式字符串
        /// </summary>
        /// <param name="filepath">文件路径</param>
        /// <param name="str">返回的Json格式字符串</param>
        /// <returns>1：读成功 -1：读失败</returns>
        public int ReadFile(string filepath, ref string str)
        {
            // Appends every line of the file to str with the line breaks dropped, which is
            // harmless for JSON; str keeps what it held before, so callers pass an empty string,
            // and on a read error str may hold part of the file while -1 is returned.
            String inputjson = "";
            try
            {
                using (StreamReader sr = new StreamReader(filepath))
                {
                    while ((inputjson = sr.ReadLine()) != null)
                    {
                        str += inputjson;
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
            return 1;
        }
        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="filepath">文件路径</param>
        /// <param name="readbyte">返回的.dll或.exe对应的字节数组</param>
        /// <returns>1：读成功 -1：读失败</returns>
        private Stream stream;
        /// <summary>
        /// Does a single Read into the caller's buffer, so at most readbyte.Length bytes arrive and
        /// size gets the count actually read; for example, a 4096-byte buffer on a 10000-byte file
        /// yields size 4096.
        /// </summary>
        public int ReadFile(string filepath, ref byte[] readbyte, ref int size)
        {
            try
            {
                stream = new FileStream(filepath, FileMode.Open);
                size = stream.Read(readbyte, 0, readbyte.Length);
                stream.Close();
            }
            catch (Exception)
            {
                // Closes whatever the shared stream field holds when opening or reading fails,
                // then reports -1.
                if (stream != null)
                {
                    stream.Close();
                }
                return -1;
            }

            return 1;
        }
        /// <summary>
        /// Writes the whole string, creating the file if it is absent and replacing any existing
        /// contents; returns 1, or -1 if opening or writing fails.
        /// </summary>
        public int WriteFile(string filepath, string str)
        {
            //读写创建对象
            StreamWriter rw = null;
            try
            {
                rw = new StreamWriter(filepath, false);// false 读取时先清空原有数据

                rw.Write(str);//写入数据
                rw.Close();
                rw.Dispose();
            }
            catch (Exception)
            {
                if (rw != null)
                {
                    rw.Close();
                    rw.Dispose();
                }
                return -1;
            }

            return 1;
        }
        /// <summary>
        /// 检查临时log.txt：追加错误信息
        /// </summary>
        /// <param name="e"></param>
        public void WriteErrorLog(Exception e)
        {
            //读写创建对象
            StreamWriter rw = null;
            try
            {
                // Appends one entry to log.txt in the current working directory, with the time,
                // host name, exception message and stack trace; a failure while logging is
                // swallowed, so the caller's own error handling goes on.
                rw = new StreamWriter(Directory.GetCurrentDirectory() + "\\log.txt", true);

                rw.Write("\r\n时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
        "\r\n计算机：" + Dns.GetHostName() + "\r\n异常信息：" + e.Message +
                 "\r\n方法调用（底层->上层）：\r\n" + e.StackTrace + "\r\n");//写入数据
                rw.Close();
                rw.Dispose();
            }
            catch (Exception)
            {
                if (rw != null)
                {
                    rw.Close();
                    rw.Dispose();
                }
            }
        }
        /// <summary>
        /// 将字节数组写成.dll文件
        /// </summary>
        /// <param name="filepath">文件路径</param>
        /// <param name="writebyte">要写的字节数组</param>
        /// <returns></returns>
        public int WriteFile(string filepath, byte[] writebyte, int size)
        {
            try
            {
                // FileMode.Create truncates an existing file, so the file ends up holding exactly
                // the first size bytes of writebyte, matching the size that the byte ReadFile
                // returns.
                stream = new FileStream(filepath, FileMode.Create);

                stream.Write(writebyte, 0, size);
                stream.Close();

            }
            catch (Exception)
            {
                if (stream != null)
                {
                    stream.Close();
                }
                return -1;
            }
            return 1;
        }
        /// <summary>
        /// 在指定的文件路径里查找指定的文件
        /// </summary>
        /// <param name="parentPath"></param>
        /// <param name="filename"></param>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public int FindFile(string parentPath, string filename, ref string filepath)
        {

            try
            {
                // Looks only at files directly in parentPath and matches names with case-sensitive
                // equality; the path is built as parentPath + filename, e.g. bak\ and a.dll give
                // bak\a.dll. Returns 1 if found, 0 if not, and -1 if the directory cannot be
                // listed, such as when it is missing.
                string[] strFilePath = Directory.GetFiles(parentPath);
                foreach (string fullPath in strFilePath)
                {
                    if (Path.GetFileName(fullPath) == filename)
                    {
                        filepath = parentPath + filename;

                        return 1;
                    }
                }

            }
            catch (Exception)
            {
                return -1;
            }

            return 0;
        }
        /// <summary>
        /// Same lookup as the overload above, without building the path, and with the same 1, 0 and
        /// -1 results.
        /// </summary>
        public int FindFile(string filePath, string filename)
        {

            try
            {
                string[] strFilePath = Directory.GetFiles(filePath);
                foreach (string fullPath in strFilePath)
                {
                    if (Path.GetFileName(fullPath) == filename)
                    {
                        return 1;
                    }
                }

            }
            catch (Exception)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Copies replacePath + fileName over fromPath + fileName, so data flows from the second
        /// argument to the first; it acts only when the file exists in both directories (otherwise
        /// 0) and returns -1 if the overwriting copy fails.
        /// </summary>
        public int ReplaceFile(string fromPath, string replacePath, string fileName)
        {
            if (this.FindFile(fromPath, fileName) == 1 && this.FindFile(replacePath, fileName) == 1)
            {
                try
                {
                    System.IO.File.Copy(replacePath + fileName, fromPath + fileName, true);
                }
                catch (Exception)
                {
                    return -1;
                }

                return 1;
            }
            return 0;
        }
        /// <summary>
        /// 创建一个指定目录
        /// </summary>
        /// <param name="filepath"></param>
        public int CreateDirectory(string filepath)
        {
            try
            {
                // The argument is appended to the working directory, so it must be relative; an
                // existing directory is left untouched, and any failure is rethrown.
                String dirPath = Directory.GetCurrentDirectory() + "\\" + filepath;
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return 1;
        }

        /// <summary>
        /// 拷贝整个文件夹
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        public void CopyEntireDir(string sourcePath, string destPath)
        {
            try
            {
                // Called while destPath is still relative, because CreateDirectory adds the
                // working directory itself; moving this call below the prefixing would prefix the
                // path twice.
                this.CreateDirectory(destPath);
                sourcePath = Directory.GetCurrentDirectory() + "\\" + sourcePath;
                destPath = Directory.GetCurrentDirectory() + "\\" + destPath;// 目标目录 
                // 列出当前源目录中的文件夹(包括子文件夹)并重新创建(如果尚不存在的话)
                string[] directories = Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories);
                // Subdirectories are recreated first so every file copy has a target folder;
                // target paths swap the source prefix for the destination one, e.g. copying bak to
                // app maps cwd\bak\x\y.dll to cwd\app\x\y.dll.
                for (int i = 0; i < directories.Length; i++)
                {
                    Directory.CreateDirectory(directories[i].Replace(sourcePath, destPath));
                }

                // 列出当前源目录中的所有文件并复制/覆盖它们
                string[] files = Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories);
                // Copies files at every depth and overwrites existing ones; files that exist only
                // in the destination are kept.
                for (int i = 0; i < files.Length; i++)
                {
                    File.Copy(files[i], files[i].Replace(sourcePath, destPath), true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        public void CopyFile(string sourcePath, string destPath)
        {
            try
            {
                // Both paths are relative to the working directory, and an existing destination
                // file is overwritten.
                sourcePath = Directory.GetCurrentDirectory() + "\\" + sourcePath;
                destPath = Directory.GetCurrentDirectory() + "\\" + destPath;

                File.Copy(sourcePath, destPath, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void DeleteEntireDir(string sourcePath)
        {
            try
            {
                // Deletes the directory with everything in it; a missing directory throws, and the
                // exception reaches the caller.
                sourcePath = Directory.GetCurrentDirectory() + "\\" + sourcePath;

                DirectoryInfo dinfo = new DirectoryInfo(sourcePath);
                dinfo.Delete(true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="sourcePath"></param>
        public void DeleteFile(string sourcePath)
        {
            try
            {
                sourcePath = Directory.GetCurrentDirectory() + "\\" + sourcePath;
                // File.Delete does not throw when the file itself is missing, so deleting it twice
                // is harmless; other failures are rethrown.
                File.Delete(sourcePath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
