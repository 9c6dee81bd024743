using System;
using System.Collections.Generic;
using System.IO;

namespace ObvoTra
{
    /// <summary>
    /// Reads the settings of an ini file: "[section]" lines, then "key=value" lines. Section and
    /// key names are matched without regard to case.
    /// </summary>
    public class IniParser
    {
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Throws FileNotFoundException when the file is absent.</summary>
        public IniParser(string iniPath)
        {
            string section = "";
            foreach (string rawLine in File.ReadAllLines(iniPath))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (line.Length > 0 && !line.StartsWith(";"))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                    {
                        settings[section + "\n" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
            }
        }

        /// <summary>Returns the value, or null when the section or key is absent.</summary>
        public string GetSetting(string sectionName, string settingName)
        {
            string value;
            return settings.TryGetValue(sectionName + "\n" + settingName, out value) ? value : null;
        }
    }
}
