using System;
using System.Windows;
using System.Windows.Controls;

namespace ObvoTra
{
    public partial class Assign : UserControl
    {
        private System.Windows.Forms.Timer getProfileDataTimer;

        public Assign()
        {
            InitializeComponent();
            getProfileDataTimer = new System.Windows.Forms.Timer();
            // One-shot wait of 600 ms before device data is read after the control loads.
            getProfileDataTimer.Interval = 600;
            getProfileDataTimer.Tick += new System.EventHandler(this.getProfileDataTimer_Tick);
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Whoever opens this page clears Native.doSwitchTab, so showing the device's profile
            // is not sent back to it.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 12;
            getProfileDataTimer.Enabled = true;
        }

        private void getProfileDataTimer_Tick(object sender, EventArgs e)
        {
            getProfileDataTimer.Enabled = false;

            // The key blocks are read again only when the device id has changed since the last
            // load; otherwise Native.keyaddress already holds them, with every assignment made
            // since.
            if (Native.lastId != Native.currentId)
            {
                Native.lastId = Native.currentId;
                MainWindow._Window1.getDeviceAssignInfo(Native.currentId);
            }
            MainWindow._Window1.KeepButtonMacros();
            setCurrentProfile(Native.CurrentProfile);
            listBoxAssign.ItemsSource = AssignX7.profileAssigns(tab_HksMas.SelectedIndex, MainWindow._Window1._BasicsK7);
            Native.doSwitchTab = true;
            MainWindow._Window1.setBlock(false);
        }

        /// <summary>
        /// Selects the profile the device reported, without sending it back to the device.
        /// </summary>
        public void setCurrentProfile(int profile)
        {
            bool send = Native.doSwitchTab;
            Native.doSwitchTab = false;
            if (profile < 5)
                tab_HksMas.SelectedIndex = profile;
            Native.doSwitchTab = send;
        }

        private void tab_changed(object sender, SelectionChangedEventArgs e)
        {
            listBoxAssign.ItemsSource = AssignX7.profileAssigns(tab_HksMas.SelectedIndex, MainWindow._Window1._BasicsK7);
            if (Native.doSwitchTab)
            {
                MainWindow._Window1.setCurrentProfile(tab_HksMas.SelectedIndex);
                Native.CurrentProfile = tab_HksMas.SelectedIndex;
            }
        }

        private void OpenList(object sender, RoutedEventArgs e)
        {
            // save_K7_hotkey, save_K7_macro and save_K7_keymapping on screen 7 write the block of
            // key selectby for profile groupid.
            int button = Convert.ToInt32(((Button)sender).Tag);
            Native.now25Index = button;
            Native.groupid = button / 5;
            Native.selectby = button % 5 * 4;
            MainWindow._Window1.showButtons();
            MainWindow._Window1.showHome(true);
            MainWindow._Window1.showBack(true);
            // The main tabs pick page 7's lists: basic functions, key mapping and macros.
            MainWindow._Window1.tabPage1.Header = Native.ModeStr[0];
            MainWindow._Window1.tabPage2.Header = Native.KeyboardString[0];
            MainWindow._Window1.tabPage3.Header = Native.ModeStr[1];
            MainWindow._Window1.setView(7);
        }
    }
}
