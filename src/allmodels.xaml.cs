/*
 * Shows a picture for each connected mouse and opens the one the user clicks. On Loaded, Timer1
 * waits 200 ms and then places the photos and resets the main window's header. A click on a
 * picture sets Native.currentId to that slot and picks a device type from substrings of its id. A
 * new slot or type starts a reload: the window is blocked, saving.exe is started, the device's
 * data is read, dummylist is rebound and Timer3 is enabled. Two seconds later Timer3 kills that
 * process, unblocks the window and selects the device's page. All state is shared through static
 * Native fields and MainWindow._Window1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;

namespace ObvoTra
{
    public partial class AllModels : UserControl
    {
        /// <summary>
        /// Each tick handler sets its timer's Enabled to false first, so every timer fires once per
        /// enable. These Windows Forms timers tick on the UI thread through the message loop WPF
        /// pumps, which lets the handlers touch controls directly.
        /// </summary>
        private System.Windows.Forms.Timer Timer1;
        private System.Windows.Forms.Timer Timer2;
        /// <summary>
        /// Enabled at the end of every reload path in the click handlers; its tick is what ends the
        /// reload.
        /// </summary>
        private System.Windows.Forms.Timer Timer3;
        /// <summary>
        /// Holds the saving.exe process a reload starts. Only Timer3_Tick kills and clears it, and
        /// a click starts one only while this field is null, so repeated clicks within the two
        /// seconds reuse the running process.
        /// </summary>
        private Process HoltekLoadingProcess;
        public AllModels()
        {
            InitializeComponent();
            SetupCommands();
            Timer1 = new System.Windows.Forms.Timer();
            Timer1.Interval = 200;
            Timer1.Tick += new EventHandler(Timer1_Tick);
            Timer2 = new System.Windows.Forms.Timer();
            Timer2.Interval = 2000;
            Timer2.Tick += new EventHandler(Timer1_Tick);
            Timer3 = new System.Windows.Forms.Timer();
            Timer3.Interval = 2000;
            Timer3.Tick += new EventHandler(Timer3_Tick);
        }
        private void SetupCommands()
        {
            // Bound on this control, so only Undo commands routed from inside this control reach
            // these two handlers.
            CommandBinding cb = new CommandBinding(
             ApplicationCommands.Undo,
             new ExecutedRoutedEventHandler(UndoCommand_Executed),
             new CanExecuteRoutedEventHandler(UndoCommand_CanExecute));

            this.CommandBindings.Add(cb);
        }
        private void UndoCommand_CanExecute(object sender,
           CanExecuteRoutedEventArgs e)
        {
            // CanExecute is left at its default of false. WPF calls this handler each time it
            // re-evaluates Undo's state, and every such call hides front1.
            front1.Visibility = Visibility.Hidden;
        }

        private void UndoCommand_Executed(object sender,
           ExecutedRoutedEventArgs e)
        {
            front2.Visibility = Visibility.Hidden;

        }        	

        /// <summary>
        /// Runs once per Loaded. It lays out the device pictures and hides the back button, the
        /// model name and the X7's macro-keys toggle on the overview.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            // OnLoad re-enables the timer on each Loaded, so this body runs 200 ms after every
            // Loaded.
            Timer1.Enabled = false;
            placeDevicePhoto();
            MainWindow._Window1.showBack(false);
            MainWindow._Window1.showModelName(false);
            MainWindow._Window1.showToggleButton(false);
            // The main tabs' titles again, should Home or an unplug have left page 7's.
            MainWindow._Window1.tabPage1.Header = "      " + Native.TitleStr[1];
            // Only tab 2's header gets no leading spaces; the padding on tabs 1 and 3 is part of
            // the header text.
            MainWindow._Window1.tabPage2.Header = Native.ModeStr[1];
            MainWindow._Window1.tabPage3.Header = "         " + Native.TitleStr[2];
        }
        private void Timer2_Tick(object sender, EventArgs e)
        {
            // Sets Native.enablemainTab back on; the click handlers in this control clear it.
            Timer2.Enabled = false;
            Native.enablemainTab = true;
        }

        private void Timer3_Tick(object sender, EventArgs e)
        {
            // Runs 2000 ms after a reload started in one of the select_click handlers.
            Timer3.Enabled = false;
            if (HoltekLoadingProcess != null)
            {
                HoltekLoadingProcess.Kill();
                HoltekLoadingProcess.Dispose();
                // Clearing the field lets the next reload start a fresh saving.exe, because the
                // handlers start one only while the field is null.
                HoltekLoadingProcess = null;
            }
            // These two calls undo the setBlock(true) made when the reload began.
            MainWindow._Window1.showTabs();
            MainWindow._Window1.setBlock(false);
            // Matched case-insensitively through ToUpper. The pages are the same ones the click
            // handlers' direct path opens: 1 for 7A06, 26 for 7A03, 16 for KRYPTON. For any other
            // id the selected page is not changed.
            if (Native.deviceId[Native.currentId].ToUpper().Contains("7A06"))
            {
                MainWindow._Window1.viewList.SelectedIndex = 1;
            }
            else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A03"))
            {
                MainWindow._Window1.viewList.SelectedIndex = 26;
            }
            else if (Native.deviceId[Native.currentId].ToUpper().Contains("KRYPTON"))
            {
                MainWindow._Window1.viewList.SelectedIndex = 16;
            }
        }        


        private void Assign_click(object sender, RoutedEventArgs e)
        {
            // Native.currentId is not set here, so page 1 opens for whichever slot was chosen
            // last.
            MainWindow._Window1.viewList.SelectedIndex = 1;
        }

        private void Settings_click(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.viewList.SelectedIndex = 4;
            // If the lookup returns something that is not a Settings, the cast throws. If it
            // returns null, the call on it throws. Either exception is discarded, and the page
            // switch above has already happened.
            object frame = MainWindow._Window1.FindName("frame");
            try
            {
                Settings settings = (Settings)frame;
                settings.fortest();
            }
            catch
            { 
                    
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Settings.OnLoad copies nowSelectedIndex into lastSelectedIndex, so this records the
            // overview as page 0 for whichever page opens next.
            Native.nowSelectedIndex = 0;
            
            // The photos are placed by Timer1_Tick 200 ms later, not here.
            Timer1.Enabled = true; 
        }

        public void placeDevicePhoto()
        {
            // Only indexes 0 to 3 have a case, so a device beyond the fourth gets no picture.
            for(int i = 0; i < Native.deviceCount; i++)
            {
                // A null entry in deviceId throws here.
                BitmapImage tempImage = getImageFromDeviceId(Native.deviceId[i]);

                switch (i)
                {
                    case 0:
                        front0.Source = tempImage;
                        // Lower-casing makes the match case-insensitive, so an id holding "7A06"
                        // also shows the title. Slot 3 has no title to switch.
                        if (Native.deviceId[0].ToLower().Contains("7a06"))
                        {
                            title1.Visibility = Visibility.Visible;
                        }
                        else
                        { 
                            title1.Visibility = Visibility.Hidden;                            
                        }
                        break;
                    case 1:
                        front1.Source = tempImage;
                        if (Native.deviceId[1].ToLower().Contains("7a06"))
                        {
                            title2.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            title2.Visibility = Visibility.Hidden;
                        }
                        break;
                    case 2:
                        front2.Source = tempImage;
                        if (Native.deviceId[2].ToLower().Contains("7a06"))
                        {
                            title3.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            title3.Visibility = Visibility.Hidden;
                        }
                        break;
                    case 3:
                        front3.Source = tempImage;
                        break;
                }
            }

            // Clears the slots after the last device. For example, with a count of 2, front0 and
            // front1 keep their pictures and front2 to front4 are set to null. A count above 3
            // matches no case and clears nothing.
            switch (Native.deviceCount)
            {
                case 0:
                    front0.Source = null;
                    front1.Source = null;
                    front2.Source = null;
                    break;
                case 1:
                    front1.Source = null;
                    front2.Source = null;
                    front3.Source = null;
                    break;
                case 2:
                    front2.Source = null;
                    front3.Source = null;
                    front4.Source = null;
                    break;
                case 3:
                    front3.Source = null;
                    front4.Source = null;
                    front5.Source = null;
                    break;
            }
        }

        private BitmapImage getImageFromDeviceId(string id)
        {
            BitmapImage image = null;
            // The first match wins, so an id containing both "7A03" and "7A06" gets the 7A03
            // picture. Each test is case-insensitive, and a null id throws here.
            if (id.ToUpper().Contains("7A03"))
            {
                image = new BitmapImage(new Uri(@"pics\osimum.bmp", UriKind.Relative));
            }
            else if (id.ToUpper().Contains("7A06"))
            {
                image = new BitmapImage(new Uri(@"pics\P37.png", UriKind.Relative));
            }
            else if (id.ToLower().Contains("krypton"))
            {
                image = new BitmapImage(new Uri(@"pics\krypton.jpg", UriKind.Relative));
            }
            else
            {
                // Any other id is a mouse of the vendor DLL (7A04, 7A05), which has no photo of
                // its own.
                image = new BitmapImage(new Uri(@"pics\P37.png", UriKind.Relative));
            }

            return image;
        }

        private void select_click1(object sender, MouseButtonEventArgs e)
        {
            // Timer2_Tick is the only code in this control that sets this flag back to true.
            Native.enablemainTab = false;
            // A click on a slot with no device does nothing beyond clearing the flag.
            if (Native.deviceCount > 0)
            {
                // Set before the type tests, so every branch below and openDllDevice work on slot
                // 0.
                Native.currentId = 0;
                if (Native.deviceId[0].ToUpper().Contains("7A03"))
                {                    
                    MainWindow._Window1.setTitle("Osmium");
                    Native.currentDevice = "osmium" ;
                    // A full reload runs when the slot or device type differs from the last one
                    // compared. Otherwise the handler jumps straight to the device page. Only
                    // lastDevice is kept here; lastId is kept by the pages that read their mouse
                    // (the K7 and Krypton assign pages, a 7A04's pick), and a reload clears it
                    // so that they read theirs again.
                    if (Native.lastId != Native.currentId
                        || Native.currentDevice != Native.lastDevice)
                    {
                        // The window stays blocked until Timer3_Tick calls setBlock(false) two
                        // seconds later.
                        MainWindow._Window1.setBlock(true);
                        Native.lastId = -1;
                        Native.lastDevice = Native.currentDevice;
                        if (HoltekLoadingProcess == null)
                        {
                            HoltekLoadingProcess =
                                Process.Start("saving.exe");
                        }
                        // True on a reload and false on the direct path below.
                        Native.firstLoadMacrosList = true;
                        MainWindow._Window1.CheckBasicMem();
                        MacroService.PopulateMacros();
                        // dummylist gets its new source while tab 0 is selected, then tab 1 is
                        // selected again, so tab 1 is shown after the list is rebound.
                        tab_HksMas.SelectedIndex = 0;
                        dummylist.ItemsSource = MainWindow._Window1._MacrosOsmium;
                        tab_HksMas.SelectedIndex = 1;
                        // Timer3_Tick then kills saving.exe, unblocks the window and, for this id,
                        // selects page 26.
                        Timer3.Enabled = true;
                        
                    }
                    else
                    {
                        // Direct path: the same slot and type as last time, so no data is read and
                        // no process is started.
                        Native.firstLoadMacrosList = false;
                        MainWindow._Window1.showTabs();
                        MainWindow._Window1.viewList.SelectedIndex = 26;    
                    }                    
                }
                else if (Native.deviceId[0].ToUpper().Contains("7A06"))
                {
                    MainWindow._Window1.setTitle("P37");
                    Native.currentDevice = "p37";
                    if (Native.lastId != Native.currentId
                        || Native.currentDevice != Native.lastDevice)
                    {
                        MainWindow._Window1.setBlock(true);
                        Native.lastId = -1;
                        Native.lastDevice = Native.currentDevice;
						if (HoltekLoadingProcess == null)
                        {
                            HoltekLoadingProcess =
                                Process.Start("saving.exe");
                        }
                        Native.firstLoadMacrosList = true;
                        // Reads the slot's assign info, then its macro info, before _Macros is
                        // bound below.
                        MainWindow._Window1.getDeviceAssignInfo
                            (Native.currentId);
                        MacroService.Getinfo(Native.currentId);
                        MainWindow._Window1.ReadMacroinfo();
                        tab_HksMas.SelectedIndex = 0;
                        dummylist.ItemsSource = MainWindow._Window1._Macros;
                        tab_HksMas.SelectedIndex = 1;
                        Timer3.Enabled = true;
                    }
                    else
                    {
                        Native.firstLoadMacrosList = false;
                        MainWindow._Window1.showTabs();
                        MainWindow._Window1.viewList.SelectedIndex = 1;   
                    }                    
                }
                else if (Native.deviceId[0].ToUpper().Contains("KRYPTON"))
                {
                    MainWindow._Window1.setTitle("Krypton");
                    Native.currentDevice = "krypton";
                    if (Native.lastId != Native.currentId
                        || Native.currentDevice != Native.lastDevice)
                    {
                        MainWindow._Window1.setBlock(true);
                        Native.lastId = -1;
                        Native.lastDevice = Native.currentDevice;
                        if (HoltekLoadingProcess == null)
                        {
                            HoltekLoadingProcess =
                                Process.Start("saving.exe");
                        }
                        // Unlike the other two reload paths, this one leaves
                        // Native.firstLoadMacrosList at its previous value.
                        MainWindow._Window1.getDeviceAssignInfo
                            (Native.currentId);
                        MainWindow._Window1.assignProfileDetails_Krypton();
                        tab_HksMas.SelectedIndex = 0;
                        dummylist.ItemsSource = MainWindow._Window1._MacrosKrypton;
                        tab_HksMas.SelectedIndex = 1;
                        Timer3.Enabled = true;
                    }
                    else
                    {
                        Native.firstLoadMacrosList = false;
                        MainWindow._Window1.showTabs();
                        MainWindow._Window1.viewList.SelectedIndex = 16;
                    }
                }
                else
                {
                    // A mouse of the vendor DLL (7A04, 7A05) opens as tab1 opens it.
                    MainWindow._Window1.showTabs();
                    // Opens slot 0, because Native.currentId was set to 0 above.
                    openDllDevice();
                }
                
            }
        }

        private void FirstDevice_click(object sender, EventArgs e)
        {
            // showTabs runs before the count check, so with no device the tabs are shown and
            // nothing else happens.
            Native.enablemainTab = false;
            MainWindow._Window1.showTabs();
            if (Native.deviceCount > 0)
            {
                Native.currentId = 0;
                // An id found in Native.NotebookDevices opens page 1 without reading the mouse;
                // any other id goes through openDllDevice.
                if (Native.NotebookDevices.Contains(Native.deviceId[0]))
                {                    
                    MainWindow._Window1.setTitle("X7");
                    MainWindow._Window1.viewList.SelectedIndex = 1;                    
                }
                else
                {
                    openDllDevice();
                }
            }
        }

        /// <summary>
        /// Opens the mouse in slot Native.currentId on the pages tab_changed gives it: a 7A04 the
        /// X7 pages, its buttons and macros read here unless they are the ones loaded last, as the
        /// K7 page reads a K7's; any other the K7 page.
        /// </summary>
        private void openDllDevice()
        {
            MainWindow._Window1.setTitle("K7");
            // Unlike the other tests here, this one is case-sensitive: an id holding only a
            // lowercase "7a04" takes the else branch.
            if (Native.deviceId[Native.currentId].Contains("7A04"))
            {
                // Reads only when the slot differs from the one last read, and records the slot.
                // For example, after a reload set lastId to -1, a 7A04 in slot 1 is read and
                // lastId becomes 1; opening slot 1 again then skips the read.
                if (Native.lastId != Native.currentId)
                {
                    Native.lastId = Native.currentId;
                    MainWindow._Window1.getDeviceAssignInfo(Native.currentId);
                }
                MainWindow._Window1.viewList.SelectedIndex = 1;
            }
            else
            {
                // Cleared before page 12 is selected, so the selection change sees the flag as
                // false.
                Native.doSwitchTab = false;
                MainWindow._Window1.viewList.SelectedIndex = 12;
            }
        }

        private void Button_Click_1(object sender, EventArgs e)
        {

        }

        private void select_click2(object sender, MouseButtonEventArgs e)
        {
            Native.enablemainTab = false;
            // Slot 1 needs at least two devices. The flow is the same as select_click1, with index
            // 1 in every id test.
            if (Native.deviceCount > 1)
            {
                // Set before the tests, so the reload reads and openDllDevice use slot 1.
                Native.currentId = 1;
                if (Native.deviceId[1].ToUpper().Contains("7A03"))
                {                    
                    MainWindow._Window1.setTitle("Osmium");
                    Native.currentDevice = "osmium";
                    if (Native.lastId != Native.currentId
                        || Native.currentDevice != Native.lastDevice)
                    {
                        MainWindow._Window1.setBlock(true);
                        Native.lastId = -1;
                        Native.lastDevice = Native.currentDevice;
                        if (HoltekLoadingProcess == null)
                        {
                            HoltekLoadingProcess =
                                Process.Start("saving.exe");
                        }
                        Native.firstLoadMacrosList = true;
                        MainWindow._Window1.CheckBasicMem();
                        MacroService.PopulateMacros();
                        tab_HksMas.SelectedIndex = 0;
                        dummylist.ItemsSource = MainWindow._Window1._MacrosOsmium;
                        tab_HksMas.SelectedIndex = 1;
                        Timer3.Enabled = true;
                    }
                    else
                    {
                        Native.firstLoadMacrosList = false;
                        MainWindow._Window1.showTabs();
                        MainWindow._Window1.viewList.SelectedIndex = 26;
                    }
                }
                else if (Native.deviceId[1].ToUpper().Contains("7A06"))
                {
                    MainWindow._Window1.setTitle("P37");
                    Native.currentDevice = "p37";
                    if (Native.lastId != Native.currentId
                        || Native.currentDevice != Native.lastDevice)
                    {
                        MainWindow._Window1.setBlock(true);
                        Native.lastId = -1;
                        Native.lastDevice = Native.currentDevice;
                        if (HoltekLoadingProcess == null)
                        {
                            HoltekLoadingProcess =
                                Process.Start("saving.exe");
                        }
                        Native.firstLoadMacrosList = true;
                        MainWindow._Window1.getDeviceAssignInfo
                            (Native.currentId);
                        MacroService.Getinfo(Native.currentId);
                        MainWindow._Window1.ReadMacroinfo();
                        tab_HksMas.SelectedIndex = 0;
                        dummylist.ItemsSource = MainWindow._Window1._Macros;
                        tab_HksMas.SelectedIndex = 1;
                        Timer3.Enabled = true;
                    }
                    else
                    {
                        Native.firstLoadMacrosList = false;
                        MainWindow._Window1.showTabs();
                        MainWindow._Window1.viewList.SelectedIndex = 1;
                    }
                }
                else if (Native.deviceId[1].ToUpper().Contains("KRYPTON"))
                {
                    MainWindow._Window1.setTitle("Krypton");
                    Native.currentDevice = "krypton";
                    if (Native.lastId != Native.currentId
                        || Native.currentDevice != Native.lastDevice)
                    {
                        MainWindow._Window1.setBlock(true);
                        Native.lastId = -1;
                        Native.lastDevice = Native.currentDevice;
                        if (HoltekLoadingProcess == null)
                        {
                            HoltekLoadingProcess =
                                Process.Start("saving.exe");
                        }
                        MainWindow._Window1.getDeviceAssignInfo
                            (Native.currentId);
                        MainWindow._Window1.assignProfileDetails_Krypton();
                        tab_HksMas.SelectedIndex = 0;
                        dummylist.ItemsSource = MainWindow._Window1._MacrosKrypton;
                        tab_HksMas.SelectedIndex = 1;
                        Timer3.Enabled = true;
                    }
                    else
                    {
                        Native.firstLoadMacrosList = false;
                        MainWindow._Window1.showTabs();
                        MainWindow._Window1.viewList.SelectedIndex = 16;
                    }
                }                
                else
                {
                    // A mouse of the vendor DLL (7A04, 7A05) opens as tab1 opens it.
                    MainWindow._Window1.showTabs();
                    openDllDevice();
                }
            }
        }

        private void select_click3(object sender, MouseButtonEventArgs e)
        {
            Native.enablemainTab = false;
            // Slot 2 needs at least three devices. The flow is otherwise the same as
            // select_click1.
            if (Native.deviceCount > 2)
            {
                // Every read and page choice below uses slot 2 through Native.currentId.
                Native.currentId = 2;
                if (Native.deviceId[2].ToUpper().Contains("7A03"))
                {                    
                    MainWindow._Window1.setTitle("Osmium");
                    Native.currentDevice = "osmium";
                    if (Native.lastId != Native.currentId
                        || Native.currentDevice != Native.lastDevice)
                    {
                        MainWindow._Window1.setBlock(true);
                        Native.lastId = -1;
                        Native.lastDevice = Native.currentDevice;
                        if (HoltekLoadingProcess == null)
                        {
                            HoltekLoadingProcess =
                                Process.Start("saving.exe");
                        }
                        Native.firstLoadMacrosList = true;
                        MainWindow._Window1.CheckBasicMem();
                        MacroService.PopulateMacros();
                        tab_HksMas.SelectedIndex = 0;
                        dummylist.ItemsSource = MainWindow._Window1._MacrosOsmium;
                        tab_HksMas.SelectedIndex = 1;
                        Timer3.Enabled = true;
                    }
                    else
                    {
                        Native.firstLoadMacrosList = false;
                        MainWindow._Window1.showTabs();
                        MainWindow._Window1.viewList.SelectedIndex = 26;
                    }
                }
                else if (Native.deviceId[2].ToUpper().Contains("7A06"))
                {
                    MainWindow._Window1.setTitle("P37");
                    Native.currentDevice = "p37";
                    if (Native.lastId != Native.currentId
                        || Native.currentDevice != Native.lastDevice)
                    {
                        MainWindow._Window1.setBlock(true);
                        Native.lastId = -1;
                        Native.lastDevice = Native.currentDevice;
                        if (HoltekLoadingProcess == null)
                        {
                            HoltekLoadingProcess =
                                Process.Start("saving.exe");
                        }
                        Native.firstLoadMacrosList = true;
                        MainWindow._Window1.getDeviceAssignInfo
                            (Native.currentId);
                        MacroService.Getinfo(Native.currentId);
                        MainWindow._Window1.ReadMacroinfo();
                        tab_HksMas.SelectedIndex = 0;
                        dummylist.ItemsSource = MainWindow._Window1._Macros;
                        tab_HksMas.SelectedIndex = 1;
                        Timer3.Enabled = true;
                    }
                    else
                    {
                        Native.firstLoadMacrosList = false;
                        MainWindow._Window1.showTabs();
                        MainWindow._Window1.viewList.SelectedIndex = 1;
                    }
                }
                else if (Native.deviceId[2].ToUpper().Contains("KRYPTON"))
                {
                    MainWindow._Window1.setTitle("Krypton");
                    Native.currentDevice = "krypton";
                    if (Native.lastId != Native.currentId
                        || Native.currentDevice != Native.lastDevice)
                    {
                        MainWindow._Window1.setBlock(true);
                        Native.lastId = -1;
                        Native.lastDevice = Native.currentDevice;
                        if (HoltekLoadingProcess == null)
                        {
                            HoltekLoadingProcess =
                                Process.Start("saving.exe");
                        }
                        MainWindow._Window1.getDeviceAssignInfo
                            (Native.currentId);
                        // Reads the Krypton profile details after the assign info, before
                        // _MacrosKrypton is bound to dummylist.
                        MainWindow._Window1.assignProfileDetails_Krypton();
                        
                        tab_HksMas.SelectedIndex = 0;                        
                        dummylist.ItemsSource = MainWindow._Window1._MacrosKrypton;
                        tab_HksMas.SelectedIndex = 1;                   
                        Timer3.Enabled = true;
                    }
                    else
                    {
                        Native.firstLoadMacrosList = false;
                        MainWindow._Window1.showTabs();
                        MainWindow._Window1.viewList.SelectedIndex = 16;
                    }
                }                
                else
                {
                    // A mouse of the vendor DLL (7A04, 7A05) opens as tab1 opens it.
                    MainWindow._Window1.showTabs();
                    openDllDevice();
                }
            }
        }

        private void Macro_double_click3(object sender, MouseButtonEventArgs e)
        {
            // Opens slot 1 without a reload, a title change or saving.exe.
            Native.enablemainTab = false;
            MainWindow._Window1.showTabs();
            if (Native.deviceCount > 1)
            {
                Native.currentId = 1;
                if (Native.NotebookDevices.Contains(Native.deviceId[1]))
                {
                    // An id found in Native.NotebookDevices goes to page 1, and any other id goes
                    // to page 6.
                    MainWindow._Window1.viewList.SelectedIndex = 1;
                }
                else
                {
                    MainWindow._Window1.viewList.SelectedIndex = 6;
                }
            }
            else
            {
                // With fewer than two devices, page 4 is selected, the same index Settings_click
                // opens.
                MainWindow._Window1.viewList.SelectedIndex = 4;
            }
        }
    }
}
