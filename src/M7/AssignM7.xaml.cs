/*
 * User control whose load handler saves the current view index as the last one and then marks
 * index 15 as the current view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace ObvoTra.M7
{
    /// <summary>
    /// Interaction logic for AssignM7.xaml
    /// </summary>
    public partial class AssignM7 : UserControl
    {
        bool doSwitchTab = true;
        public AssignM7()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            doSwitchTab = false;
            // Copying the old value before overwriting it keeps the previous view index available.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 15;
        }
    }
}
