using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ObvoTra
{
    /// <summary>
    /// State shared by the window, the pages and MacroService, and the texts they show. Title
    /// prefixes (KeyboardString, MouseString, TimeStr) are matched by substring when a macro is
    /// encoded or exported, so none of them may contain another, "X:", "Alt" or "Pause".
    /// </summary>
    public static class Native
    {
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSKEYUP = 0x0105;
        public const int RIM_TYPEMOUSE = 0;
        public const int RIM_TYPEKEYBOARD = 1;
        public const int RIM_TYPEHID = 2;

        /// <summary>
        /// One key's 65-byte assignment block: six 8-byte slots, one per profile group.
        /// ismacro: 0 empty, 1 key mapping, 2 macro (Macroindex holds its number), 4 basic function.
        /// </summary>
        public class KeyAddress
        {
            public byte[] DataBuf = new byte[65];
            public int[] ismacro = new int[6];
            public byte[] Macroindex = new byte[6];
        }

        /// <summary>
        /// One stored macro. HaveMacro and ImageIndex are 0xFF when the slot is empty.
        /// </summary>
        public class MacroInfo
        {
            public string MacroListString = "";
            public int HaveMacro;
            public int ImageIndex;
        }

        /// <summary>
        /// One Krypton DPI stage; x and y are in 200-DPI steps.
        /// </summary>
        public class DpiStage
        {
            public int x;
            public int y;
            public int step;
        }

        /// <summary>
        /// One Krypton profile's LED colour.
        /// </summary>
        public class ProfileColor
        {
            public byte r;
            public byte g;
            public byte b;
        }

        /// <summary>
        /// One Holtek profile record: enabled flag, LED status, velocity, LED colour and the colour's
        /// picture name.
        /// </summary>
        public class ProfileInfo
        {
            public bool enable;
            public byte ledstatus;
            public int velocity;
            public byte ledcolor;
            public string colorfile;
        }

        static T[] Fill<T>(int count) where T : new()
        {
            T[] items = new T[count];
            for (int i = 0; i < count; i++)
                items[i] = new T();
            return items;
        }

        // Devices and their state. deviceId holds the bare upper-case ids ("7A03", "7A06",
        // "KRYPTON"...) that Helper.FindDevices finds; the picture page has four slots.
        public static string[] deviceId = Enumerable.Repeat("", 4).ToArray();
        public static int deviceCount;
        public static int currentId;
        public static int lastId = -1;
        public static string currentDevice = "";
        public static string lastDevice = "";
        public static List<string> NotebookDevices = new List<string> { "7A06" };
        public static bool existHoltek;
        public static bool existAlrorix;
        public static bool isKrypton;
        public static bool CheckIsRawFlashCypress = true;
        public static string osLanguage = CultureInfo.CurrentUICulture.Name;

        // Key assignments, macros and profiles.
        public static KeyAddress[] keyaddress = Fill<KeyAddress>(20);
        // The resets loop over all 255 entries of StructMacro.
        public static MacroInfo[] StructMacro = Fill<MacroInfo>(255);
        public static DpiStage[] StructDPI = Fill<DpiStage>(4);
        public static ProfileColor[] StructProfile = Fill<ProfileColor>(5);
        public static ProfileInfo[] profileinfos = Fill<ProfileInfo>(6);
        public static ProfileInfo[] profileinfotemp = Fill<ProfileInfo>(6);
        // The 25 X7 buttons (profile * 5 + key); -1 marks a button without a macro.
        public static int[] btnMacroIndex = Enumerable.Repeat(-1, 25).ToArray();
        public static bool[] IsMacro = new bool[25];
        public static int[] IndexOfHotkeyMacro = Enumerable.Repeat(-1, 25).ToArray();
        public static int ChangeButtonIndex = -1;
        public static string ChangeButtonTitle = "";
        public static int selectby;
        public static int groupid;
        public static int now25Index;
        public static int NowBasicIndex;
        public static int CurrentProfile;
        public static int PreviousProfile;
        public static bool profile0, profile1, profile2, profile3, profile4;
        public static bool MacrokeysEnabled;
        public static bool isWaiting;
        public static bool afterAssign;
        public static bool afterEraseMemory;
        /// <summary>
        /// Entries in the Cypress basic-function table, ICON1028.ini [basic-0] to [basic-27], one
        /// for each name in BasicStr; CheckIsBasicMemFormated_Cypress probes the last one.
        /// </summary>
        public static int Totallist = 28;
        /// <summary>
        /// Names of the basic functions, entry i being Basicmem.ini [basic-(i+1)] and ICON1028.ini
        /// [basic-i]; each names what its record sends (MacroService.CheckBasicHotkeyInFlashrom).
        /// </summary>
        public static string[] BasicStr = {
            "Media Player", "Calculator", "Left Click", "Ctrl Shortcut 1", "Ctrl Shortcut 2",
            "Ctrl Shortcut 3", "Ctrl Shortcut 4", "Ctrl Shortcut 5", "Ctrl Shortcut 6", "Ctrl Shortcut 7",
            "Alt Shortcut 1", "Alt Shortcut 2", "Ctrl Shortcut 8", "Ctrl Shortcut 9", "Alt Shortcut 3",
            "Volume Up", "Volume Down", "Mute", "Win Shortcut 1", "Win Shortcut 2", "Browser Home",
            "Browser Refresh", "Alt Shortcut 4", "Mail", "Play/Pause", "Previous Track", "Next Track",
            "Win Shortcut 3" };
        /// <summary>Macro icon of each slot: "null", a one- or two-digit picture number, or a file path.</summary>
        public static string[] IconPath = Enumerable.Repeat("null", 100).ToArray();

        // Navigation and dialogs.
        public static int nowSelectedIndex;
        public static int lastSelectedIndex;
        public static bool enablemainTab;
        public static bool doSwitchTab;
        public static bool firstLoadMacrosList;
        public static double XPos;
        public static double YPos;
        public static string DialogType = "";
        public static string importFileName = "";
        public static string exportFileName = "";
        public static string importPicFileName = "";

        // Macro editing and recording.
        public static int editMacroIndex;
        public static int newIconIndex = -1;
        public static int newTimeInterval;
        public static string newXPos = "0";
        public static string newYPos = "0";
        public static bool hasChangeMacroDetails;
        public static bool isRecording;
        public static bool isExistRecordingDlg;
        public static bool isRecordPeriodTime;
        /// <summary>When true the Pause key stops a recording.</summary>
        public static bool Pause2Stop = true;
        public static bool isMouseLeft;
        public static bool isWheelUp;
        /// <summary>What the drop palette asks for: 1 delay, 2/3 mouse, 4/5 and 14/15 one key, 6 position; -1 none.</summary>
        public static int dropOption = -1;
        public static int recordInputOption;
        public static int optionKeyboardMouse;
        public static int optionTimePeriod;
        public static int optionRun;
        /// <summary>Screen size used to scale recorded positions; the editors set the real one.</summary>
        public static int realX = 1920;
        public static int realY = 1080;
        // The last raw keyboard event.
        public static ushort MakeCode;
        public static ushort Flags;
        public static uint Message;
        public static ushort VKey;
        // Keys seen pressed by the raw-input repeat filter.
        public static bool isleftshift, isrightshift, isleftctrl, isrightctrl, isleftalt, isrightalt;
        public static bool islwin, isrwin, isenter, isnumenter, isup, isdown, isleft, isright;
        public static bool istab, isesc, isback, isslash;

        // Step titles. [1] starts a key press title and [2] a key release title.
        public static string[] KeyboardString = { "Keyboard", "Key Press", "Key Release" };
        /// <summary>
        /// 0-11: mouse step titles in opcode order (0x11/0x1A left, 0x12/0x1B right, 0x14/0x1D
        /// middle, 0x18/0x21 back, 0x20/0x29 forward, 0x50 wheel down, 0x30 wheel up); 13-14: the
        /// key prefixes of the preset macros; 16: the wheel dialog title. 12 and 15 are not used.
        /// </summary>
        public static string[] MouseString =
        {
            "Left Button Down", "Left Button Up", "Right Button Down", "Right Button Up",
            "Middle Button Down", "Middle Button Up", "Back Button Down", "Back Button Up",
            "Forward Button Down", "Forward Button Up", "Wheel Down", "Wheel Up",
            null, KeyboardString[1], KeyboardString[2], null, "Turn the mouse wheel up or down"
        };
        /// <summary>A delay step's title is TimeStr[0] + milliseconds + TimeStr[1].</summary>
        public static string[] TimeStr = { "Delay ", " ms" };
        /// <summary>Default macro names: (n + 1) + [0] for an empty slot, [1] + "--" + n for a new macro.</summary>
        public static string[] MacroListStr = { " Empty", "Macro" };

        // Option labels. Each index is the option value it names.
        public static string[] KeyboardMouseXYStr =
        {
            "Keyboard, Mouse and XY", "Keyboard and Mouse", "Keyboard Only", "Mouse and XY", "Mouse Only"
        };
        /// <summary>The Krypton editor's cycle: options 1, 2 and 4.</summary>
        public static string[] kmString = { KeyboardMouseXYStr[1], KeyboardMouseXYStr[2], KeyboardMouseXYStr[4] };
        /// <summary>Indexed by optionTimePeriod + 1, wrapping: 0 recorded delays, 1 fixed delay, 2 no delays.</summary>
        public static string[] TimeIntervalStr = { "No Delays", "Recorded Delays", "Fixed Delay" };
        public static string[] RunModeStr = { "Play Once", "Repeat While Held", "Repeat Until Pressed Again" };

        // Editor palette and buttons.
        public static string[] editMacrosTips =
        {
            "Delay", "Mouse Down", "Mouse Up", "Key Down", "Key Up", "Cursor Position", "Mouse Wheel"
        };
        public static string StartStr = "Record";
        public static string StopStr = "Stop";
        public static string UsePauseStr = "Pause Key Stops: On";
        public static string NotUsePauseStr = "Pause Key Stops: Off";
        public static string DeleteAllStr = "Delete All";
        public static string DeleteStr = "Delete";
        public static string ExportStr = "Export";
        public static string ImportStr = "Import";
        public static string[] SaveStr = { "Save" };
        public static string iconDefault = "Default Icons";
        public static string iconCustom = "Custom Icon";
        public static string edit = "Edit";
        public static string TimeEdit = "Delay (ms):";
        public static string MouseInputStr = "Click the left or right mouse button";
        public static string KeyboardInputStr = "Press a key";

        // Page and tab titles.
        public static string[] TitleStr = { null, "Assign Buttons", "Modes" };
        public static string[] ModeStr = { "Basic Functions", "Macros" };
        public static string appStr = "Applications";
        public static string[] kryptonset = { "Mode", "Sensitivity", "Scrolling", "Report Rate", "Handedness", "Memory" };
        public static string kryptonbrightness = "Brightness";
        public static string kryptonroll = "Scroll Speed";
        public static string line = "Lines per notch";

        // Memory and update settings.
        public static string CleanA = "Clear Memory";
        public static string HintClean = "Erase every macro and setting stored in the mouse.";
        public static string clean = "Erase every macro and setting stored in the mouse?";
        public static string backup = "Backup";
        public static string HintBackup = "Save the mouse memory to a file.";
        public static string restore = "Restore";
        public static string HintRestore = "Load the mouse memory from a file.";
        public static string update = "Software Update";
        public static string txtFirmwareUpdate = "Firmware Update";
        public static string updateFirmwareString = "Update the mouse firmware now?";
        public static string Error = "The update server could not be reached.";
        public static string already = "You already have the latest version.";

        /// <summary>
        /// Names of the 96 key-mapping entries: 0 clears the slot, 1-88 are keys and 89-95
        /// modifiers; MainWindow.iconindex holds the code written for each.
        /// </summary>
        public static string[] keyMapping = ("None|A|B|C|D|E|F|G|H|I|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z"
            + "|1|2|3|4|5|6|7|8|9|0|F1|F2|F3|F4|F5|F6|F7|F8|F9|F10|F11|F12"
            + "|Enter|Esc|Backspace|Tab|Space|Caps Lock|-|=|[|]|\\|;|'|`|,|.|/"
            + "|Print Screen|Scroll Lock|Pause|Insert|Home|Page Up|Delete|End|Page Down|Up|Down|Left|Right"
            + "|Num 0|Num 1|Num 2|Num 3|Num 4|Num 5|Num 6|Num 7|Num 8|Num 9"
            + "|Left Ctrl|Left Shift|Left Alt|Left Win|Right Ctrl|Right Shift|Right Alt").Split('|');
    }
}
