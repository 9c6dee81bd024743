using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ObvoTra
{
    /// <summary>
    /// SettingsX7.xaml 的互動邏輯
    /// </summary>
    public partial class SettingsX7 : UserControl
    {
        private bool isUpdating;
        private WebClient myWebClient;

        public SettingsX7()
        {
            InitializeComponent();
            this.txtUpdate.Text = Native.update;
            this.txtClearMemory.Text = Native.CleanA;
            this.txtUpdateFW.Text = Native.txtFirmwareUpdate;
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 10;
            if (Native.osLanguage.Contains("TW"))
            {
                this.btnSetting.FontFamily = new FontFamily("新細明體");
                this.btnSetting.FontSize = 12.0;
            }
            else
            {
                this.btnSetting.FontFamily = new FontFamily("Verdana");
                this.btnSetting.FontSize = 12.0;
            }
            MainWindow._Window1.showToggleButton(false);
            if (MainWindow._Window1.isP64)
            {
                this.gridSettings.Margin = new Thickness(70.0, 0.0, 0.0, 0.0);
                this.txtClearMemory.FontSize = 12.0;
                this.txtUpdateFW.FontSize = 12.0;
                this.Height = 500.0;
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e) { }

        private void ClearMemory_click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(MainWindow._Window1.clearMemoryString, "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.btnZeroMemory.IsHitTestVisible = false;
                Native.afterEraseMemory = true;
                MainWindow._Window1.Erase_Memory();
            }
            System.Windows.Input.Keyboard.Focus(this.btnNull);
        }

        private void Update_click(object sender, RoutedEventArgs e)
        {
            if (this.isUpdating)
            {
                return;
            }
            this.isUpdating = true;
            string text = "https://driverupdate.example/key/";
            string text2 = "newversion_P.txt";
            string address = null;
            this.myWebClient?.Dispose();
            this.myWebClient = new WebClient();
            address = text + text2;
            try
            {
                this.myWebClient.DownloadFile(address, text2);
            }
            catch
            {
                MessageBox.Show(Native.Error);
                this.isUpdating = false;
                System.Windows.Input.Keyboard.Focus(this.btnNull);
                return;
            }
            if (File.Exists("version.ini"))
            {
                int num = 0;

                using (StreamReader streamReader = new StreamReader("version.ini"))
                {
                    string text3 = streamReader.ReadLine();
                    int num2 = text3.IndexOf("-");
                    num = Convert.ToInt32(text3.Substring(0, num2));
                }
                int num3 = 0;

                using (StreamReader streamReader2 = new StreamReader("newversion_P.txt"))
                {
                    string text4 = streamReader2.ReadLine();
                    int num4 = text4.IndexOf("-");
                    num3 = Convert.ToInt32(text4.Substring(0, num4));
                }
                if (num3 > num)
                {
                    text2 = "MacroHubSetup_P.exe";
                    address = text + text2;
                    this.myWebClient.DownloadFileCompleted += this.Completed;
                    this.myWebClient.DownloadProgressChanged += this.ProgressChanged;
                    this.myWebClient.DownloadFileAsync(new Uri("https://driverupdate.example/key/" + "MacroHubSetup_P.exe"), Path.Combine(Path.GetTempPath(), "MacroHubSetup_P.exe"));
                    MainWindow._Window1.setBlock(true);
                    MainWindow._Window1.setProgressBarVisible(true);
                    System.Windows.Input.Keyboard.Focus(this.btnNull);
                    return;
                }
                MessageBox.Show(Native.already);
                this.isUpdating = false;
                System.Windows.Input.Keyboard.Focus(this.btnNull);
            }
            else
            {
                this.isUpdating = false;
                System.Windows.Input.Keyboard.Focus(this.btnNull);
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            MainWindow._Window1.setProgressBarStatus(e.ProgressPercentage);
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            MainWindow._Window1.setProgressBarVisible(false);
            MainWindow._Window1.setBlock(false);
            if (e.Error != null || e.Cancelled)
            {
                MessageBox.Show(Native.Error);
                this.isUpdating = false;
                return;
            }
            System.Diagnostics.Process.Start(Path.Combine(Path.GetTempPath(), "MacroHubSetup_P.exe"));
            this.isUpdating = false;
        }

        private void CompletedFW(object sender, AsyncCompletedEventArgs e)
        {
            MainWindow._Window1.setProgressBarVisible(false);
            MainWindow._Window1.setBlock(false);
            if (e.Error != null || e.Cancelled)
            {
                MessageBox.Show(Native.Error);
                this.isUpdating = false;
                return;
            }
            System.Diagnostics.Process.Start(Path.Combine(Path.GetTempPath(), "MacrokeyFW.exe"));
            this.isUpdating = false;
            MainWindow._Window1.autoShutDown();
        }

        private void UpdateFW_click(object sender, RoutedEventArgs e)
        {
            if (this.isUpdating)
            {
                return;
            }
            this.isUpdating = true;
            if (File.Exists("newFWversion.txt"))
            {
                File.Delete("newFWversion.txt");
            }
            string text = "https://driverupdate.example/key/";
            string text2 = "newFWversion.txt";
            string address = null;
            this.myWebClient?.Dispose();
            this.myWebClient = new WebClient();
            address = text + text2;
            try
            {
                this.myWebClient.DownloadFile(address, text2);
            }
            catch
            {
                MessageBox.Show(Native.Error);
                this.isUpdating = false;
                System.Windows.Input.Keyboard.Focus(this.btnNull);
                return;
            }
            string fwVersion = MainWindow._Window1.getFwVersion();

            if (fwVersion.IndexOf(".") > -1)
            {
                int num = 0;

                int num2 = fwVersion.IndexOf(".");
                num = Convert.ToInt32(fwVersion.Substring(num2 - 1, 1) + fwVersion.Substring(num2 + 1, 1));
                int num3 = 0;

                using (StreamReader streamReader = new StreamReader("newFWversion.txt"))
                {
                    string text3 = streamReader.ReadLine();
                    int num4 = text3.IndexOf(".");
                    num3 = Convert.ToInt32(text3.Substring(num4 - 1, 1) + text3.Substring(num4 + 1, 1));
                }
                if (num3 > num)
                {
                    if (MessageBox.Show(Native.updateFirmwareString, "FIRMWARE UPGRADE", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        text2 = "MacrokeyFW.exe";
                        address = text + text2;
                        this.myWebClient.DownloadFileCompleted += this.CompletedFW;
                        this.myWebClient.DownloadProgressChanged += this.ProgressChanged;
                        this.myWebClient.DownloadFileAsync(new Uri("https://driverupdate.example/key/" + "MacrokeyFW.exe"), Path.Combine(Path.GetTempPath(), "MacrokeyFW.exe"));
                        MainWindow._Window1.setBlock(true);
                        MainWindow._Window1.setProgressBarVisible(true);
                        System.Windows.Input.Keyboard.Focus(this.btnNull);
                        return;
                    }
                    this.isUpdating = false;
                    System.Windows.Input.Keyboard.Focus(this.btnNull);
                    return;
                }
                else
                {
                    MessageBox.Show(Native.already);
                    this.isUpdating = false;
                    System.Windows.Input.Keyboard.Focus(this.btnNull);
                }
            }
            else
            {
                MessageBox.Show(Native.already);
                this.isUpdating = false;
                System.Windows.Input.Keyboard.Focus(this.btnNull);
                return;
            }
        }
    }
}
