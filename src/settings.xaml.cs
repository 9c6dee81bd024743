/*
 * Shows Native's update and clear-memory texts, records page 4 as current when loaded, and offers
 * home, profile and memory-erase actions through MainWindow._Window1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObvoTra
{
    public partial class Settings : UserControl
    {
        public Settings()
        {
            InitializeComponent();
            this.txtUpdate.Text = Native.update;
            this.txtClearMemory.Text = Native.CleanA;
        }

        private void Home_click(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.viewList.SelectedIndex = 0;
        }
        
        public void fortest()
        {
  }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Saves the previous page index before marking this page as 4, so lastSelectedIndex
            // holds the page shown before.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 4;
            MainWindow._Window1.showToggleButton(false);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        public void setWord(string word)
        {

        }
        
        private void ClearMemory_click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(MainWindow._Window1.clearMemoryString, "Macro Engine", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The button stops taking clicks once an erase is confirmed; no shown code turns
                // it back on.
                btnZeroMemory.IsHitTestVisible = false;
                MainWindow._Window1.Erase_Memory();
            }
            // Focus moves to btnNull whether or not the erase was confirmed.
            System.Windows.Input.Keyboard.Focus(btnNull);
        }
        private void Profile_click(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.showBack(true);
            MainWindow._Window1.viewList.SelectedIndex = 14;
        }
    }
}
