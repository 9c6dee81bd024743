/*
 * Backs up, restores and erases device memory from a settings page, handing each job to the shared
 * main window instance. The dialogs work through static fields on Native. They are placed from
 * XPos/YPos and told their role through DialogType. They return the chosen path in exportFileName
 * or importFileName, which the handlers clear first, so an empty value means the dialog was
 * dismissed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ObvoTra.Krypton
{
    /// <summary>
    /// Interaction logic for SettingsMemory.xaml
    /// </summary>
    public partial class SettingsMemory : UserControl
    {
        /// <summary>
        /// Both dialogs are created on first use and reused on later clicks.
        /// </summary>
        ExportFile ExportFileForm;
        OpenFile OpenFileForm;
        public SettingsMemory()
        {
            InitializeComponent();
            txtBackup.Text = Native.HintBackup;
            txtRestore.Text = Native.HintRestore;
            txtErase.Text = Native.HintClean;
            gridErase.Text = Native.CleanA;
            gridBackup.Text = Native.backup;
            gridRestore.Text = Native.restore;
        }

        /// <summary>
        /// Moves the previous page index into lastSelectedIndex, then records 25 for this page. It
        /// then sets newFontWidth's width and font by OS language, testing TW, CN and RU in that
        /// order so the first match wins.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 25;
        
            if (Native.osLanguage.Contains("TW"))
            {
                newFontWidth.FontFamily = new FontFamily("新細明體");
                newFontWidth.Width = 16;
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
                newFontWidth.FontFamily = new FontFamily("Segoe UI");
                newFontWidth.Width = 12;
            }

        }



        private void Erase_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(Native.clean, "Macro Hub", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The main window stays blocked while memory is erased, the current device's
                // assignment info is re-read and profile details are reapplied, in that order.
                MainWindow._Window1.setBlock(true);
                MainWindow._Window1.Erase_Krypton_Memory();
                MainWindow._Window1.getDeviceAssignInfo(Native.currentId);
                MainWindow._Window1.assignProfileDetails_Krypton();
                MainWindow._Window1.setBlock(false);

            }

        }

        private void Backup_Click(object sender, RoutedEventArgs e)
        {
            Native.XPos = Application.Current.MainWindow.Left;
            Native.YPos = Application.Current.MainWindow.Top;

            string backupBinfilename = "backup.meb";

            // Cleared before the dialog opens, so a dismissed dialog leaves it empty and the
            // method returns without saving; otherwise the chosen path replaces the backup.meb
            // default.
            Native.exportFileName = "";
            if (ExportFileForm == null) ExportFileForm = new ExportFile();
            Native.DialogType = "backup";
            ExportFileForm.changePos();
            ExportFileForm.ShowDialog();
            Native.DialogType = "";

            if (Native.exportFileName.Length < 1)
                return;
            else
                backupBinfilename = Native.exportFileName;

            MainWindow._Window1.SaveBackupDatatoFile(backupBinfilename);

        }

        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            Native.XPos = Application.Current.MainWindow.Left;
            Native.YPos = Application.Current.MainWindow.Top;

            Native.importFileName = "";
            if (OpenFileForm == null) OpenFileForm = new OpenFile();
            Native.DialogType = "restore";
            OpenFileForm.changePos();
            OpenFileForm.ShowDialog();
            // Reset after the modal call so later dialogs do not inherit the restore role.
            Native.DialogType = "";

            if (Native.importFileName.Length < 1)
                return;

            MainWindow._Window1.RestoreDatafromFile(Native.importFileName);

        }
    }
}
