using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace ObvoTra
{
    public partial class MainWindow : Window
    {
        #region Devices
        /// <summary>
        /// File name of the vendor DLL whose exports the 7A04 and 7A05 paths look up by name.
        /// </summary>
        private const string NorranoDeviceDllName = "NorranoDevice.dll";

        internal IntPtr NorranoDeviceDLL = Win32.LoadLibrary(NorranoDeviceDllName);

        /// <summary>
        /// Opened by Helper.FindDevices: the 7A06 command interface (9-byte feature reports,
        /// 65-byte reads and writes), the Krypton command interface, the 7A03's other interface and
        /// the 7A03 flash interface (65-byte feature reports). IntPtr.Zero while no such device is
        /// attached.
        /// </summary>
        public IntPtr _deviceHandleHoltek, _deviceHandleKrypton, _deviceHandleCyp, _deviceHandleFlash;

        /// <summary>
        /// The 13 Holtek name rows of 128 bytes, 8 names of 16 bytes each.
        /// </summary>
        public byte[,] MacroinfoDataBuf = new byte[13, 128];

        /// <summary>
        /// Pairs for MapCodeMKandHW: the HID usage a device stores for a key and the key's scan
        /// code, 0xE000 added for E0-prefixed keys and 0xC5 for Pause.
        /// </summary>
        int[] KBhwkey =
        {
            0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D,
            0x1E, 0x1F, 0x20, 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 0x27,
            0x28, 0x29, 0x2A, 0x2B, 0x2C, 0x2D, 0x2E, 0x2F, 0x30, 0x31, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39,
            0x3A, 0x3B, 0x3C, 0x3D, 0x3E, 0x3F, 0x40, 0x41, 0x42, 0x43, 0x44, 0x45,
            0x46, 0x47, 0x48, 0x49, 0x4A, 0x4B, 0x4C, 0x4D, 0x4E, 0x4F, 0x50, 0x51, 0x52, 0x53,
            0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5A, 0x5B, 0x5C, 0x5D, 0x5E, 0x5F, 0x60, 0x61, 0x62, 0x63,
            0x64, 0x65, 0xE0, 0xE1, 0xE2, 0xE3, 0xE4, 0xE5, 0xE6, 0xE7, 0x87, 0x88, 0x89, 0x8A, 0x8B
        };
        int[] KBMKkey =
        {
            0x1E, 0x30, 0x2E, 0x20, 0x12, 0x21, 0x22, 0x23, 0x17, 0x24, 0x25, 0x26, 0x32, 0x31, 0x18, 0x19, 0x10, 0x13, 0x1F, 0x14, 0x16, 0x2F, 0x11, 0x2D, 0x15, 0x2C,
            0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B,
            0x1C, 0x01, 0x0E, 0x0F, 0x39, 0x0C, 0x0D, 0x1A, 0x1B, 0x2B, 0x27, 0x28, 0x29, 0x33, 0x34, 0x35, 0x3A,
            0x3B, 0x3C, 0x3D, 0x3E, 0x3F, 0x40, 0x41, 0x42, 0x43, 0x44, 0x57, 0x58,
            0xE037, 0x46, 0xC5, 0xE052, 0xE047, 0xE049, 0xE053, 0xE04F, 0xE051, 0xE04D, 0xE04B, 0xE050, 0xE048, 0x45,
            0xE035, 0x37, 0x4A, 0x4E, 0xE01C, 0x4F, 0x50, 0x51, 0x4B, 0x4C, 0x4D, 0x47, 0x48, 0x49, 0x52, 0x53,
            0x56, 0xE05D, 0x1D, 0x2A, 0x38, 0xE05B, 0xE01D, 0x36, 0xE038, 0xE05C, 0x73, 0x70, 0x7D, 0x79, 0x7B
        };

        /// <summary>
        /// K7 key-mapping codes, the HID usage of each _Keymapping entry (Native.keyMapping): 1-26
        /// A-Z, 27-36 1-0, 37-48 F1-F12, 49-65 Enter, Esc, Backspace, Tab, Space, Caps Lock,
        /// - = [ ] \ ; ' ` , . /, 66-78 Print Screen, Scroll Lock, Pause, Insert, Home, Page Up,
        /// Delete, End, Page Down, Up, Down, Left, Right, 79-88 Num 0-9. Entry 0 (the cleared slot)
        /// is read only for the first modifier, 89 Left Ctrl (save_K7_keymapping).
        /// </summary>
        public int[] iconindex =
        {
            0xE0,
            0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D,
            0x1E, 0x1F, 0x20, 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 0x27,
            0x3A, 0x3B, 0x3C, 0x3D, 0x3E, 0x3F, 0x40, 0x41, 0x42, 0x43, 0x44, 0x45,
            0x28, 0x29, 0x2A, 0x2B, 0x2C, 0x39, 0x2D, 0x2E, 0x2F, 0x30, 0x31, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38,
            0x46, 0x47, 0x48, 0x49, 0x4A, 0x4B, 0x4C, 0x4D, 0x4E, 0x52, 0x51, 0x50, 0x4F,
            0x62, 0x59, 0x5A, 0x5B, 0x5C, 0x5D, 0x5E, 0x5F, 0x60, 0x61
        };

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetKeyNameText(int lParam, StringBuilder lpString, int nSize);

        public int GetKeyNameText1(int lParam, StringBuilder lpString, int nSize)
        {
            return GetKeyNameText(lParam, lpString, nSize);
        }

        /// <summary>
        /// Reads a NUL-terminated Big5 string, such as the id the DLL's GetDeviceId returns.
        /// </summary>
        public string PtrToStringBig5(IntPtr p)
        {
            int length = 0;
            while (Marshal.ReadByte(p, length) != 0)
                length++;
            byte[] bytes = new byte[length];
            Marshal.Copy(p, bytes, 0, length);
            return Encoding.GetEncoding("Big5").GetString(bytes);
        }

        internal T DllExport<T>(string name)
        {
            return Marshal.GetDelegateForFunctionPointer<T>(Win32.GetProcAddress(NorranoDeviceDLL, name));
        }

        /// <summary>
        /// The devices the DLL drives, in its order: the DLL's index is the device argument of its
        /// exports, so Helper.FindDevices gives these ids the first places of Native.deviceId.
        /// </summary>
        internal string[] GetDllDeviceIds()
        {
            // Only the 7A04 and 7A05 need the DLL; without it the other mice are still found.
            if (NorranoDeviceDLL == IntPtr.Zero)
                return new string[0];
            string[] ids = new string[DllExport<GetMacroEngineDevice>("GetMacroEngineDevice")()];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = GetDevicePid(i);
            return ids;
        }

        /// <summary>
        /// True for the current device when it is one the DLL reads (7A04, 7A05): MacroService's
        /// transports then send their frames through the DLL's exports, so saves and reads take
        /// the same channel.
        /// </summary>
        internal bool IsDllDevice()
        {
            return Native.deviceId[Native.currentId].Contains("7A04") || Native.deviceId[Native.currentId].Contains("7A05");
        }

        public bool ReadWriteBulkHJ(ref byte[] CmdBuf, ref byte[] DataBuf, bool RW)
        {
            return MacroService.ReadWriteBulkHJ(ref CmdBuf, ref DataBuf, RW);
        }

        // The 7A03 is written with feature reports on _deviceHandleFlash, as worker_DoWork_Cypress
        // does; the DLL's WriteToEPROM64/ReadFromEPROM64 take no device index.
        public bool WriteToEPROM64_Cypress(ref byte[] WriteData)
        {
            byte[] report = new byte[65];
            Array.Copy(WriteData, 0, report, 1, 64);
            return Win32.HidD_SetFeature(_deviceHandleFlash, ref report[0], 65);
        }

        /// <summary>
        /// Fetches the 64-byte reply to the last 0x4B request.
        /// </summary>
        public bool ReadFromEPROM64_Cypress(ref byte[] ReadData)
        {
            byte[] report = new byte[65];
            bool ok = Win32.HidD_GetFeature(_deviceHandleFlash, ref report[0], 65);
            Array.Copy(report, 1, ReadData, 0, 64);
            return ok;
        }

        /// <summary>
        /// One 64-byte read of the 7A03 at addr. A reply that echoes the request is fetched again,
        /// as WriteMacroInfo does.
        /// </summary>
        private byte[] ReadCypress64(uint addr)
        {
            byte[] request = new byte[64];
            byte[] reply = new byte[64];
            for (int i = 6; i < 64; i++)
                request[i] = initialValue;
            request[0] = initialValue;
            request[1] = 0x4B;
            request[3] = (byte)(addr >> 16);
            request[4] = (byte)(addr >> 8);
            request[5] = (byte)addr;
            int same;
            do
            {
                WriteToEPROM64_Cypress(ref request);
                Thread.Sleep(10);
                ReadFromEPROM64_Cypress(ref reply);
                same = 0;
                for (int i = 0; i < 6; i++)
                    if (reply[i] == request[i])
                        same++;
            } while (same > 3);
            return reply;
        }

        /// <summary>
        /// Loads what the 7A03 holds for its lists: each macro's name (bytes 1-12 of its block at
        /// 0x19000 + n * 0x1000, marked by 0xCC in byte 13, as WriteMacroInfo stores it), the icon
        /// table at 0x7D000 (ImageIndex of macros 0-127, then HaveMacro, as WriteIconIndex writes
        /// it) and the macro each of the 25 buttons holds (00 00 and the macro block's address in
        /// the button's block, as SetButtonMacro writes it).
        /// </summary>
        public void CheckBasicMem()
        {
            byte[] data;
            for (int i = 0; i < 100; i++)
            {
                data = ReadCypress64((uint)(0x19000 + i * 0x1000));
                Native.StructMacro[i].MacroListString = data[13] == 0xCC ? Encoding.GetEncoding("Big5").GetString(data, 1, 12) : "";
            }
            for (int k = 0; k < 4; k++)
            {
                data = ReadCypress64((uint)(0x7D000 + k * 64));
                for (int j = 0; j < 64; j++)
                {
                    if (k < 2)
                        Native.StructMacro[k * 64 + j].ImageIndex = data[j];
                    else
                        Native.StructMacro[k * 64 + j - 128].HaveMacro = data[j];
                }
            }
            for (int b = 0; b < 25; b++)
            {
                data = ReadCypress64((uint)(b * 0x1000));
                int addr = (data[2] << 16) | (data[3] << 8) | data[4];
                Native.IsMacro[b] = data[0] == 0 && data[1] == 0 && addr >= 0x19000 && addr < 0x7D000;
                Native.btnMacroIndex[b] = Native.IndexOfHotkeyMacro[b] = Native.IsMacro[b] ? (addr - 0x19000) / 0x1000 + 1 : -1;
            }
        }

        /// <summary>
        /// Reads the five key blocks of the 7A06 (of the 7A04 and 7A05 through the DLL).
        /// </summary>
        public void Get25Buttons4Holtek(int deviceIndex)
        {
            for (int key = 0; key < 20; key += 4)
                GetKeyAddress(key, deviceIndex);
            KeepButtonMacros();
        }

        /// <summary>
        /// Button b is group b / 5 of key (b % 5) * 4, as in save_holtek_hotkey; a button holding
        /// a macro keeps the macro's index plus one, which the macro deletes look for. The assign
        /// pages call it again, since the saves change only Native.keyaddress.
        /// </summary>
        public void KeepButtonMacros()
        {
            for (int b = 0; b < 25; b++)
            {
                int key = b % 5 * 4, group = b / 5;
                Native.IsMacro[b] = Native.keyaddress[key].ismacro[group] == 2;
                Native.btnMacroIndex[b] = Native.IndexOfHotkeyMacro[b] = Native.IsMacro[b] ? Native.keyaddress[key].Macroindex[group] + 1 : -1;
            }
        }

        /// <summary>
        /// Reads what the picked device's pages show: the buttons and, for the 7A04 and 7A05, the
        /// macros (the 7A06 pick reads them next), for a 7A06 the profiles, for a Krypton its
        /// settings and macros.
        /// </summary>
        public void getDeviceAssignInfo(int deviceIndex)
        {
            if (IsDllDevice())
            {
                // Nothing else reads the K7 and 7A04 names, which their saves rewrite by row.
                Get25Buttons4Holtek(deviceIndex);
                ReadMacroinfo();
            }
            else if (Native.deviceId[deviceIndex].ToUpper().Contains("7A06"))
            {
                Get25Buttons4Holtek(deviceIndex);
                GetProfileinfo_Holtek();
                // SetHoltekProfileInfo writes a profile as enabled only while its flag is set, so
                // the flags start from the enable bytes just read.
                Native.profile0 = Native.profileinfos[0].enable;
                Native.profile1 = Native.profileinfos[1].enable;
                Native.profile2 = Native.profileinfos[2].enable;
                Native.profile3 = Native.profileinfos[3].enable;
                Native.profile4 = Native.profileinfos[4].enable;
            }
            else if (Native.deviceId[deviceIndex].ToUpper().Contains("KRYPTON"))
            {
                Load_Mouse_Settings();
            }
        }

        /// <summary>
        /// Reads the 7A06's name rows and names, then rebuilds the macro list from them.
        /// </summary>
        public void ReadMacroinfo()
        {
            MacroService.ReadMacroinfo();
            MacroService.PopulateMacros();
        }
        #endregion
    }
}
