/*
 * Declares delegate types describing native function signatures (device lookup, FIFO and bulk
 * transfers, EPROM read and write, macro names, flash erase, profile selection), the Win32
 * WM_DEVICECHANGE message and its DBT event codes, and two static fields on MainWindow.
 * ProgramInfo separately reports the entry assembly's GUID attribute.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Threading;

using System.Management;
using System.Windows.Interop;
using System.Media;


namespace ObvoTra
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Only this delegate declares Cdecl (caller clears the stack); the others carry no
        /// attribute, so marshaling uses the platform default, and a convention that differs from
        /// the native export's unbalances the stack.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetMacroEngineDevice();

        public delegate int ReadWriteFIFORW(byte[] FIFOBuf, bool RW, int b);
        public delegate int ReadWriteBulkRW(byte[] CmdBuf, byte[] WriteData, bool RW, int a);

        public delegate bool WriteToEPROM64(byte[] WriteData);

        public delegate bool ReadFromEPROM64(byte[] ReadData);

        /// <summary>
        /// Returns nint, a pointer-sized integer, so the value keeps its full width in both 32- and
        /// 64-bit processes.
        /// </summary>
        public delegate nint GetDeviceId(int s);

        private delegate nint GetAllMacroNames(int d);

        public delegate bool EraseFlashData(int s, int t);

        public delegate nint GetMacroNameInt(int s);

        public delegate bool SetCurrentProfile(int s, int d);

        public delegate bool GetCurrentProfileIndex(int s);

        private class WndProMsgConst
        {
            // WM_DEVICECHANGE message
            // lParam is pointer to structure
            public const int WM_DEVICECHANGE = 0x0219;
            /// <summary>
            /// DBT codes arrive in wParam of WM_DEVICECHANGE; for events such as arrival and
            /// remove-complete, lParam points to a device broadcast header.
            /// </summary>
            public const int DBT_DEVICEARRIVAL = 0x8000;
            public const int DBT_CONFIGCHANGECANCELED = 0x0019;
            public const int DBT_CONFIGCHANGED = 0x0018;
            public const int DBT_CUSTOMEVENT = 0x8006;
            public const int DBT_DEVICEQUERYREMOVE = 0x8001;
            public const int DBT_DEVICEQUERYREMOVEFAILED = 0x8002;
            public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
            public const int DBT_DEVICEREMOVEPENDING = 0x8003;
            public const int DBT_DEVICETYPESPECIFIC = 0x8005;
            public const int DBT_DEVNODES_CHANGED = 0x0007;
            public const int DBT_QUERYCHANGECONFIG = 0x0017;
            public const int DBT_USERDEFINED = 0xFFFF;
        }

        /// <summary>
        /// Both fields are static, so every MainWindow instance shares one value.
        /// </summary>
        private static int oldSelectedIndex = 0;
        public static MainWindow _Window1;
    }
    public static class ProgramInfo
    {
        public static string AssemblyGuid
        {
            get
            {
                // Only attributes declared directly on the entry assembly count, since inherit is
                // false.
                object[] attr = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
                // An assembly without a GuidAttribute yields an empty string rather than an
                // exception.
                if (attr.Length == 0)
                {
                    return String.Empty;
                }

                // GuidAttribute may appear only once per assembly, so the first element is the
                // single match.
                return ((System.Runtime.InteropServices.GuidAttribute)attr[0]).Value;
            }
        }
    }


}
