/*
 * Shows the mouse wheel's scroll-lines and brightness settings, registers this page as view 23 on
 * load, and writes changes to the device through MainWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObvoTra.Krypton
{
	public partial class SettingsScrolling : UserControl
	{
		private int scrollLines;

		public SettingsScrolling()
		{
			this.InitializeComponent();
			this.txtBrightness.Text = Native.kryptonbrightness;
			this.txtRoll.Text = Native.kryptonroll;
			this.txtRollss.Text = Native.line;
			// Hooked on the whole control, so Set_Wheel_Lines runs on any mouse release over the
			// page. Dragging only updates scrollLines, and the device is written once the button
			// comes up.
			this.PreviewMouseUp += this.slider_MouseUp;
		}

		private void OnLoad(object sender, RoutedEventArgs e)
		{
			Native.lastSelectedIndex = Native.nowSelectedIndex;
			Native.nowSelectedIndex = 23;
			this.scrollLines = MainWindow._Window1.Get_Wheel_Lines();
			this.txtRolls.Text = this.scrollLines.ToString();
			this.sliderScrollLines.Value = this.scrollLines;
		}

		private void slider_MouseUp(object sender, MouseButtonEventArgs e)
		{
			MainWindow._Window1.Set_Wheel_Lines(this.scrollLines);
		}

		private void Roll_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Slider slider = sender as Slider;
			double value = slider.Value;
			this.txtRolls.Text = ((int)value).ToString();
			this.scrollLines = (int)value;
		}

		private void Brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Slider slider = sender as Slider;
			double value = slider.Value;
			// Unlike scroll lines, brightness is sent on every value change.
			MainWindow._Window1.set_wheel_led(0, (int)value);
		}
	}
}
