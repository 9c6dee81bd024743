/*
 * A WPF settings panel offers three actions: erasing device memory after confirmation, updating
 * the application installer, and updating firmware. Both update paths first download a small
 * version text file synchronously into the working directory, compare a number parsed from it with
 * the local one, and only when the remote number is higher start an asynchronous download into the
 * temp folder while the main window is blocked and shows a progress bar. The isUpdating flag is
 * shared by every update handler: it is set when a click starts and cleared on every exit path and
 * in the completion callbacks, so clicks during a running check or download are ignored. The
 * completion callbacks launch the downloaded executable, and the firmware one also asks the main
 * window to shut down.
 */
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
        /// <summary>
        /// True from the start of an update click until that check ends or its asynchronous
        /// download completes; guards both update buttons at once.
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// Recreated on each update click, so handlers attached during one click never carry over
        /// to the next.
        /// </summary>
        private WebClient myWebClient;

        public SettingsX7()
        {
            InitializeComponent();
            this.txtUpdate.Text = Native.update;
            this.txtClearMemory.Text = Native.CleanA;
            this.txtUpdateFW.Text = Native.txtFirmwareUpdate;
        }

        /// <summary>
        /// Records this page as selected index 10 in the shared navigation state, keeping the
        /// previous index, then adjusts fonts and layout.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 10;
            // Language strings containing "TW" get a traditional Chinese font; all others get
            // Verdana, both at the same size.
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
            // The isP64 layout shifts the grid, shrinks two labels and fixes the control height at
            // 500.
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
                // Blocks further clicks on the erase button; nothing in this class turns it back
                // on.
                this.btnZeroMemory.IsHitTestVisible = false;
                Native.afterEraseMemory = true;
                MainWindow._Window1.Erase_Memory();
            }
            System.Windows.Input.Keyboard.Focus(this.btnNull);
        }

        /// <summary>
        /// Installer update: a synchronous version check, then an optional asynchronous download
        /// handled by ProgressChanged and Completed.
        /// </summary>
        private void Update_click(object sender, RoutedEventArgs e)
        {
            if (this.isUpdating)
            {
                return;
            }
            this.isUpdating = true;
            string baseUrl = "https://driverupdate.example/key/";
            string fileName = "newversion_P.txt";
            string address = null;
            // Disposing the old client first drops any handlers attached by an earlier update, so
            // Completed or CompletedFW cannot fire twice.
            this.myWebClient?.Dispose();
            this.myWebClient = new WebClient();
            address = baseUrl + fileName;
            try
            {
                // On any download failure the error message is shown and the flag cleared before
                // returning, so the button works again.
                this.myWebClient.DownloadFile(address, fileName);
            }
            catch
            {
                MessageBox.Show(Native.Error);
                this.isUpdating = false;
                System.Windows.Input.Keyboard.Focus(this.btnNull);
                return;
            }
            // With no local version.ini there is nothing to compare, and the check ends without a
            // message.
            if (File.Exists("version.ini"))
            {
                int version = 0;

                using (StreamReader streamReader = new StreamReader("version.ini"))
                {
                    string line = streamReader.ReadLine();
                    // The version number is the text before the first dash, e.g. "12-abc" gives
                    // dashIndex 2, Substring "12" and version 12.
                    int dashIndex = line.IndexOf("-");
                    version = Convert.ToInt32(line.Substring(0, dashIndex));
                }
                int newVersion = 0;

                using (StreamReader newReader = new StreamReader("newversion_P.txt"))
                {
                    string newLine = newReader.ReadLine();
                    int newDashIndex = newLine.IndexOf("-");
                    newVersion = Convert.ToInt32(newLine.Substring(0, newDashIndex));
                }
                // Only a strictly higher remote number starts a download; an equal number reports
                // that the version is current.
                if (newVersion > version)
                {
                    fileName = "MacroHubSetup_P.exe";
                    address = baseUrl + fileName;
                    this.myWebClient.DownloadFileCompleted += this.Completed;
                    this.myWebClient.DownloadProgressChanged += this.ProgressChanged;
                    // The flag stays set here; Completed clears it once the asynchronous download
                    // ends.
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

        /// <summary>
        /// Passes the percentage reported by the client to the main window's progress bar for
        /// either download.
        /// </summary>
        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            MainWindow._Window1.setProgressBarStatus(e.ProgressPercentage);
        }

        /// <summary>
        /// Unblocks the window before checking the result, so the UI recovers whether the download
        /// failed, was cancelled or succeeded.
        /// </summary>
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
            // Starts the downloaded installer as a separate process from the temp folder.
            System.Diagnostics.Process.Start(Path.Combine(Path.GetTempPath(), "MacroHubSetup_P.exe"));
            this.isUpdating = false;
        }

        /// <summary>
        /// Same flow as Completed but for the firmware executable.
        /// </summary>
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
            // After starting the firmware tool the main window's autoShutDown is called.
            MainWindow._Window1.autoShutDown();
        }

        /// <summary>
        /// Firmware update: compares the device's version, read from the main window, with the
        /// first line of the downloaded version file.
        /// </summary>
        private void UpdateFW_click(object sender, RoutedEventArgs e)
        {
            if (this.isUpdating)
            {
                return;
            }
            this.isUpdating = true;
            // Removes a version file left by an earlier check before downloading it again.
            if (File.Exists("newFWversion.txt"))
            {
                File.Delete("newFWversion.txt");
            }
            string baseUrl = "https://driverupdate.example/key/";
            string fileName = "newFWversion.txt";
            string address = null;
            this.myWebClient?.Dispose();
            this.myWebClient = new WebClient();
            address = baseUrl + fileName;
            try
            {
                this.myWebClient.DownloadFile(address, fileName);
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
                int fwNumber = 0;

                int dotIndex = fwVersion.IndexOf(".");
                // Only the single digit before and the single digit after the dot count, e.g.
                // "1.05" gives dotIndex 1, "1" + "0" and number 10.
                fwNumber = Convert.ToInt32(fwVersion.Substring(dotIndex - 1, 1) + fwVersion.Substring(dotIndex + 1, 1));
                int newFwNumber = 0;

                using (StreamReader streamReader = new StreamReader("newFWversion.txt"))
                {
                    string line = streamReader.ReadLine();
                    int newDotIndex = line.IndexOf(".");
                    newFwNumber = Convert.ToInt32(line.Substring(newDotIndex - 1, 1) + line.Substring(newDotIndex + 1, 1));
                }
                // As with the installer, only a strictly higher remote number offers an upgrade.
                if (newFwNumber > fwNumber)
                {
                    // The user must confirm before the firmware executable is downloaded.
                    if (MessageBox.Show(Native.updateFirmwareString, "FIRMWARE UPGRADE", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        fileName = "MacrokeyFW.exe";
                        address = baseUrl + fileName;
                        this.myWebClient.DownloadFileCompleted += this.CompletedFW;
                        this.myWebClient.DownloadProgressChanged += this.ProgressChanged;
                        this.myWebClient.DownloadFileAsync(new Uri("https://driverupdate.example/key/" + "MacrokeyFW.exe"), Path.Combine(Path.GetTempPath(), "MacrokeyFW.exe"));
                        MainWindow._Window1.setBlock(true);
                        MainWindow._Window1.setProgressBarVisible(true);
                        System.Windows.Input.Keyboard.Focus(this.btnNull);
                        return;
                    }
                    // Declining the upgrade clears the flag without any message.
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
                // A device version without a dot is reported as already up to date.
                MessageBox.Show(Native.already);
                this.isUpdating = false;
                System.Windows.Input.Keyboard.Focus(this.btnNull);
                return;
            }
        }
    }
}
