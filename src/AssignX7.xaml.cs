using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ObvoTra
{
    public partial class AssignX7 : UserControl
    {
        /// <summary>
        /// Gates tab_changed: while false, a tab change is not sent to the device. It is false while
        /// the page shows the profile the device itself reported.
        /// </summary>
        bool doSwitchTab;

        public AssignX7()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 1;

            // Screen 11 goes without the main tabs (OpenList, and tabchange after an assignment),
            // and not every way back shows them again, so this page does.
            MainWindow._Window1.showBack(false);
            MainWindow._Window1.showTabs();
            // This is the page that shows the macro-keys toggle; the other X7 pages hide it.
            MainWindow._Window1.showToggleButton(true);
            MainWindow._Window1.setToggleOnOff(Native.MacrokeysEnabled);

            freshZeroInit();
            doSwitchTab = true;
            // back_click blocks input while it returns here from screen 11.
            MainWindow._Window1.setBlock(false);
        }

        /// <summary>
        /// Shows the device's current profile and the assignments held in Native.keyaddress again
        /// (the buttons' macros kept from them too), e.g. after the zero-init reset has re-read them.
        /// </summary>
        public void freshZeroInit()
        {
            MainWindow._Window1.KeepButtonMacros();
            setCurrentBar(Native.CurrentProfile);
            listBoxAssign.ItemsSource = profileAssigns(tab_HksMas.SelectedIndex, MainWindow._Window1._Basics);
        }

        /// <summary>
        /// Profile 0-4 selects that tab without sending it back to the device. Profile 9 means
        /// macro keys off and keeps the tab, but the keys can then not be assigned.
        /// </summary>
        public void setCurrentBar(int profile)
        {
            bool send = doSwitchTab;
            doSwitchTab = false;
            if (profile < 5)
                tab_HksMas.SelectedIndex = profile;
            doSwitchTab = send;
            listBoxAssign.IsEnabled = profile != 9;
        }

        /// <summary>
        /// Macro keys came back on from the device: the list follows Native.CurrentProfile, which
        /// MainWindow has just set, and is shown again.
        /// </summary>
        public void ResetProfileStatus()
        {
            listBoxAssign.IsEnabled = Native.CurrentProfile != 9;
            listBoxAssign.ItemsSource = profileAssigns(tab_HksMas.SelectedIndex, MainWindow._Window1._Basics);
        }

        /// <summary>
        /// Mirrors the macro-keys toggle. Turning off has already sent profile 9, so turning on sends
        /// the profile this page shows.
        /// </summary>
        public void switchToggleButton(bool on)
        {
            listBoxAssign.IsEnabled = on;
            if (on)
            {
                MainWindow._Window1.setCurrentProfile(tab_HksMas.SelectedIndex);
                Native.CurrentProfile = tab_HksMas.SelectedIndex;
            }
        }

        private void tab_changed(object sender, SelectionChangedEventArgs e)
        {
            listBoxAssign.ItemsSource = profileAssigns(tab_HksMas.SelectedIndex, MainWindow._Window1._Basics);
            if (doSwitchTab)
            {
                MainWindow._Window1.setCurrentProfile(tab_HksMas.SelectedIndex);
                Native.CurrentProfile = tab_HksMas.SelectedIndex;
            }
        }

        private void OpenList(object sender, RoutedEventArgs e)
        {
            // The list on screen 11 assigns to button now25Index (profile * 5 + key).
            Native.now25Index = Convert.ToInt32(((Button)sender).Tag);
            MainWindow._Window1.hideTabsOnly();
            MainWindow._Window1.showHome(true);
            MainWindow._Window1.showBack(true);
            MainWindow._Window1.setView(11);
        }

        /// <summary>
        /// The five keys of one profile, numbered like Native.now25Index (profile * 5 + key). Key k
        /// has its block in Native.keyaddress[k * 4], as save_X7_hotkey and save_X7_macro address it.
        /// Assign shows K7 keys the same way.
        /// </summary>
        public static ObservableCollection<ProfileAssign> profileAssigns(int profile, ObservableCollection<HotkeyMacro> basics)
        {
            ObservableCollection<ProfileAssign> assigns = new ObservableCollection<ProfileAssign>();
            for (int key = 0; key < 5; key++)
                assigns.Add(new ProfileAssign(profile * 5 + key, (key + 1) + ". " + functionName(key * 4, profile, basics)));
            return assigns;
        }

        /// <summary>
        /// Names what the profile's 8 bytes of a key block hold, by the ismacro value KeepKeyAddress
        /// decoded: 2 a macro, 4 a basic function at 0x00F000 + index * 0x40, 1 a K7 key mapping
        /// (save_K7_keymapping's two forms). Anything else is the key's own function and has no name.
        /// </summary>
        private static string functionName(int key, int profile, ObservableCollection<HotkeyMacro> basics)
        {
            byte[] buf = Native.keyaddress[key].DataBuf;
            int offset = profile * 8;
            switch (Native.keyaddress[key].ismacro[profile])
            {
                case 2:
                    return MainWindow._Window1.parseMacroName(Native.StructMacro[Native.keyaddress[key].Macroindex[profile]].MacroListString);
                case 4:
                    int basic = ((buf[offset + 3] << 8) + buf[offset + 4] - 0xF000) / 0x40;
                    return basic < basics.Count ? basics[basic].Title : "";
                case 1:
                    for (int i = 1; i < 96; i++)
                        if (i < 89 ? buf[offset + 1] == 0x22 && buf[offset + 2] == MainWindow._Window1.iconindex[i] : buf[offset + 1] == MainWindow._Window1.iconindex[i - 89])
                            return Native.keyMapping[i];
                    break;
            }
            return "";
        }
    }
}
