/*
 * Reads and rewrites per-button assignment records on the attached device, and switches its active
 * profile. Each record is a 65-byte buffer cached in Native.keyaddress. GetKeyAddress fills it
 * with opcode 209. Each save or empty method edits one 8-byte group in that cache, then writes the
 * whole buffer back with opcode 208, so the other groups are resent exactly as the cache holds
 * them. Transfers go through ReadWriteBulkHJ, ReadWriteFIFO or exports looked up in
 * NorranoDeviceDLL on each call, while the Cypress-style setters send a 0x4D packet and then a
 * 0x4C packet with pauses between them.
 */
using ObvoTra.Properties;
using MouseKeyboardActivityMonitor;
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DragEventArgs = System.Windows.DragEventArgs;


namespace ObvoTra
{
    public partial class MainWindow : Window
    {
        #region RAWInput
        /// <summary>
        /// Reads the stored record for one key slot through ReadWriteBulkHJ and copies all 65 bytes
        /// into Native.keyaddress[key].DataBuf. It then passes each profile value 0 through 5 to
        /// KeepKeyAddress. The save methods below resend this cached buffer, so it must be loaded
        /// before they edit a group.
        /// </summary>
        private void GetKeyAddress(int key, int deviceIndex)
        {
            byte[] DataBuf = new byte[65];
            byte[] CmdBuf = new byte[9];

            Parallel.For(0, 64, (index) =>
            {
                DataBuf[index] = 0;
            });

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = 0x00;
            });

            // The command layout is: byte 0 is 2, byte 1 is the opcode (209 here, 208 in the
            // writes below) and byte 2 is the key slot, while bytes 3–8 stay zero.
            CmdBuf[0] = 2;
            CmdBuf[1] = 209;
            CmdBuf[2] = (byte)key;

            // Both buffers go by reference, and DataBuf is copied only after the call returns.
            ReadWriteBulkHJ(ref CmdBuf, ref DataBuf, false);

            for (int i = 0; i < 65; i++)
            {
                // The cached record is replaced as a whole, so any group edits not yet written to
                // the device are lost.
                Native.keyaddress[key].DataBuf[i] = DataBuf[i];
            }

