/*
 * Tests helpers in LocalTool.Tools: CRC over a given length, DeepCopy across a derived type, an
 * AES round trip, and FileSystem reads and writes with backslash paths.
 */
using LocalTool.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace SafConfig.Tests
{
    public class LocalToolTests
    {
        /// <summary>
        /// DeepCopy is called with the type Base while the object is a Derived with a list, to
        /// check the runtime type and that no reference is shared.
        /// </summary>
        public class Base
        {
            public int n;
        }

        public class Derived : Base
        {
            public List<string> items = new List<string>();
        }

        [Fact]
        public void Crc_IsCrc16Modbus_OverTheGivenLength()
        {
            // Only the first 9 bytes, "123456789", are summed, so the trailing XX must not count.
            // 0x4B37 is the standard CRC-16/MODBUS check value for that string.
            byte[] data = Encoding.ASCII.GetBytes("123456789XX");
            Assert.Equal(0x4B37, CCrcTool.GetCRCValue(data, 9));
        }

        [Fact]
        public void DeepCopy_KeepsTheRuntimeTypeAndSharesNothing()
        {
            Derived source = new Derived { n = 3 };
            source.items.Add("a");
            Base copy = CopyTool.DeepCopy<Base>(source);
            Derived derived = Assert.IsType<Derived>(copy);
            // An item added to the source after copying must not appear in the copy.
            source.items.Add("b");
            Assert.Equal(3, derived.n);
            Assert.Equal(new[] { "a" }, derived.items);
        }

        [Fact]
        public void Aes_RoundTripsAndHidesTheText()
        {
            AESSystem aes = new AESSystem();
            // The cipher must not contain the plain text, and decrypting must give back the same
            // string.
            byte[] cipher = aes.EncryptStringToBytes_Aes("{\"CodeName\":\"8903\"}");
            Assert.DoesNotContain("CodeName", Encoding.UTF8.GetString(cipher));
            Assert.Equal("{\"CodeName\":\"8903\"}", aes.DecryptStringFromBytes_Aes(cipher));
        }

        [Fact]
        public void FileSystem_ReadsAndWritesWindowsStylePaths()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fs-" + Guid.NewGuid().ToString("N"));
            FileSystem fileSystem = new FileSystem();
            // The folder Json does not exist yet. Only 2 of the 3 bytes are to be written, so
            // reading back gives { 1, 2 }.
            Assert.Equal(FileSystem.RES_FileSystem.OK, fileSystem.WriteFile(dir + "\\Json\\a.bin", new byte[] { 1, 2, 3 }, 2));
            Assert.Equal(FileSystem.RES_FileSystem.OK, fileSystem.ReadFile(dir + "\\Json\\a.bin", out byte[] data));
            Assert.Equal(new byte[] { 1, 2 }, data);
            // On FileNotExist, the ref text must be left as it was.
            string text = "unchanged";
            Assert.Equal(FileSystem.RES_FileSystem.FileNotExist, fileSystem.ReadFile(dir + "\\none.json", ref text));
            Assert.Equal("unchanged", text);
        }
    }
}
