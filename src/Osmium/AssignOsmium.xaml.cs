using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ObvoTra.Osmium
{
    public partial class AssignOsmium : UserControl
    {
        public AssignOsmium()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 26;
            SetCurrentTab(Native.CurrentProfile);
            showAssigns();
        }

        /// <summary>
        /// Shows the profile the device reported. The device switches profiles itself, so a tab
        /// change only chooses which profile's keys are listed.
        /// </summary>
        public void SetCurrentTab(int profile)
        {
            if (profile < 5)
                tab_HksMas.SelectedIndex = profile;
        }

        private void tab_changed(object sender, SelectionChangedEventArgs e)
        {
            showAssigns();
        }

        /// <summary>
        /// Buttons are numbered profile * 5 + key, the index of Native.btnMacroIndex, which holds
        /// the 1-based macro of a button with a macro and -1 otherwise.
        /// </summary>
        private void showAssigns()
        {
            ObservableCollection<ProfileAssign> assigns = new ObservableCollection<ProfileAssign>();
            for (int key = 0; key < 5; key++)
            {
                int button = tab_HksMas.SelectedIndex * 5 + key;
                string name = "";
                if (Native.btnMacroIndex[button] > 0)
                    name = MainWindow._Window1.parseMacroName(Native.StructMacro[Native.btnMacroIndex[button] - 1].MacroListString);
                assigns.Add(new ProfileAssign(button, (key + 1) + ". " + name));
            }
            listBoxAssign.ItemsSource = assigns;
        }

        private void OpenList(object sender, RoutedEventArgs e)
        {
            // HotkeyMacroOsmium on screen 29 writes to button selectby.
            Native.selectby = Convert.ToInt32(((Button)sender).Tag);
            MainWindow._Window1.showButtons();
            MainWindow._Window1.showHome(true);
            MainWindow._Window1.showBack(true);
            MainWindow._Window1.setView(29);
        }
    }
}
