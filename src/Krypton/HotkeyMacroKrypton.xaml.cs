using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObvoTra.Krypton
{
    /// <summary>
    /// Interaction logic for HotkeyMacroKrypton.xaml
    /// </summary>
    public partial class HotkeyMacroKrypton : UserControl
    {
        public HotkeyMacroKrypton()
        {
            InitializeComponent();

            this.tabBasics.Header = Native.ModeStr[0];
            this.tabMacros.Header = Native.ModeStr[1];
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 19;

            if (MainWindow._Window1._BasicsKrypton.Count() < 1) { MainWindow._Window1.PopulateBasics_Krypton(); }

            listBoxBasics.ItemsSource = MainWindow._Window1._BasicsKrypton;
            listBoxMacros.ItemsSource = MainWindow._Window1._MacrosKrypton;
        }

        private void listBoxBasics_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click assigns. The first click of the pair has already selected
            // the item, so SelectedIndex points at it.
            if (e.ChangedButton != MouseButton.Left) return;
            if (e.ClickCount != 2) return;

            // With nothing selected the index is -1; the throw is caught and the page stays open.
            try
            {
                assign(false, listBoxBasics.SelectedIndex);
                MainWindow._Window1.showBack(false);
                MainWindow._Window1.showTabs();
                MainWindow._Window1.setView(16);
            }
            catch
            {
            }
        }

        private void listBoxMacros_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            if (e.ClickCount != 2) return;

            try
            {
                // An empty macro slot is not assigned, but the view switches either way.
                if (MainWindow._Window1.parseMacroName(Native.StructMacro[listBoxMacros.SelectedIndex].MacroListString) != "")
                    assign(true, listBoxMacros.SelectedIndex);

                MainWindow._Window1.showBack(false);
                MainWindow._Window1.showTabs();
                MainWindow._Window1.setView(16);
            }
            catch
            {
            }
        }

        /// <summary>
        /// AssignKrypton.OpenList set the profile (groupid) and the key (selectby). That profile's
        /// assignments are read back so that AssignKrypton's list shows the new one.
        /// </summary>
        private void assign(bool isMacro, int index)
        {
            MainWindow._Window1.Set_Button_Function_Krypton(Native.currentId, Native.groupid, Native.selectby, isMacro, index);
            MainWindow._Window1.LoadMouseButtonFunctionAll(Native.groupid);
        }

        public void setPageIndex(int index)
        {
            this.tab_HksMas.SelectedIndex = index;
        }

        private void tab_changed(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the content tabs in step with the header tabs by index.
            this.tab_HksMas.SelectedIndex = this.mainTab.SelectedIndex;
        }
    }
}
