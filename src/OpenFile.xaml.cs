using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ObvoTra
{
    /// <summary>
    /// Interaction logic for OpenFile.xaml
    /// </summary>
    public partial class OpenFile : Window
    {
        protected ObservableCollection<myFile> _myFiles = new ObservableCollection<myFile>();

        public OpenFile()
        {
            InitializeComponent();
            listViewFiles.ItemsSource = _myFiles;
        }

        /// <summary>
        /// Places the dialog like ExportFile and lists the Documents folder. Native.DialogType is
        /// read here, not in the constructor, because SettingsMemory sets it after construction.
        /// </summary>
        public void changePos()
        {
            MainWindow._Window1.getMainPosition();

            if (MainWindow._Window1.isP64)
            {
                Top = Native.YPos + 60;
                Left = Native.XPos + 25;
            }
            else
            {
                Top = Native.YPos + 150;
                Left = Native.XPos + 90;
            }

            GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        /// <summary>
        /// Lists the subfolders, then the files of the dialog type: macro files (.ini, as the
        /// editors export them) for "", backups (.meb, as ExportFile saves them) for "restore", and
        /// programs for "exe". A folder that cannot be read ends the listing where it failed.
        /// </summary>
        private void GetFiles(string path)
        {
            string[] search_terms = { "*.ini" };
            if (Native.DialogType == "restore")
                search_terms = new string[] { "*.meb" };
            else if (Native.DialogType == "exe")
                search_terms = new string[] { "*.exe", "*.lnk", "*.bat" };

            _myFiles.Clear();
            txtDir.Text = path;
            txtFileName.Text = "";
            try
            {
                ImageSource folder = new BitmapImage(new Uri(@"..\Pics\folder.png", UriKind.Relative));
                foreach (string s in Directory.EnumerateDirectories(path))
                    _myFiles.Add(new myFile(s, folder, Path.GetFileName(s)));

                foreach (string search_term in search_terms)
                {
                    foreach (string s in Directory.EnumerateFiles(path, search_term))
                    {
                        if (Path.GetFileName(s).ToLower() == "desktop.ini")
                            continue;
                        using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(s))
                        {
                            _myFiles.Add(new myFile(s, System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()), Path.GetFileName(s)));
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Up from a drive root lists the drives that are ready; from the drive list it does
        /// nothing.
        /// </summary>
        private void ChangeDir_Click(object sender, RoutedEventArgs e)
        {
            if (txtDir.Text.Length < 1)
                return;

            DirectoryInfo parent = Directory.GetParent(txtDir.Text);
            if (parent != null)
            {
                GetFiles(parent.FullName);
                return;
            }

            _myFiles.Clear();
            txtDir.Text = "";
            ImageSource drive = new BitmapImage(new Uri(@"..\Pics\diskdrive.png", UriKind.Relative));
            foreach (string s in Directory.GetLogicalDrives())
            {
                if (Directory.Exists(s))
                    _myFiles.Add(new myFile(s, drive, s));
            }
        }

        private void listViewFiles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            myFile selected = (myFile)listViewFiles.SelectedItem;
            if (selected != null && File.Exists(selected.Title))
                txtFileName.Text = selected.Tag;
        }

        /// <summary>
        /// A double-click opens a folder or drive, and on a file it is OK.
        /// </summary>
        private void OpenDir(object sender, RoutedEventArgs e)
        {
            myFile selected = (myFile)listViewFiles.SelectedItem;
            if (selected == null)
                return;
            if (Directory.Exists(selected.Title))
                GetFiles(selected.Title);
            else
                ok_Click(sender, e);
        }

        /// <summary>
        /// The full path of an existing file goes to Native.importFileName; otherwise the dialog
        /// stays open.
        /// </summary>
        private void ok_Click(object sender, RoutedEventArgs e)
        {
            string fileName = Path.Combine(txtDir.Text, txtFileName.Text);
            if (txtFileName.Text.Length > 0 && File.Exists(fileName))
            {
                Native.importFileName = fileName;
                this.Hide();
            }
        }

        /// <summary>
        /// Cancel leaves Native.importFileName as the caller set it, which is "".
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// The close box is Cancel too. The window is never closed, since callers keep the instance
        /// and a closed WPF window cannot be shown again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }
    }
}
