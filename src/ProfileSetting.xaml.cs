/*
 * Settings view whose only code, on load, records the previous view number and marks 14 as the
 * current one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ObvoTra
{
    public partial class ProfileSetting : UserControl
    {
        public ProfileSetting()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 14;
        }
    }
}
