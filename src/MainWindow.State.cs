/*
 * Holds the main window's instance state: the item lists, the macro editing and recording fields,
 * the device-memory accessors, the window and device flags, and the timers. Several members are
 * properties that read or write Native or MacroService statics, so a change through them changes
 * state that the pages and MacroService also see. The constructor creates every timer through
 * NewTimer, and each timer's Tick turns its own timer off.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ObvoTra
{
    public partial class MainWindow : System.Windows.Window
    {
        #region lists
        public ObservableCollection<HotkeyMacro> _MacroDetails = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _MacroDetails1 = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _Macros = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _MacrosFront = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _MacrosK7 = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _MacrosKrypton = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _MacrosOsmium = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _Basics = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _BasicsFront = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _BasicsK7 = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _BasicsOsmium = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<HotkeyMacro> _Keymapping = new ObservableCollection<HotkeyMacro>();
        public ObservableCollection<ProfileAssign> _ProfileAssigns0 = new ObservableCollection<ProfileAssign>();
        public ObservableCollection<ProfileAssign> _ProfileAssigns1 = new ObservableCollection<ProfileAssign>();
        public ObservableCollection<ProfileAssign> _ProfileAssigns2 = new ObservableCollection<ProfileAssign>();
        public ObservableCollection<ProfileAssign> _ProfileAssigns3 = new ObservableCollection<ProfileAssign>();
        public ObservableCollection<ProfileAssign> _ProfileAssigns4 = new ObservableCollection<ProfileAssign>();
        #endregion

        #region macro editing and recording
        /// <summary>
        /// These are the window's own fields with the same names as the Native option fields, not
        /// forwarders, so the two sets can differ. optionTimePeriod + 1 indexes
        /// Native.TimeIntervalStr and wraps: 0 gives Recorded Delays, 1 gives Fixed Delay, and 2
        /// wraps to 0, No Delays.
        /// </summary>
        public int optionTimePeriod;
        public int optionRun;
        public int optionKeyboardMouse;
        public int selectOptionNo;
        public int listViewMacrosItemsCount;
        public string macroNameText = "";
        public bool bTimerStart;
        public bool bRecordMousePoint;
        /// <summary>
        /// DateTime ticks; CreateTimer sets currentTime.
        /// </summary>
        long startTime;
        long endTime;
        long currentTime;
        /// <summary>
        /// The fixed delay of timing mode 1: "0", as Native.newTimeInterval starts, until one is
        /// chosen, since an opened macro can start in that mode.
        /// </summary>
        public string NewPeriodTime = "0";
        int RecordItemsCount;
        /// <summary>
        /// enterTimer clears this 500 ms after adddata records a key release, so while it is true
        /// an Enter or Space hit is still in progress.
        /// </summary>
        bool isHitEnter;
        System.Windows.Point lastPoint;
        /// <summary>
        /// The key prefixes the window's recording writes into titles: a copy of
        /// Native.KeyboardString, which export and import read.
        /// </summary>
        public string[] KeyboardStr = (string[])Native.KeyboardString.Clone();
        public BitmapImage imgKeyDown;
        public BitmapImage imgKeyUp;
        public BitmapImage imgMouseDown;
        public BitmapImage imgMouseUp;
        public BitmapImage imgXYPoint;
        public BitmapImage imgTime;
        int lastMessage;
        int lastMakeCode;
        int lastFlags;
        int lastChunk;
        /// <summary>
        /// This is a read-only view of Native.isnumenter, which the raw-input repeat filter sets.
        /// </summary>
        bool isnumenter => Native.isnumenter;
        /// <summary>
        /// Both directions go to Native.isExistRecordingDlg, so other readers of that static see a
        /// write made here.
        /// </summary>
        bool isExistRecordingDlg
        {
            get { return Native.isExistRecordingDlg; }
            set { Native.isExistRecordingDlg = value; }
        }
        #endregion

        #region device memory
        /// <summary>
        /// Compared with msg as the raw-input message.
        /// </summary>
        const int WM_INPUT = 0x00FF;
        /// <summary>
        /// These four values live in MacroService. Only buffercount can be written from here, and a
        /// write changes MacroService's own value.
        /// </summary>
        byte[] Macrotemp => MacroService.Macrotemp;
        int buffercount
        {
            get { return MacroService.buffercount; }
            set { MacroService.buffercount = value; }
        }
        byte initialValue => MacroService.initialValue;
        int size => MacroService.size;
        IniParser parser;
        #endregion

        #region window and devices
        /// <summary>
        /// OpenFile.changePos places its dialog by this flag: when true, 60 down and 25 right of
        /// the main window's position; otherwise 150 down and 90 right.
        /// </summary>
        public bool isP64;
        public string clearMemoryString => Native.clean;
        int deviceCount => Native.deviceCount;
        /// <summary>
        /// The constructor sets this from Helper.FindDevices and copies it into Native.deviceCount,
        /// which deviceCount reads back.
        /// </summary>
        int totalGigabyteGadgets;
        /// <summary>
        /// DeviceChangeProc starts TimerDeviceArrival only while this is false. A burst of three
        /// WM_DEVICECHANGE messages therefore starts it once, and its Tick clears the flag.
        /// </summary>
        bool isTimerDeviceArrival;
        bool refreshDeviceStatus;
        bool btestTimer;
        /// <summary>
        /// HoltekSavingTimer_Tick checks this after a save, and leaveEditMacro_Cypress clears it
        /// before leaving the editor.
        /// </summary>
        bool bLeaveEditMacro;
        string OsLanguage => Native.osLanguage;
        string ModelNameFromWmi;
        /// <summary>
        /// The Frame inside viewer that shows the current page; testload sets it.
        /// </summary>
        Frame f;
        /// <summary>
        /// The running saving.exe of a Holtek or Krypton save; null when none runs.
        /// </summary>
        Process HoltekLoadingProcess;
        #endregion

        #region timers
        /// <summary>
        /// The constructor gives each timer its interval. Every Tick turns its own timer off first,
        /// so each Start gives one tick.
        /// </summary>
        System.Windows.Forms.Timer TimerDeviceArrival;
        /// <summary>
        /// This timer is public and uses 100 ms, the shortest interval of all the timers.
        /// </summary>
        public System.Windows.Forms.Timer RemoveItemsTimer;
        System.Windows.Forms.Timer afterToggleOff;
        System.Windows.Forms.Timer showTabTimer;
        System.Windows.Forms.Timer blockTimer;
        /// <summary>
        /// This timer runs for 2000 ms, and its Tick only turns Native.enablemainTab back on.
        /// </summary>
        System.Windows.Forms.Timer Timer_mainTab;
        /// <summary>
        /// One second after it starts, its Tick kills HoltekLoadingProcess and sets it to null, so
        /// the process must be running by then.
        /// </summary>
        System.Windows.Forms.Timer HoltekSavingTimer;
        System.Windows.Forms.Timer CoverTimer;
        System.Windows.Forms.Timer enterTimer;
        System.Windows.Forms.Timer refreshDeviceTimer;
        #endregion
    }
}
