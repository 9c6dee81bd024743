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
        /// The body is empty, so a call leaves both the basic-function list and the device
        /// untouched.
        /// </summary>
        public void PopulateBasics_Krypton()
        {
            
        }

        public void PopulateBasics_Osmium()
        {
            
        }
        #endregion
    }
}
