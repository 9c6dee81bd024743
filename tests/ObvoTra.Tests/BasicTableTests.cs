using System;
using System.IO;
using ObvoTra;
using Xunit;

namespace ObvoTra.Tests
{
    public class BasicTableTests
    {
        // FormatBasicMemHoltek writes [basic-n] of Basicmem.ini to the mouse; CheckFlashRom2Data
        // later tests each block with CheckBasicHotkeyInFlashrom and rewrites it when that fails.
        [Fact]
        public void ShippedHoltekTable_PassesTheCheckOfEveryBasicFunction()
        {
            IniParser parser = new IniParser(Path.Combine(AppContext.BaseDirectory, "Basicmem.ini"));
            for (int n = 1; n <= 28; n++)
            {
                string section = "basic-" + n;
                int total = Convert.ToInt32(parser.GetSetting(section, "total"));
                Assert.InRange(total, 4, 64);
                byte[] block = new byte[4];
                for (int m = 0; m < 4; m++)
                    block[m] = (byte)Convert.ToInt32(parser.GetSetting(section, m.ToString()));
                Assert.True(MacroService.CheckBasicHotkeyInFlashrom(n, block[0], block[1], block[2], block[3]), section);
            }
        }

        // FormatFlashMemory writes Totallist sections of ICON1028.ini, [basic-0] on, to the 7A03, and
        // CheckIsBasicMemFormated_Cypress rewrites the table whenever the last entry reads erased.
        [Fact]
        public void ShippedCypressTable_FillsEveryEntryTheOsmiumListNames()
        {
            IniParser parser = new IniParser(Path.Combine(AppContext.BaseDirectory, "ICON1028.ini"));
            Assert.Equal(Native.BasicStr.Length, Native.Totallist);
            for (int i = 0; i < Native.Totallist; i++)
                Assert.InRange(Convert.ToInt32(parser.GetSetting("basic-" + i, "total")), 1, 57);
        }

        [Fact]
        public void BasicCheck_RefusesAnotherFunctionsRecord()
        {
            // Volume Up's record (consumer 0xE9) is not Mute's (0xE2), nor a Ctrl shortcut.
            Assert.True(MacroService.CheckBasicHotkeyInFlashrom(16, 0x82, 0x32, 0xE9, 0x00));
            Assert.False(MacroService.CheckBasicHotkeyInFlashrom(18, 0x82, 0x32, 0xE9, 0x00));
            Assert.False(MacroService.CheckBasicHotkeyInFlashrom(4, 0x82, 0x32, 0xE9, 0x00));
        }
    }
}
