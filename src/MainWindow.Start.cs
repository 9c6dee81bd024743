using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace ObvoTra
{
    public partial class MainWindow : System.Windows.Window
    {
        const ushort HID_USAGE_PAGE_GENERIC = 0x01;
        const ushort HID_USAGE_GENERIC_MOUSE = 0x02;
        const ushort HID_USAGE_GENERIC_KEYBOARD = 0x06;
        const ushort HID_USAGE_PAGE_CONSUMER = 0x0C;
        const ushort HID_USAGE_PAGE_VENDOR = 0xFF00;
        const uint RIDEV_PAGEONLY = 0x00000020;
        const uint RIDEV_INPUTSINK = 0x00000100;

        public MainWindow()
        {
            InitializeComponent();
            _Window1 = this;
            // Encoding.GetEncoding("Big5") needs the code-page encodings, which this runtime
            // leaves out until they are registered.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            TimerDeviceArrival = NewTimer(1000, TimerDeviceArrival_Tick);
            RemoveItemsTimer = NewTimer(100, RemoveItemsTimer_Tick);
            afterToggleOff = NewTimer(500, afterToggleOff_Tick);
            showTabTimer = NewTimer(1000, showTabTimer_Tick);
            blockTimer = NewTimer(1000, blockTimer_Tick);
            // The same 2 s as AllModels.Timer2, which also only turns enablemainTab back on.
            Timer_mainTab = NewTimer(2000, Timer_mainTab_Tick);
            HoltekSavingTimer = NewTimer(1000, HoltekSavingTimer_Tick);
            CoverTimer = NewTimer(1000, CoverTimer_Tick);
            enterTimer = NewTimer(500, enterTimer_Tick);
            refreshDeviceTimer = NewTimer(1000, refreshDeviceTimer_Tick);

            Init_Images();
            PopulateKeymapping();
            PopulateBasics();
            Reposition();
            GetVersionNumber();
            // The macro icons chosen in earlier runs, kept in IconPicsData.xml.
            HotkeyMacroX7.GetIconPath();
            // The main tabs' headers, the ones the returns from the assignment lists set again.
            changeTabTitle();

            totalGigabyteGadgets = ObvoTra.Helper.FindDevices();
            Native.deviceCount = totalGigabyteGadgets;
            // The Holtek basic-function table is checked once per start: formatted when blank,
            // repaired when a block fails. The transport picks its channel by Native.currentId,
            // so it points at the 7A06 until a mouse is picked: CheckFlashRom2Data's worker reads
            // and repairs after this returns.
            if (Native.existHoltek)
            {
                Native.currentId = Array.IndexOf(Native.deviceId, "7A06");
                CheckIsBasicMemFormated();
                CheckFlashRom2Data();
            }

            SourceInitialized += MainWindow_SourceInitialized;
            Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// A WinForms timer ticks on the UI thread; every Tick here disables its own timer first.
        /// </summary>
        System.Windows.Forms.Timer NewTimer(int interval, EventHandler tick)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = interval;
            timer.Tick += tick;
            return timer;
        }

        /// <summary>
        /// Raw input goes to WndProc even while the window is in the background: the keyboard and
        /// mouse for recording, and the HID reports of the mice (vendor and consumer pages) that
        /// carry the current profile.
        /// </summary>
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            HwndSource source = HwndSource.FromHwnd(hwnd);
            source.AddHook(WndProc);
            source.AddHook(DeviceChangeProc);

            RAWINPUTDEVICE[] devices = new RAWINPUTDEVICE[4];
            devices[0].usUsagePage = HID_USAGE_PAGE_GENERIC;
            devices[0].usUsage = HID_USAGE_GENERIC_KEYBOARD;
            devices[0].dwFlags = RIDEV_INPUTSINK;
            devices[1].usUsagePage = HID_USAGE_PAGE_GENERIC;
            devices[1].usUsage = HID_USAGE_GENERIC_MOUSE;
            devices[1].dwFlags = RIDEV_INPUTSINK;
            devices[2].usUsagePage = HID_USAGE_PAGE_CONSUMER;
            devices[2].dwFlags = RIDEV_INPUTSINK | RIDEV_PAGEONLY;
            devices[3].usUsagePage = HID_USAGE_PAGE_VENDOR;
            devices[3].dwFlags = RIDEV_INPUTSINK | RIDEV_PAGEONLY;
            for (int i = 0; i < devices.Length; i++)
                devices[i].hwndTarget = hwnd;
            Win32.RegisterRawInputDevices(devices, (uint)devices.Length, (uint)Marshal.SizeOf(typeof(RAWINPUTDEVICE)));
        }

        /// <summary>
        /// A plugged or unplugged mouse sends a burst of WM_DEVICECHANGE messages (a window that
        /// registered no notification gets DBT_DEVNODES_CHANGED); only the first one starts
        /// TimerDeviceArrival, whose Tick counts the devices again and clears the flag.
        /// </summary>
        private IntPtr DeviceChangeProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WndProMsgConst.WM_DEVICECHANGE)
            {
                int e = (int)wParam;
                if ((e == WndProMsgConst.DBT_DEVICEARRIVAL || e == WndProMsgConst.DBT_DEVICEREMOVECOMPLETE || e == WndProMsgConst.DBT_DEVNODES_CHANGED) && !isTimerDeviceArrival)
                {
                    isTimerDeviceArrival = true;
                    TimerDeviceArrival.Start();
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The start page is picked here, not in XAML: viewList_SelectionChanged needs viewer.
        /// </summary>
        private void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            setView(0);
        }

        private void blockTimer_Tick(object sender, EventArgs e)
        {
            blockTimer.Enabled = false;
            setBlock(false);
        }

        /// <summary>
        /// showTabs starts this; until it ticks, tab_changed ignores the selection changes that
        /// showing the tabs causes.
        /// </summary>
        private void Timer_mainTab_Tick(object sender, EventArgs e)
        {
            Timer_mainTab.Enabled = false;
            Native.enablemainTab = true;
        }

        /// <summary>
        /// Ends a Holtek or Krypton save: closes its saving.exe (so the next save may start),
        /// shows the saved names in the macro lists, unblocks the window, and leaves the editor
        /// when the save came from the ask dialog.
        /// </summary>
        private void HoltekSavingTimer_Tick(object sender, EventArgs e)
        {
            HoltekSavingTimer.Enabled = false;
            HoltekLoadingProcess.Kill();
            HoltekLoadingProcess = null;
            MacroService.PopulateMacros();
            setBlock(false);
            if (bLeaveEditMacro)
                leaveEditMacro_Cypress();
        }

        private void CoverTimer_Tick(object sender, EventArgs e)
        {
            CoverTimer.Enabled = false;
            IronShield.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// adddata starts this after it records a key release; the Enter or Space hit is then over.
        /// </summary>
        private void enterTimer_Tick(object sender, EventArgs e)
        {
            enterTimer.Enabled = false;
            isHitEnter = false;
        }

        /// <summary>
        /// Runs after TimerDeviceArrival_Tick has sent the view back to the overview because the
        /// device count changed. The overview hides the back button and the model name itself;
        /// this hides the rest that home_click hides there.
        /// </summary>
        private void refreshDeviceTimer_Tick(object sender, EventArgs e)
        {
            refreshDeviceTimer.Enabled = false;
            refreshDeviceStatus = true;
            btnHome.Visibility = System.Windows.Visibility.Hidden;
            show_bottomTab(false);
        }
    }
}
