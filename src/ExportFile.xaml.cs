/*
 * Runs a reusable save dialog for exported settings or backups. It lists the folders and the files
 * of one kind in a directory, lets the user walk up to the drive list and back down into folders,
 * and returns the chosen path through Native.exportFileName. changePos is the entry point: it
 * places the window, resets OutputPath to Documents and fills the list, and ChangeDir_Click and
 * OpenDir change OutputPath and refill it the same way. Every refill clears _myFilesEx first,
 * because GetFiles only appends to it. Both buttons hide the window rather than close it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace ObvoTra
{
    /// <summary>
    /// Interaction logic for ExportFile.xaml
    /// </summary>
    public partial class ExportFile : Window
    {
        /// <summary>
        /// Win32 window-style calls, used only by this_Loaded to strip the system menu.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// GWL_STYLE selects the window's style value; WS_SYSMENU is the bit for the title-bar
        /// system menu, and clearing it also removes the close button.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        /// <summary>
        /// Directory being listed. changePos, ChangeDir_Click and OpenDir set it before each
        /// GetFiles call; while it is null, GetFiles throws inside its try and lists nothing.
        /// </summary>
        private String OutputPath;
        /// <summary>
        /// Filled by GetUserName from WMI; stays empty when the query returns no rows.
        /// </summary>
        private string username = "";

        /// <summary>
        /// Backs the list view. GetFiles and the drive listing only add to it, so callers clear it
        /// first or old entries stay.
        /// </summary>
        protected ObservableCollection<myFile> _myFilesEx = new ObservableCollection<myFile>();


        /// <summary>
        /// The owner name is read once, here.
        /// </summary>
        public ExportFile()
        {
            InitializeComponent();
            this.Loaded += this_Loaded;

            GetUserName();
        }

        /// <summary>
        /// Runs on Loaded rather than in the constructor because the native window handle exists
        /// only once the window has been created.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Reads the current style and clears only the WS_SYSMENU bit, so every other style bit
            // keeps its value.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        /// <summary>
        /// Queries WMI's Win32_ComputerSystem class on the local machine and keeps
        /// PrimaryOwnerName; with several rows the last one wins, and a null property leaves
        /// username null.
        /// </summary>
        private void GetUserName()
        {
            System.Management.ManagementScope MyScope = new System.Management.ManagementScope("\\\\.\\Root\\cimv2");
            System.Management.ObjectQuery query = new System.Management.ObjectQuery("SELECT * FROM Win32_ComputerSystem");
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(MyScope, query);
            System.Management.ManagementObjectCollection results = searcher.Get();
            foreach (System.Management.ManagementObject mo in results)
            {
                username = (string)mo["PrimaryOwnerName"];
            }
            // Both objects are IDisposable and are released once the loop is done.
            results.Dispose();
            searcher.Dispose();
        }

        /// <summary>
        /// Appends the subfolders of OutputPath, then its *.ini files, or *.meb files when
        /// Native.DialogType is "backup", and binds the list. Both listings are read in full before
        /// anything is added, so an unreadable folder adds nothing; a later exception stops the
        /// listing and keeps what was already added.
        /// </summary>
        private void GetFiles()
        {
            System.Drawing.Icon IconFile = null;
            System.Drawing.Icon IconFolder = null;
            ImageSource icon = null;

            try
            {
                string search_term = "*.ini";
                if (Native.DialogType == "backup")
                    search_term = "*.meb";

                System.Collections.Generic.List<string> subDirs = new System.Collections.Generic.List<string>(System.IO.Directory.EnumerateDirectories(OutputPath));
                System.Collections.Generic.List<string> subFiles = new System.Collections.Generic.List<string>(System.IO.Directory.EnumerateFiles(OutputPath, search_term));
                // The folder icon is made from a PNG: BitmapImage to GDI+ Bitmap to Icon, after
                // which the intermediate Bitmap is disposed.
                BitmapImage bm = new BitmapImage(new Uri(@"..\Pics\folder.png", UriKind.Relative));
                System.Drawing.Bitmap bitmap = FolderBitmapImage2Bitmap(bm);
                System.Drawing.Icon ic = BitmapToIcon(bitmap);
                bitmap.Dispose();
                bool folderIconMade = false;
                bool fileIconMade = false;

                foreach (string s in subDirs)
                {
                    if (!folderIconMade)
                    {
                        folderIconMade = true;
                        IconFolder = ic;

                        // Only the resulting BitmapSource is kept; the Icon is disposed as soon as
                        // it has been converted.
                        using (IconFolder)
                        {
                            icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(IconFolder.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }
                    }

                    // The display name is the part after the last backslash, so "D:\Data\Games"
                    // gives "Games". A path ending in a backslash, like "C:\", gives an empty
                    // part, so the full path is kept.
                    int position = s.LastIndexOf(@"\");
                    string strP = s;
                    if (position > -1)
                    {
                        int Length = s.Length;
                        strP = s.Substring(position + 1, Length - position - 1);
                        if (strP.Length < 1)
                            strP = s;
                    }
                    _myFilesEx.Add(new myFile(s, icon, strP));
                }

                // Files reuse the icon variable: the first matching file's associated icon
                // replaces the folder icon and serves every file entry, even when that first file
                // is then skipped as desktop.ini.
                foreach (string s in subFiles)
                {
                    if (!fileIconMade)
                    {
                        fileIconMade = true;
                        IconFile = System.Drawing.Icon.ExtractAssociatedIcon(s);

                        using (IconFile)
                        {
                            icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(IconFile.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }
                    }

                    if (!s.Contains("desktop.ini"))
                    {
                        int position = s.LastIndexOf(@"\");
                        string strP = s;
                        if (position > -1)
                        {
                            int Length = s.Length;
                            strP = s.Substring(position + 1, Length - position - 1);
                            if (strP.Length < 1)
                                strP = s;
                        }
                        _myFilesEx.Add(new myFile(s, icon, strP));
                    }
                }

                // Once the ObservableCollection is bound, later Clear and Add calls on it update
                // the view without binding it again.
                listViewFiles.ItemsSource = _myFilesEx;
            }
            catch { }
        }

        /// <summary>
        /// Places the dialog at an offset from the main window that depends on isP64. It then
        /// resets the listing to the user's Documents folder.
        /// </summary>
        public void changePos()
        {
            // Native.XPos and Native.YPos are read right after this call, and isP64 picks the
            // offset: 60 down and 25 right, or 150 down and 90 right.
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

            // Each call starts again from the Documents folder, whatever folder was open the last
            // time the dialog was shown.
            OutputPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            _myFilesEx.Clear();
            GetFiles();
            txtDir.Text = OutputPath;
        }

        /// <summary>
        /// The chosen path is returned through Native.exportFileName, and an empty string means no
        /// name was entered. For backups, ".meb" is added unless the name already contains it, in
        /// any case, so "save" becomes "save.meb" and "Save.MEB" is kept as is. Otherwise ".ini" is
        /// added unless the name already ends with it, in any case.
        /// </summary>
        private void ok_Click(object sender, RoutedEventArgs e)
        {
            if (txtFileName.Text.Length > 0)
            {
                if (Native.DialogType == "backup")
                {
                    if (txtFileName.Text.ToLower().Contains(".meb"))
                        Native.exportFileName = txtDir.Text + @"\" + txtFileName.Text;
                    else
                        Native.exportFileName = txtDir.Text + @"\" + txtFileName.Text + ".meb";
                }
                else if (txtFileName.Text.EndsWith(".ini", StringComparison.OrdinalIgnoreCase))
                    Native.exportFileName = txtDir.Text + @"\" + txtFileName.Text;
                else
                    Native.exportFileName = txtDir.Text + @"\" + txtFileName.Text + ".ini";
            }
            else
                Native.exportFileName = "";

            // Hidden rather than closed, so the caller can read Native.exportFileName and show the
            // same window again; a closed WPF Window can't be shown again.
            this.Hide();
        }

        /// <summary>
        /// Leaves Native.exportFileName untouched, so it keeps whatever value it already held.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }


        /// <summary>
        /// Moves one level up from txtDir. At a drive root, text of length 3 such as "C:\", it
        /// lists the readable drives instead and clears txtDir; pressing again with empty text
        /// finds no backslash and does nothing.
        /// </summary>
        private void ChangeDir_Click(object sender, RoutedEventArgs e)
        {
            if (txtDir.Text.Length == 3)
            {
                System.Drawing.Icon Icon = null;
                ImageSource icon = null;

                // One drive icon is built before the loop and shared by every drive entry.
                string[] drives = System.IO.Directory.GetLogicalDrives();
                BitmapImage bm = new BitmapImage(new Uri(@"..\Pics\diskdrive.png", UriKind.Relative));
                System.Drawing.Bitmap bitmap = DriveBitmapImage2Bitmap(bm);
                System.Drawing.Icon ic = BitmapToIcon(bitmap);
                bitmap.Dispose();
                bool bFirst = false;

                if (!bFirst)
                {
                    bFirst = true;
                    Icon = ic;

                    using (Icon)
                    {
                        icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(Icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                }

                _myFilesEx.Clear();

                foreach (string s in drives)
                {
                    // A drive is listed only if its root can be read; a drive that isn't ready or
                    // refuses access throws a SystemException and is skipped.
                    bool bDrive = true;
                    try
                    {
                        Directory.GetFileSystemEntries(s + @"\");
                    }
                    catch (SystemException) { bDrive = false; }

                    if (bDrive)
                    {
                        // For a drive string like "C:\", the part after the last backslash is
                        // empty, so the entry's Tag is the whole "C:\".
                        int position = s.LastIndexOf(@"\");
                        string strP = s;
                        if (position > -1)
                        {
                            int Length = s.Length;
                            strP = s.Substring(position + 1, Length - position - 1);
                            if (strP.Length < 1)
                                strP = s;
                        }
                        _myFilesEx.Add(new myFile(s, icon, strP));
                    }
                }
                txtDir.Text = "";
                listViewFiles.ItemsSource = _myFilesEx;
            } 
            else
            {
                // Cuts the last segment: "C:\Data\Games" becomes "C:\Data", and "C:\Data" becomes
                // "C:", which gets its backslash back as "C:\", so the next press lists the
                // drives.
                int position = txtDir.Text.LastIndexOf(@"\");
                if (position > -1)
                {
                    txtDir.Text = txtDir.Text.Substring(0, position);
                    if (txtDir.Text.Length == 2)
                        txtDir.Text = txtDir.Text + @"\";
                    OutputPath = txtDir.Text;

                    _myFilesEx.Clear();
                    GetFiles();
                }
            }
            
        }

        /// <summary>
        /// Encodes a BitmapImage of folder.png as BMP into memory and wraps it in a GDI+ Bitmap. A
        /// Bitmap made from a stream needs that stream for its whole life, so a copy is returned
        /// that doesn't depend on the stream disposed here.
        /// </summary>
        private System.Drawing.Bitmap FolderBitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            BitmapImage bm = new BitmapImage(new Uri("folder.png", UriKind.Relative));

            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bm));
                enc.Save(outStream);
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream))
                {
                    return new System.Drawing.Bitmap(bitmap);
                }
            }
        }
        /// <summary>
        /// Same conversion as FolderBitmapImage2Bitmap, for diskdrive.png.
        /// </summary>
        private System.Drawing.Bitmap DriveBitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            BitmapImage bm = new BitmapImage(new Uri("diskdrive.png", UriKind.Relative));

            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bm));
                enc.Save(outStream);
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream))
                {
                    return new System.Drawing.Bitmap(bitmap);
                }
            }
        }
        /// <summary>
        /// Turns a GDI+ Bitmap into an Icon that the caller owns and must dispose; the Bitmap
        /// itself stays with the caller.
        /// </summary>
        public System.Drawing.Icon BitmapToIcon(System.Drawing.Bitmap bmp)
        {
            IntPtr hicon = bmp.GetHicon();
            // FromHandle does not own the handle: the copy owns its own, so this one is freed here.
            System.Drawing.Icon icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hicon).Clone();
            Win32.DestroyIcon(hicon);
            return icon;
        }

        /// <summary>
        /// Opens the selected entry when its Title, the full path, is a directory. A file entry
        /// does nothing, and with no selection the cast yields null and the resulting exception is
        /// swallowed.
        /// </summary>
        private void OpenDir(object sender, RoutedEventArgs e)
        {
            myFile myDir = (myFile)listViewFiles.SelectedItem;

            try
            {
                if (System.IO.Directory.Exists(myDir.Title))
                {
                    // A drive entry sets txtDir to a root like "C:\", so from there
                    // ChangeDir_Click goes back to the drive list.
                    txtDir.Text = myDir.Title;
                    OutputPath = txtDir.Text;

                    _myFilesEx.Clear();
                    GetFiles();
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// One list entry: Title is the full path that OpenDir checks, Image is the shared icon, and
    /// Tag is the last path segment, or the whole path when that segment is empty.
    /// </summary>
    public class myFile
    {
        public myFile(string title, ImageSource image, string tag)
        {
            Title = title;
            Image = image;
            Tag = tag;
        }
        public string Title { get; set; }
        public ImageSource Image { get; set; }
        public string Tag { get; set; }
    }
}
