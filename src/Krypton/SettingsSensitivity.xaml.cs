/*
 * Edits the four DPI stages of a device with paired X and Y sliders, and picks which stage is
 * active. OnLoad reads each stage into Native.StructDPI, which the sliders then keep up to date in
 * units of slider value divided by 200. The device is written only on mouse-up, through
 * slider_MouseUp, for a stage that differs from the last values sent, held in oldX1 to oldY4. A
 * lock on each stage makes Y follow X and disables the Y slider. Clicking a stage title sends the
 * new active index and shows that title at full opacity, dimming the rest to 0.3.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MouseKeyboardActivityMonitor;
using MouseKeyboardActivityMonitor.WinApi;

namespace ObvoTra.Krypton
{
    /// <summary>
    /// Interaction logic for SettingsSensitivity.xaml
    /// </summary>
    public partial class SettingsSensitivity : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Lock state per stage; true means Y follows X. OnLoad clears the flag for any stage whose
        /// X and Y differ.
        /// </summary>
        bool bLock1 = true;
        bool bLock2 = true;
        bool bLock3 = true;
        bool bLock4 = true;
        /// <summary>
        /// Active stage, 0 to 3, as reported by Get_Dpi_Index and changed by the DpiIndex clicks.
        /// </summary>
        int dpi_index;

        BitmapImage imgLock, imgUnlock;
        /// <summary>
        /// Last values sent for each stage, in StructDPI units; slider_MouseUp compares against
        /// them to decide what to send.
        /// </summary>
        int oldX1, oldY1;
        int oldX2, oldY2;
        int oldX3, oldY3;
        int oldX4, oldY4;

        public SettingsSensitivity()
        {
            InitializeComponent();

            imgLock = new BitmapImage(new Uri(@"..\pics\Krypton\lock.bmp", UriKind.Relative));
            imgUnlock = new BitmapImage(new Uri(@"..\pics\Krypton\unlock.bmp", UriKind.Relative));
            // Preview mouse-up on the whole control, so releasing the mouse anywhere inside it
            // runs the send check; a release that changed nothing sends nothing.
            this.PreviewMouseUp += slider_MouseUp;
        }

        /// <summary>
        /// The device values are read into Native.StructDPI before the sliders are set, because
        /// each slider's ValueChanged writes back into StructDPI. The lock flags are set from those
        /// values first, so only a locked stage (X equal to Y) copies X into Y.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 22;
            MainWindow._Window1.Get_All_Available_Dpi(0, 0);
            dpi_index = MainWindow._Window1.Get_Dpi_Index(0);
            // The title of the active stage is shown at full opacity and the rest at 0.3; an index
            // outside 0 to 3 leaves every title as it is.
            if (dpi_index == 0)
            {
                title1.Opacity = 1;
                title2.Opacity = 0.3;
                title3.Opacity = 0.3;
                title4.Opacity = 0.3;
            }
            if (dpi_index == 1)
            {
                title1.Opacity = 0.3;
                title2.Opacity = 1;
                title3.Opacity = 0.3;
                title4.Opacity = 0.3;
            }
            if (dpi_index == 2)
            {
                title1.Opacity = 0.3;
                title2.Opacity = 0.3;
                title3.Opacity = 1;
                title4.Opacity = 0.3;
            }
            if (dpi_index == 3)
            {
                title1.Opacity = 0.3;
                title2.Opacity = 0.3;
                title3.Opacity = 0.3;
                title4.Opacity = 1;
            }

            // Each stage comes back through the ref parameters, which start at 0.
            for (int i = 0; i < 4; i++)
            {
                byte x = 0, y = 0, step = 0;
                MainWindow._Window1.Get_Dpi(0, (byte)i, ref x, ref y, ref step);
                Native.StructDPI[i].step = step;
                Native.StructDPI[i].x = x;
                Native.StructDPI[i].y = y;
            }

            if (Native.StructDPI[0].x != Native.StructDPI[0].y)
            {
                lock1.Source = imgUnlock;
                bLock1 = false;
            }
            if (Native.StructDPI[1].x != Native.StructDPI[1].y)
            {
                lock2.Source = imgUnlock;
                bLock2 = false;
            }
            if (Native.StructDPI[2].x != Native.StructDPI[2].y)
            {
                lock3.Source = imgUnlock;
                bLock3 = false;
            }
            if (Native.StructDPI[3].x != Native.StructDPI[3].y)
            {
                lock4.Source = imgUnlock;
                bLock4 = false;
            }

            // Slider values are stage units times 200, so a stored 4 shows as 800. X is set first
            // so that a locked stage copies X into Y; Y is then set to the same value.
            Slider1X.Value = Native.StructDPI[0].x * 200;
            Slider1Y.Value = Native.StructDPI[0].y * 200;
            Slider2X.Value = Native.StructDPI[1].x * 200;
            Slider2Y.Value = Native.StructDPI[1].y * 200;
            Slider3X.Value = Native.StructDPI[2].x * 200;
            Slider3Y.Value = Native.StructDPI[2].y * 200;
            Slider4X.Value = Native.StructDPI[3].x * 200;
            Slider4Y.Value = Native.StructDPI[3].y * 200;

            // A locked Y slider is disabled, as it only mirrors X.
            if (bLock1) Slider1Y.IsEnabled = false;
            if (bLock2) Slider2Y.IsEnabled = false;
            if (bLock3) Slider3Y.IsEnabled = false;
            if (bLock4) Slider4Y.IsEnabled = false;

            // Snapshot of what the device holds now, taken after the slider writes, so
            // slider_MouseUp has nothing to send until a value changes.
            oldX1 = Native.StructDPI[0].x;
            oldY1 = Native.StructDPI[0].y;
            oldX2 = Native.StructDPI[1].x;
            oldY2 = Native.StructDPI[1].y;
            oldX3 = Native.StructDPI[2].x;
            oldY3 = Native.StructDPI[2].y;
            oldX4 = Native.StructDPI[3].x;
            oldY4 = Native.StructDPI[3].y;
        }

        private void Brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        /// <summary>
        /// Sends at most one stage per mouse-up: the first, in order 0 to 3, whose X or Y differs
        /// from its snapshot, and then updates that snapshot. Any other changed stage waits for the
        /// next mouse-up.
        /// </summary>
        private void slider_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((Native.StructDPI[0].x != oldX1) || (Native.StructDPI[0].y != oldY1))
            {
                MainWindow._Window1.Set_Dpi(0, 0, (byte)Native.StructDPI[0].x, (byte)Native.StructDPI[0].y);
                oldX1 = Native.StructDPI[0].x;
                oldY1 = Native.StructDPI[0].y;
                return;
            }
            if ((Native.StructDPI[1].x != oldX2) || (Native.StructDPI[1].y != oldY2))
            {
                MainWindow._Window1.Set_Dpi(0, 1, (byte)Native.StructDPI[1].x, (byte)Native.StructDPI[1].y);
                oldX2 = Native.StructDPI[1].x;
                oldY2 = Native.StructDPI[1].y;
                return;
            }
            if ((Native.StructDPI[2].x != oldX3) || (Native.StructDPI[2].y != oldY3))
            {
                MainWindow._Window1.Set_Dpi(0, 2, (byte)Native.StructDPI[2].x, (byte)Native.StructDPI[2].y);
                oldX3 = Native.StructDPI[2].x;
                oldY3 = Native.StructDPI[2].y;
                return;
            }
            if ((Native.StructDPI[3].x != oldX4) || (Native.StructDPI[3].y != oldY4))
            {
                MainWindow._Window1.Set_Dpi(0, 3, (byte)Native.StructDPI[3].x, (byte)Native.StructDPI[3].y);
                oldX4 = Native.StructDPI[3].x;
                oldY4 = Native.StructDPI[3].y;
                return;
            }
        }

        /// <summary>
        /// Runs on every value change, drags included. The label shows the raw slider value, while
        /// StructDPI gets it truncated to an int and divided by 200: 1650 shows "1650" and stores
        /// 8. With the lock on, setting Slider1Y raises S12_ValueChanged, so Y's label and
        /// StructDPI[0].y follow too.
        /// </summary>
        private void S1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            double x = slider.Value;

            // An exception while updating the label, the Y slider or StructDPI is swallowed, and
            // the rest of that change is not stored.
            try
            {
                if (bLock1)
                {
                    Slider1Y.Value = x;
                }
                txtS1.Text = ((int)x).ToString();
                Native.StructDPI[0].x = (int)x / 200;
            }
            catch { }
        }
        /// <summary>
        /// Only stores stage 0's Y; nothing is sent until slider_MouseUp.
        /// </summary>
        private void S12_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            double y = slider.Value;

            try
            {
                txtS12.Text = ((int)y).ToString();
                Native.StructDPI[0].y = (int)y / 200;
            }
            catch { }
        }

        /// <summary>
        /// Sends stage 0 as it stands without updating oldX1 and oldY1, so slider_MouseUp still
        /// compares against the earlier snapshot and may send the same values again.
        /// </summary>
        private void X1UP(object sender, MouseEventArgs e)
        {

            MainWindow._Window1.Set_Dpi(0, 0, (byte)Native.StructDPI[0].x, (byte)Native.StructDPI[0].y);
        }

        /// <summary>
        /// Same as S1_ValueChanged for stage 1, with Slider2Y, txtS2 and StructDPI[1].
        /// </summary>
        private void S2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            double x = slider.Value;

            try
            {
                if (bLock2)
                {
                    Slider2Y.Value = x;
                }
                txtS2.Text = ((int)x).ToString();
                Native.StructDPI[1].x = (int)x / 200;
            }
            catch { }
        }
        /// <summary>
        /// Stores stage 1's Y only; the send waits for mouse-up.
        /// </summary>
        private void S22_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            double y = slider.Value;

            try
            {
                txtS22.Text = ((int)y).ToString();
                Native.StructDPI[1].y = (int)y / 200;
            }
            catch { }
        }

        /// <summary>
        /// Same as S1_ValueChanged for stage 2, with Slider3Y, txtS3 and StructDPI[2].
        /// </summary>
        private void S3_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            double x = slider.Value;

            try
            {
                if (bLock3)
                {
                    Slider3Y.Value = x;
                }
                txtS3.Text = ((int)x).ToString();
                Native.StructDPI[2].x = (int)x / 200;
            }
            catch { }
        }
        /// <summary>
        /// Stores stage 2's Y only; the send waits for mouse-up.
        /// </summary>
        private void S32_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            double y = slider.Value;

            try
            {
                txtS32.Text = ((int)y).ToString();
                Native.StructDPI[2].y = (int)y / 200;
            }
            catch { }
        }
        /// <summary>
        /// Same as S1_ValueChanged for stage 3, with Slider4Y, txtS4 and StructDPI[3].
        /// </summary>
        private void S4_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            double x = slider.Value;

            try
            {
                if (bLock4)
                {
                    Slider4Y.Value = x;
                }
                txtS4.Text = ((int)x).ToString();
                Native.StructDPI[3].x = (int)x / 200;
            }
            catch { }
        }
        /// <summary>
        /// Stores stage 3's Y only; the send waits for mouse-up.
        /// </summary>
        private void S42_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            double y = slider.Value;

            try
            {
                txtS42.Text = ((int)y).ToString();
                Native.StructDPI[3].y = (int)y / 200;
            }
            catch { }
        }

        /// <summary>
        /// Toggles stage 0's lock and enables Y only while it is unlocked. Locking again does not
        /// copy X into Y: Y keeps its value until X next moves, and nothing is sent.
        /// </summary>
        private void lock_click1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            bLock1 = !bLock1;
            Slider1Y.IsEnabled = !bLock1;
            if (bLock1)
            {
                lock1.Source = imgLock;
            }
            else
            {
                lock1.Source = imgUnlock;
            }
        }
        /// <summary>
        /// Same toggle as lock_click1, for stage 1.
        /// </summary>
        private void lock_click2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            bLock2 = !bLock2;
            Slider2Y.IsEnabled = !bLock2;
            if (bLock2)
            {
                lock2.Source = imgLock;
            }
            else
            {
                lock2.Source = imgUnlock;
            }
        }
        /// <summary>
        /// Same toggle as lock_click1, for stage 2.
        /// </summary>
        private void lock_click3(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            bLock3 = !bLock3;
            Slider3Y.IsEnabled = !bLock3;
            if (bLock3)
            {
                lock3.Source = imgLock;
            }
            else
            {
                lock3.Source = imgUnlock;
            }
        }
        /// <summary>
        /// Same toggle as lock_click1, for stage 3.
        /// </summary>
        private void lock_click4(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            bLock4 = !bLock4;
            Slider4Y.IsEnabled = !bLock4;
            if (bLock4)
            {
                lock4.Source = imgLock;
            }
            else
            {
                lock4.Source = imgUnlock;
            }
        }

        /// <summary>
        /// Returns early when stage 0 is already active, so the index isn't sent again; otherwise
        /// it sends the index at once, without waiting for a mouse-up, and then moves the
        /// highlight.
        /// </summary>
        private void DpiIndex1_click(object sender, EventArgs e)
        {
            if (dpi_index == 0) 
                return;
            MainWindow._Window1.Set_Dpi_Index(0, 0);
            dpi_index = 0;
            title1.Opacity = 1;
            title2.Opacity = 0.3;
            title3.Opacity = 0.3;
            title4.Opacity = 0.3;
        }
        /// <summary>
        /// Same as DpiIndex1_click, making stage 1 active.
        /// </summary>
        private void DpiIndex2_click(object sender, EventArgs e)
        {
            if (dpi_index == 1) 
                return;
            MainWindow._Window1.Set_Dpi_Index(0, 1);
            dpi_index = 1;
            title1.Opacity = 0.3;
            title2.Opacity = 1;
            title3.Opacity = 0.3;
            title4.Opacity = 0.3;
        }
        /// <summary>
        /// Same as DpiIndex1_click, making stage 2 active.
        /// </summary>
        private void DpiIndex3_click(object sender, EventArgs e)
        {
            if (dpi_index == 2)
                return;
            MainWindow._Window1.Set_Dpi_Index(0, 2);
            dpi_index = 2; 
            title1.Opacity = 0.3;
            title2.Opacity = 0.3;
            title3.Opacity = 1;
            title4.Opacity = 0.3;
        }
        /// <summary>
        /// Same as DpiIndex1_click, making stage 3 active.
        /// </summary>
        private void DpiIndex4_click(object sender, EventArgs e)
        {
            if (dpi_index == 3) 
                return;
            MainWindow._Window1.Set_Dpi_Index(0, 3);
            dpi_index = 3;
            title1.Opacity = 0.3;
            title2.Opacity = 0.3;
            title3.Opacity = 0.3;
            title4.Opacity = 1;
        }
    }
}
