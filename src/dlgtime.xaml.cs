/*
 * Dialog that, depending on Native.dropOption, asks for a time interval, shows a mouse or keyboard
 * input prompt, or shows an x/y position. One instance is reused: closing only hides it, and
 * changePos moves it relative to Native.XPos/YPos and picks which controls are visible. ok_click
 * passes an accepted interval on through Native.newTimeInterval.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ObvoTra
{
	public partial class DlgTime : Window
	{
		public DlgTime()
		{
			this.InitializeComponent();
			this.label1.Content = Native.TimeEdit;
			double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
			double primaryScreenHeight = SystemParameters.PrimaryScreenHeight;
			// Centers the window on the primary screen using its Width and Height.
			this.Left = (primaryScreenWidth - this.Width) / 2.0;
			this.Top = (primaryScreenHeight - this.Height) / 2.0;
			// When the OS language string contains "TW", label1 switches to a Traditional Chinese
			// font and a larger size.
			if (Native.osLanguage.Contains("TW"))
			{
				this.label1.FontFamily = new FontFamily("新細明體");
				this.label1.FontSize = 16.0;
			}
		}

		public void changePos()
		{
			// Offsets from Native.XPos/YPos depend on isP64: 100 and 270 when it is set, otherwise
			// 155 and 350.
			if (MainWindow._Window1.isP64)
			{
				base.Top = Native.YPos + 270.0;
				base.Left = Native.XPos + 100.0;
			}
			else
			{
				base.Top = Native.YPos + 350.0;
				base.Left = Native.XPos + 155.0;
			}
			// Options 1 to 6 each set which controls show, with 2 and 3, and 4 and 5, sharing a
			// layout. Any other value only moves the window and leaves visibility as it was.
			if (Native.dropOption == 1)
			{
				this.label1.Visibility = Visibility.Visible;
				this.label1.Content = Native.TimeEdit;
				this.txtTimeInterval.Visibility = Visibility.Visible;
				this.btnOk.Visibility = Visibility.Visible;
				this.xypoint.Visibility = Visibility.Hidden;
				return;
			}
			if (Native.dropOption == 2)
			{
				this.label1.Visibility = Visibility.Visible;
				this.label1.Content = Native.MouseInputStr;
				this.txtTimeInterval.Visibility = Visibility.Hidden;
				this.btnOk.Visibility = Visibility.Hidden;
				this.xypoint.Visibility = Visibility.Hidden;
				return;
			}
			if (Native.dropOption == 3)
			{
				this.label1.Visibility = Visibility.Visible;
				this.label1.Content = Native.MouseInputStr;
				this.txtTimeInterval.Visibility = Visibility.Hidden;
				this.btnOk.Visibility = Visibility.Hidden;
				this.xypoint.Visibility = Visibility.Hidden;
				return;
			}
			if (Native.dropOption == 4)
			{
				this.label1.Visibility = Visibility.Visible;
				this.label1.Content = Native.KeyboardInputStr;
				this.txtTimeInterval.Visibility = Visibility.Hidden;
				this.btnOk.Visibility = Visibility.Hidden;
				this.xypoint.Visibility = Visibility.Hidden;
				return;
			}
			if (Native.dropOption == 5)
			{
				this.label1.Visibility = Visibility.Visible;
				this.label1.Content = Native.KeyboardInputStr;
				this.txtTimeInterval.Visibility = Visibility.Hidden;
				this.btnOk.Visibility = Visibility.Hidden;
				this.xypoint.Visibility = Visibility.Hidden;
				return;
			}
			if (Native.dropOption == 6)
			{
				this.label1.Visibility = Visibility.Hidden;
				this.txtTimeInterval.Visibility = Visibility.Hidden;
				this.btnOk.Visibility = Visibility.Hidden;
				// Option 6 shows only the coordinates that SetXY fills in.
				this.xypoint.Visibility = Visibility.Visible;
			}
		}

		public void SetXY(int x0, int y0)
		{
			this.px.Content = x0.ToString();
			this.py.Content = y0.ToString();
		}

		private void ok_click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Accepts 1 to 65534, and zero, negatives or larger values clear the box. Text
				// that Convert.ToInt32 cannot parse, or that overflows Int32, throws and is
				// cleared in the catch. The dialog hides only on success, so the user can try
				// again.
				int interval = Convert.ToInt32(this.txtTimeInterval.Text);
				if (interval > 0 && interval < 65535)
				{
					Native.newTimeInterval = interval;
					base.Hide();
				}
				else
				{
					this.txtTimeInterval.Text = "";
				}
			}
			catch
			{
				this.txtTimeInterval.Text = "";
			}
		}

		// The close box hides the dialog too, since its instance is shown again.
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			base.Hide();
		}
	}
}
