using System;
using System.Media;

namespace LocalTool.Tools
{
    /// <summary>
    /// 声音提示工具
    /// </summary>
    public class PlayTool
    {
        /// <summary>
        /// 蜂鸣
        /// </summary>
        public void Play_Beep(int frequency, int duration)
        {
            Console.Beep(frequency, duration);
        }

        /// <summary>
        /// 播放 wav 文件
        /// </summary>
        public void Play_wav(string path)
        {
            using (SoundPlayer player = new SoundPlayer(path))
            {
                player.Play();
            }
        }
    }
}
