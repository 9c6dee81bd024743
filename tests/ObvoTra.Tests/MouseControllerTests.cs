using ObvoTra;
using Xunit;

namespace ObvoTra.Tests
{
    public class MouseControllerTests
    {
        // One 8-byte slot per profile in DataBuf; KeepKeyAddress decodes the first four bytes.
        private static void Slot(int key, int profile, byte b0, byte b1, byte b2, byte b3)
        {
            byte[] buf = Native.keyaddress[key].DataBuf;
            buf[profile * 8] = b0;
            buf[profile * 8 + 1] = b1;
            buf[profile * 8 + 2] = b2;
            buf[profile * 8 + 3] = b3;
            MouseController.KeepKeyAddress(key, profile);
        }

        [Fact]
        public void KeepKeyAddress_DecodesEachKindOfSlot()
        {
            Slot(4, 0, 0xFF, 0xFF, 0xFF, 0xFF);
            Assert.Equal(0, (int)Native.keyaddress[4].ismacro[0]);

            Slot(4, 1, 0x84, 0x00, 0x04, 0x00);
            Assert.Equal(1, (int)Native.keyaddress[4].ismacro[1]);

            Slot(4, 2, 0x00, 0x00, 0x01, 0x20);
            Assert.Equal(2, (int)Native.keyaddress[4].ismacro[2]);
            Assert.Equal(18, (int)Native.keyaddress[4].Macroindex[2]);

            Slot(4, 3, 0x00, 0x00, 0x07, 0xF1);
            Assert.Equal(4, (int)Native.keyaddress[4].ismacro[3]);
            Assert.Equal(255, (int)Native.keyaddress[4].Macroindex[3]);

            Slot(4, 4, 0x12, 0x00, 0x00, 0x00);
            Assert.Equal(0, (int)Native.keyaddress[4].ismacro[4]);
        }
    }
}
