/*
 * A picker window that lists 41 icon images and reports which one the user chose. The constructor
 * fills an observable collection of HotkeyMacro items once and binds it as the list box's source.
 * OK writes the selected list index to Native.newIconIndex before raising IconSelected, so
 * handlers read the choice from that static field rather than from the event arguments. The
 * buttons and the close box only hide the window, so one instance can be moved with changePos and
 * shown again.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace ObvoTra
{
    /// <summary>
    /// Interaction logic for CustomIcons.xaml
    /// </summary>
    public partial class CustomIcons : System.Windows.Window
    {
        /// <summary>
        /// Raised only from ok_click, and only when a row is selected.
        /// </summary>
        public event EventHandler IconSelected;
        protected ObservableCollection<HotkeyMacro> _Icons = new ObservableCollection<HotkeyMacro>();

        public CustomIcons()
        {
            InitializeComponent();
            PopulateIcons();
        }
        /// <summary>
        /// Places the window at an offset from Native.XPos and Native.YPos; the offsets depend on
        /// MainWindow._Window1.isP64.
        /// </summary>
        public void changePos()
        {
            if (MainWindow._Window1.isP64)
            {
                this.Top = Native.YPos + 100;
                this.Left = Native.XPos - 30;
            }
            else
            {
                this.Top = Native.YPos + 150;
                this.Left = Native.XPos + 45;
            }
        }
        private void PopulateIcons()
        {
            System.Windows.Media.Imaging.BitmapImage icon = null;
            int row = 0;
            int col = 0;
            string temp = "";
            for (int x = 1; x < 41; x++)
            {
                // col counts up from 0 with x, so col is x minus 1 and row is col divided by 3;
                // for x equal to 5, col is 4 and row is 1.
                row = col / 3;
                if (x < 10)
                    temp = "0" + x.ToString();
                else
                    temp = x.ToString();
                // Single-digit numbers get a leading zero, so x equal to 7 loads 07.png.
                icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Pics\Others\" + temp + ".png", UriKind.Relative));
                // The text values are offset by one from the file number: x equal to 1 gives "2"
                // and "200", and x equal to 40 gives "41" and "4100".
                _Icons.Add(new HotkeyMacro((x + 1).ToString(), (x + 1).ToString() + "00", icon, row.ToString(), col.ToString()));
                col++;
            }
            icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Pics\Hotkey\Empty.png", UriKind.Relative));
            _Icons.Add(new HotkeyMacro("41", "4100", icon, "41", "41"));
            listBoxIcons.ItemsSource = _Icons;
        }

        private void close_click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
        private void ok_click(object sender, RoutedEventArgs e)
        {
            if (listBoxIcons.SelectedIndex > -1)
            {
                // The stored value is the position in _Icons, from 0 to 40, where 40 is the
                // Empty.png entry added last.
                Native.newIconIndex = listBoxIcons.SelectedIndex;
                OnIconSelected();
            }
            Hide();
        }
        // The close box hides the window too, since its instance is shown again.
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
        private void OnIconSelected()
        {
            if (IconSelected != null)
            {
                IconSelected(this, EventArgs.Empty);
            }
        }
    }
}
