/*
 * A picture-picker window that lists folders and image files (jpg, jpeg, jpe, jfif, png, bmp),
 * starting from the user's Pictures folder, and previews the selected image. On OK it stores the
 * chosen file path in Native.importPicFileName. changePos positions the window and reloads the
 * Pictures folder. GetFiles and GetFilesIn append to the shared _myPics collection that the list
 * view shows, so every caller clears it first. OpenDir moves into a folder, and ChangeDir_Click
 * moves up a level or, from a drive root, lists the readable drives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Management;


using System.Windows.Interop;
using System.Windows.Media;

namespace ObvoTra
{
    public partial class ImportPicture : System.Windows.Window
    {
        /// <summary>
        /// Holds the directory most recently navigated to by ChangeDir_Click or OpenDir.
        /// </summary>
        private string OutputPath;

        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);


        /// <summary>
        /// GWL_STYLE selects the window style word and WS_SYSMENU is its system-menu bit; clearing
        /// that bit removes the title-bar menu and close button.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x80000;

        /// <summary>
        /// Single item list bound to listViewFilesPics; the loaders only append, so stale entries
        /// remain unless it is cleared before each load.
        /// </summary>
        protected ObservableCollection<myFile> _myPics = new ObservableCollection<myFile>();
        
        /// <summary>
        /// Centres the window on the primary screen from its designed size, e.g. a 1920-wide screen
        /// and Width 600 give Left 660; changePos later overrides this position.
        /// </summary>
        public ImportPicture()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(this_Loaded);
            double rootWidth = SystemParameters.PrimaryScreenWidth;
            double rootHeight = SystemParameters.PrimaryScreenHeight;
            this.Left = (rootWidth - this.Width) / 2;
            this.Top = (rootHeight - this.Height) / 2;
            
        }
        
        /// <summary>
        /// Runs on Loaded because the HWND exists only once the native window has been created; it
        /// reads the current style and rewrites it without WS_SYSMENU.
        /// </summary>
        private void this_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        /// <summary>
        /// Offsets the window from Native.XPos/YPos by an amount that depends on isP64, e.g. YPos
        /// 200 gives Top 310 when isP64 is true and 340 otherwise, then reloads the list from the
        /// Pictures folder.
        /// </summary>
        public void changePos()
        {
            if (MainWindow._Window1.isP64)
            {
                this.Top = Native.YPos + 110;
                this.Left = Native.XPos - 30;
            }
            else
            {
                this.Top = Native.YPos + 140;
                this.Left = Native.XPos + 40;
            }
            _myPics.Clear();
            GetFiles();
        }


        /// <summary>
        /// Fills _myPics from the user's Pictures folder and shows that path in txtDir, listing
        /// folders first and then matching image files. Any exception is swallowed, which leaves
        /// whatever entries were added before it.
        /// </summary>
        private void GetFiles()
        {
            System.Drawing.Icon icon = null;
            ImageSource resource = null;
            string newPath = "";

            ManagementScope oMs = new ManagementScope("\\\\.\\Root\\cimv2");   //指定搜尋哪一個窗體
            ObjectQuery oQuery = new ObjectQuery("SELECT * FROM Win32_ComputerSystem");  //設定查詢語法

            //執行Query
            ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(oMs, oQuery);   //使用System.Management.ManagementObjectSearcher 物件執行ManagementScope的查詢.

            //搜尋結果會存到ManagementObjectCollection中,列舉結果
            ManagementObjectCollection oReturnCollection = oSearcher.Get();    //取得ManagementObjectCollection,而搜尋到的每一項都是ManagementObject型態.
            string userName = "";
            foreach (ManagementObject oReturn in oReturnCollection)
            {
                userName = (string)oReturn["PrimaryOwnerName"];
            }
            oReturnCollection.Dispose();
            oSearcher.Dispose();
            newPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            txtDir.Text = newPath;

            try
            {
                string[] extensions = { ".jpg", ".jpeg", ".jpe", ".jfif", ".png", ".bmp" };
                var dirs = new List<string>(Directory.EnumerateDirectories(newPath));
                // Matching lower-cases the extension, so PHOTO.JPG is included; a name with no
                // extension yields an empty string and is skipped.
                var files = new List<string>(Directory.EnumerateFiles(newPath, "*.*").Where(s => extensions.Any(ext => ext == Path.GetExtension(s).ToLowerInvariant())));

                // The folder icon is built from a bundled image once per load, not once per
                // folder.
                BitmapImage bitmapImage = new BitmapImage(new Uri(@"..\\Pics\\folder.png", UriKind.Relative));
                var bitmap = FolderBitmapImage2Bitmap(bitmapImage);
                var Icon = BitmapToIcon(bitmap);
                bitmap.Dispose();
                bool folderIconMade = false;
                foreach (var dir in dirs)
                {
                    // Only the first folder converts the icon to a BitmapSource; every later
                    // folder reuses that resource. The using block disposes the Icon right after
                    // the conversion.
                    if (folderIconMade == false)
                    {
                        folderIconMade = true;
                        icon = Icon;
                        using (icon)
                        {
                            resource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        }

                    }
                    // The display name is the text after the last backslash, e.g. C:\Pics\Trips
                    // gives Trips; a trailing backslash would leave it empty, so the full path is
                    // used instead.
                    int pos0 = dir.LastIndexOf("\\");
                    string name = dir;

                    if (pos0 > -1)
                    {
                        int len = dir.Length;
                        name = dir.Substring(pos0 + 1, len - pos0 - 1);
                        if (name.Length < 1)
                        {
                            name = dir;
                        }
                    }
                    _myPics.Add(new myFile(dir, resource, name));

                }
                foreach (var file in files)
                {

                    // Each file gets its own shell-associated icon, which is converted to a
                    // BitmapSource and then disposed.
                    icon = System.Drawing.Icon.ExtractAssociatedIcon(file);
                    using (icon)
                    {
                        resource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    }
                    int pos0 = file.LastIndexOf("\\");
                    string name = file;

                    if (pos0 > -1)
                    {
                        int len = file.Length;
                        name = file.Substring(pos0 + 1, len - pos0 - 1);
                        if (name.Length < 1)
                        {
                            name = file;
                        }
                    }
                    _myPics.Add(new myFile(file, resource, name));

                }
                // Later Clear and Add calls reach the list view through the ObservableCollection's
                // change notifications.
                listViewFilesPics.ItemsSource = _myPics;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Lists the same entries as GetFiles but for the given path, and does not touch txtDir;
        /// callers set txtDir and clear _myPics first. An unreadable folder throws, and the
        /// swallowed exception leaves an empty or partial list.
        /// </summary>
        private void GetFilesIn(string picPath)
        {
            System.Drawing.Icon icon = null;
            ImageSource resource = null;

            try
            {
                string[] extensions = { ".jpg", ".jpeg", ".jpe", ".jfif", ".png", ".bmp" };
                var dirs = new List<string>(Directory.EnumerateDirectories(picPath));
                var files = new List<string>(Directory.EnumerateFiles(picPath, "*.*").Where(s => extensions.Any(ext => ext == Path.GetExtension(s).ToLowerInvariant())));
                BitmapImage bitmapImage = new BitmapImage(new Uri(@"..\\Pics\\folder.png", UriKind.Relative));
                var bitmap = FolderBitmapImage2Bitmap(bitmapImage);
                var Icon = BitmapToIcon(bitmap);
                bitmap.Dispose();
                bool folderIconMade = false;
                foreach (var dir in dirs)
                {
                    if (folderIconMade == false)
                    {
                        folderIconMade = true;
                        icon = Icon;
                        using (icon)
                        {
                            resource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        }

                    }
                    int pos0 = dir.LastIndexOf("\\");
                    string name = dir;

                    if (pos0 > -1)
                    {
                        int len = dir.Length;
                        name = dir.Substring(pos0 + 1, len - pos0 - 1);
                        if (name.Length < 1)
                        {
                            name = dir;
                        }
                    }
                    _myPics.Add(new myFile(dir, resource, name));

                }
                foreach (var file in files)
                {

                    icon = System.Drawing.Icon.ExtractAssociatedIcon(file);
                    using (icon)
                    {
                        resource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    }
                    int pos0 = file.LastIndexOf("\\");
                    string name = file;

                    if (pos0 > -1)
                    {
                        int len = file.Length;
                        name = file.Substring(pos0 + 1, len - pos0 - 1);
                        if (name.Length < 1)
                        {
                            name = file;
                        }
                    }
                    _myPics.Add(new myFile(file, resource, name));

                }
                listViewFilesPics.ItemsSource = _myPics;
            }
            catch
            {
            }
        }

        /// <summary>
        /// When a folder is selected, OK returns early and the window stays open. A selected file
        /// is stored in Native.importPicFileName before the window hides. With nothing selected,
        /// the window hides and the stored name is left unchanged.
        /// </summary>
        private void ok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (listViewFilesPics.SelectedIndex > -1)
            {

                object f = listViewFilesPics.SelectedItem;
                myFile saveFile = (myFile)f;
                if (Directory.Exists(saveFile.Title) == true)
                {
                    return;
                }
                else
                    Native.importPicFileName = saveFile.Title;
            }
            // The window is hidden rather than closed, so the same instance can be shown again
            // later.
            this.Hide();
        }

        private void cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Moves up one level. A three-character path is treated as a drive root such as C:\, and
        /// in that case the list switches to all logical drives and txtDir is cleared.
        /// </summary>
        private void ChangeDir_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (txtDir.Text.Length == 3)
            {
                System.Drawing.Icon icon = null;
                ImageSource resource = null;
                // All drive entries share one icon built from diskdrive.png.
                string[] drivers = Directory.GetLogicalDrives();

                BitmapImage bitmapImage = new BitmapImage(new Uri(@"..\\Pics\\diskdrive.png", UriKind.Relative));
                var bitmap = DriveBitmapImage2Bitmap(bitmapImage);
                var Icon = BitmapToIcon(bitmap);
                bitmap.Dispose();
                bool driveIconMade = false;

                if (driveIconMade == false)
                {
                    driveIconMade = true;
                    icon = Icon;
                    using (icon)
                    {
                        resource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    }

                }
                _myPics.Clear();
                foreach (var driver in drivers)
                {
                    bool ok = true;
                    //无法访问
                    try
                    {
                        // A drive is listed only if its root can be enumerated; a drive that
                        // throws is skipped.
                        Directory.GetFileSystemEntries(driver + "\\");
                    }
                    catch (System.SystemException)
                    {
                        ok = false;
                    }
                    if (ok == true)
                    {
                        // For a root like C:\ the text after the last backslash is empty, so the
                        // name falls back to the full C:\.
                        int pos0 = driver.LastIndexOf("\\");
                        string name = driver;

                        if (pos0 > -1)
                        {
                            int len = driver.Length;
                            name = driver.Substring(pos0 + 1, len - pos0 - 1);
                            if (name.Length < 1)
                            {
                                name = driver;
                            }
                        }

                        _myPics.Add(new myFile(driver, resource, name));
                    }
                }
                // Clearing txtDir leaves nothing to cut, so pressing the button again from the
                // drive list finds no backslash and does nothing.
                txtDir.Text = "";
                listViewFilesPics.ItemsSource = _myPics;

            }
            else
            {
                // Cuts the path at its last backslash, e.g. C:\Users\Pics becomes C:\Users.
                // C:\Users becomes C:, which gets its backslash back so that it is the valid root
                // C:\.
                int pos0 = txtDir.Text.LastIndexOf("\\");

                if (pos0 > -1)
                {
                    txtDir.Text = txtDir.Text.Substring(0, pos0);
                    if (txtDir.Text.Length == 2)
                    {
                        txtDir.Text = txtDir.Text + "\\";
                    }
                    OutputPath = txtDir.Text;
                    _myPics.Clear();
                    GetFilesIn(txtDir.Text);
                }
            }
        }

        /// <summary>
        /// Loads the selected entry's full path as an image for the preview; any load failure is
        /// swallowed and the previous preview stays in place.
        /// </summary>
        private void change_picture(object sender, SelectionChangedEventArgs e)
        {
            if (listViewFilesPics.SelectedIndex > -1)
            {
                try
                {
                    object f = listViewFilesPics.SelectedItem;
                    myFile loadfile = (myFile)f;
                    string filename = loadfile.Title;
                    BitmapImage bitmapImage = new BitmapImage(new Uri(filename));
                    imgPhoto.Source = bitmapImage;

                }
                catch
                {

                }
            }

        }

        /// <summary>
        /// Descends into the selected entry only when it is a directory, including a drive root,
        /// and replaces the list with its contents; a selected file is ignored. With no selection,
        /// the null access throws and the exception is swallowed.
        /// </summary>
        private void OpenDir(object sender, System.Windows.RoutedEventArgs e)
        {

            myFile loadfile = (myFile)listViewFilesPics.SelectedItem;

            try
            {
                if (Directory.Exists(loadfile.Title) == true)
                {
                    txtDir.Text = loadfile.Title;
                    OutputPath = txtDir.Text;
                    _myPics.Clear();
                    GetFilesIn(OutputPath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads diskdrive.png, encodes it as BMP into a MemoryStream and decodes that as a
        /// System.Drawing.Bitmap, bridging WPF imaging to GDI+. The copy constructor gives a bitmap
        /// that no longer depends on the stream, which is disposed on return.
        /// </summary>
        private System.Drawing.Bitmap DriveBitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            BitmapImage bitmap1 = new BitmapImage(new Uri(@"diskdrive.png", UriKind.Relative));
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmap1));
                enc.Save(outStream);
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream))
                {
                    return new System.Drawing.Bitmap(bitmap);
                }
            }
        }

        /// <summary>
        /// Performs the same WPF-to-GDI+ conversion for folder.png.
        /// </summary>
        private System.Drawing.Bitmap FolderBitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            BitmapImage bitmap1 = new BitmapImage(new Uri(@"folder.png", UriKind.Relative));
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmap1));
                enc.Save(outStream);
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream))
                {
                    return new System.Drawing.Bitmap(bitmap);
                }
            }
        }
        
        /// <summary>
        /// Creates a native HICON and clones it into a managed Icon so the native handle can be
        /// destroyed at once. The caller owns the returned Icon and must dispose it.
        /// </summary>
        public System.Drawing.Icon BitmapToIcon(System.Drawing.Bitmap bitmap)
        {
            IntPtr iconResult = bitmap.GetHicon();
            System.Drawing.Icon myIcon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(iconResult).Clone();
            Win32.DestroyIcon(iconResult);

            return myIcon;
        }
    }
}
