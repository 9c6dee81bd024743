using ObvoTra.Properties;
using MouseKeyboardActivityMonitor;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ObvoTra
{
    public partial class MainWindow : Window
    {
        #region Mouse Call Only
        /// <summary>
        /// Fills _BasicsKrypton with the basic functions of a Krypton button, named by their
        /// Native.MouseString steps.
        /// </summary>
        public void PopulateBasics_Krypton()
        {
            for (int i = 0; i < KryptonBasicSteps.Length; i++)
                _BasicsKrypton.Add(new HotkeyMacro((i + 1).ToString(), Native.MouseString[KryptonBasicSteps[i]], imgMouseDown, "0", "1"));
        }

        /// <summary>
        /// Entry i is the basic function FormatFlashMemory writes at 0x7F000 + i * 64.
        /// </summary>
        public void PopulateBasics_Osmium()
        {
            for (int i = 0; i < Native.BasicStr.Length; i++)
                _BasicsOsmium.Add(new HotkeyMacro((i + 1).ToString(), Native.BasicStr[i], null, "0", "1"));
        }
        #endregion
    }
}
