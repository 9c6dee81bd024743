/*
 * Reads one button's macro from the device in 64-byte chunks through a native bulk read function,
 * then decodes the bytes into display rows. The two full loaders fill the shared Macrotemp buffer
 * with up to 4096 bytes. They set optionRun and optionTimePeriod from the first byte, then walk
 * the remaining bytes record by record and append a HotkeyMacro to _MacroDetails for each
 * recognised record. Key records go through MapCodeMKandHW and a key-name lookup, pointer records
 * are scaled by Native.realX and Native.realY, and the row images come from the fields Init_Images
 * assigns. The X7 loaders pass their work to MacroService, and the remaining methods stop
 * recording, place, drag and close the window, and render an element to a bitmap.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ObvoTra
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds _MacroDetails for button btnindex, addressing the device in Native.currentId
        /// rather than a parameter. The list is cleared before any device access, so an exception
        /// during the read leaves it empty. Here mouse opcodes 18 and 27 show imgMouseDown and
        /// imgMouseUp, and the other five-byte mouse opcodes from 20 on show resd.
        /// </summary>
        public void LoadMacroData_holtek(int btnindex)
        {
            _MacroDetails.Clear();
            // One image instance is built per call and shared by every row that uses resd.
            var resd = new BitmapImage(new Uri("Pics\\Hotkey\\2X-Speed.png", UriKind.Relative));
            // The export is looked up in the NorranoDeviceDLL handle on every call. If it is
            // missing, GetProcAddress returns IntPtr.Zero and GetDelegateForFunctionPointer throws
            // ArgumentNullException before anything is read.
            IntPtr itPointer = Win32.GetProcAddress(this.NorranoDeviceDLL, "ReadWriteBulkRW");
            ReadWriteBulkRW ReadWriteBulkRWprocAddr = (ReadWriteBulkRW)Marshal.GetDelegateForFunctionPointer(itPointer, typeof(ReadWriteBulkRW));
            // WriteData receives each 64-byte chunk. Only the first six of command's nine bytes
            // are set below, and the other three stay zero.
            byte[] WriteData = new byte[64];
            byte[] command = new byte[9];
            // Each iteration writes only its own index, so the parallel writes never touch the
            // same element.
            Parallel.For(0, this.size - 1, delegate (int index)
            {
                WriteData[index] = this.initialValue;
            });
            // Resets the shared Macrotemp buffer so that bytes from a previously loaded button
            // cannot be parsed as part of this one.
            Parallel.For(0, 4095, delegate (int index)
            {
                this.Macrotemp[index] = this.initialValue;
            });
            // copyIndex grows by 64 per chunk, so chunk i lands at Macrotemp[i*64] through
            // Macrotemp[i*64+63], and all 64 chunks together fill indices 0 to 4095.
            int copyIndex = 0;
            for (int i = 0; i < 64; i++)
            {
                // Each button owns a 4096-byte block on the device, and i picks the 64-byte chunk
                // inside it. Example: btnindex 2 and i 3 give 2*4096 + 3*64 = 8384, which is
                // 0x0020C0.
                uint offset = (uint)(btnindex * 4096 + i * 64);
                command[0] = 0x03;
                command[1] = 0x92;
                // The address is sent high byte first. For 8384 the three bytes are 0x00, 0x20 and
                // 0xC0, and anything above 24 bits is dropped by the byte casts.
                command[2] = (byte)(offset >> 16);
                command[3] = (byte)(offset >> 8);
                command[4] = (byte)offset;
                // 0x40 is 64, the same as the length of WriteData.
                command[5] = 0x40;

                // Each call refills WriteData with the chunk at offset, and the bytes are copied
                // out before the next call overwrites them.
                ReadWriteBulkRWprocAddr(command, WriteData, false, Native.currentId);
                // If the first six bytes of a chunk all equal 0xFF, setting i to 64 ends the
                // read loop. That chunk is still copied and the 10 ms pause still runs; everything
                // after it keeps the fill value.
                if (WriteData[0] == initialValue && WriteData[1] == initialValue && WriteData[2] == initialValue && WriteData[3] == initialValue &&
                    WriteData[4] == initialValue && WriteData[5] == initialValue)
                {
                    i = 64;
                }
                for (int j = 0; j < 64; j++)
                {
                    Macrotemp[copyIndex] = WriteData[j];
                    copyIndex++;
                }
                // Blocks the calling thread for 10 ms per chunk, so a full 64-chunk read spends at
                // least 640 ms sleeping on top of the device time.
                Thread.Sleep(10);
            }

            // num3 goes up by one for each row added, so after n rows it equals n - 1.
            int num3 = -1;
            // num is the read position. Macrotemp[0] is a header byte, and records start at index
            // 1.
            int num = 0;
            // The header picks optionRun and optionTimePeriod: 128-130 give run 0, 136-138 give
            // run 1, and 140-142 give run 2, with the period equal to the distance from the
            // group's first value. For example, 137 gives run 1 and period 1. Any other value
            // leaves both fields as they were.
            if (Macrotemp[num] == 128)
            {
                optionRun = 0;
                optionTimePeriod = 0;
            }
            else
            if (Macrotemp[num] == 129)
            {
                optionRun = 0;
                optionTimePeriod = 1;
            }
            else
            if (Macrotemp[num] == 130)
            {
                optionRun = 0;
                optionTimePeriod = 2;
            }
            else
            if (Macrotemp[num] == 136)
            {
                optionRun = 1;
                optionTimePeriod = 0;
            }
            else
            if (Macrotemp[num] == 137)
            {
                optionRun = 1;
                optionTimePeriod = 1;
            }
            else
            if (Macrotemp[num] == 138)
            {
                optionRun = 1;
                optionTimePeriod = 2;
            }
            else
            if (Macrotemp[num] == 140)
            {
                optionRun = 2;
                optionTimePeriod = 0;
            }
            else
            if (Macrotemp[num] == 141)
            {
                optionRun = 2;
                optionTimePeriod = 1;
            }
            else
            if (Macrotemp[num] == 142)
            {
                optionRun = 2;
                optionTimePeriod = 2;
            }

            // Each case moves num to its record's last byte, and the for increment then steps onto
            // the next opcode. Bytes that match no case, and opcodes 49, 66 and 81, advance by
            // one. The bound below 4033 keeps the longest record inside the buffer: a six-byte
            // record starting at 4032 reads up to 4037.
            for (num = 1; num < 4033; num++)
            {
                switch (Macrotemp[num])
                {
                    // Opcodes 17, 18, 27, 20, 29, 24, 33, 32, 41, 80 and 48 are five-byte records.
                    // num += 4 plus the loop increment skips four operand bytes without reading
                    // them. Each opcode shows one fixed MouseString entry, and index 1 is left for
                    // the opcode-26 record.
                    case 17:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0].ToString(), imgMouseDown, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 18:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2].ToString(), imgMouseDown, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 27:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3].ToString(), imgMouseUp, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 20:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[4].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 29:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[5].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 24:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[6].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 33:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[7].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 32:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[8].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 41:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[9].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 80:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[10].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 48:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[11].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    // A three-byte delay record in which only the first operand becomes the
                    // displayed value, so it ranges from 0 to 255. The second operand is read and
                    // stepped over. Example: operands 0x64, 0x00 put 100 between TimeStr[0] and
                    // TimeStr[1].
                    case 65:
                        {
                            byte[] delayBytes = new byte[2];
                            num++;
                            delayBytes[0] = Macrotemp[num];
                            int delay = Macrotemp[num];
                            num++;
                            delayBytes[1] = Macrotemp[num];
                            this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0].ToString() + delay.ToString() + Native.TimeStr[1].ToString(), imgTime, "", ""));
                            num3++;
                            break;
                        }

                    // A three-byte delay with the first operand as the high byte. Operands 0x01,
                    // 0xF4 give 1*256 + 244 = 500, and the range is 0 to 65535.
                    case 67:
                        {
                            byte[] delayBytes = new byte[2];
                            num++;
                            delayBytes[0] = Macrotemp[num];
                            num++;
                            delayBytes[1] = Macrotemp[num];
                            int low = delayBytes[1];
                            int high = delayBytes[0] * 256;
                            int delay = low + high;
                            this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0].ToString() + delay.ToString() + Native.TimeStr[1].ToString(), imgTime, "", ""));
                            num3++;
                            break;
                        }

                    // Key-press record. The hardware byte is mapped through MapCodeMKandHW, and
                    // the low byte of the result goes into bits 16-23 of itemp. Bit 24 (16777216)
                    // is added when any bit under mask 57344 (bits 13-15) is set in the mapped
                    // code. Example: a mapped code of 0xE01D gives 0x1D0000 and then 0x11D0000,
                    // which is passed to GetKeyNameText.
                    case 34:
                        {
                            num++;
                            ushort code = (ushort)MapCodeMKandHW(HWtoMK: true, Macrotemp[num]);
                            int itemp = ((int)code & 255) << 16;
                            if (((int)code & 57344) > 0)
                            {
                                itemp |= 16777216;
                            }
                            // A bare 0x450000 (low byte 0x45 with no bit 24) also gets bit 24 and
                            // becomes 0x1450000.
                            if (itemp == 4521984)
                            {
                                itemp |= 16777216;
                            }
                            if (itemp == 12910592)
                            {
                                itemp |= 4521984;
                            }
                            StringBuilder name = new StringBuilder(100);
                            GetKeyNameText(itemp, name, 100);
                            // If no name comes back, the row reads " Pause". In both branches the
                            // raw hardware byte, not the mapped code, is stored as the row's last
                            // field.
                            if (name.Length == 0)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Pause", imgKeyDown, "",
                                    Macrotemp[num].ToString()));
                            }
                            else
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " " + name.ToString(),
                                    imgKeyDown, "", Macrotemp[num].ToString()));
                            }
                            num3++;
                            // This second increment skips the record's third byte, so the loop
                            // increment lands on the next opcode. The third byte is never
                            // examined.
                            num++;
                            break;
                        }

                    // Carries a 16-bit consumer code with the low byte first: operands 0xE9, 0x00
                    // give 233. Only the low byte decides the branch, so a zero low byte is listed
                    // as a release with KeyboardStr[2] and no code, even when the high byte is
                    // nonzero. Otherwise the row is a press with KeyboardStr[1], and the decimal
                    // code is stored as its last field.
                    case 82:
                        {
                            byte[] codeBytes = new byte[2];
                            num++;
                            codeBytes[0] = Macrotemp[num];
                            num++;
                            codeBytes[1] = Macrotemp[num];
                            int low = codeBytes[0];
                            int high = codeBytes[1] * 256;
                            int consumerCode = low + high;
                            if (low == 0)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Multi-Media", imgMouseUp, "", ""));
                                num3++;
                            }
                            else
                            {
                                sc_convert_consumer_key(consumerCode);
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Multi-Media", imgMouseDown, "", consumerCode.ToString()));
                                num3++;
                            }
                            break;
                        }

                    // Opcodes 49, 66 and 81 add no row and are consumed as single bytes.
                    case 49:
                        break;

                    case 66:
                        break;

                    case 81:
                        break;

                    // Uses the same three-byte layout, byte order and press/release split as
                    // opcode 82.
                    case 50:
                        {
                            byte[] codeBytes = new byte[2];
                            num++;
                            codeBytes[0] = Macrotemp[num];
                            num++;
                            codeBytes[1] = Macrotemp[num];
                            int low = codeBytes[0];
                            int high = codeBytes[1] * 256;
                            int consumerCode = low + high;
                            if (low == 0)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Multi-Media", imgMouseUp, "", ""));
                                num3++;
                            }
                            else
                            {
                                sc_convert_consumer_key(consumerCode);
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Multi-Media", imgMouseDown, "", consumerCode.ToString()));
                                num3++;
                            }
                            break;
                        }

                    // The key-release counterpart of opcode 34. It uses the same itemp
                    // construction and three-byte length, and the row is labelled with
                    // KeyboardStr[2] and imgKeyUp.
                    case 40:
                        {
                            num++;
                            ushort code = (ushort)MapCodeMKandHW(HWtoMK: true, Macrotemp[num]);
                            int itemp = ((int)code & 255) << 16;
                            if (((int)code & 57344) > 0)
                            {
                                itemp |= 16777216;
                            }
                            if (itemp == 4521984)
                            {
                                itemp |= 16777216;
                            }
                            if (itemp == 12910592)
                            {
                                itemp |= 4521984;
                            }
                            StringBuilder name = new StringBuilder(100);
                            GetKeyNameText(itemp, name, 100);
                            if (name.Length == 0)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Pause", imgKeyUp, "",
                                    Macrotemp[num].ToString()));
                            }
                            else
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " " + name.ToString(), imgKeyUp, "",
                                    Macrotemp[num].ToString()));
                            }

                            num3++;
                            num++;
                            break;
                        }

                    case 26:
                        {
                            byte[] point = new byte[5];
                            num++;
                            point[0] = Macrotemp[num];
                            num++;
                            point[1] = Macrotemp[num];
                            num++;
                            point[2] = Macrotemp[num];
                            num++;
                            point[3] = Macrotemp[num];
                            num++;
                            point[4] = Macrotemp[num];
                            // This is a six-byte record: the opcode and five operand bytes. When
                            // all five operand bytes equal 0xFF, it is listed as
                            // MouseString[1] instead of a coordinate. Otherwise the fifth byte is
                            // read but not shown.
                            if (point[0] == initialValue && point[1] == initialValue && point[2] == initialValue &&
                                point[3] == initialValue && point[4] == initialValue)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1].ToString(), imgMouseUp, "", ""));
                                num3++;
                            }
                            else
                            {
                                // X comes from operands 1-2 and Y from operands 3-4, each
                                // little-endian. Each is scaled onto Native.realX or Native.realY
                                // with integer division, and then 1 is added to any nonzero raw
                                // value. Example: with realX 1920 and raw X 0x4000 (16384),
                                // 16384*1920/32767 truncates to 960 and becomes 961. With realY
                                // 1080, the same raw value gives 540 and then 541. A raw value of
                                // 0 stays 0.
                                int realX = Native.realX;
                                int realY = Native.realY;
                                byte xLow = point[0];
                                byte xHigh = point[1];
                                int rawX = xHigh * 256 + xLow;
                                int x = rawX * realX / 32767;
                                byte yLow = point[2];
                                byte yHigh = point[3];
                                int rawY = yHigh * 256 + yLow;
                                int y = rawY * realY / 32767;
                                if (xLow != 0 || xHigh != 0)
                                {
                                    x++;
                                }

                                if (yLow != 0 || yHigh != 0)
                                {
                                    y++;
                                }

                                // The row text reads like "X:961,Y:541" and is shown with
                                // imgXYPoint.
                                this._MacroDetails.Add(new HotkeyMacro("", "X:" + x.ToString() + ",Y:" + y.ToString(), imgXYPoint, "", ""));
                                num3++;
                            }

                            break;
                        }
                }
            }

        }
       
        
        /// <summary>
        /// Passes both arguments to MacroService and does not touch Macrotemp or the option fields
        /// here.
        /// </summary>
        public void LoadMacroData_X7_Cypress(int btnindex, int deviceIndex)
        {
            MacroService.LoadMacroData_X7_Cypress(btnindex, deviceIndex);
        }

        /// <summary>
        /// Passes both arguments to MacroService in the same way as the Cypress variant above.
        /// </summary>
        public void LoadMacroData_X7(int btnindex, int deviceIndex)
        {
            MacroService.LoadMacroData_X7(btnindex, deviceIndex);
        }

        /// <summary>
        /// Follows the same read-then-parse path as LoadMacroData_holtek, but the device comes from
        /// the caller's deviceIndex. Every five-byte mouse opcode except 17 is shown with resd, and
        /// 17 keeps imgMouseDown.
        /// </summary>
        public void LoadMacroData(int btnindex, int deviceIndex)
        {
            _MacroDetails.Clear();
            var resd = new BitmapImage(new Uri(@"..\Pics\Hotkey\2X-Speed.png", UriKind.Relative));
            // The native export is resolved again on every call, with the same
            // ArgumentNullException outcome if it is not found.
            IntPtr itPointer = Win32.GetProcAddress(this.NorranoDeviceDLL, "ReadWriteBulkRW");
            ReadWriteBulkRW ReadWriteBulkRWprocAddr = (ReadWriteBulkRW)Marshal.GetDelegateForFunctionPointer(itPointer, typeof(ReadWriteBulkRW));
            byte[] WriteData = new byte[64];
            byte[] command = new byte[9];
            // Because Macrotemp is shared with the other loader, this reset also discards whatever
            // that loader last read.
            Parallel.For(0, size - 1, index => WriteData[index] = this.initialValue);
            Parallel.For(0, 4095, index => Macrotemp[index] = this.initialValue);
            int copyIndex = 0;
            for (int i = 0; i < 64; i++)
            {
                // Example: btnindex 1 and i 0 give 4096, which is sent as 0x00, 0x10, 0x00.
                uint offset = (uint)(btnindex * 4096 + i * 64);
                command[0] = 0x03;
                command[1] = 0x92;
                command[2] = (byte)(offset >> 16);
                command[3] = (byte)(offset >> 8);
                command[4] = (byte)offset;
                command[5] = 0x40;

                // The device is chosen by deviceIndex, so the same button index can be read from
                // different devices.
                ReadWriteBulkRWprocAddr(command, WriteData, false, deviceIndex);
                // A chunk whose first six bytes all equal 0xFF ends the read after it has been
                // copied.
                if (WriteData[0] == initialValue && WriteData[1] == initialValue && WriteData[2] == initialValue && WriteData[3] == initialValue &&
                    WriteData[4] == initialValue && WriteData[5] == initialValue)
                {
                    i = 64;
                }
                for (int j = 0; j < 64; j++)
                {
                    Macrotemp[copyIndex] = WriteData[j];
                    copyIndex++;
                }
                // Adds up to 640 ms of sleeping to a full read, during which the calling thread
                // does nothing else.
                Thread.Sleep(10);
            }

            int num3 = -1;
            int num = 0;
            // The header values and the resulting optionRun and optionTimePeriod pairs are the
            // same as in the Holtek loader.
            if (Macrotemp[num] == 128)
            {
                optionRun = 0;
                optionTimePeriod = 0;
            }
            else
            if (Macrotemp[num] == 129)
            {
                optionRun = 0;
                optionTimePeriod = 1;
            }
            else
            if (Macrotemp[num] == 130)
            {
                optionRun = 0;
                optionTimePeriod = 2;
            }
            else
            if (Macrotemp[num] == 136)
            {
                optionRun = 1;
                optionTimePeriod = 0;
            }
            else
            if (Macrotemp[num] == 137)
            {
                optionRun = 1;
                optionTimePeriod = 1;
            }
            else
            if (Macrotemp[num] == 138)
            {
                optionRun = 1;
                optionTimePeriod = 2;
            }
            else
            if (Macrotemp[num] == 140)
            {
                optionRun = 2;
                optionTimePeriod = 0;
            }
            else
            if (Macrotemp[num] == 141)
            {
                optionRun = 2;
                optionTimePeriod = 1;
            }
            else
            if (Macrotemp[num] == 142)
            {
                optionRun = 2;
                optionTimePeriod = 2;
            }

            // The walk and its bounds match the Holtek loader, so a given byte stream yields the
            // same sequence of rows apart from the images chosen for mouse opcodes.
            for (num = 1; num < 4033; num++)
            {
                switch (Macrotemp[num])
                {
                    case 17:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0].ToString(), imgMouseDown, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 18:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 27:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 20:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[4].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 29:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[5].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 24:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[6].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 33:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[7].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 32:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[8].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 41:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[9].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 80:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[10].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    case 48:
                        this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[11].ToString(), resd, "", ""));
                        num3++;
                        num += 4;
                        break;

                    // Only the first operand is shown: 0xC8, 0x03 display 200.
                    case 65:
                        {
                            byte[] delayBytes = new byte[2];
                            num++;
                            delayBytes[0] = Macrotemp[num];
                            int delay = Macrotemp[num];
                            num++;
                            delayBytes[1] = Macrotemp[num];
                            this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0].ToString() + delay.ToString() + Native.TimeStr[1].ToString(), imgTime, "", ""));
                            num3++;
                            break;
                        }

                    // The first operand is the high byte: 0x03, 0xE8 display 3*256 + 232 = 1000.
                    case 67:
                        {
                            byte[] delayBytes = new byte[2];
                            num++;
                            delayBytes[0] = Macrotemp[num];
                            num++;
                            delayBytes[1] = Macrotemp[num];
                            int low = delayBytes[1];
                            int high = delayBytes[0] * 256;
                            int delay = low + high;
                            this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0].ToString() + delay.ToString() + Native.TimeStr[1].ToString(), imgTime, "", ""));
                            num3++;
                            break;
                        }

                    // Builds itemp the same way as the Holtek press case, with bit 24 added under
                    // mask 57344 and for a bare 0x450000.
                    case 34:
                        {
                            num++;
                            ushort code = (ushort)MapCodeMKandHW(HWtoMK: true, Macrotemp[num]);
                            int itemp = ((int)code & 255) << 16;
                            if (((int)code & 57344) > 0)
                            {
                                itemp |= 16777216;
                            }
                            if (itemp == 4521984)
                            {
                                itemp |= 16777216;
                            }
                            if (itemp == 12910592)
                            {
                                itemp |= 4521984;
                            }
                            StringBuilder name = new StringBuilder(100);
                            GetKeyNameText(itemp, name, 100);
                            if (name.Length == 0)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Pause", imgKeyDown, "",
                                    Macrotemp[num].ToString()));
                            }
                            else
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " " + name.ToString(),
                                    imgKeyDown, "", Macrotemp[num].ToString()));
                            }
                            num3++;
                            num++;
                            break;
                        }

                    // Low byte first: 0xCD, 0x00 form 205, which sc_convert_consumer_key maps to
                    // 179.
                    case 82:
                        {
                            byte[] codeBytes = new byte[2];
                            num++;
                            codeBytes[0] = Macrotemp[num];
                            num++;
                            codeBytes[1] = Macrotemp[num];
                            int low = codeBytes[0];
                            int high = codeBytes[1] * 256;
                            int consumerCode = low + high;
                            if (low == 0)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Multi-Media", imgMouseUp, "", ""));
                                num3++;
                            }
                            else
                            {
                                sc_convert_consumer_key(consumerCode);
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Multi-Media", imgMouseDown, "", consumerCode.ToString()));
                                num3++;
                            }
                            break;
                        }

                    case 49:
                        break;

                    case 66:
                        break;

                    case 81:
                        break;

                    // Follows the same consumer-code layout as opcode 82, with the zero-low-byte
                    // row treated as a release.
                    case 50:
                        {
                            byte[] codeBytes = new byte[2];
                            num++;
                            codeBytes[0] = Macrotemp[num];
                            num++;
                            codeBytes[1] = Macrotemp[num];
                            int low = codeBytes[0];
                            int high = codeBytes[1] * 256;
                            int consumerCode = low + high;
                            if (low == 0)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Multi-Media", imgMouseUp, "", ""));
                                num3++;
                            }
                            else
                            {
                                sc_convert_consumer_key(consumerCode);
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Multi-Media", imgMouseDown, "", consumerCode.ToString()));
                                num3++;
                            }
                            break;
                        }

                    // Key-release record: three bytes, labelled with KeyboardStr[2] and imgKeyUp,
                    // and the raw hardware byte kept as the last field.
                    case 40:
                        {
                            num++;
                            ushort code = (ushort)MapCodeMKandHW(HWtoMK: true, Macrotemp[num]);
                            int itemp = ((int)code & 255) << 16;
                            if (((int)code & 57344) > 0)
                            {
                                itemp |= 16777216;
                            }
                            if (itemp == 4521984)
                            {
                                itemp |= 16777216;
                            }
                            if (itemp == 12910592)
                            {
                                itemp |= 4521984;
                            }
                            StringBuilder name = new StringBuilder(100);
                            GetKeyNameText(itemp, name, 100);
                            if (name.Length == 0)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Pause", imgKeyUp, "",
                                    Macrotemp[num].ToString()));
                            }
                            else
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " " + name.ToString(), imgKeyUp, "",
                                    Macrotemp[num].ToString()));
                            }
                            num3++;
                            num++;
                            break;
                        }

                    // Six-byte pointer record. If all five operands equal initialValue, the row
                    // shows MouseString[1] with imgMouseUp. Otherwise the row shows scaled
                    // coordinates.
                    case 26:
                        {
                            byte[] point = new byte[5];
                            num++;
                            point[0] = Macrotemp[num];
                            num++;
                            point[1] = Macrotemp[num];
                            num++;
                            point[2] = Macrotemp[num];
                            num++;
                            point[3] = Macrotemp[num];
                            num++;
                            point[4] = Macrotemp[num];
                            if (point[0] == initialValue && point[1] == initialValue && point[2] == initialValue &&
                                point[3] == initialValue && point[4] == initialValue)
                            {
                                this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1].ToString(), imgMouseUp, "", ""));
                                num3++;
                            }
                            else
                            {
                                // Example: with realX 1280 and raw X 8192, 8192*1280/32767
                                // truncates to 320 and becomes 321.
                                int realX = Native.realX;
                                int realY = Native.realY;
                                byte xLow = point[0];
                                byte xHigh = point[1];
                                int rawX = xHigh * 256 + xLow;
                                int x = rawX * realX / 32767;
                                byte yLow = point[2];
                                byte yHigh = point[3];
                                int rawY = yHigh * 256 + yLow;
                                int y = rawY * realY / 32767;
                                if (xLow != 0 || xHigh != 0)
                                {
                                    x++;
                                }

                                if (yLow != 0 || yHigh != 0)
                                {
                                    y++;
                                }

                                this._MacroDetails.Add(new HotkeyMacro("", "X:" + x.ToString() + ",Y:" + y.ToString(), imgXYPoint, "", ""));
                                num3++;
                            }

                            break;
                        }
                }
            }

        }
        /// <summary>
        /// Compares the code against 16 fixed inputs one after another and returns the paired
        /// output, or 0 for any other input. For example, 205 gives 179, 183 gives 178 and 176
        /// gives 206. Every output is below 256, so the ushort cast never changes the value.
        /// </summary>
        public ushort sc_convert_consumer_key(int key)
        {
            int num = 0;
            if (key == 176)
            {
                num = 206;
            }
            else if (key == 205)
            {
                num = 179;
            }
            else if (key == 402)
            {
                num = 183;
            }
            else if (key == 548)
            {
                num = 166;
            }
            else if (key == 549)
            {
                num = 167;
            }
            else if (key == 226)
            {
                num = 173;
            }
            else if (key == 394)
            {
                num = 180;
            }
            else if (key == 183)
            {
                num = 178;
            }
            else if (key == 547)
            {
                num = 172;
            }
            else if (key == 554)
            {
                num = 171;
            }
            else if (key == 545)
            {
                num = 170;
            }
            else if (key == 387)
            {
                num = 181;
            }
            else if (key == 233)
            {
                num = 175;
            }
            else if (key == 234)
            {
                num = 174;
            }
            else if (key == 181)
            {
                num = 176;
            }
            else if (key == 182)
            {
                num = 177;
            }
            return (ushort)num;
        }
        /// <summary>
        /// Scans the first 110 positions of the paired tables KBhwkey and KBMKkey. With HWtoMK
        /// true, it matches on KBhwkey and returns the KBMKkey value at the same index; with false,
        /// it does the reverse. The first match wins, so a repeated value always maps to its lowest
        /// index's partner, and no match returns 0. Both tables need at least 110 elements for an
        /// unmatched code to finish without an out-of-range exception.
        /// </summary>
        public int MapCodeMKandHW(bool HWtoMK, int code)
        {
            for (int i = 0; i < 110; i++)
            {
                if (HWtoMK)
                {
                    if (code == KBhwkey[i])
                    {
                        return KBMKkey[i];
                    }
                }
                else if (code == KBMKkey[i])
                {
                    return KBhwkey[i];
                }
            }
            return 0;
        }
        /// <summary>
        /// Assigns the six images the load methods attach to rows: key press, key release, mouse
        /// release, mouse press, coordinate and delay. All six are relative URIs under
        /// ..\pics\Hotkey. A load that runs before this gets whatever those fields held at that
        /// moment.
        /// </summary>
        private void Init_Images()
        {
            this.imgKeyDown = new BitmapImage(new Uri(@"..\pics\Hotkey\key-press.png", UriKind.Relative));
            this.imgKeyUp = new BitmapImage(new Uri(@"..\pics\Hotkey\key-release.png", UriKind.Relative));
            this.imgMouseUp = new BitmapImage(new Uri(@"..\pics\Hotkey\release.png", UriKind.Relative));
            this.imgMouseDown = new BitmapImage(new Uri(@"..\pics\Hotkey\click.png", UriKind.Relative));
            this.imgXYPoint = new BitmapImage(new Uri(@"..\pics\Hotkey\xy-axis-normal.png", UriKind.Relative));
            this.imgTime = new BitmapImage(new Uri(@"..\pics\Hotkey\time.png", UriKind.Relative));
        }
        /// <summary>
        /// The open page is chosen by a case-insensitive substring of the frame's source URI, and
        /// "editmacros" is tested first; it also matches the Krypton and Osmium editors, which have
        /// the same setStopRecord. If neither matches, nothing changes, so the switch and the back
        /// button stay as they are.
        /// </summary>
        private void StopRecord()
        {
            // Expects the frame to have navigated: a null CurrentSource makes the ToString call
            // throw NullReferenceException.
            if (f.CurrentSource.ToString().ToLower().Contains("editmacros"))
            {
                // setStopRecord is bound at run time through dynamic, so any page type with a
                // parameterless setStopRecord works. A page without one throws
                // RuntimeBinderException.
                dynamic em = f.Content;
                em.setStopRecord();
                // Both branches end the same way, with setOnOff(true) and then the back button
                // made visible again.
                setOnOff(true);
                this.btnBack.Visibility = Visibility.Visible;
            }
            else if (f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
            {
                // The direct cast throws InvalidCastException if a page whose source contains
                // "recordmacro" is not a RecordMacro.
                RecordMacro em = (RecordMacro)f.Content;
                em.setStopRecord();
                setOnOff(true);
                this.btnBack.Visibility = Visibility.Visible;
            }
        }
        private void SetMainPage()
        {

        }
        /// <summary>
        /// Moves the window with the pointer until the button is released. WPF throws
        /// InvalidOperationException from DragMove unless the left button is down, so this handler
        /// fits a left-button press.
        /// </summary>
        private void moveform(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Makes IronShield visible and switches CoverTimer on. Calling it again while both are
        /// already on changes nothing.
        /// </summary>
        public void setCover()
        {
            this.IronShield.Visibility = Visibility.Visible;
            this.CoverTimer.Enabled = true;
        }

        /// <summary>
        /// Calls the base handler first, then shuts down the whole application, so closing this
        /// window ends the process even if other windows are open.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Reads the machine model through WMI. Any model string without "37" gets the 544 x 673
        /// layout with its fixed margins, sets isP64 to true, and places the window 20 DIPs above
        /// centre. A model containing "37" keeps the current size, leaves isP64 untouched and uses
        /// y = 0.
        /// </summary>
        private void Reposition()
        {
            int y = 0;
            ModelNameFromWmi = Helper.GetModelName("SELECT * FROM Win32_ComputerSystem", "Model");
            if (!ModelNameFromWmi.ToUpper().Contains("37"))
            {
                Height = 673;
                Width = 544;
                y = -20;
                isP64 = true;
                this.viewer.Width = 544;
                this.btnShutdown.Margin = new Thickness(360, -55, 0, 0);
                this.modelName.Margin = new Thickness(0, 33, 0, 0);
                this.mainTab.Margin = new Thickness(-73, -5, 0, -2);
                this.toggleMicrokeys.Margin = new Thickness(320, 59, 44, 0);
                this.txtFwVersion.Margin = new Thickness(300, 622, 44, 0);
                this.txtVersion.Margin = new Thickness(460, 622, 44, 0);

                this.mainGridview.Height = 500;

            }
            double widthInDips = SystemParameters.PrimaryScreenWidth;
            double heightInDips = SystemParameters.PrimaryScreenHeight;
            // Centres on the primary screen in DIPs. Example: for a 1920 x 1080 screen and the 544
            // x 673 layout, Left = (1920 - 544)/2 = 688 and Top = (1080 - 673)/2 - 20 = 183.5.
            this.Left = (widthInDips - Width) / 2;
            this.Top = (heightInDips - Height) / 2 + (y);
        }
        /// <summary>
        /// Paints the element through a VisualBrush into a DrawingVisual rectangle and renders that
        /// into a new RenderTargetBitmap. At 96 dpi one DIP equals one pixel, so the bitmap matches
        /// the element's laid-out size with fractions truncated (200.6 becomes 200). ActualWidth
        /// and ActualHeight only hold real values after layout has run.
        /// </summary>
        public RenderTargetBitmap RenderBitmap(FrameworkElement element)
        {
            double x = 0;
            double y = 0;
            int pixelValueoflocationX = (int)element.ActualWidth;
            int pixelValueoflocationY = (int)element.ActualHeight;
            double dpiX = 96;
            double dpiY = 96;
            PixelFormat pixelFormat = PixelFormats.Default;
            // The brush draws the element's current appearance into a rectangle starting at 0,0,
            // so the element's position inside its parent does not shift the image.
            VisualBrush elementBrush = new VisualBrush(element);
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            drawingContext.DrawRectangle(elementBrush, null,
                new Rect(new System.Windows.Point(x, y), new System.Windows.Point(pixelValueoflocationX, pixelValueoflocationY)));
            drawingContext.Close();
            RenderTargetBitmap target = new RenderTargetBitmap(pixelValueoflocationX, pixelValueoflocationY, dpiX, dpiY, pixelFormat);
            target.Render(drawingVisual);
            return target;
        }
    }
}
