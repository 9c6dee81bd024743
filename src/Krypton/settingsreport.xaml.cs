using System.Windows;
using System.Windows.Controls;

namespace ObvoTra.Krypton
{
	public partial class SettingsReport : UserControl
	{
		public SettingsReport()
		{
			this.InitializeComponent();
		}

		private void OnLoad(object sender, RoutedEventArgs e)
		{
			Native.lastSelectedIndex = Native.nowSelectedIndex;
			Native.nowSelectedIndex = 24;
			// The device holds the value Rate_ValueChanged sends, 8 down to 1, so the slider goes
			// to position 8 - value and the label to 1000 / the value of that position. The
			// handler is off meanwhile, so opening the page writes nothing to the device.
			int pollingTime = MainWindow._Window1.Get_Sensor_Polling_Time(0);
			this.sliderRate.ValueChanged -= this.Rate_ValueChanged;
			this.sliderRate.Value = 8 - pollingTime;
			this.sliderRate.ValueChanged += this.Rate_ValueChanged;
			this.txtRate.Text = (1000 / (8 - (int)this.sliderRate.Value)).ToString() + "Hz";
		}

		private void Rate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Slider slider = sender as Slider;
			double value = slider.Value;
			// Positions 0-7 send 8 down to 1. The label is 1000 divided by the sent value,
			// truncated, e.g. 1000 / 7 = 142 and 1000 / 3 = 333.
			switch ((int)value)
			{
			case 0:
				this.txtRate.Text = "125Hz";
				MainWindow._Window1.set_sensor_polling_time(0, 8);
				return;
			case 1:
				this.txtRate.Text = "142Hz";
				MainWindow._Window1.set_sensor_polling_time(0, 7);
				return;
			case 2:
				this.txtRate.Text = "166Hz";
				MainWindow._Window1.set_sensor_polling_time(0, 6);
				return;
			case 3:
				this.txtRate.Text = "200Hz";
				MainWindow._Window1.set_sensor_polling_time(0, 5);
				return;
			case 4:
				this.txtRate.Text = "250Hz";
				MainWindow._Window1.set_sensor_polling_time(0, 4);
				return;
			case 5:
				this.txtRate.Text = "333Hz";
				MainWindow._Window1.set_sensor_polling_time(0, 3);
				return;
			case 6:
				this.txtRate.Text = "500Hz";
				MainWindow._Window1.set_sensor_polling_time(0, 2);
				return;
			case 7:
				this.txtRate.Text = "1000Hz";
				MainWindow._Window1.set_sensor_polling_time(0, 1);
				return;
			default:
				return;
			}
		}

	}
}
