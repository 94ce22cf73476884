using CommunicationDevice.NFC;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SafConfig.Tests
{
    /// <summary>
    /// FDW_NFC_Tool: every instance method names WPF's Application (its constructor too, through
    /// RefreshDeviceList), so only its static page batching runs without WPF.
    /// </summary>
    public class NfcToolTests
    {
        [Fact]
        public void TagRead_IsSplitInto52PageBatches()
        {
            // 332 bytes split at 208 (52 pages of 4 bytes) gives 208 + 124.
            byte[] image = Enumerable.Range(0, 332).Select(i => (byte)i).ToArray();
            List<byte[]> batches = FDW_NFC_Tool.SplitAry(image, 208);
            Assert.Equal(new[] { 208, 124 }, batches.Select(b => b.Length));
            // The second batch keeps the bytes in their original order.
            Assert.Equal(image.Skip(208), batches[1]);
        }
    }
}
