/*
 * Encrypts and decrypts UTF-8 strings with AES. The key and IV are derived once per type load by
 * hashing constant strings, so every instance uses the same pair.
 */
using System.Security.Cryptography;
using System.Text;

namespace LocalTool.Tools
{
    /// <summary>
    /// AES 加解密 (本地文件用)
    /// </summary>
    public class AESSystem
    {
        /// <summary>
        /// SHA-256 yields 32 bytes, so AES runs with a 256-bit key.
        /// </summary>
        private static readonly byte[] m_Key = SHA256.HashData(Encoding.UTF8.GetBytes("LocalTool.AESSystem.Key"));

        /// <summary>
        /// MD5 yields 16 bytes, matching the AES block size required for the IV.
        /// </summary>
        private static readonly byte[] m_IV = MD5.HashData(Encoding.UTF8.GetBytes("LocalTool.AESSystem.IV"));

        /// <summary>
        /// 字符串加密为字节
        /// </summary>
        public byte[] EncryptStringToBytes_Aes(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                return aes.CreateEncryptor(m_Key, m_IV).TransformFinalBlock(Encoding.UTF8.GetBytes(plainText), 0, Encoding.UTF8.GetByteCount(plainText));
            }
        }

        /// <summary>
        /// 字节解密为字符串
        /// </summary>
        public string DecryptStringFromBytes_Aes(byte[] cipherText)
        {
            using (Aes aes = Aes.Create())
            {
                // With the default mode and padding of Aes.Create, output from
                // EncryptStringToBytes_Aes decrypts back to the original text.
                return Encoding.UTF8.GetString(aes.CreateDecryptor(m_Key, m_IV).TransformFinalBlock(cipherText, 0, cipherText.Length));
            }
        }
    }
}
