/*
 * Lets the user pick a basic action or a macro from two tabbed lists and bind it to the key chosen
 * earlier. On load it marks view 29 as current, fills the basics collection if it is empty, and
 * binds both lists to collections held by the main window. When a pending flag is set, it runs a
 * flash-format check once. A double-click on a list item assigns that entry to the key at
 * Native.selectby, then returns to the tabs and view 26. Changing the selection on mainTab moves
 * tab_HksMas to the same index.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Runtime;

namespace ObvoTra.Osmium
{
    /// <summary>
    /// Interaction logic for HotkeyMacroOsmium.xaml
    /// </summary>
    public partial class HotkeyMacroOsmium : UserControl
    {
        public HotkeyMacroOsmium()
        {
            InitializeComponent();

            // Tab headers come from Native.ModeStr, with index 0 for basics and index 1 for
            // macros.
            this.tabBasics.Header = Native.ModeStr[0];
            this.tabMacros.Header = Native.ModeStr[1];
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 29;

            // Basics are built only when the collection is empty, so later loads reuse the same
            // items.
            if (MainWindow._Window1._BasicsOsmium.Count() < 1) { MainWindow._Window1.PopulateBasics_Osmium(); }

            listBoxBasics.ItemsSource = MainWindow._Window1._BasicsOsmium;
            listBoxMacros.ItemsSource = MainWindow._Window1._MacrosOsmium;


            // The flag is cleared after the check, so the check runs once per setting of the flag.
            if (Native.CheckIsRawFlashCypress)
            {
                MainWindow._Window1.CheckIsBasicMemFormated_Cypress();

                Native.CheckIsRawFlashCypress = false;
            }

        }

        private void listBoxBasics_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            if (e.ClickCount != 2) return;
            // A double-click on empty space with nothing selected leaves SelectedIndex at -1.
            if (listBoxBasics.SelectedIndex < 0) return;

            int keyIndex = Native.selectby;
            // The final true marks the index as a basic entry; the macro handler passes false.
            MainWindow._Window1.SetHotkeyMacro2Button_Cypress(listBoxBasics.SelectedIndex, keyIndex, true);
            MainWindow._Window1.showBack(false);
            MainWindow._Window1.showTabs();
            MainWindow._Window1.setView(26);
        }

        private void listBoxMacros_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            if (e.ClickCount != 2) return;
            if (listBoxMacros.SelectedIndex < 0) return;

            // Native.StructMacro is indexed by list position. A macro is assigned only when its
            // parsed name is non-empty, otherwise the double-click just navigates back.
            if (MainWindow._Window1.parseMacroName(Native.StructMacro[listBoxMacros.SelectedIndex].MacroListString) != "")
            {
                int keyIndex = Native.selectby;
                MainWindow._Window1.SetHotkeyMacro2Button_Cypress(listBoxMacros.SelectedIndex, keyIndex, false);
            }

            MainWindow._Window1.showBack(false);
            MainWindow._Window1.showTabs();
            MainWindow._Window1.setView(26);
        }

        private void Basic_change_focus(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void Macro_change_focus(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Lets callers choose which tab page shows before or after the control is loaded.
        /// </summary>
        public void setPageIndex(int index)
        {
            this.tab_HksMas.SelectedIndex = index;
        }

        private void tab_changed(object sender, SelectionChangedEventArgs e)
        {
            this.tab_HksMas.SelectedIndex = this.mainTab.SelectedIndex;
        }

        private void listBoxMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
