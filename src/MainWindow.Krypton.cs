using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ObvoTra
{
    public partial class MainWindow : Window
    {
        #region Krypton commands and memory map
        /// <summary>
        /// Byte 1 of every feature report sent through MouseController.i_send_command. A setting
        /// report carries the setting in byte 2, the stage or profile in byte 3 and its values from
        /// byte 4; Get replies with the values where Set sends them. A memory report carries the
        /// address in bytes 2-4 (high byte first), the count in byte 5 and the data from byte 6,
        /// in the request of a write and in the reply of a read.
        /// </summary>
        private enum KryptonCommand : byte
        {
            ReadEeprom = 0x01,
            WriteEeprom = 0x02,
            EraseEeprom = 0x03,
            GetSetting = 0x04,
            SetSetting = 0x05,
        }

        /// <summary>
        /// Byte 2 of a setting report, with the values that follow the index byte.
        /// </summary>
        private enum KryptonSetting : byte
        {
            Dpi = 0x01,             // stage 0-3: x, y (200 DPI units), step
            DpiIndex = 0x02,        // active stage
            ProfileCount = 0x03,
            ProfileIndex = 0x04,    // active profile 0-4
            ModeMask = 0x05,        // bits 0-4 = profile 1-5 disabled
            LedColor = 0x06,        // profile: r, g, b (levels 0-2)
            PollingTime = 0x07,     // 1-8 ms
            WheelLed = 0x08,        // brightness
            Hand = 0x09,            // 0 = right hand
        }

        /// <summary>
        /// Byte 0 of a button record; bytes 1-3 hold the value, high byte first: a step opcode of
        /// KryptonMouseSteps for a basic function, the macro's MacroAddress for a macro. An erased
        /// record (0xFF) names no function.
        /// </summary>
        private enum KryptonButton : byte
        {
            Basic = 0x01,
            Macro = 0x02,
        }

        private const int KryptonReportLength = 65;
        private const int KryptonChunk = KryptonReportLength - 6;
        private const int KryptonWriteDelay = 5;
        private const int KryptonEraseDelay = 500;
        private const int KryptonProfiles = 5;
        private const int KryptonKeyCount = 8;
        private const int KryptonMacros = 70;
        private const int MacroNameLength = 13;
        private const int MacroInfoLength = 16;
        private const int ButtonRecordLength = 4;
        private const int ButtonTable = 0x0480;
        private const int KryptonMacroSize = 0x600;

        /// <summary>
        /// Memory map: the 16-byte info records of the 70 macros from 0 (name in bytes 0-12, zero
        /// padded Big5; icon + 1 in byte 13), the 'macro used' bitmap at 0x460 (bit n % 8 of byte
        /// n / 8), the button records of the five profiles at 0x480, and from 0x800 the macro
        /// streams (header, steps, 0x00), 0x600 bytes each: 300 point steps take 1502. The whole
        /// map ends at 0x1AC00.
        /// </summary>
        public int[] MacroAddress = Enumerable.Range(0, KryptonMacros).Select(i => 0x0800 + i * KryptonMacroSize).ToArray();
        public int[] MacroInfoAddress = Enumerable.Range(0, KryptonMacros).Select(i => i * MacroInfoLength).ToArray();
        public int MacroState = 0x0460;
        public int Readbyte = (KryptonMacros + 7) / 8;
        public byte[] macrostatebuffer = new byte[(KryptonMacros + 7) / 8];

        /// <summary>
        /// The step opcodes of MacroService.DatatoTempbuffer_krypton for Native.MouseString[0..11].
        /// </summary>
        private static readonly byte[] KryptonMouseSteps = { 0x21, 0x41, 0x22, 0x42, 0x24, 0x44, 0x28, 0x48, 0x30, 0x50, 0x7F, 0x61 };
        /// <summary>
        /// The basic functions, as indexes into KryptonMouseSteps: the presses of buttons 1 to 5
        /// and the two wheel steps.
        /// </summary>
        private static readonly int[] KryptonBasicSteps = { 0, 2, 4, 6, 8, 10, 11 };

        public ObservableCollection<HotkeyMacro> _BasicsKrypton = new ObservableCollection<HotkeyMacro>();
        /// <summary>
        /// The button records of the five profiles as last read.
        /// </summary>
        private byte[] kryptonButtons = new byte[KryptonProfiles * KryptonKeyCount * ButtonRecordLength];

        private const uint SPI_GETWHEELSCROLLLINES = 0x68;
        private const uint SPI_SETWHEELSCROLLLINES = 0x69;
        private const uint SPIF_UPDATEINIFILE = 0x01;
        private const uint SPIF_SENDCHANGE = 0x02;

        [DllImport("user32.dll")]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref uint pvParam, uint fWinIni);
        #endregion

        #region Krypton transport
        /// <summary>
        /// Every report goes to _deviceHandleKrypton: only one Krypton handle is opened, so the
        /// device index the callers pass selects nothing.
        /// </summary>
        private byte[] KryptonSend(KryptonCommand command, int delay, params byte[] args)
        {
            byte[] dataIn = new byte[KryptonReportLength];
            byte[] dataOut = new byte[KryptonReportLength];
            dataIn[1] = (byte)command;
            args.CopyTo(dataIn, 2);
            MouseController.i_send_command(_deviceHandleKrypton, dataIn, dataOut, KryptonReportLength, delay);
            return dataOut;
        }

        /// <summary>
        /// Returns the values of a setting in the order Set_Setting sends them.
        /// </summary>
        private byte[] Get_Setting(KryptonSetting setting, int index)
        {
            return KryptonSend(KryptonCommand.GetSetting, 0, (byte)setting, (byte)index).Skip(4).ToArray();
        }

        private void Set_Setting(KryptonSetting setting, int index, params byte[] values)
        {
            KryptonSend(KryptonCommand.SetSetting, KryptonWriteDelay, new byte[] { (byte)setting, (byte)index }.Concat(values).ToArray());
        }

        /// <summary>
        /// Reads or writes length bytes from address, one chunk per report.
        /// </summary>
        private void KryptonEeprom(bool write, int address, byte[] data, int length)
        {
            for (int done = 0; done < length; done += KryptonChunk)
            {
                int count = Math.Min(KryptonChunk, length - done);
                int at = address + done;
                byte[] args = new byte[4 + count];
                args[0] = (byte)(at >> 16);
                args[1] = (byte)(at >> 8);
                args[2] = (byte)at;
                args[3] = (byte)count;
                if (write)
                    Array.Copy(data, done, args, 4, count);
                byte[] reply = KryptonSend(write ? KryptonCommand.WriteEeprom : KryptonCommand.ReadEeprom, write ? KryptonWriteDelay : 0, args);
                if (!write)
                    Array.Copy(reply, 6, data, done, count);
            }
        }

        private byte[] Read_From_Eeprom(int address, int length)
        {
            byte[] data = new byte[length];
            KryptonEeprom(false, address, data, length);
            return data;
        }

        public void Write_To_Eeprom(int deviceIndex, int address, byte value)
        {
            Write_To_Eeprom2(deviceIndex, address, new byte[] { value }, 1);
        }

        public void Write_To_Eeprom2(int deviceIndex, int address, byte[] data, int length)
        {
            KryptonEeprom(true, address, data, length);
        }

        /// <summary>
        /// Erased memory reads 0xFF, so the bitmap is written back cleared: no macro is in use.
        /// </summary>
        public void Erase_Krypton_Memory()
        {
            KryptonSend(KryptonCommand.EraseEeprom, KryptonEraseDelay);
            macrostatebuffer = new byte[Readbyte];
            Write_To_Eeprom2(Native.currentId, MacroState, macrostatebuffer, Readbyte);
        }

        public void SaveBackupDatatoFile(string fileName)
        {
            File.WriteAllBytes(fileName, Read_From_Eeprom(0, MacroAddress[KryptonMacros - 1] + KryptonMacroSize));
        }

        /// <summary>
        /// Writes a backup back from address 0 and reads the names, bitmap and buttons again.
        /// </summary>
        public void RestoreDatafromFile(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            Write_To_Eeprom2(Native.currentId, 0, data, data.Length);
            Load_Mouse_Settings();
        }
        #endregion

        #region Krypton settings
        public void Get_Dpi(int dev, byte index, ref byte x, ref byte y, ref byte step)
        {
            byte[] values = Get_Setting(KryptonSetting.Dpi, index);
            x = values[0];
            y = values[1];
            step = values[2];
        }

        public void Set_Dpi(int dev, byte index, byte x, byte y)
        {
            Set_Setting(KryptonSetting.Dpi, index, x, y);
        }

        /// <summary>
        /// Reads the stages from x to 3 into Native.StructDPI.
        /// </summary>
        public void Get_All_Available_Dpi(int dev, int x)
        {
            for (int i = x; i < 4; i++)
            {
                byte dpiX = 0, dpiY = 0, step = 0;
                Get_Dpi(dev, (byte)i, ref dpiX, ref dpiY, ref step);
                Native.StructDPI[i].x = dpiX;
                Native.StructDPI[i].y = dpiY;
                Native.StructDPI[i].step = step;
            }
        }

        public int Get_Dpi_Index(int dev)
        {
            return Get_Setting(KryptonSetting.DpiIndex, 0)[0];
        }

        public void Set_Dpi_Index(int dev, byte index)
        {
            Set_Setting(KryptonSetting.DpiIndex, 0, index);
        }

        public int Get_Profile_Count(int dev)
        {
            return Get_Setting(KryptonSetting.ProfileCount, 0)[0];
        }

        public int Get_Profile_Index(int dev)
        {
            return Get_Setting(KryptonSetting.ProfileIndex, 0)[0];
        }

        public void Set_Profile_Index(int dev, byte index)
        {
            Set_Setting(KryptonSetting.ProfileIndex, 0, index);
        }

        /// <summary>
        /// The same write as Set_Profile_Index; SettingsMode calls it under this name.
        /// </summary>
        public void Set_Profile_Index_Krypton(int dev, byte index)
        {
            Set_Profile_Index(dev, index);
        }

        public byte get_mode_mask(int dev)
        {
            return Get_Setting(KryptonSetting.ModeMask, 0)[0];
        }

        public void Set_Mode_Mask(int dev, int mask)
        {
            Set_Setting(KryptonSetting.ModeMask, 0, (byte)mask);
        }

        public void Get_Profile_Led_Color(int dev, int profile, ref byte r, ref byte g, ref byte b)
        {
            byte[] values = Get_Setting(KryptonSetting.LedColor, profile);
            r = values[0];
            g = values[1];
            b = values[2];
        }

        public void Set_Profile_Led_Color(int dev, int profile, byte r, byte g, byte b)
        {
            Set_Setting(KryptonSetting.LedColor, profile, r, g, b);
        }

        public int Get_Sensor_Polling_Time(int dev)
        {
            return Get_Setting(KryptonSetting.PollingTime, 0)[0];
        }

        public void set_sensor_polling_time(int dev, int ms)
        {
            Set_Setting(KryptonSetting.PollingTime, 0, (byte)ms);
        }

        public void set_wheel_led(int dev, int brightness)
        {
            Set_Setting(KryptonSetting.WheelLed, 0, (byte)brightness);
        }

        public int get_hand(int dev)
        {
            return Get_Setting(KryptonSetting.Hand, 0)[0];
        }

        public void set_hand(int dev, int hand)
        {
            Set_Setting(KryptonSetting.Hand, 0, (byte)hand);
        }

        /// <summary>
        /// The wheel lines are the system's setting, not the mouse's.
        /// </summary>
        public int Get_Wheel_Lines()
        {
            uint lines = 0;
            SystemParametersInfo(SPI_GETWHEELSCROLLLINES, 0, ref lines, 0);
            return (int)lines;
        }

        public void Set_Wheel_Lines(int lines)
        {
            uint unused = 0;
            SystemParametersInfo(SPI_SETWHEELSCROLLLINES, (uint)lines, ref unused, SPIF_UPDATEINIFILE | SPIF_SENDCHANGE);
        }
        #endregion

        #region Krypton macros and buttons
        /// <summary>
        /// Reads the active profile, the macro names and icons into Native.StructMacro, the 'macro
        /// used' bitmap, the macro list and the button records of the five profiles.
        /// </summary>
        public void Load_Mouse_Settings()
        {
            Native.CurrentProfile = Get_Profile_Index(Native.currentId);
            byte[] info = Read_From_Eeprom(MacroInfoAddress[0], KryptonMacros * MacroInfoLength);
            for (int i = 0; i < KryptonMacros; i++)
            {
                int start = i * MacroInfoLength, n = 0;
                // The name ends at the zero padding, or at 0xFF in erased memory.
                while (n < MacroNameLength && info[start + n] != 0x00 && info[start + n] != 0xFF)
                    n++;
                Native.StructMacro[i].MacroListString = Encoding.GetEncoding("Big5").GetString(info, start, n);
                Native.StructMacro[i].ImageIndex = info[start + MacroNameLength];
            }
            macrostatebuffer = Read_From_Eeprom(MacroState, Readbyte);
            MacroService.PopulateMacros();
            for (int profile = 0; profile < KryptonProfiles; profile++)
                LoadMouseButtonFunctionAll(profile);
        }

        /// <summary>
        /// Reads the button records of one profile and rebuilds its assignment list.
        /// </summary>
        public void LoadMouseButtonFunctionAll(int profile)
        {
            int length = KryptonKeyCount * ButtonRecordLength;
            Array.Copy(Read_From_Eeprom(ButtonTable + profile * length, length), 0, kryptonButtons, profile * length, length);
            FillProfileAssigns(profile);
        }

        public void assignProfileDetails_Krypton()
        {
            for (int profile = 0; profile < KryptonProfiles; profile++)
                FillProfileAssigns(profile);
        }

        /// <summary>
        /// A button shows the title of its macro in _MacrosKrypton or of its basic function in
        /// _BasicsKrypton.
        /// </summary>
        private void FillProfileAssigns(int profile)
        {
            ObservableCollection<ProfileAssign> assigns = new[] { _ProfileAssigns0, _ProfileAssigns1, _ProfileAssigns2, _ProfileAssigns3, _ProfileAssigns4 }[profile];
            if (_BasicsKrypton.Count < 1)
                PopulateBasics_Krypton();
            assigns.Clear();
            for (int key = 0; key < KryptonKeyCount; key++)
            {
                int at = (profile * KryptonKeyCount + key) * ButtonRecordLength;
                int value = (kryptonButtons[at + 1] << 16) | (kryptonButtons[at + 2] << 8) | kryptonButtons[at + 3];
                string functionName = "";
                if (kryptonButtons[at] == (byte)KryptonButton.Macro)
                    functionName = _MacrosKrypton[MacroService.MaptheMacroList(value)].Title;
                else if (kryptonButtons[at] == (byte)KryptonButton.Basic)
                    functionName = _BasicsKrypton[Array.IndexOf(KryptonBasicSteps, Array.IndexOf(KryptonMouseSteps, (byte)value))].Title;
                assigns.Add(new ProfileAssign(key, functionName));
            }
        }

        /// <summary>
        /// index is the SelectedIndex in _MacrosKrypton when isMacro, in _BasicsKrypton otherwise.
        /// The record is written only; the caller reads the assignments back.
        /// </summary>
        public void Set_Button_Function_Krypton(int deviceIndex, int profile, int keyIndex, bool isMacro, int index)
        {
            int value = isMacro ? MacroAddress[index] : KryptonMouseSteps[KryptonBasicSteps[index]];
            byte[] record = { (byte)(isMacro ? KryptonButton.Macro : KryptonButton.Basic), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
            int at = (profile * KryptonKeyCount + keyIndex) * ButtonRecordLength;
            Write_To_Eeprom2(deviceIndex, ButtonTable + at, record, ButtonRecordLength);
        }

        /// <summary>
        /// Decodes the stream DatatoTempbuffer_krypton wrote at MacroAddress[macroIndex] into
        /// _MacroDetails, with the titles and Ids that encoder parses back. Header 0x04-0x06 sets
        /// optionRun 0-2; decoding stops at the 0x00 terminator or an unknown opcode.
        /// </summary>
        public void MouseLoadMacroData(int macroIndex)
        {
            _MacroDetails.Clear();
            byte[] data = Read_From_Eeprom(MacroAddress[macroIndex], KryptonMacroSize);
            if (data[0] >= 0x04 && data[0] <= 0x06)
                optionRun = data[0] - 0x04;
            StringBuilder keyName = new StringBuilder(100);
            for (int i = 1; i < KryptonMacroSize && data[i] != 0x00; i++)
            {
                byte op = data[i];
                int mouse = Array.IndexOf(KryptonMouseSteps, op);
                if (mouse > -1)
                {
                    BitmapImage image = mouse < 4 ? (mouse % 2 == 0 ? imgMouseDown : imgMouseUp) : null;
                    _MacroDetails.Add(new HotkeyMacro("", Native.MouseString[mouse], image, "", ""));
                }
                else if (op == 0x83 || op == 0x84)
                {
                    // Key press or release with its code; the name is looked up as the other
                    // loaders do.
                    int code = data[++i];
                    int vk = MapCodeMKandHW(true, code);
                    int lParam = (vk & 0xff) << 16;
                    if ((vk & 0xE000) > 0 || lParam == 0x450000)
                        lParam |= 0x01000000;
                    if (lParam == 0xC50000)
                        lParam |= 0x450000;
                    keyName.Clear();
                    GetKeyNameText(lParam, keyName, 100);
                    string name = keyName.Length == 0 ? "Pause" : keyName.ToString();
                    if (op == 0x83)
                        _MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1] + " " + name, imgKeyDown, "", code.ToString()));
                    else
                        _MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2] + " " + name, imgKeyUp, "", code.ToString()));
                }
                else if (op == 0x85)
                {
                    // Consumer key, low byte first; 0x85 00 00 is its release.
                    int code = data[i + 1] + data[i + 2] * 256;
                    i += 2;
                    if (code == 0)
                        _MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2] + " Multi-Media", imgKeyUp, "", ""));
                    else
                        _MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1] + " Multi-Media", imgKeyDown, "", code.ToString()));
                }
                else if (op == 0xA0)
                {
                    // Point on the 0-32767 scale, x then y, low byte first; the +1 makes up for
                    // the truncation as in the other loaders.
                    int x = (data[i + 1] + data[i + 2] * 256) * Native.realX / 32767;
                    int y = (data[i + 3] + data[i + 4] * 256) * Native.realY / 32767;
                    if (data[i + 1] != 0 || data[i + 2] != 0)
                        x += 1;
                    if (data[i + 3] != 0 || data[i + 4] != 0)
                        y += 1;
                    i += 4;
                    _MacroDetails.Add(new HotkeyMacro("", "X:" + x.ToString() + ",Y:" + y.ToString(), imgXYPoint, "", ""));
                }
                else if (op == 0x88 || op == 0x89)
                {
                    // Delay: 0x88 with one byte, 0x89 with two, low byte first.
                    int delay = data[++i];
                    if (op == 0x89)
                        delay += data[++i] * 256;
                    _MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + delay.ToString() + Native.TimeStr[1], imgTime, "", ""));
                }
                else
                    break;
            }
        }
        #endregion
    }
}
