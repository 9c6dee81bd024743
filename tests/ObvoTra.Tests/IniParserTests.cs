using System.IO;
using ObvoTra;
using Xunit;

namespace ObvoTra.Tests
{
    public class IniParserTests
    {
        [Fact]
        public void GetSetting_ReadsSectionsOfABasicTable()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path,
                "[basic-1]\r\ntotal=3\r\n0=132\r\n1=4\r\n2=255\r\n\r\n[basic-2]\r\ntotal=1\r\n0=133\r\n");
            IniParser parser = new IniParser(path);
            Assert.Equal("3", parser.GetSetting("basic-1", "total"));
            Assert.Equal("255", parser.GetSetting("basic-1", "2"));
            Assert.Equal("133", parser.GetSetting("basic-2", "0"));
            Assert.Null(parser.GetSetting("basic-2", "1"));
            Assert.Null(parser.GetSetting("basic-3", "total"));
            File.Delete(path);
        }
    }
}
