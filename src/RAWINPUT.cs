using System;
using System.Runtime.InteropServices;

namespace ObvoTra
{
    /// <summary>
    /// A WM_INPUT record as GetRawInputData returns it. The data follows the header, whose size is
    /// 16 bytes in a 32-bit process and 24 in a 64-bit one, so the header and the union are laid
    /// out in sequence rather than at a fixed offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RAWINPUT
    {
        public RAWINPUTHEADER Header;
        public RAWINPUTDATA Data;

        public RAWMOUSE Mouse { get { return Data.Mouse; } }
        public RAWKEYBOARD Keyboard { get { return Data.Keyboard; } }
        public RAWHID HID { get { return Data.HID; } }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RAWINPUTHEADER
    {
        /// <summary>RIM_TYPEMOUSE 0, RIM_TYPEKEYBOARD 1, RIM_TYPEHID 2.</summary>
        public uint dwType;
        public uint dwSize;
        public IntPtr hDevice;
        public IntPtr wParam;
    }

    /// <summary>The union after the header; which member is valid follows Header.dwType.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct RAWINPUTDATA
    {
        [FieldOffset(0)]
        public RAWMOUSE Mouse;
        [FieldOffset(0)]
        public RAWKEYBOARD Keyboard;
        [FieldOffset(0)]
        public RAWHID HID;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct RAWMOUSE
    {
        [FieldOffset(0)]
        public ushort usFlags;
        [FieldOffset(4)]
        public uint ulButtons;
        [FieldOffset(4)]
        public ushort usButtonFlags;
        [FieldOffset(6)]
        public ushort usButtonData;
        [FieldOffset(8)]
        public uint ulRawButtons;
        [FieldOffset(12)]
        public int lLastX;
        [FieldOffset(16)]
        public int lLastY;
        [FieldOffset(20)]
        public uint ulExtraInformation;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RAWKEYBOARD
    {
        public ushort MakeCode;
        /// <summary>RI_KEY_BREAK 1 on release, RI_KEY_E0 2 for an E0-prefixed key.</summary>
        public ushort Flags;
        public ushort Reserved;
        public ushort VKey;
        public uint Message;
        public uint ExtraInformation;
    }

    /// <summary>
    /// The size and count of the HID reports, then the first eight bytes of the first report,
    /// counted from 1: bRawData1 is the report's first byte (its report ID when it has one).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RAWHID
    {
        public uint dwSizHid;
        public uint dwCount;
        public byte bRawData1;
        public byte bRawData2;
        public byte bRawData3;
        public byte bRawData4;
        public byte bRawData5;
        public byte bRawData6;
        public byte bRawData7;
        public byte bRawData8;
    }
}
