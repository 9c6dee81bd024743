using System;
using System.IO;
using System.Xml;
using ObvoTra;
using Xunit;

namespace ObvoTra.Tests
{
    public class HelperTests
    {
        // The reset empties the eight app-launch slots: icons 92-99 and shortcuts 93-100.
        [Fact]
        public void ClearAppData_EmptiesTheAppLaunchSlotsOnly()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "IconPicsData.xml"), Path.Combine(dir, "IconPicsData.xml"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Hotkey.xml"), Path.Combine(dir, "Hotkey.xml"));
            string icons = File.ReadAllText(Path.Combine(dir, "IconPicsData.xml"));
            icons = icons.Replace("<Icon ID=\"5\"><PicPath>null</PicPath>", "<Icon ID=\"5\"><PicPath>7</PicPath>")
                .Replace("<Icon ID=\"95\"><PicPath>null</PicPath>", "<Icon ID=\"95\"><PicPath>12</PicPath>");
            File.WriteAllText(Path.Combine(dir, "IconPicsData.xml"), icons);
            File.WriteAllText(Path.Combine(dir, "Hotkey.xml"), File.ReadAllText(Path.Combine(dir, "Hotkey.xml"))
                .Replace("<Hotkey ID=\"96\"><App /><Enable>false</Enable>", "<Hotkey ID=\"96\"><App>notepad.exe</App><Enable>true</Enable>"));

            string before = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                Helper.clearAppData();
            }
            finally
            {
                Directory.SetCurrentDirectory(before);
            }

            Assert.Equal("7", Native.IconPath[5]);
            Assert.Equal("null", Native.IconPath[95]);
            XmlDocument hotkeys = new XmlDocument();
            hotkeys.Load(Path.Combine(dir, "Hotkey.xml"));
            XmlElement slot = (XmlElement)hotkeys.SelectSingleNode("Company/Hotkey[@ID='96']");
            Assert.Equal("false", slot["Enable"].InnerText);
            Assert.Equal("notepad.exe", slot["App"].InnerText);
            Directory.Delete(dir, true);
        }
    }
}
