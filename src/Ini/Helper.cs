using System;
using System.Management;

namespace Ini
{
    public static class Helper
    {
        /// <summary>
        /// Runs the WMI query and returns the named property of the first object it yields, or ""
        /// when the query yields none.
        /// </summary>
        public static string GetModelName(string query, string property)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    return Convert.ToString(item[property]);
                }
            }
            return "";
        }
    }
}