            for (int i = 0; i < 6; i++)
            {
                KeepKeyAddress(key, i);
            }
            // Leaves a 10 ms gap before returning, so callers reading several slots in a row get
            // that pause between transfers.
            Thread.Sleep(10);
        }

        /// <summary>
        /// Does the same read as the overload above, but calls the ReadWriteBulkRW export directly,
        /// addressed to Native.currentId, instead of going through ReadWriteBulkHJ.
        /// </summary>
        private void GetKeyAddress(int key)
        {
            // The export is looked up and wrapped in a delegate on every call; nothing is kept
            // between calls.
            IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "ReadWriteBulkRW");
            ReadWriteBulkRW readWriteBulkRW = (ReadWriteBulkRW)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(ReadWriteBulkRW));

            byte[] DataBuf = new byte[65];
            byte[] CmdBuf = new byte[9];

            Parallel.For(0, 64, (index) =>
            {
                DataBuf[index] = 0;
            });

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = 0x00;
            });

            CmdBuf[0] = 2;
            CmdBuf[1] = 209;
            CmdBuf[2] = (byte)key;

            // The flag is false here, while the record writes with opcode 208 pass true.
            readWriteBulkRW(CmdBuf, DataBuf, false, Native.currentId);

            for (int i = 0; i < 65; i++)
            {
                Native.keyaddress[key].DataBuf[i] = DataBuf[i];
            }

            for (int i = 0; i < 6; i++)
            {
                KeepKeyAddress(key, i);
            }
            Thread.Sleep(10);
        }

        /// <summary>
        /// Holds no logic here; MouseController does the work for the given key and profile value.
        /// </summary>
        private void KeepKeyAddress(int key, int profilevalue)
        {
            MouseController.KeepKeyAddress(key, profilevalue);
        }

        /// <summary>
        /// The same command transfer as MacroService's, which holds the one body.
        /// </summary>
        private bool ReadWriteFIFO(ref byte[] arrData, bool RW)
        {
            return MacroService.ReadWriteFIFO(ref arrData, RW);
        }

        /// <summary>
        /// Returns the version text shown in the txtFwVersion control rather than querying the
        /// device, so the value is only as current as that control.
        /// </summary>
        public string getFwVersion()
        {
            return txtFwVersion.Text;
        }

        /// <summary>
        /// setCurrentProfile calls this only the first time each profile 0–4 is selected on a 7A06
        /// device.
        /// </summary>
        public void updateProfileStatus()
        {
            GetProfileinfo_Holtek();
            MacroService.SetHoltekProfileInfo();
        }

        /// <summary>
        /// Picks the transfer by the current device id string, and the first of 7A04, 7A05 and 7A06
        /// that the id contains wins. An id containing none of them sends nothing. The index is
        /// cast to a byte in the packet, so 256 would go out as 0.
        /// </summary>
        public void setCurrentProfile(int index)
        {
            if ((Native.deviceId[Native.currentId]).Contains("7A04"))
            {
                // 7A04 devices take the profile through the SetCurrentProfile export with the
                // index and Native.currentId, not through a raw packet.
                IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "SetCurrentProfile");
                SetCurrentProfile setProfile = (SetCurrentProfile)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(SetCurrentProfile));
                setProfile(index, Native.currentId);
            }
            else if ((Native.deviceId[Native.currentId]).Contains("7A05"))
            {
                // Builds a packet with 0xB0 in byte 1 and the profile index in byte 2, all other
                // bytes zero; index 2 gives 00 B0 02 00 00 00 00 00 00.
                byte[] CmdBuf2 = new byte[9];
                CmdBuf2[0] = 0x00;
                CmdBuf2[1] = 0xB0;
                CmdBuf2[2] = (byte)index;
                CmdBuf2[3] = 0x00;
                CmdBuf2[4] = 0x00;
                CmdBuf2[5] = 0x00;
                CmdBuf2[6] = 0x00;

                IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "ReadWriteFIFORW");
                ReadWriteFIFORW readWriteFIFORW = (ReadWriteFIFORW)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(ReadWriteFIFORW));
                readWriteFIFORW(CmdBuf2, true, Native.currentId);
            }
            else if ((Native.deviceId[Native.currentId]).ToUpper().Contains("7A06"))
            {
                byte[] CmdBuf2 = new byte[9];
                CmdBuf2[0] = 0x00;
                CmdBuf2[1] = 0xB0;
                CmdBuf2[2] = (byte)index;
                CmdBuf2[3] = 0x00;
                CmdBuf2[4] = 0x00;
                CmdBuf2[5] = 0x00;
                CmdBuf2[6] = 0x00;
                // Sends the same packet as the 7A05 branch, but through MacroService's FIFO
                // transfer instead of the export.
                ReadWriteFIFO(ref CmdBuf2, true);

                // Each Native.profileN flag records that profile N has been selected once. The
                // first selection sets the flag and refreshes the profile info, and later
                // selections skip the refresh. An index outside 0–4 switches the profile but
                // refreshes nothing.
                switch (index)
                {
                    case 0:
                        if (Native.profile0 == false)
                        {
                            Native.profile0 = true;
                            updateProfileStatus();
                        }
                        break;
                    case 1:
                        if (Native.profile1 == false)
                        {
                            Native.profile1 = true;
                            updateProfileStatus();
                        }
                        break;
                    case 2:
                        if (Native.profile2 == false)
                        {
                            Native.profile2 = true;
                            updateProfileStatus();
                        }
                        break;
                    case 3:
                        if (Native.profile3 == false)
                        {
                            Native.profile3 = true;
                            updateProfileStatus();
                        }
                        break;
                    case 4:
                        if (Native.profile4 == false)
                        {
                            Native.profile4 = true;
                            updateProfileStatus();
                        }
                        break;
                }
            }
           
        }

        private string GetDevicePid(int index)
        {
            // Asks the GetDeviceId export for the id of device slot index and decodes the returned
            // native pointer with PtrToStringBig5.
            IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "GetDeviceId");
            GetDeviceId GetDeviceId = (GetDeviceId)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(GetDeviceId));
            return PtrToStringBig5(GetDeviceId(index));
        }

        private void GetMacroAllMacroName_Holtek()
        {
            // Triggers the GetAllMacroNames export for Native.currentId. The call returns nothing
            // here, so any names it fetches are kept outside this method.
            IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "GetAllMacroNames");
            GetAllMacroNames GetAllMacroNames = (GetAllMacroNames)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(GetAllMacroNames));
            GetAllMacroNames(Native.currentId);
        }

        /// <summary>
        /// Assigns basic function selectedBasicIndex to button buttonG on Native.currentId. The
        /// button splits into a key slot and a group whose 8 bytes start at group * 8 in that
        /// slot's record; buttonG 7 gives slot 8, group 1, bytes 8–15. Only that group is edited,
        /// and the full 65-byte record goes out with opcode 208 through the ReadWriteBulkRW export.
        /// </summary>
        public void save_holtek_hotkey(int buttonG, int selectedBasicIndex)
        {
            int key = 0;
            byte basic = 0;
            int groupId = 0;

            key = buttonG % 5;
            // buttonG values 0–24 give groups 0–4; for any other value groupId stays 0.
            if (buttonG >= 0 && buttonG < 5)
                groupId = 0;
            else if (buttonG >= 5 && buttonG < 10)
                groupId = 1;
            else if (buttonG >= 10 && buttonG < 15)
                groupId = 2;
            else if (buttonG >= 15 && buttonG < 20)
                groupId = 3;
            else if (buttonG >= 20 && buttonG < 25)
                groupId = 4;
            // Remainders 1–4 become slots 4, 8, 12 and 16, so button slots step by 4; remainder 0
            // stays slot 0.
            if (key == 1)
                key = 4;
            else if (key == 2)
                key = 8;
            else if (key == 3)
                key = 12;
            else if (key == 4)
                key = 16;
            basic = (byte)selectedBasicIndex;
            // Bytes 2–4 of the group form the big-endian address 0x07F000 + basic * 64, the same
            // base SetButtonBasicFunction uses. For example, basic 3 gives 0xF0C0 here, sent as 07
            // F0 C0. This holds for basic 0–63, since bytes 3–4 store only the low 16 bits of the
            // sum.
            uint basicaddress = 0x00F000 + basic * 0x40u;

            int arr_index = groupId * 8;
            // Bytes 0–1 of the group become 0, and bytes 5–7 keep whatever the cache held.
            Native.keyaddress[key].DataBuf[arr_index] = 0;
            Native.keyaddress[key].DataBuf[arr_index + 1] = 0;
            Native.keyaddress[key].DataBuf[arr_index + 2] = 0x07;
            Native.keyaddress[key].DataBuf[arr_index + 3] = (byte)(basicaddress >> 8);
            Native.keyaddress[key].DataBuf[arr_index + 4] = (byte)(basicaddress);
            // ismacro marks the group's kind. In this file 4 means basic function, 2 macro, 1 key
            // mapping and 0 cleared.
            Native.keyaddress[key].ismacro[groupId] = 4;

            byte[] CmdBuf = new byte[9];
            byte[] WriteData = new byte[65];
            Parallel.For(0, 64, (index) =>
            {
                WriteData[index] = 0x00;
            });

            Parallel.For(0, 8, (index) =>
            {
                // Bytes 3–7 of the command keep 0xFF and byte 8 stays 0. Bytes 0–2 are
                // overwritten next.
                CmdBuf[index] = initialValue;
            });

            // Opcode 208 writes back the same slot that GetKeyAddress reads with opcode 209.
            CmdBuf[0] = 2;
            CmdBuf[1] = 208;
            CmdBuf[2] = (byte)key;

            IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "ReadWriteBulkRW");
            ReadWriteBulkRW readWriteBulkRW = (ReadWriteBulkRW)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(ReadWriteBulkRW));
            // The whole cached record overwrites the zeroed buffer, so the other groups and the
            // trailing bytes are resent as the cache holds them. If the record was never loaded,
            // those groups are written from whatever the cache contains.
            for (int i = 0; i < 65; i++)
                WriteData[i] = Native.keyaddress[key].DataBuf[i];
            readWriteBulkRW(CmdBuf, WriteData, true, Native.currentId);
        }

        /// <summary>
        /// Two writes in fixed order. First 0x4D names the button. Then, after a 200 ms pause, 0x4C
        /// carries slotHigh, slotMiddle and a big-endian 24-bit address in bytes 9–11.
        /// </summary>
        public void SetButtonBasicFunction(byte button, byte slotHigh, byte slotMiddle)
        {
            byte[] WriteData = new byte[((64))];

            // Fills the first size - 1 entries with initialValue, so bytes not set below keep that
            // value.
            Parallel.For(0, size - 1, (index) =>
            {
                WriteData[index] = initialValue;
            });
            WriteData[0] = initialValue;
            WriteData[1] = 0x4D;
            WriteData[2] = 0x00;
            WriteData[3] = button;
            WriteToEPROM64_Cypress(ref WriteData);
            Thread.Sleep(200);
            // The second packet reuses the same buffer, so it is refilled first and nothing from
            // the 0x4D packet carries into the 0x4C one.
            Parallel.For(0, size - 1, (index) =>
            {
                WriteData[index] = initialValue;
            });
            WriteData[0] = initialValue;
            WriteData[1] = 0x4C;
            WriteData[2] = 0x00;
            WriteData[3] = slotHigh;
            WriteData[4] = slotMiddle;
            WriteData[5] = 0x00;
            WriteData[6] = 0x05;
            WriteData[7] = 0x00;
            WriteData[8] = 0x00;

            // Takes the address from Native.NowBasicIndex, not from a parameter, so callers must
            // set it first. For example, NowBasicIndex 3 gives 0x07F000 + 192 = 0x07F0C0, sent as
            // 07 F0 C0.
            int basic_index = Native.NowBasicIndex;
            basic_index = basic_index * 64;
            UInt32 addr = (UInt32)(0x07F000 + basic_index);

            WriteData[9] = (byte)(addr >> 16);
            WriteData[10] = (byte)(addr >> 8);
            WriteData[11] = (byte)addr;

            WriteToEPROM64_Cypress(ref WriteData);
            // Pauses 100 ms after the second write before returning.
            Thread.Sleep(100);
        }

        public void save_X7_hotkey_Cypress(int buttonG, int selectedBasicIndex, int deviceIndex)
        {
            // Hands the whole operation to CypressController; nothing is computed here.
            CypressController.save_X7_hotkey_Cypress(buttonG, selectedBasicIndex, deviceIndex);
        }

        /// <summary>
        /// Clears button buttonG's assignment, using the same slot and group split as
        /// save_holtek_hotkey. All 8 group bytes become 0xFF and ismacro becomes 0. The record is
        /// written through ReadWriteBulkHJ rather than the export.
        /// </summary>
        public void empty_X7_hotkey(int buttonG, int selectedBasicIndex, int deviceIndex)
        {
            int key = 0;
            byte basic = 0;
            int groupId = 0;

            key = buttonG % 5;
            if (buttonG >= 0 && buttonG < 5)
                groupId = 0;
            else if (buttonG >= 5 && buttonG < 10)
                groupId = 1;
            else if (buttonG >= 10 && buttonG < 15)
                groupId = 2;
            else if (buttonG >= 15 && buttonG < 20)
                groupId = 3;
            else if (buttonG >= 20 && buttonG < 25)
                groupId = 4;
            if (key == 1)
                key = 4;
            else if (key == 2)
                key = 8;
            else if (key == 3)
                key = 12;
            else if (key == 4)
                key = 16;
            basic = 0x00;

            int arr_index = groupId * 8;
            // Setting all eight bytes to 0xFF is the empty form, which save_K7_keymapping also
            // writes for index 0.
            Native.keyaddress[key].DataBuf[arr_index] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 1] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 2] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 3] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 4] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 5] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 6] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 7] = 0xFF;
            Native.keyaddress[key].ismacro[groupId] = 0;

            byte[] CmdBuf = new byte[9];
            byte[] WriteData = new byte[65];
            Parallel.For(0, 64, (index) =>
            {
                WriteData[index] = 0x00;
            });

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = initialValue;
            });

            CmdBuf[0] = 2;
            CmdBuf[1] = 208;
            CmdBuf[2] = (byte)key;
            for (int i = 0; i < 65; i++)
                WriteData[i] = Native.keyaddress[key].DataBuf[i];
            // Uses the same opcode 208 record write as save_holtek_hotkey, but through
            // ReadWriteBulkHJ.
            ReadWriteBulkHJ(ref CmdBuf, ref WriteData, true);
        }

        /// <summary>
        /// Uses the same group encoding as save_holtek_hotkey: address 0x07F000 + basic * 64 in
        /// bytes 2–4 and ismacro 4. Only the transfer differs, going through ReadWriteBulkHJ
        /// instead of the ReadWriteBulkRW export.
        /// </summary>
        public void save_X7_hotkey(int buttonG, int selectedBasicIndex, int deviceIndex)
        {
            int key = 0;
            byte basic = 0;
            int groupId = 0;

            key = buttonG % 5;
            if (buttonG >= 0 && buttonG < 5)
                groupId = 0;
            else if (buttonG >= 5 && buttonG < 10)
                groupId = 1;
            else if (buttonG >= 10 && buttonG < 15)
                groupId = 2;
            else if (buttonG >= 15 && buttonG < 20)
                groupId = 3;
            else if (buttonG >= 20 && buttonG < 25)
                groupId = 4;
            if (key == 1)
                key = 4;
            else if (key == 2)
                key = 8;
            else if (key == 3)
                key = 12;
            else if (key == 4)
                key = 16;
            basic = (byte)selectedBasicIndex;
            uint basicaddress = 0x00F000 + basic * 0x40u;

            int arr_index = groupId * 8;
            Native.keyaddress[key].DataBuf[arr_index] = 0;
            Native.keyaddress[key].DataBuf[arr_index + 1] = 0;
            Native.keyaddress[key].DataBuf[arr_index + 2] = 0x07;
            Native.keyaddress[key].DataBuf[arr_index + 3] = (byte)(basicaddress >> 8);
            Native.keyaddress[key].DataBuf[arr_index + 4] = (byte)(basicaddress);
            Native.keyaddress[key].ismacro[groupId] = 4;

            byte[] CmdBuf = new byte[9];
            byte[] WriteData = new byte[65];
            Parallel.For(0, 64, (index) =>
            {
                WriteData[index] = 0x00;
            });

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = initialValue;
            });

            CmdBuf[0] = 2;
            CmdBuf[1] = 208;
            CmdBuf[2] = (byte)key;
            for (int i = 0; i < 65; i++)
                WriteData[i] = Native.keyaddress[key].DataBuf[i];
            ReadWriteBulkHJ(ref CmdBuf, ref WriteData, true);
        }

        /// <summary>
        /// Clears like empty_X7_hotkey, but writes with the ReadWriteBulkRW export to deviceIndex.
        /// </summary>
        public void empty_K7_hotkey(int buttonG, int selectedBasicIndex, int deviceIndex)
        {
            int key = 0;
            byte basic = 0;
            int groupId = 0;

            key = buttonG % 5;
            if (buttonG >= 0 && buttonG < 5)
                groupId = 0;
            else if (buttonG >= 5 && buttonG < 10)
                groupId = 1;
            else if (buttonG >= 10 && buttonG < 15)
                groupId = 2;
            else if (buttonG >= 15 && buttonG < 20)
                groupId = 3;
            else if (buttonG >= 20 && buttonG < 25)
                groupId = 4;
            if (key == 1)
                key = 4;
            else if (key == 2)
                key = 8;
            else if (key == 3)
                key = 12;
            else if (key == 4)
                key = 16;
            basic = 0x00;

            int arr_index = groupId * 8;
            Native.keyaddress[key].DataBuf[arr_index] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 1] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 2] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 3] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 4] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 5] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 6] = 0xFF;
            Native.keyaddress[key].DataBuf[arr_index + 7] = 0xFF;
            Native.keyaddress[key].ismacro[groupId] = 0;

            byte[] CmdBuf = new byte[9];

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = initialValue;
            });

            CmdBuf[0] = 2;
            CmdBuf[1] = 208;
            CmdBuf[2] = (byte)key;
            IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "ReadWriteBulkRW");
            ReadWriteBulkRW readWriteBulkRW = (ReadWriteBulkRW)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(ReadWriteBulkRW));
            // Passes the cached array itself to the export, with no separate 65-byte WriteData
            // copy in this method.
            readWriteBulkRW(CmdBuf, Native.keyaddress[key].DataBuf, true, deviceIndex);
        }

        /// <summary>
        /// Takes the slot and group from Native.selectby and Native.groupid, which must be set
        /// before the call. The group gets the same 0x07F000 + basic * 64 address as
        /// save_holtek_hotkey, and the record is sent to deviceIndex.
        /// </summary>
        public void save_K7_hotkey(int buttonG, int selectedBasicIndex, int deviceIndex)
        {
            byte basic = (byte)selectedBasicIndex;
            uint basicaddress = 0x00F000 + basic * 0x40u;

            // For example, Native.groupid 2 puts the group at bytes 16–23.
            int arr_index = Native.groupid * 8;
            Native.keyaddress[Native.selectby].DataBuf[arr_index] = 0;
            Native.keyaddress[Native.selectby].DataBuf[arr_index + 1] = 0;
            Native.keyaddress[Native.selectby].DataBuf[arr_index + 2] = 0x07;
            Native.keyaddress[Native.selectby].DataBuf[arr_index + 3] = (byte)(basicaddress >> 8);
            Native.keyaddress[Native.selectby].DataBuf[arr_index + 4] = (byte)(basicaddress);
            Native.keyaddress[Native.selectby].ismacro[Native.groupid] = 4;

            byte[] CmdBuf = new byte[9];
            byte[] WriteData = new byte[65];
            Parallel.For(0, 64, (index) =>
            {
                WriteData[index] = 0x00;
            });

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = initialValue;
            });

            CmdBuf[0] = 2;
            CmdBuf[1] = 208;
            // Byte 2 names the slot from Native.selectby, matching the cache entry just edited.
            CmdBuf[2] = (byte)Native.selectby;

            IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "ReadWriteBulkRW");
            ReadWriteBulkRW readWriteBulkRW = (ReadWriteBulkRW)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(ReadWriteBulkRW));
            for (int i = 0; i < 65; i++)
                WriteData[i] = Native.keyaddress[Native.selectby].DataBuf[i];
            readWriteBulkRW(CmdBuf, WriteData, true, deviceIndex);
        }

        /// <summary>
        /// Assigns macro selectedMacroIndex to button buttonG, with the same slot and group split
        /// as the hotkey methods. Bytes 2–4 of the group carry macro * 0x1000 big-endian: macro 3
        /// gives 0x003000, sent as 00 30 00. The largest byte value, 255, gives 0x0FF000, which
        /// still fits in three bytes.
        /// </summary>
        public void save_holtek_macro(int buttonG, int selectedMacroIndex)
        {
            int key = 0;
            byte basic = 0;
            int groupId = 0;

            // Here the remap runs before the group test; the order has no effect because the group
            // reads buttonG, not key.
            key = buttonG % 5;
            if (key == 1)
                key = 4;
            else if (key == 2)
                key = 8;
            else if (key == 3)
                key = 12;
            else if (key == 4)
                key = 16;

            if (buttonG >= 0 && buttonG < 5)
                groupId = 0;
            else if (buttonG >= 5 && buttonG < 10)
                groupId = 1;
            else if (buttonG >= 10 && buttonG < 15)
                groupId = 2;
            else if (buttonG >= 15 && buttonG < 20)
                groupId = 3;
            else if (buttonG >= 20 && buttonG < 25)
                groupId = 4;

            basic = (byte)selectedMacroIndex;
            uint basicaddress = basic * 0x1000u;

            int arr_index = groupId * 8;
            Native.keyaddress[key].DataBuf[arr_index] = 0;
            Native.keyaddress[key].DataBuf[arr_index + 1] = 0;
            Native.keyaddress[key].DataBuf[arr_index + 2] = (byte)(basicaddress >> 16);
            Native.keyaddress[key].DataBuf[arr_index + 3] = (byte)(basicaddress >> 8);
            Native.keyaddress[key].DataBuf[arr_index + 4] = (byte)(basicaddress);
            Native.keyaddress[key].ismacro[groupId] = 2;
            // Macroindex keeps the plain macro number beside the encoded address.
            Native.keyaddress[key].Macroindex[groupId] = basic;

            byte[] CmdBuf = new byte[9];
            byte[] WriteData = new byte[65];
            Parallel.For(0, 64, (index) =>
            {
                WriteData[index] = 0x00;
            });

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = initialValue;
            });

            CmdBuf[0] = 2;
            CmdBuf[1] = 208;
            CmdBuf[2] = (byte)key;
            IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "ReadWriteBulkRW");
            ReadWriteBulkRW readWriteBulkRW = (ReadWriteBulkRW)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(ReadWriteBulkRW));
            for (int i = 0; i < 65; i++)
                WriteData[i] = Native.keyaddress[key].DataBuf[i];
            // Addressed to Native.currentId through the ReadWriteBulkRW export.
            readWriteBulkRW(CmdBuf, WriteData, true, Native.currentId);
        }


        public void save_X7_macro_Cypress(int buttonG, int selectedMacroIndex, int deviceIndex)
        {
            // Passes the button and macro index on to click_SetHotkeyMacro2Button, which forwards
            // them to CypressController.
            click_SetHotkeyMacro2Button(buttonG, selectedMacroIndex);
        }

        private void click_SetHotkeyMacro2Button(int selectedBtn, int iMacroIndex)
        {
            CypressController.click_SetHotkeyMacro2Button(selectedBtn, iMacroIndex);
        }

        public void SetHotkeyMacro2Button_Cypress(int select_Index, int select_Button, bool isBasic)
        {
            // Forwards the same arguments to CypressController.
            CypressController.SetHotkeyMacro2Button_Cypress(select_Index, select_Button, isBasic);
        }

        /// <summary>
        /// Sends the same two packets as SetButtonBasicFunction: 0x4D names the button, then after
        /// 200 ms 0x4C carries the slots and an address. Here the address is 100 * 1024 + btnindex
        /// * 0x1000, taken from the btnindex parameter. For example, btnindex 2 gives 0x019000 +
        /// 0x2000 = 0x01B000, sent in bytes 9–11 as 01 B0 00.
        /// </summary>
        public void SetButtonMacro(byte button, byte slotHigh, byte slotMiddle, int btnindex)
        {
            byte[] WriteData = new byte[((64))];

            Parallel.For(0, size - 1, (index) =>
            {
                WriteData[index] = initialValue;
            });

            WriteData[0] = initialValue;
            WriteData[1] = 0x4D;
            WriteData[2] = 0x00;
            WriteData[3] = button;
            WriteToEPROM64_Cypress(ref WriteData);
            Thread.Sleep(200);

            // Refills the buffer so nothing from the 0x4D packet carries into the 0x4C one.
            Parallel.For(0, size - 1, (index) =>
            {
                WriteData[index] = initialValue;
            });

            WriteData[0] = initialValue;
            WriteData[1] = 0x4C;
            WriteData[2] = 0x00;
            WriteData[3] = slotHigh;
            WriteData[4] = slotMiddle;
            WriteData[5] = 0x00;
            WriteData[6] = 0x05;
            WriteData[7] = 0x00;
            WriteData[8] = 0x00;
            uint addr = (uint)(100 * 1024 + btnindex * 0x1000);
            WriteData[9] = (byte)(addr >> 16);
            WriteData[10] = (byte)(addr >> 8);
            WriteData[11] = (byte)addr;

            WriteToEPROM64_Cypress(ref WriteData);
            Thread.Sleep(100);
        }

        /// <summary>
        /// Uses the same macro encoding as save_holtek_macro, but writes through ReadWriteBulkHJ
        /// instead of the export.
        /// </summary>
        public void save_X7_macro(int buttonG, int selectedMacroIndex, int deviceIndex)
        {
            int key = 0;
            byte basic = 0;
            int groupId = 0;

            key = buttonG % 5;
            if (key == 1)
                key = 4;
            else if (key == 2)
                key = 8;
            else if (key == 3)
                key = 12;
            else if (key == 4)
                key = 16;

            if (buttonG >= 0 && buttonG < 5)
                groupId = 0;
            else if (buttonG >= 5 && buttonG < 10)
                groupId = 1;
            else if (buttonG >= 10 && buttonG < 15)
                groupId = 2;
            else if (buttonG >= 15 && buttonG < 20)
                groupId = 3;
            else if (buttonG >= 20 && buttonG < 25)
                groupId = 4;

            basic = (byte)selectedMacroIndex;
            uint basicaddress = basic * 0x1000u;

            int arr_index = groupId * 8;
            Native.keyaddress[key].DataBuf[arr_index] = 0;
            Native.keyaddress[key].DataBuf[arr_index + 1] = 0;
            Native.keyaddress[key].DataBuf[arr_index + 2] = (byte)(basicaddress >> 16);
            Native.keyaddress[key].DataBuf[arr_index + 3] = (byte)(basicaddress >> 8);
            Native.keyaddress[key].DataBuf[arr_index + 4] = (byte)(basicaddress);
            Native.keyaddress[key].ismacro[groupId] = 2;
            Native.keyaddress[key].Macroindex[groupId] = basic;

            byte[] CmdBuf = new byte[9];
            byte[] WriteData = new byte[65];
            Parallel.For(0, 64, (index) =>
            {
                WriteData[index] = 0x00;
            });

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = initialValue;
            });

            CmdBuf[0] = 2;
            CmdBuf[1] = 208;
            CmdBuf[2] = (byte)key;
            for (int i = 0; i < 65; i++)
                WriteData[i] = Native.keyaddress[key].DataBuf[i];
            ReadWriteBulkHJ(ref CmdBuf, ref WriteData, true);
        }

        /// <summary>
        /// Macro counterpart of save_K7_hotkey: the slot and group come from Native.selectby and
        /// Native.groupid, the address macro * 0x1000 goes in bytes 2–4, and the record is sent to
        /// deviceIndex.
        /// </summary>
        public void save_K7_macro(int buttonG, int selectedMacroIndex, int deviceIndex)
        {
            byte basic = (byte)selectedMacroIndex;
            uint basicaddress = basic * 0x1000u;

            int arr_index = Native.groupid * 8;
            Native.keyaddress[Native.selectby].DataBuf[arr_index] = 0;
            Native.keyaddress[Native.selectby].DataBuf[arr_index + 1] = 0;
            Native.keyaddress[Native.selectby].DataBuf[arr_index + 2] = (byte)(basicaddress >> 16);
            Native.keyaddress[Native.selectby].DataBuf[arr_index + 3] = (byte)(basicaddress >> 8);
            Native.keyaddress[Native.selectby].DataBuf[arr_index + 4] = (byte)(basicaddress);
            Native.keyaddress[Native.selectby].ismacro[Native.groupid] = 2;
            Native.keyaddress[Native.selectby].Macroindex[Native.groupid] = basic;

            byte[] CmdBuf = new byte[9];
            byte[] WriteData = new byte[65];
            Parallel.For(0, 64, (index) =>
            {
                WriteData[index] = 0x00;
            });

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = initialValue;
            });

            CmdBuf[0] = 2;
            CmdBuf[1] = 208;
            CmdBuf[2] = (byte)Native.selectby;

            IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "ReadWriteBulkRW");
            ReadWriteBulkRW readWriteBulkRW = (ReadWriteBulkRW)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(ReadWriteBulkRW));
            for (int i = 0; i < 65; i++)
                WriteData[i] = Native.keyaddress[Native.selectby].DataBuf[i];
            readWriteBulkRW(CmdBuf, WriteData, true, deviceIndex);
        }


        /// <summary>
        /// Writes a key mapping into group Native.groupid of slot Native.selectby, then writes the
        /// record with opcode 208 to deviceIndex. A negative index returns before any change or
        /// transfer. Index 0 clears the group to 0xFF. Index 89 and up puts 0x84 then
        /// iconindex[index - 89] in bytes 0–1. Index 1–88 puts 0x84, 0x22 and iconindex[index] in
        /// bytes 0–2.
        /// </summary>
        public void save_K7_keymapping(int buttonG, int selectedMacroIndex, int deviceIndex)
        {
            if (selectedMacroIndex < 0)
                return;
            if (selectedMacroIndex == 0)
            {
                int arr_index = Native.groupid * 8;
                Native.keyaddress[Native.selectby].DataBuf[arr_index] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 1] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 2] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 3] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 4] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 5] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 6] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 7] = 0xFF;
                Native.keyaddress[Native.selectby].ismacro[Native.groupid] = 0;
            }
            else if (selectedMacroIndex >= 89)
            {
                int arr_index = Native.groupid * 8;
                // For example, index 90 reads iconindex[1], so index - 89 must fall within
                // iconindex.
                byte seg = (byte)iconindex[selectedMacroIndex - 89];
                Native.keyaddress[Native.selectby].DataBuf[arr_index] = 0x84;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 1] = seg;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 2] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 3] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 4] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 5] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 6] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 7] = 0xFF;
                Native.keyaddress[Native.selectby].ismacro[Native.groupid] = 1;
            }
            else
            {
                int arr_index = Native.groupid * 8;
                Native.keyaddress[Native.selectby].DataBuf[arr_index] = 0x84;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 1] = 0x22;
                // For example, index 5 gives bytes 84 22 followed by iconindex[5], with the rest
                // 0xFF.
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 2] = (byte)iconindex[selectedMacroIndex];
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 3] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 4] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 5] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 6] = 0xFF;
                Native.keyaddress[Native.selectby].DataBuf[arr_index + 7] = 0xFF;
                Native.keyaddress[Native.selectby].ismacro[Native.groupid] = 1;
            }

            byte[] CmdBuf = new byte[9];
            byte[] WriteData = new byte[65];
            Parallel.For(0, 64, (index) =>
            {
                WriteData[index] = 0x00;
            });

            Parallel.For(0, 8, (index) =>
            {
                CmdBuf[index] = initialValue;
            });

            CmdBuf[0] = 2;
            CmdBuf[1] = 208;
            CmdBuf[2] = (byte)Native.selectby;
            IntPtr intPtr = Win32.GetProcAddress(NorranoDeviceDLL, "ReadWriteBulkRW");
            ReadWriteBulkRW readWriteBulkRW = (ReadWriteBulkRW)Marshal.GetDelegateForFunctionPointer(intPtr, typeof(ReadWriteBulkRW));
            for (int i = 0; i < 65; i++)
                WriteData[i] = Native.keyaddress[Native.selectby].DataBuf[i];
            readWriteBulkRW(CmdBuf, WriteData, true, deviceIndex);
        }

        private void PopulateBasics()
        {
            // Forwards to CypressController.
            CypressController.PopulateBasics();
        }

        /// <summary>
        /// Adds 96 entries numbered 1–96 to _Keymapping. Each entry is named by
        /// Native.keyMapping[i] and pictured by Mapping\i.jpg under a relative pics path, so
        /// Native.keyMapping needs at least 96 entries.
        /// </summary>
        private void PopulateKeymapping()
        {
            BitmapImage imageBitmap = null;
            int iempty = 0;
            for (int i = 0; i < 96; i++)
            {
                imageBitmap = new BitmapImage(new Uri("..\\pics\\Mapping\\" + i.ToString() + ".jpg", UriKind.Relative));
                _Keymapping.Add(new HotkeyMacro((i + 1).ToString(), Native.keyMapping[i], imageBitmap, (iempty).ToString(), "1"));
            }
        }

        /// <summary>
        /// Shows the keyboard dialog together with the IronShield2 and IronShield3 overlays. When
        /// the OS language string contains TW, the title switches to a named font at size 16; when
        /// isP64 is set, the dialog shifts 120 units left. Neither change is undone here, so a
        /// later call without the condition keeps them.
        /// </summary>
        public void setKeyboardDialog()
        {
            if (Native.osLanguage.Contains("TW"))
            {
                keyTitle.FontFamily = new System.Windows.Media.FontFamily("新細明體");
                keyTitle.FontSize = 16;
            }
            KeyboardDialog.Visibility = Visibility.Visible;
            IronShield2.Visibility = Visibility.Visible;
            IronShield3.Visibility = Visibility.Visible;

            if (isP64)
            {
                KeyboardDialog.Margin = new Thickness(-120,0,0,0);
            }
        }

        #endregion RAWInput
    }
}
