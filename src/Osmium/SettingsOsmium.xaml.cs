/*
 * Settings panel offering memory clearing, an application update and a firmware update. Each
 * update first downloads a small version file synchronously into the working directory and
 * compares its number with the local one. If the remote number is newer, the installer is
 * downloaded asynchronously to the temp folder while MainWindow blocks input and shows progress,
 * and the completion handler starts it. The shared isUpdating flag keeps both flows from running
 * at once and is cleared when a flow ends.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Net;
using System.IO;
using MessageBox = System.Windows.MessageBox;

namespace ObvoTra.Osmium
{
    public partial class SettingsOsmium : UserControl
    {
        bool isUpdating = false;
        /// <summary>
        /// A field, so the asynchronous download outlives the click handler; a new client is
        /// created for each attempt.
        /// </summary>
        WebClient myWebClient;
        public SettingsOsmium()
        {
            InitializeComponent();
            txtUpdate.Text = Native.update;
            txtClearMemory.Text = Native.CleanA;
            txtUpdateFW.Text = Native.txtFirmwareUpdate;
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Saves the previous page index before marking this panel, index 28, as current.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 28;
            if (Native.osLanguage.Contains("TW")) {
                btnSetting.FontFamily = new FontFamily("Segoe UI");
                btnSetting.FontSize = 12d;
            }
        }

        /// <summary>
        /// Asks for confirmation, and on Yes disables the button against repeat clicks before
        /// MainWindow erases the memory; focus moves to btnNull either way.
        /// </summary>
        private void ClearMemory_click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show(MainWindow._Window1.clearMemoryString, "Macro Hub",
                                 MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) 
            {
                btnZeroMemory.IsHitTestVisible = false;
                MainWindow._Window1.Erase_Memory();
            }

            Keyboard.Focus(btnNull);
        }

        private void Update_click(object sender, RoutedEventArgs e)
        {
            if (isUpdating)
                return;
            isUpdating = true;
            string host = "https://updates.example/key/";
            string destination = "newversion.txt";
            string url = null;
            myWebClient = new WebClient();

            url = host + destination;
            try
            {
                myWebClient.DownloadFile(url, destination);
            }
            catch
            {
                System.Windows.MessageBox.Show(Native.Error);
                isUpdating = false;
                Keyboard.Focus(btnNull);
                return;
            }

            if (File.Exists("version.ini") == true)
            {
                int version = 0;
                int newVersion = 0;

                using (StreamReader sr = new StreamReader("version.ini"))
                {
                    String line = sr.ReadLine();
                    // The first line must start with a number followed by '-', e.g. 12-x gives 12;
                    // newversion.txt is parsed the same way, and a line without '-' makes
                    // Substring throw.
                    int pos = line.IndexOf("-");
                    version = Convert.ToInt32(line.Substring(0, pos));
                }

                using (StreamReader sr = new StreamReader(@"newversion.txt"))
                {
                    String line = sr.ReadLine();
                    int pos = line.IndexOf("-");
                    newVersion = Convert.ToInt32(line.Substring(0, pos));
                }

                // Only a strictly greater remote number starts the download; an equal one reports
                // that the version is already current.
                if (newVersion > version)
                {

                    destination = "MacroHubSetup.exe";
                    url = host + destination;

                    // The handlers are attached to the fresh client before the download starts, so
                    // progress and completion report back to this control.
                    myWebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
                    myWebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
                    myWebClient.DownloadFileAsync(new Uri("https://updates.example/key/MacroHubSetup.exe"), Path.Combine(Path.GetTempPath(), "MacroHubSetup.exe"));
                    MainWindow._Window1.setBlock(true);
                    MainWindow._Window1.setProgressBarVisible(true);
                    Keyboard.Focus(btnNull);
                }
                else
                {

                    System.Windows.MessageBox.Show(Native.already);
                    isUpdating = false;
                    Keyboard.Focus(btnNull);
                }
            }
            else
            {
                // Without a local version.ini there is nothing to compare against, so the flow
                // ends silently.
                isUpdating = false;
                Keyboard.Focus(btnNull);
            }
        }

        /// <summary>
        /// Forwards the download percentage (0–100) to MainWindow's progress bar.
        /// </summary>
        void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            MainWindow._Window1.setProgressBarStatus(e.ProgressPercentage);
        }

        /// <summary>
        /// Restores the UI first, then shows an error for a failed or cancelled download, or
        /// otherwise launches the downloaded installer.
        /// </summary>
        void Completed(object sender, AsyncCompletedEventArgs e)
        {
            MainWindow._Window1.setProgressBarVisible(false);
            MainWindow._Window1.setBlock(false);
            if (e.Error != null || e.Cancelled)
            {
                System.Windows.MessageBox.Show(Native.Error);
                isUpdating = false;
                return;
            }
            System.Diagnostics.Process.Start(Path.Combine(Path.GetTempPath(), "MacroHubSetup.exe"));
            isUpdating = false;
        }
        /// <summary>
        /// Behaves like Completed but for the firmware tool, and afterwards asks MainWindow to shut
        /// down automatically.
        /// </summary>
        void CompletedFW(object sender, AsyncCompletedEventArgs e)
        {
            MainWindow._Window1.setProgressBarVisible(false);
            MainWindow._Window1.setBlock(false);
            if (e.Error != null || e.Cancelled)
            {
                System.Windows.MessageBox.Show(Native.Error);
                isUpdating = false;
                return;
            }
            System.Diagnostics.Process.Start(Path.Combine(Path.GetTempPath(), "MacrokeyFW.exe"));
            isUpdating = false;
            MainWindow._Window1.autoShutDown();
        }
        private void UpdateFW_click(object sender, RoutedEventArgs e)
        {
            if (isUpdating)
                return;
            isUpdating = true;
            if (File.Exists("newFWversion.txt") == true)
            {
                // Removes any earlier copy before a fresh one is downloaded.
                File.Delete("newFWversion.txt");
            }
            string host = "https://updates.example/key/";
            string destination = "newFWversion.txt";
            string url = null;
            myWebClient = new WebClient();

            url = host + destination;
            try
            {
                myWebClient.DownloadFile(url, destination);
            }
            catch
            {
                System.Windows.MessageBox.Show(Native.Error);
                isUpdating = false;
                Keyboard.Focus(btnNull);
                return;
            }

            string fVersion = MainWindow._Window1.getFwVersion();
            if (fVersion.IndexOf(".") > -1)
            {

                int version = 0;
                int newVersion = 0;
                int pos0 = fVersion.IndexOf(".");
                // Keeps only the digits just before and just after the first dot, e.g. 1.05 gives
                // "1"+"0" = 10; the downloaded version line is reduced the same way and the two
                // are compared as integers.
                version = Convert.ToInt32(fVersion.Substring(pos0 - 1, 1) + fVersion.Substring(pos0 + 1, 1));

                using (StreamReader sr = new StreamReader(@"newFWversion.txt"))
                {
                    String line = sr.ReadLine();
                    int pos = line.IndexOf(".");
                    newVersion = Convert.ToInt32(line.Substring(pos - 1, 1) + line.Substring(pos + 1, 1));
                }

                if (newVersion > version)
                {
                    // The firmware download starts only after the user confirms; No clears the
                    // flag.
                    MessageBoxResult message = System.Windows.MessageBox.Show(Native.updateFirmwareString, "FIRMWARE UPGRADE",
                                     MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (message == MessageBoxResult.Yes)
                    {
                        destination = "MacrokeyFW.exe";
                        url = host + destination;

                        myWebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(CompletedFW);
                        myWebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
                        myWebClient.DownloadFileAsync(new Uri("https://updates.example/key/MacrokeyFW.exe"), Path.Combine(Path.GetTempPath(), "MacrokeyFW.exe"));
                        MainWindow._Window1.setBlock(true);
                        MainWindow._Window1.setProgressBarVisible(true);
                        Keyboard.Focus(btnNull);
                    }
                    else
                    {
                        isUpdating = false;
                        Keyboard.Focus(btnNull);
                    }
                }
                else
                {

                    System.Windows.MessageBox.Show(Native.already);
                    isUpdating = false;
                    Keyboard.Focus(btnNull);
                }
            }
            else
            {
                // A firmware version string without a dot is reported as already up to date.
                System.Windows.MessageBox.Show(Native.already);
                isUpdating = false;
                Keyboard.Focus(btnNull);
            }
        }
    }
}
