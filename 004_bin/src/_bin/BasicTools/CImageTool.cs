/*
 * Loads images from disk for WPF. A bitmap file becomes a BitmapImage directly. An SVG file is
 * rendered by the Svg library to a bitmap, re-encoded as PNG in memory and wrapped in a frozen
 * DrawingImage. Backslashes in paths are turned into the platform separator first.
 */
using Svg;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LocalTool.Tools
{
    /// <summary>
    /// 图片读取工具
    /// </summary>
    public static class CImageTool
    {
        /// <summary>
        /// 读取位图文件
        /// </summary>
        public static BitmapImage GetIconImage(string path)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole file during EndInit, so the file is not kept open afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar)));
            image.EndInit();
            return image;
        }

        /// <summary>
        /// 读取 SVG 文件 (由 Svg 库绘制)
        /// </summary>
        public static DrawingImage ReadSvgImage(string path)
        {
            using (System.Drawing.Bitmap bitmap = SvgDocument.Open(path.Replace('\\', Path.DirectorySeparatorChar)).Draw())
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // Rewind after Save, or the decoder would start reading at the end of the stream.
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes before EndInit returns, which lets the using block dispose the
                // stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                DrawingImage drawing = new DrawingImage(new ImageDrawing(image, new Rect(0, 0, image.Width, image.Height)));
                // Frozen, the drawing is read-only and can be used from other threads.
                drawing.Freeze();
                return drawing;
            }
        }

        /// <summary>
        /// 读取目录 dir 下名为 name 的 SVG 文件
        /// </summary>
        public static DrawingImage ReadSvgImage(string dir, string name)
        {
            return ReadSvgImage(Path.Combine(dir.Replace('\\', Path.DirectorySeparatorChar), name + ".svg"));
        }
    }
}
