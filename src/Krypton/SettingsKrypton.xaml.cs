/*
 * Settings screen for the Krypton device: it fills six text boxes from Native.kryptonset, and on
 * load it records the view change and shows the hand image stored for Native.currentId. Five
 * buttons open the detail views 21 to 25 in MainWindow. Clicking the hand picture toggles the
 * stored hand. It also blocks MainWindow until the one-second BlockTimer fires and releases it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Resources;
using System.Threading;

namespace ObvoTra.Krypton
{
	/// <summary>
	/// Interaction logic for SettingsKrypton.xaml
	/// </summary>
	public partial class SettingsKrypton : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// One-shot release timer: switch_hand enables it, and its first Tick disables it again and
		/// clears the block.
		/// </summary>
		System.Windows.Forms.Timer BlockTimer;
		public SettingsKrypton()
		{
			this.InitializeComponent();
			BlockTimer = new System.Windows.Forms.Timer();
			BlockTimer.Interval = 1000;
			BlockTimer.Tick += new EventHandler(BlockTimer_Tick);
			// Requires Native.kryptonset to hold at least six entries, or the constructor throws
			// IndexOutOfRangeException.
			Txtset0.Text = Native.kryptonset[0];
			Txtset1.Text = Native.kryptonset[1];
			Txtset2.Text = Native.kryptonset[2];
			Txtset3.Text = Native.kryptonset[3];
			Txtset4.Text = Native.kryptonset[4];
			Txtset5.Text = Native.kryptonset[5];
		}

        private void OnLoad(object sender, RoutedEventArgs e)
        {
			// The previous index must be saved before it is overwritten with 17, or the view shown
			// before this one is lost.
			Native.lastSelectedIndex = Native.nowSelectedIndex;
			Native.nowSelectedIndex = 17;
            handset(MainWindow._Window1.get_hand(Native.currentId));

            // Every branch sets Width to 12. Only TW and the fallback switch to Segoe UI, while CN
            // and RU keep the font set in XAML.
            if (Native.osLanguage.Contains("TW"))
            {
               newFontWidth.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
               newFontWidth.Width = 12;
            } 
            else if (Native.osLanguage.Contains("CN"))
            {
               newFontWidth.Width = 12;
            }
            else if (Native.osLanguage.Contains("RU"))
            {
               newFontWidth.Width = 12;
            }
            else
            {
               newFontWidth.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
               newFontWidth.Width = 12;
            }
        }

		private void BlockTimer_Tick(object sender, System.EventArgs e)
		{
			BlockTimer.Enabled = false;
			MainWindow._Window1.setBlock(false);
		}

		/// <summary>
		/// Each change_ handler follows the same steps: hide tabs, show the back button, then
		/// select a view by index (21 to 25).
		/// </summary>
		private void change_mode(object sender, RoutedEventArgs e)
		{
			MainWindow._Window1.hideTabs();
			MainWindow._Window1.showGoBackButton();
			MainWindow._Window1.viewList.SelectedIndex = 21;
		}
		private void change_sensitivity(object sender, RoutedEventArgs e)
		{
			MainWindow._Window1.hideTabs();
			MainWindow._Window1.showGoBackButton();
			MainWindow._Window1.viewList.SelectedIndex = 22;
		}
		private void change_scrolling(object sender, RoutedEventArgs e)
		{
			MainWindow._Window1.hideTabs();
			MainWindow._Window1.showGoBackButton();
			MainWindow._Window1.viewList.SelectedIndex = 23;
		}
		private void change_report(object sender, RoutedEventArgs e)
		{
			MainWindow._Window1.hideTabs();
			MainWindow._Window1.showGoBackButton();
			MainWindow._Window1.viewList.SelectedIndex = 24;
		}

		private void change_memory(object sender, RoutedEventArgs e)
		{
			MainWindow._Window1.hideTabs();
			MainWindow._Window1.showGoBackButton();
			MainWindow._Window1.viewList.SelectedIndex = 25;
		}

		private void select_click1(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{

		}

		private void select_click2(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{

		}

		private void select_click3(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{

		}

		/// <summary>
		/// A hand value of 0 shows the right-hand image, and any other value shows the left-hand
		/// image.
		/// </summary>
		private void handset(int hand)
		{
			if (hand == 0)
				front4.Source = new BitmapImage(new Uri("../pics/Krypton/rhand.PNG", UriKind.Relative));
			else front4.Source = new BitmapImage(new Uri("../pics/Krypton/lhand.PNG", UriKind.Relative));
		}
		private void switch_hand(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// The block is raised before the hand is changed. It is lifted about 1000 ms later
			// when BlockTimer ticks.
			MainWindow._Window1.setBlock(true);
			BlockTimer.Enabled = true;
			int hand = MainWindow._Window1.get_hand(Native.currentId);
			// A stored 0 becomes 1, and any other value becomes 0. The image is updated before the
			// new value is written back.
			if (hand == 0)
			{
				handset(1);
				MainWindow._Window1.set_hand(Native.currentId, 1);
			}
			else
			{
				handset(0);
				MainWindow._Window1.set_hand(Native.currentId, 0);
			}
		}
	}
}
