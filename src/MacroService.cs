using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using MouseKeyboardActivityMonitor;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ObvoTra
{
    public static class MacroService
    {
        #region cypress-macro

        /// <summary>
        /// Holds one macro image of 4096 bytes, the size of one button's region (0x1000). Loaders
        /// fill it with 0xFF and then copy device blocks into it in address order. Encoders fill it
        /// with 0xFF and then write opcodes from the front. The Cypress and Holtek writers send the
        /// bytes past the last step as well, so a stored record ends in 0xFF bytes, which is what
        /// the loaders test for when they decide to stop reading.
        /// </summary>
        internal static byte[] Macrotemp = new byte[4096];
        /// <summary>
        /// Write cursor of the encoders: the index of the next free byte in Macrotemp, and so also
        /// the number of bytes filled so far. Each encoder sets it before encoding and sets it back
        /// to 0 after sending. AddPacketHeaderIfDue reads it to decide where a Cypress packet
        /// boundary falls, so it must only ever advance one byte at a time during Cypress encoding.
        /// </summary>
        internal static int buffercount;
        /// <summary>
        /// This class's copy of the three prefix strings used in step titles: index 1 goes in front
        /// of press entries and index 2 in front of release entries. Most methods copy
        /// MainWindow._Window1.KeyboardStr into it first, because decoded titles and the encoders'
        /// substring searches must use the same text. DatatoTempbuffer_Holtek_Auto replaces indexes
        /// 1 and 2 with its own prefixes, and the copy keeps those values until another method
        /// copies over them.
        /// </summary>
        static string[] KeyboardStr = new string[3];
        static int vktemp;
        static int tempmessage;
        /// <summary>
        /// Preset value for fresh buffers. 0xFF is also the pad byte the encoders write after short
        /// opcodes, and a run of 0xFF in a block read from the device is what ends a load.
        /// </summary>
        internal static byte initialValue = 0xFF;
        /// <summary>
        /// Length in bytes of one HID data block and of one Holtek page; the loaders and writers
        /// pass it to Parallel.For when they preset 64-byte buffers.
        /// </summary>
        internal static int size = 64;

        /// <summary>
        /// Reads the macro stored for button btnindex from the Cypress device and rebuilds the
        /// editor's step list from it. The region starts at 0x19000 + btnindex * 0x1000 and is read
        /// as up to 64 blocks of 0x40 bytes; each block is requested with a write, fetched with a
        /// read and copied to Macrotemp at j * 64. Decoding then sets the run options from byte 0
        /// and turns the opcodes after offset 0x22 into HotkeyMacro entries, in stored order.
        /// </summary>
        public static void LoadMacroData_X7_Cypress(int btnindex, int deviceIndex)
        {
            //0x19000+0x1000*btnindex    +0x40*macronum
            KeyboardStr[0] = MainWindow._Window1.KeyboardStr[0];
            // The decoder builds press and release titles from these prefixes, and the encoders
            // later find the steps again by searching titles for the same strings, so both sides
            // must see identical text.
            KeyboardStr[1] = MainWindow._Window1.KeyboardStr[1];
            KeyboardStr[2] = MainWindow._Window1.KeyboardStr[2];

            // Entries are appended in stored order, so the list is emptied first; any unsaved
            // edits in it are dropped.
            MainWindow._Window1._MacroDetails.Clear();
            BitmapImage imgNull = null;

            // WriteData carries each block request and readData each reply; both arrays are reused
            // for all 64 blocks.
            byte[] WriteData = new byte[64], readData = new byte[64];
            Parallel.For(0, size - 1, index =>
            {
                WriteData[index] = initialValue;
            });

            // Macrotemp is preset so that blocks beyond the last one read stay 0xFF; 0xFF matches
            // no opcode in the decoder, so those bytes add no entries.
            Parallel.For(0, 4095, index =>
            {
                Macrotemp[index] = initialValue;
            });


            // Request header: bytes 0-2 are fixed at FF 4B 00 and bytes 3-5 carry the 24-bit
            // address, high byte first. DatatoTempbuffer_Cypress uses the same layout with 4C in
            // byte 1 when it writes packets.
            WriteData[0] = 0xFF; WriteData[1] = 0x4B; WriteData[2] = 0x00;
            for (int j = 0; j < 64; j++)
            {
                // Block address is the region base plus 0x40 per block. For btnindex 2 and j 3 it
                // is 0x19000 + 0x2000 + 0xC0 = 0x1B0C0, sent as 01 B0 C0.
                UInt32 u32EEPROMADD = (UInt32)(0x19000 + btnindex * 0x1000 + j * 0x40);
                WriteData[3] = (byte)(u32EEPROMADD >> 0x10);
                WriteData[4] = (byte)(u32EEPROMADD >> 0x8);
                WriteData[5] = (byte)(u32EEPROMADD);

                // The request is written first and the reply read afterwards. The 50 ms and 100 ms
                // pauses space the two transfers, so each block costs at least 150 ms and a full
                // 64-block read takes close to ten seconds.
                MainWindow._Window1.WriteToEPROM64_Cypress(ref WriteData);
                System.Threading.Thread.Sleep(50);
                Parallel.For(0, size - 1, index =>
                {
                    readData[index] = initialValue;
                });
                MainWindow._Window1.ReadFromEPROM64_Cypress(ref readData);
                System.Threading.Thread.Sleep(100);

                // A reply that agrees with the request in four or more of its first six bytes is
                // treated as an echo of the command rather than as data.
                int iComResult = 0;
                for (int k = 0; k < 6; k++)
                {
                    if (readData[k] == WriteData[k])
                        iComResult++;
                }
                if (iComResult > 3)
                {
                    // j-- cancels the loop's increment, so the same block is requested again on
                    // the next pass; nothing caps the number of repeats.
                    j--;
                }
                else
                {
                    for (int i = 0; i < 64; i++)
                    {
                        // Block j lands at Macrotemp[j * 64], so blocks are laid end to end in
                        // address order.
                        Macrotemp[i + j * 64] = readData[i];
                    }

                    // When bytes 58-63 of the block are all 0xFF, this block is taken as the last
                    // one holding data. It has already been copied above, and setting j to 64 ends
                    // the loop after this pass.
                    if (readData[63] == 0xFF && readData[62] == 0xFF && readData[61] == 0xFF && readData[60] == 0xFF && readData[59] == 0xFF && readData[58] == 0xFF)
                    {
                        j = 64;
                    }
                }
            }

            // Counts decoded entries: it starts at -1 and every added entry raises it by one, so
            // after decoding it is the index of the last entry.
            int bufindex = -1;

            // Walks the image byte by byte up to 0xFC1. Each case moves i past its own operands,
            // and the loop's i++ then steps past the last byte consumed, so the next pass lands on
            // the next opcode. A byte that matches no case, such as 0xFF filler, is stepped over
            // alone.
            for (int i = 0; i < 0xFC1; i++)
            {
                // Byte 0 is the run-option byte, which DatatoTempbuffer_Cypress writes as the
                // first payload byte of its first packet. The high nibble is 8; bit 3 with bit 2
                // clear gives optionRun 1, bits 2 and 3 both set give optionRun 2, and the low two
                // bits give optionTimePeriod. Example: 0x8D is 1000 1101, so optionRun 2 and
                // optionTimePeriod 1. Any other value leaves both options as they were.
                if (i == 0)
                {
                    if (Macrotemp[i] == 0x80)
                    {
                        MainWindow._Window1.optionRun = 0;
                        MainWindow._Window1.optionTimePeriod = 0;
                    }
                    else if (Macrotemp[i] == 0x81)
                    {
                        MainWindow._Window1.optionRun = 0;
                        MainWindow._Window1.optionTimePeriod = 1;
                    }
                    else if (Macrotemp[i] == 0x82)
                    {
                        MainWindow._Window1.optionRun = 0;
                        MainWindow._Window1.optionTimePeriod = 2;
                    }
                    else if (Macrotemp[i] == 0x88)
                    {
                        MainWindow._Window1.optionRun = 1;
                        MainWindow._Window1.optionTimePeriod = 0;
                    }
                    else if (Macrotemp[i] == 0x89)
                    {
                        MainWindow._Window1.optionRun = 1;
                        MainWindow._Window1.optionTimePeriod = 1;
                    }
                    else if (Macrotemp[i] == 0x8A)
                    {
                        MainWindow._Window1.optionRun = 1;
                        MainWindow._Window1.optionTimePeriod = 2;
                    }
                    else if (Macrotemp[i] == 0x8C)
                    {
                        MainWindow._Window1.optionRun = 2;
                        MainWindow._Window1.optionTimePeriod = 0;
                    }
                    else if (Macrotemp[i] == 0x8D)
                    {
                        MainWindow._Window1.optionRun = 2;
                        MainWindow._Window1.optionTimePeriod = 1;
                    }
                    else if (Macrotemp[i] == 0x8E)
                    {
                        MainWindow._Window1.optionRun = 2;
                        MainWindow._Window1.optionTimePeriod = 2;
                    }
                }

                // Step opcodes start after offset 0x22. Each Cypress packet is a 7-byte header
                // plus 32 payload bytes stored 0x20 apart, so offsets 0-31 come from the first
                // packet (option byte, 12 name bytes, 0xCC, 0xFF pad) and offsets 32-34 from the
                // three 0xFF bytes the writer puts before the first step; the first step sits at
                // 0x23.
                if (i > 0x22)
                {
                    // Receives the key name from GetKeyNameText1, up to 100 characters; a new
                    // builder each pass keeps one step's name out of the next.
                    StringBuilder asciiChar = new StringBuilder(100);
                    switch (Macrotemp[i])
                    {
                        // These three opcodes are recognised but produce no entry; only the opcode
                        // byte itself is passed over.
                        case 0x51:

                        case 0x42:

                        case 0x31:

                            break;
                        case 0x50:
                            {
                                // MouseString[10] steps are stored as 0x50 followed by five 0xFF
                                // bytes. i + 4 plus the loop's increment skips the opcode and four
                                // of the pads; the fifth pad matches no case and is stepped over
                                // on the next pass.
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[10].ToString(), imgNull, "", ""));
                                bufindex += 1;
                                i = i + 4;

                                break;
                            }

                        case 0x30:
                            {
                                // 0x30 is what the encoders write for MouseString[11]; it has the
                                // same six-byte layout and the same skip as 0x50.
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[11].ToString(), imgNull, "", ""));
                                bufindex += 1;
                                i = i + 4;

                                break;
                            }
                        // Short delay: one value byte and one spare byte, which the encoders fill
                        // with 0x00. Only the first byte is shown, so the range is 0-255; the
                        // encoders switch to 0x43 for larger values. Example: 41 64 00 is shown as
                        // TimeStr[0] + "100" + TimeStr[1].
                        case 0x41:
                            {
                                i++;
                                byte[] ByteBuffer = new byte[2];
                                ByteBuffer[0] = Macrotemp[i];
                                int delay = Macrotemp[i];
                                i++;
                                ByteBuffer[1] = Macrotemp[i];

                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + delay.ToString() + Native.TimeStr[1], MainWindow._Window1.imgTime, "", ""));
                                bufindex += 1;
                                break;
                            }


                        // Long delay: two bytes, high byte first, the order
                        // DatatoTempbuffer_Cypress uses when it writes 0x43. Example: 43 03 E8
                        // gives 3 * 256 + 232 = 1000.
                        case 0x43:
                            {
                                byte[] ByteBuffer = new byte[2];
                                i++;
                                ByteBuffer[0] = Macrotemp[i];
                                i++;
                                ByteBuffer[1] = Macrotemp[i];
                                int low = ByteBuffer[1];
                                int high = ByteBuffer[0]; high *= 256;
                                int HL = low + high;



                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + HL.ToString() + Native.TimeStr[1], MainWindow._Window1.imgTime, "", ""));
                                bufindex += 1;
                                break;
                            }

                        // Consumer press, code stored low byte first. A zero first byte is shown
                        // as a release entry; a press keeps the code as its Id.
                        case 0x32:	//CONSUMER_CONTROL_DOWN
                            {

                                byte[] ByteBuffer = new byte[2];
                                i++;
                                ByteBuffer[0] = Macrotemp[i];
                                i++;
                                ByteBuffer[1] = Macrotemp[i];

                                int a = ByteBuffer[0];

                                int low = ByteBuffer[0];
                                int high = ByteBuffer[1]; high *= 256;
                                int HL = low + high;
                                if (a == 0x00)
                                {
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Multi-Media", MainWindow._Window1.imgMouseUp, "", ""));
                                    bufindex += 1;

                                }
                                else
                                {
                                    // sc_convert_consumer_key is called with the code before the
                                    // entry is added. The Id keeps the decimal code, which the
                                    // encoders parse with Convert.ToInt32 and compare against
                                    // their consumer-code list. Example: 32 E9 00 gives HL 233 and
                                    // an entry with Id "233".
                                    MainWindow._Window1.sc_convert_consumer_key(HL);
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Multi-Media", MainWindow._Window1.imgMouseDown, "", HL.ToString()));
                                    bufindex += 1;
                                }

                                break;
                            }
                        // Key press: one code byte followed by one pad byte, 0xFF from the
                        // encoders. The code is mapped by MapCodeMKandHW only to look up a name;
                        // the raw stored byte goes into the entry's Id, so a later save writes
                        // back the same byte.
                        case 0x22:	//KEYBOARD_KEY_DOWN
                            {
                                i++;

                                int vk = MainWindow._Window1.MapCodeMKandHW(true, Macrotemp[i]);
                                // The mapped value is packed like a Windows key-message lParam:
                                // its low byte becomes the scan code in bits 16-23, and bit 24
                                // marks an extended key. Example: vk 0xE04B gives 0x4B0000, and
                                // because bits in 0xE000 are set, 0x014B0000.
                                int scanmkCode1 = (vk & 0xff) << 16;


                                if ((vk & 0xE000) > 0)
                                {
                                    scanmkCode1 |= 0x01000000;
                                }
                                if (scanmkCode1 == 0x450000)
                                {
                                    scanmkCode1 |= 0x01000000;
                                }
                                if (scanmkCode1 == 0xC50000)
                                {
                                    scanmkCode1 |= 0x00450000;
                                }


                                // GetKeyNameText1 writes the key's name into asciiChar, at most
                                // 100 characters.
                                MainWindow._Window1.GetKeyNameText1(scanmkCode1, asciiChar, 100);

                                // When no name comes back the entry is labelled Pause. The
                                // encoders write code 0x48 for any key title containing Pause,
                                // whatever its Id.
                                if (asciiChar.Length == 0)
                                {
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Pause", MainWindow._Window1.imgKeyDown, "", Macrotemp[i].ToString()));

                                }
                                else
                                {
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " " + asciiChar.ToString(), MainWindow._Window1.imgKeyDown, "", Macrotemp[i].ToString()));
                                }
                                bufindex += 1;

                                // Skips the pad byte after the code; with the loop's increment the
                                // next pass lands on the byte after the pad.
                                i++;
                                break;

                            }
                        // Key release: the same two-byte layout and name lookup as a press, titled
                        // with KeyboardStr[2] and shown with the key-up icon.
                        case 0x28:	//KEYBOARD_KEY_UP
                            {

                                i++;

                                int vk = MainWindow._Window1.MapCodeMKandHW(true, Macrotemp[i]);
                                int scanmkCode1 = (vk & 0xff) << 16;


                                if ((vk & 0xE000) > 0)
                                {
                                    scanmkCode1 |= 0x01000000;
                                }
                                if (scanmkCode1 == 0x450000)
                                {
                                    scanmkCode1 |= 0x01000000;
                                }
                                if (scanmkCode1 == 0xC50000)
                                {
                                    scanmkCode1 |= 0x00450000;
                                }
                                MainWindow._Window1.GetKeyNameText1(scanmkCode1, asciiChar, 100);

                                if (asciiChar.Length == 0)
                                {
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Pause", MainWindow._Window1.imgKeyUp, "", Macrotemp[i].ToString()));

                                }
                                else
                                {
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " " + asciiChar.ToString(), MainWindow._Window1.imgKeyUp, "", Macrotemp[i].ToString()));
                                }
                                bufindex += 1;

                                i++;
                                break;

                            }
                        // Absolute pointer position: five bytes, X low and high, Y low and high,
                        // then a pad. The encoders write all five as 0xFF for MouseString[1], so
                        // that pattern is shown as that mouse step instead of as a point.
                        case 0x1A:	//XY-Point
                            {

                                byte[] XY = new byte[5];
                                i++;
                                XY[0] = Macrotemp[i];
                                i++;
                                XY[1] = Macrotemp[i];
                                i++;
                                XY[2] = Macrotemp[i];
                                i++;
                                XY[3] = Macrotemp[i];
                                i++;
                                XY[4] = Macrotemp[i];
                                if (XY[0] == 0xFF && XY[1] == 0xFF && XY[2] == 0xFF & XY[3] == 0xFF && XY[4] == 0xFF)
                                {
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1].ToString(), MainWindow._Window1.imgMouseUp, "", ""));
                                    bufindex += 1;
                                    break;
                                }

                                // Stored coordinates run 0-32767 and are scaled to Native.realX
                                // and Native.realY with integer division, then raised by one
                                // unless the stored value was 0. Example: X bytes 00 40 give
                                // 16384; with realX 1920, 16384 * 1920 / 32767 = 960, shown as
                                // 961.
                                int realX = Native.realX, realY = Native.realY;
                                byte x0 = XY[0];
                                byte x1 = XY[1]; int x1x0 = x1 * 256 + x0;
                                int tempX = x1x0 * realX / 32767;

                                byte y0 = XY[2];
                                byte y1 = XY[3]; int y1y0 = y1 * 256 + y0;
                                int tempY = y1y0 * realY / 32767;

                                if (x0 != 0 || x1 != 0)
                                    tempX += 1;
                                if (y0 != 0 || y1 != 0)
                                    tempY += 1;

                                // The encoders parse this title back using the comma and the Y:
                                // marker, so the X:<x>,Y:<y> format must stay as it is.
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", "X:" + tempX.ToString() + ",Y:" + tempY.ToString(), MainWindow._Window1.imgXYPoint, "", ""));
                                bufindex += 1;
                                break;

                            }





                        // Mouse opcodes map to MouseString entries: 0x11 to [0], 0x12 to [2], 0x1B
                        // to [3], 0x14 to [4], 0x1D to [5], 0x18 to [6], 0x21 to [7], 0x20 to [8],
                        // 0x29 to [9], 0x50 to [10], 0x30 to [11]; [1] is the all-0xFF 0x1A form.
                        // The encoders use the same table in reverse, and each of these steps
                        // takes six bytes.
                        case 0x12:
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2].ToString(), MainWindow._Window1.imgMouseDown, "", ""));
                                bufindex += 1;
                                i = i + 4;
                                break;
                            }

                        case 0x1B:
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3].ToString(), MainWindow._Window1.imgMouseUp, "", ""));
                                bufindex += 1;
                                i = i + 4;
                                break;
                            }
                        case 0x14:
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[4].ToString(), imgNull, "", ""));
                                bufindex += 1;
                                i = i + 4;
                                break;
                            }
                        case 0x1D:
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[5].ToString(), imgNull, "", ""));
                                bufindex += 1;
                                i = i + 4;
                                break;
                            }
                        case 0x18:
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[6].ToString(), imgNull, "", ""));
                                bufindex += 1;
                                i = i + 4;
                                break;
                            }
                        case 0x21:
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[7].ToString(), imgNull, "", ""));
                                bufindex += 1;
                                i = i + 4;
                                break;
                            }
                        case 0x20:
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[8].ToString(), imgNull, "", ""));
                                bufindex += 1;
                                i = i + 4;
                                break;
                            }
                        case 0x29:
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[9].ToString(), imgNull, "", ""));
                                bufindex += 1;
                                i = i + 4;

                                break;
                            }
                        case 0x11:
                            {

                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0].ToString(), MainWindow._Window1.imgMouseDown, "", ""));
                                bufindex += 1;
                                i = i + 4;
                                break;
                            }
                        // 0x52 is the consumer opcode the encoders write for a Multi-Media
                        // release, always as 52 00 00, so here the zero first byte yields the
                        // release entry. A non-zero first byte is decoded like a 0x32 press, low
                        // byte first.
                        case 0x52:
                            {
                                byte[] ByteBuffer = new byte[2];
                                i++;
                                ByteBuffer[0] = Macrotemp[i];
                                i++;
                                ByteBuffer[1] = Macrotemp[i];

                                int a = ByteBuffer[0];

                                int low = ByteBuffer[0];
                                int high = ByteBuffer[1]; high *= 256;
                                int HL = low + high;
                                if (a == 0x00)
                                {
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Multi-Media", MainWindow._Window1.imgMouseUp, "", ""));
                                    bufindex += 1;

                                }
                                else
                                {
                                    MainWindow._Window1.sc_convert_consumer_key(HL);
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Multi-Media", MainWindow._Window1.imgMouseDown, "", HL.ToString()));
                                    bufindex += 1;
                                }
                                break;
                            }
                    }
                }
            }
        }

        #endregion

        #region X7_macro

        /// <summary>
        /// Holtek counterpart of LoadMacroData_X7_Cypress. Button btnindex's record starts at
        /// btnindex * 0x1000 with no base offset and is read with the 03 92 bulk command as up to
        /// 64 blocks of 0x40 bytes. The option byte sits at offset 0 and steps start at offset 1,
        /// the layout DatatoTempbuffer_Holtek writes; the options found are also copied into
        /// Native.
        /// </summary>
        public static void LoadMacroData_X7(int btnindex, int deviceIndex)
        {

            KeyboardStr[0] = MainWindow._Window1.KeyboardStr[0];
            KeyboardStr[1] = MainWindow._Window1.KeyboardStr[1];
            KeyboardStr[2] = MainWindow._Window1.KeyboardStr[2];

            MainWindow._Window1._MacroDetails.Clear();
            BitmapImage imgNull = null;

            // WriteData is the receive buffer for each block read back by ReadWriteBulkHJ;
            // ReadCmdBuf holds the command frame.
            byte[] WriteData = new byte[64];
            byte[] ReadCmdBuf = new byte[9];


            Parallel.For(0, size - 1, index =>
            {
                WriteData[index] = initialValue;
            });

            Parallel.For(0, 4095, index =>
            {
                Macrotemp[index] = initialValue;
            });

            int blockOffset = 0;
            for (int j = 0; j < 64; j++)
            {
                // Example: btnindex 3 and j 2 give 0x3000 + 0x80 = 0x3080, sent as 00 30 80 in
                // bytes 2-4; byte 5, 0x40, is the block length.
                UInt32 u32EEPROMADD = (UInt32)((btnindex * 0x1000) + j * 0x40);
                ReadCmdBuf[0] = 0x03;
                ReadCmdBuf[1] = 0x92;
                ReadCmdBuf[2] = (byte)(u32EEPROMADD >> 0x10);
                ReadCmdBuf[3] = (byte)(u32EEPROMADD >> 0x8);
                ReadCmdBuf[4] = (byte)u32EEPROMADD;
                ReadCmdBuf[5] = 0x40;
                // Read path: the command frame goes out as a feature report and the block comes
                // back in WriteData. Unlike the Cypress loader, no echo comparison is made.
                ReadWriteBulkHJ(ref ReadCmdBuf, ref WriteData, false);
                // A block that starts with six 0xFF bytes ends the read; it is still copied below
                // before the loop exits.
                if (WriteData[0] == 0xFF && WriteData[1] == 0xFF && WriteData[2] == 0xFF && WriteData[3] == 0xFF && WriteData[4] == 0xFF && WriteData[5] == 0xFF)
                    j = 64;
                for (int k = 0; k < 64; k++)
                {
                    // blockOffset advances by 64 per block, so block j lands at Macrotemp[j * 64]
                    // as in the Cypress loader.
                    Macrotemp[blockOffset] = WriteData[k];
                    blockOffset++;
                }

                // 10 ms between blocks, so a full 64-block read takes at least 640 ms plus
                // transfer time.
                Thread.Sleep(10);
            }
            // Entry counter, raised once per decoded entry, as in the Cypress loader.
            int bufindex = -1;

            //先判斷是[暫停模式]還是[演出模式]

            //------------------暫停模式-----------------
            int i = 0;
            // Same option-byte table as LoadMacroData_X7_Cypress; a value outside it leaves the
            // window's options as they were.
            if (Macrotemp[i] == 0x80)
            {
                MainWindow._Window1.optionRun = 0;
                MainWindow._Window1.optionTimePeriod = 0;
            }
            else if (Macrotemp[i] == 0x81)
            {
                MainWindow._Window1.optionRun = 0;
                MainWindow._Window1.optionTimePeriod = 1;
            }
            else if (Macrotemp[i] == 0x82)
            {
                MainWindow._Window1.optionRun = 0;
                MainWindow._Window1.optionTimePeriod = 2;
            }


            //------------------演出模式-----------------

            else if (Macrotemp[i] == 0x88)
            {

                MainWindow._Window1.optionRun = 1;
                MainWindow._Window1.optionTimePeriod = 0;
            }
            else if (Macrotemp[i] == 0x89)
            {

                MainWindow._Window1.optionRun = 1;
                MainWindow._Window1.optionTimePeriod = 1;
            }
            else if (Macrotemp[i] == 0x8A)
            {

                MainWindow._Window1.optionRun = 1;
                MainWindow._Window1.optionTimePeriod = 2;
            }

            //------------------隨機模式-----------------
            else if (Macrotemp[i] == 0x8C)
            {

                MainWindow._Window1.optionRun = 2;
                MainWindow._Window1.optionTimePeriod = 0;
            }
            else if (Macrotemp[i] == 0x8D)
            {

                MainWindow._Window1.optionRun = 2;
                MainWindow._Window1.optionTimePeriod = 1;
            }
            else if (Macrotemp[i] == 0x8E)
            {

                MainWindow._Window1.optionRun = 2;
                MainWindow._Window1.optionTimePeriod = 2;
            }
            //-----------------------------------------------------------

            Native.optionRun = MainWindow._Window1.optionRun;
            Native.optionTimePeriod = MainWindow._Window1.optionTimePeriod;

            // Holtek records have no name header, so steps begin right after the option byte.
            i = 1;
            for (; i < 0xFC1; i++)
            {
                StringBuilder asciiChar = new StringBuilder(100);
                switch (Macrotemp[i])
                {

                    // 0x11 (MouseString[0]) and the other mouse opcodes take six bytes, the opcode
                    // and five 0xFF pads; i + 4 and the loop's step consume five of them, and the
                    // last pad is passed over as an unknown byte.
                    case 0x11:
                        {

                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0].ToString(), MainWindow._Window1.imgMouseDown, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;

                        }

                    case 0x12:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2].ToString(), MainWindow._Window1.imgMouseDown, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }
                    //非演出模式 絕對點
                    case 0x1A:
                        {
                            // Same five-byte point layout as the Cypress decoder. A point stored
                            // at 0,0 shows as X:0,Y:0, because the +1 is only added to a non-zero
                            // coordinate.
                            byte[] XY = new byte[5];
                            i++;
                            XY[0] = Macrotemp[i];
                            i++;
                            XY[1] = Macrotemp[i];
                            i++;
                            XY[2] = Macrotemp[i];
                            i++;
                            XY[3] = Macrotemp[i];
                            i++;
                            XY[4] = Macrotemp[i];

                            if (XY[0] == 0xFF && XY[1] == 0xFF && XY[2] == 0xFF & XY[3] == 0xFF && XY[4] == 0xFF)
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1].ToString(), MainWindow._Window1.imgMouseUp, "", ""));
                                bufindex += 1;
                                break;
                            }

                            int realX = Native.realX, realY = Native.realY;
                            byte x0 = XY[0];
                            byte x1 = XY[1]; int x1x0 = x1 * 256 + x0;
                            int tempX = x1x0 * realX / 32767;

                            byte y0 = XY[2];
                            byte y1 = XY[3]; int y1y0 = y1 * 256 + y0;
                            int tempY = y1y0 * realY / 32767;

                            if (x0 != 0 || x1 != 0)
                                tempX += 1;
                            if (y0 != 0 || y1 != 0)
                                tempY += 1;

                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", "X:" + tempX.ToString() + ",Y:" + tempY.ToString(), MainWindow._Window1.imgXYPoint, "", ""));
                            bufindex += 1;
                            break;

                        }

                    case 0x1B:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3].ToString(), MainWindow._Window1.imgMouseUp, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }
                    case 0x14:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[4].ToString(), imgNull, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }
                    case 0x1D:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[5].ToString(), imgNull, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }
                    case 0x18:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[6].ToString(), imgNull, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }
                    case 0x21:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[7].ToString(), imgNull, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }
                    case 0x20:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[8].ToString(), imgNull, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }
                    case 0x29:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[9].ToString(), imgNull, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }
                    case 0x50:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[10].ToString(), imgNull, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }
                    case 0x30:
                        {
                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[11].ToString(), imgNull, "", ""));
                            bufindex += 1;
                            i = i + 4;
                            break;
                        }

                    // One-byte delay; the second byte is consumed but not shown. Example: 41 1E 00
                    // shows a delay of 30.
                    case 0x41:
                        {
                            i++;
                            byte[] ByteBuffer = new byte[2];
                            ByteBuffer[0] = Macrotemp[i];
                            int delay = Macrotemp[i];
                            i++;
                            ByteBuffer[1] = Macrotemp[i];

                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + delay.ToString() + Native.TimeStr[1], MainWindow._Window1.imgTime, "", ""));
                            bufindex += 1;
                            break;
                        }


                    // Two-byte delay, high byte first: 43 01 2C shows 300.
                    case 0x43:
                        {
                            byte[] ByteBuffer = new byte[2];
                            i++;
                            ByteBuffer[0] = Macrotemp[i];
                            i++;
                            ByteBuffer[1] = Macrotemp[i];
                            int low = ByteBuffer[1];
                            int high = ByteBuffer[0]; high *= 256;
                            int HL = low + high;



                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + HL.ToString() + Native.TimeStr[1], MainWindow._Window1.imgTime, "", ""));
                            bufindex += 1;
                            break;
                        }

                    // Example: 32 83 01 gives 0x0183 = 387 and a press entry with Id 387, while a
                    // zero first byte gives a release entry with an empty Id.
                    case 0x32:	//CONSUMER_CONTROL_DOWN
                        {

                            byte[] ByteBuffer = new byte[2];
                            i++;
                            ByteBuffer[0] = Macrotemp[i];
                            i++;
                            ByteBuffer[1] = Macrotemp[i];

                            int a = ByteBuffer[0];

                            int low = ByteBuffer[0];
                            int high = ByteBuffer[1]; high *= 256;
                            int HL = low + high;
                            if (a == 0x00)
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Multi-Media", MainWindow._Window1.imgMouseUp, "", ""));
                                bufindex += 1;

                            }
                            else
                            {
                                MainWindow._Window1.sc_convert_consumer_key(HL);
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Multi-Media", MainWindow._Window1.imgMouseDown, "", HL.ToString()));
                                bufindex += 1;
                            }

                            break;
                        }
                    // Key press, looked up through MapCodeMKandHW and GetKeyNameText1 exactly as
                    // in the Cypress decoder; the stored byte becomes the Id.
                    case 0x22:	//KEYBOARD_KEY_DOWN
                        {
                            i++;

                            int vk = MainWindow._Window1.MapCodeMKandHW(true, Macrotemp[i]);
                            int scanmkCode1 = (vk & 0xff) << 16;


                            if ((vk & 0xE000) > 0)
                            {
                                scanmkCode1 |= 0x01000000;
                            }
                            if (scanmkCode1 == 0x450000)
                            {
                                scanmkCode1 |= 0x01000000;
                            }
                            if (scanmkCode1 == 0xC50000)
                            {
                                scanmkCode1 |= 0x00450000;
                            }


                            MainWindow._Window1.GetKeyNameText1(scanmkCode1, asciiChar, 100);

                            if (asciiChar.Length == 0)
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Pause", MainWindow._Window1.imgKeyDown, "", Macrotemp[i].ToString()));

                            }
                            else
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " " + asciiChar.ToString(), MainWindow._Window1.imgKeyDown, "", Macrotemp[i].ToString()));
                            }
                            bufindex += 1;

                            i++;
                            break;

                        }
                    // Key release, mirroring the press case with KeyboardStr[2] and imgKeyUp.
                    case 0x28:	//KEYBOARD_KEY_UP
                        {

                            i++;

                            int vk = MainWindow._Window1.MapCodeMKandHW(true, Macrotemp[i]);
                            int scanmkCode1 = (vk & 0xff) << 16;


                            if ((vk & 0xE000) > 0)
                            {
                                scanmkCode1 |= 0x01000000;
                            }
                            if (scanmkCode1 == 0x450000)
                            {
                                scanmkCode1 |= 0x01000000;
                            }
                            if (scanmkCode1 == 0xC50000)
                            {
                                scanmkCode1 |= 0x00450000;
                            }
                            MainWindow._Window1.GetKeyNameText1(scanmkCode1, asciiChar, 100);

                            if (asciiChar.Length == 0)
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Pause", MainWindow._Window1.imgKeyUp, "", Macrotemp[i].ToString()));

                            }
                            else
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " " + asciiChar.ToString(), MainWindow._Window1.imgKeyUp, "", Macrotemp[i].ToString()));
                            }
                            bufindex += 1;

                            i++;
                            break;

                        }



                    // Release form of the consumer event; the encoders write 52 00 00 for every
                    // Multi-Media release.
                    case 0x52:
                        {
                            byte[] ByteBuffer = new byte[2];
                            i++;
                            ByteBuffer[0] = Macrotemp[i];
                            i++;
                            ByteBuffer[1] = Macrotemp[i];

                            int a = ByteBuffer[0];

                            int low = ByteBuffer[0];
                            int high = ByteBuffer[1]; high *= 256;
                            int HL = low + high;
                            if (a == 0x00)
                            {
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[2].ToString() + " Multi-Media", MainWindow._Window1.imgMouseUp, "", ""));
                                bufindex += 1;

                            }
                            else
                            {
                                MainWindow._Window1.sc_convert_consumer_key(HL);
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", KeyboardStr[1].ToString() + " Multi-Media", MainWindow._Window1.imgMouseDown, "", HL.ToString()));
                                bufindex += 1;
                            }
                            break;
                        }
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads all 13 name rows into MacroinfoDataBuf and decodes their names into
        /// Native.StructMacro (GetMacroAllMacroName). WriteMacroInfo_Holtek rewrites whole rows
        /// from this cache.
        /// </summary>
        public static void ReadMacroinfo()
        {
            GetMacroAllMacroName(Native.currentId);
        }

        /// <summary>
        /// Stores one macro's name and enable byte in the device's name table. The table is 13 rows
        /// of 128 bytes at address row * 128, each row holding 8 slots of 16 bytes: byte 0 is the
        /// enable value and bytes 1-11 the name in Big5. The slot is patched in MacroinfoDataBuf,
        /// the row is sent the 0x90 command, and the whole cached row is written back as two
        /// 64-byte halves, so the cache must hold the device's current row first.
        /// </summary>
        public static void WriteMacroInfo_Holtek(int macroindex, string macroName)
        {

            // Example: macroindex 19 gives row 2 (address 256), slot 3 (offset 48) and enable
            // value 20; the name goes to row bytes 49-59.
            int macrorow = macroindex / 8;
            UInt32 u32EEPROMADD = (UInt32)(macrorow * 128);
            byte[] CmdBuf = new byte[9];
            byte[] buf = new byte[16];
            byte[] WriteData = new byte[64];
            Parallel.For(0, 8, index =>
            {
                CmdBuf[index] = 0;
            });

            Parallel.For(0, 15, index =>
            {
                buf[index] = 0;
            });

            Parallel.For(0, 63, index =>
            {
                WriteData[index] = 0;
            });

            // The enable value is the macro number plus one, so slot 0 of row 0 stores 1 and 0 is
            // left to mark an empty slot.
            byte MACRO_ENABLE = (byte)(macroindex + 1);
            for (int i = 0; i < 16; i++)
            {
                buf[i] = 0x00;
            }

            // The length is only tested against zero. An empty name sets the enable byte to 0 and
            // leaves buf all zeros, which blanks the slot's name bytes.
            int strlen = macroName.Length * 2;
            if (strlen > 0)
            {
                // Only the first 11 Big5 bytes of the name are copied; they are all that is stored.
                byte[] ByteArray = Encoding.GetEncoding("Big5").GetBytes(macroName);
                for (int i = 0; i < Math.Min(ByteArray.Length, 11); i++)
                {
                    buf[i] = ByteArray[i];
                }

            }
            else
            {
                MACRO_ENABLE = 0x00;
            }

            int slotOffset = 0;

            // Every case writes the enable byte at slot * 16 and buf[0..10] into the next 11
            // bytes; bytes 12-15 of the slot keep their cached values.
            switch (macroindex % 8)
            {
                case 0:
                    MainWindow._Window1.MacroinfoDataBuf[macrorow, 0 + 0] = MACRO_ENABLE;
                    slotOffset = 0;
                    for (int i = 1 + slotOffset; i < 12 + slotOffset; i++)
                    {
                        MainWindow._Window1.MacroinfoDataBuf[macrorow, i] = buf[i - 1];
                    }
                    break;
                case 1:
                    MainWindow._Window1.MacroinfoDataBuf[macrorow, 0 + 16] = MACRO_ENABLE;
                    slotOffset = 16;
                    for (int i = 1 + slotOffset; i < 12 + slotOffset; i++)
                    {
                        MainWindow._Window1.MacroinfoDataBuf[macrorow, i] = buf[i - 1 - slotOffset];
                    }
                    break;
                case 2:
                    MainWindow._Window1.MacroinfoDataBuf[macrorow, 0 + 32] = MACRO_ENABLE;
                    slotOffset = 32;
                    for (int i = 1 + slotOffset; i < 12 + slotOffset; i++)
                    {
                        MainWindow._Window1.MacroinfoDataBuf[macrorow, i] = buf[i - 1 - slotOffset];
                    }
                    break;
                case 3:
                    MainWindow._Window1.MacroinfoDataBuf[macrorow, 0 + 48] = MACRO_ENABLE;
                    slotOffset = 48;
                    for (int i = 1 + slotOffset; i < 12 + slotOffset; i++)
                    {
                        MainWindow._Window1.MacroinfoDataBuf[macrorow, i] = buf[i - 1 - slotOffset];
                    }
                    break;
                case 4:
                    MainWindow._Window1.MacroinfoDataBuf[macrorow, 0 + 64] = MACRO_ENABLE;
                    slotOffset = 64;
                    for (int i = 1 + slotOffset; i < 12 + slotOffset; i++)
                    {
                        MainWindow._Window1.MacroinfoDataBuf[macrorow, i] = buf[i - 1 - slotOffset];
                    }
                    break;
                case 5:
                    MainWindow._Window1.MacroinfoDataBuf[macrorow, 0 + 80] = MACRO_ENABLE;
                    slotOffset = 80;
                    for (int i = 1 + slotOffset; i < 12 + slotOffset; i++)
                    {
                        MainWindow._Window1.MacroinfoDataBuf[macrorow, i] = buf[i - 1 - slotOffset];
                    }
                    break;
                case 6:
                    MainWindow._Window1.MacroinfoDataBuf[macrorow, 0 + 96] = MACRO_ENABLE;
                    slotOffset = 96;
                    for (int i = 1 + slotOffset; i < 12 + slotOffset; i++)
                    {
                        MainWindow._Window1.MacroinfoDataBuf[macrorow, i] = buf[i - 1 - slotOffset];
                    }
                    break;
                case 7:
                    MainWindow._Window1.MacroinfoDataBuf[macrorow, 0 + 112] = MACRO_ENABLE;
                    slotOffset = 112;
                    for (int i = 1 + slotOffset; i < 12 + slotOffset; i++)
                    {
                        MainWindow._Window1.MacroinfoDataBuf[macrorow, i] = buf[i - 1 - slotOffset];
                    }
                    break;
            }
            // Name-table commands put 0xFF in byte 2 and a 16-bit address in bytes 3-4, unlike the
            // 24-bit form used for macro pages. 0x90 is the same command EraseMacro sends for a
            // macro slot, and both follow it with a 100 ms pause.
            CmdBuf[0] = 0x03; CmdBuf[1] = 0x90; CmdBuf[2] = 0xFF; CmdBuf[3] = (byte)(u32EEPROMADD >> 0x8); CmdBuf[4] = (byte)(u32EEPROMADD);
            ReadWriteFIFO(ref CmdBuf, true);
            Thread.Sleep(100);
            // First half: command 0x91 with length 0x40 at the row address, carrying row bytes
            // 0-63.
            CmdBuf[0] = 0x03; CmdBuf[1] = 0x91; CmdBuf[2] = 0xFF; CmdBuf[3] = (byte)(u32EEPROMADD >> 0x8); CmdBuf[4] = (byte)(u32EEPROMADD); CmdBuf[5] = 0x40;
            for (int j = 0; j < 64; j++)
            {
                WriteData[j] = MainWindow._Window1.MacroinfoDataBuf[macrorow, j];
            }
            ReadWriteBulkHJ(ref CmdBuf, ref WriteData, true);
            Thread.Sleep(10);
            // The second half goes to address + 64. Only the low byte is adjusted, which is enough
            // because row addresses are multiples of 128: row 3 is 0x0180, so the low byte becomes
            // 0xC0 with no carry into the high byte.
            CmdBuf[0] = 0x03; CmdBuf[1] = 0x91; CmdBuf[2] = 0xFF; CmdBuf[3] = (byte)(u32EEPROMADD >> 0x8); CmdBuf[4] = (byte)(u32EEPROMADD + 64); CmdBuf[5] = 0x40;
            for (int j = 0; j < 64; j++)
            {
                WriteData[j] = MainWindow._Window1.MacroinfoDataBuf[macrorow, 64 + j];
            }
            ReadWriteBulkHJ(ref CmdBuf, ref WriteData, true);
            Thread.Sleep(10);
        }

        /// <summary>
        /// Sends the profile LED and speed settings in one bulk write with command 01 C2. Profile
        /// n's record starts at n * 8: a 0xFF marker set when its Native.profileN flag is on, then
        /// ledstatus, velocity cast to a byte, and ledcolor; bytes 40-79 stay zero. A velocity
        /// above 255 keeps only its low byte.
        /// </summary>
        public static void SetHoltekProfileInfo()
        {
            byte[] DataBuf = new byte[80];
            byte[] CmdBuf = new byte[0x10];
            Parallel.For(0, 79, index =>
            {
                DataBuf[index] = 0;
            });

            Parallel.For(0, 15, index =>
            {
                CmdBuf[index] = 0;
            });

            CmdBuf[0] = 0x01;
            CmdBuf[1] = 0xC2;
            if (Native.profile0)
                DataBuf[0] = 0xFF; DataBuf[1] = Native.profileinfotemp[0].ledstatus; DataBuf[2] = (byte)Native.profileinfotemp[0].velocity; DataBuf[3] = Native.profileinfotemp[0].ledcolor;
            if (Native.profile1)
                DataBuf[8] = 0xFF; DataBuf[9] = Native.profileinfotemp[1].ledstatus; DataBuf[10] = (byte)Native.profileinfotemp[1].velocity; DataBuf[11] = Native.profileinfotemp[1].ledcolor;
            if (Native.profile2)
                DataBuf[16] = 0xFF; DataBuf[17] = Native.profileinfotemp[2].ledstatus; DataBuf[18] = (byte)Native.profileinfotemp[2].velocity; DataBuf[19] = Native.profileinfotemp[2].ledcolor;
            if (Native.profile3)
                DataBuf[24] = 0xFF; DataBuf[25] = Native.profileinfotemp[3].ledstatus; DataBuf[26] = (byte)Native.profileinfotemp[3].velocity; DataBuf[27] = Native.profileinfotemp[3].ledcolor;
            if (Native.profile4)
                DataBuf[32] = 0xFF; DataBuf[33] = Native.profileinfotemp[4].ledstatus; DataBuf[34] = (byte)Native.profileinfotemp[4].velocity; DataBuf[35] = Native.profileinfotemp[4].ledcolor;

            // On the direct HID path ReadWriteBulkHJ copies only DataBuf[0..63] into the report,
            // so the 80-byte buffer goes out as its first 64 bytes; the DLL path receives the
            // whole array.
            ReadWriteBulkHJ(ref CmdBuf, ref DataBuf, true);
        }

        /// <summary>
        /// Reads all 13 name rows into MacroinfoDataBuf and decodes eight names per row into
        /// Native.StructMacro[0..103]. StructMacro needs at least 104 entries.
        /// </summary>
        public static void GetMacroAllMacroName(int deviceIndex)
        {
            // Raw name bytes of the row being decoded: eight slots of 11 bytes each.
            char[,] structMacro = new char[8, 11];
            byte[] CmdBuf = new byte[9];
            Parallel.For(0, 8, index =>
            {
                CmdBuf[index] = 0;
            });
            // Rows 0-12 hold macros 0-103, eight per row; the 13 rows take 26 block reads of 64
            // bytes with a 10 ms pause after each.
            for (int i = 0; i < 13; i++)
            {

                // Row i starts at i * 128; row 12 is at 0x0600, sent as 06 00 in bytes 3-4.
                UInt32 u32EEPROMADD = (UInt32)(i * 128);
                CmdBuf[0] = 0x03;
                CmdBuf[1] = 0x92;
                CmdBuf[2] = 0xFF;
                CmdBuf[3] = (byte)(u32EEPROMADD >> 0x8);
                CmdBuf[4] = (byte)u32EEPROMADD;
                CmdBuf[5] = 0x40;
                byte[] firstHalf = new byte[64];
                Parallel.For(0, size - 1, index =>
                {
                    firstHalf[index] = initialValue;
                });

                // A failed first-half read only raises the error banner; the loop goes on and
                // copies whatever firstHalf holds into the cache.
                if (!ReadWriteBulkHJ(ref CmdBuf, ref firstHalf, false))
                {
                    MainWindow._Window1.topTitle1.Visibility = System.Windows.Visibility.Visible;
                    MainWindow._Window1.topTitle1.Text = "error";
                    MainWindow._Window1.topTitle1.Width = 100;
                }
                Thread.Sleep(10);

                for (int j = 0; j < 64; j++)
                {
                    MainWindow._Window1.MacroinfoDataBuf[i, j] = firstHalf[j];
                }

                CmdBuf[0] = 0x03;
                CmdBuf[1] = 0x92;
                CmdBuf[2] = 0xFF;
                CmdBuf[3] = (byte)(u32EEPROMADD >> 0x8);
                // Second half at address + 0x40, adjusting only the low byte as
                // WriteMacroInfo_Holtek does; row addresses are multiples of 128, so no carry is
                // needed.
                CmdBuf[4] = (byte)(u32EEPROMADD + 0x40);
                CmdBuf[5] = 0x40;
                byte[] secondHalf = new byte[64];
                Parallel.For(0, size - 1, index =>
                {
                    secondHalf[index] = initialValue;
                });
                ReadWriteBulkHJ(ref CmdBuf, ref secondHalf, false);
                Thread.Sleep(10);

                for (int j = 0; j < 64; j++)
                {
                    MainWindow._Window1.MacroinfoDataBuf[i, j + 64] = secondHalf[j];
                }

                // Slot n's name is at row offsets n * 16 + 1 through n * 16 + 11; the enable byte
                // at n * 16 is not read. Convert.ToChar on a byte gives the char with the same
                // code, and the byte cast below restores it, so the bytes pass through unchanged.
                for (int a = 0; a < 11; a++)
                {
                    structMacro[0, a] = Convert.ToChar(MainWindow._Window1.MacroinfoDataBuf[i, 1 + a]);
                    structMacro[1, a] = Convert.ToChar(MainWindow._Window1.MacroinfoDataBuf[i, 17 + a]);
                    structMacro[2, a] = Convert.ToChar(MainWindow._Window1.MacroinfoDataBuf[i, 33 + a]);
                    structMacro[3, a] = Convert.ToChar(MainWindow._Window1.MacroinfoDataBuf[i, 49 + a]);
                    structMacro[4, a] = Convert.ToChar(MainWindow._Window1.MacroinfoDataBuf[i, 65 + a]);
                    structMacro[5, a] = Convert.ToChar(MainWindow._Window1.MacroinfoDataBuf[i, 81 + a]);
                    structMacro[6, a] = Convert.ToChar(MainWindow._Window1.MacroinfoDataBuf[i, 97 + a]);
                    structMacro[7, a] = Convert.ToChar(MainWindow._Window1.MacroinfoDataBuf[i, 113 + a]);

                }
                for (int n = 0; n < 8; n++)
                {
                    byte[] macro = new byte[11];
                    for (int a = 0; a < 11; a++)
                    {
                        macro[a] = (byte)structMacro[n, a];
                    }
                    // The 11 bytes are decoded as Big5, the encoding WriteMacroInfo_Holtek stores,
                    // into entry n + i * 8; row 2, slot 3 fills StructMacro[19]. Zero padding
                    // decodes to NUL characters, which remain in MacroListString.
                    Native.StructMacro[n + i * 8].MacroListString = Encoding.GetEncoding("BIG5").GetString(macro);
                }


            }
        }


        /// <summary>
        /// Queries device status with the 00 B1 command through ReadWriteFIFO, which puts the reply
        /// into the same buffer. Byte 2 becomes Native.CurrentProfile, bytes 5 and 6 the firmware
        /// version, and byte 7 Native.PreviousProfile.
        /// </summary>
        public static void Getinfo(int deviceIndex)
        {
            //Command : 00 B1 XX XX XX XX XX 00
            //Parameter : current profile
            //Response :
            //Byte0: 00
            //Byte1: First bit = 1 : Fn + L clock toggle
            //Last bit = 1 : Fn + M clock toggle
            //Byte3: DNA ID (0xA5)
            //Byte4: add_is_pressed
            //Byte5 : FW_Version_MAJOR
            //Byte6 : FW_Version_MINOR
            //Byte7: previous profile
            byte[] ReadBuf = new byte[16];
            ReadBuf[0] = 0x00;
            ReadBuf[1] = 0xB1;
            ReadWriteFIFO(ref ReadBuf, false);
            // The version text is written only while the box holds fewer than three characters, so
            // the first call fills it and later calls leave it alone. Reply bytes 01 04 in
            // positions 5 and 6 show Fw:1.4.
            if (MainWindow._Window1.txtFwVersion.Text.Length < 3) MainWindow._Window1.txtFwVersion.Text = "Fw:" + ReadBuf[5] + "." + ReadBuf[6];
            Native.CurrentProfile = ReadBuf[2];
            // A current profile of 9 turns macro keys off; every other value turns them on.
            if (Native.CurrentProfile == 9)
                Native.MacrokeysEnabled = false;
            else
                Native.MacrokeysEnabled = true;
            Native.PreviousProfile = ReadBuf[7];
            // A previous profile above 5 is replaced by 4; 5 itself is kept.
            if (Native.PreviousProfile > 5) Native.PreviousProfile = 4;
        }

        /// <summary>
        /// Same 00 B1 query as Getinfo(int), but it only refreshes the current profile and the
        /// macro-key flag; the firmware text and previous profile are left as they are.
        /// </summary>
        public static void Getinfo()
        {
            //Command : 00 B1 XX XX XX XX XX 00
            //Parameter : current profile
            //Response :
            //Byte0: 00
            //Byte1: First bit = 1 : Fn + L clock toggle
            //Last bit = 1 : Fn + M clock toggle
            //Byte3: DNA ID (0xA5)
            //Byte4: add_is_pressed
            //Byte5 : FW_Version_MAJOR
            //Byte6 : FW_Version_MINOR
            //Byte7: previous profile
            byte[] ReadBuf = new byte[16];
            ReadBuf[0] = 0x00;
            ReadBuf[1] = 0xB1;
            ReadWriteFIFO(ref ReadBuf, false);
            Native.CurrentProfile = ReadBuf[2];
            if (Native.CurrentProfile == 9)
                Native.MacrokeysEnabled = false;
            else
                Native.MacrokeysEnabled = true;
        }

        /// <summary>
        /// Finds which macro slot owns an EEPROM address by scanning the first 70 entries of
        /// MacroAddress, so that array needs at least 70 entries. Returns the first matching index,
        /// or -1 when none match; if entries 5 and 9 both hold the address, the result is 5.
        /// </summary>
        public static int MaptheMacroList(int address)
        {
            int index = -1;
            for (int i = 0, max = 70; i < max; i++)
            {
                if (MainWindow._Window1.MacroAddress[i] == address)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Rebuilds the macro picker for the connected device from Native.StructMacro and
        /// Native.IconPath. The device id picks the collection: 7A04 and 7A06 use _Macros (7A06
        /// also _MacrosFront), 7A05 uses _MacrosK7, Krypton _MacrosKrypton and 7A03 _MacrosOsmium.
        /// The 7A04 and 7A05 tests compare the id as stored; the others compare the upper-cased id.
        /// </summary>
        public static void PopulateMacros()
        {
            if (Native.deviceId[Native.currentId].Contains("7A04")) MainWindow._Window1._Macros.Clear();
            else if (Native.deviceId[Native.currentId].Contains("7A05")) MainWindow._Window1._MacrosK7.Clear();
            else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A06"))
            {
                MainWindow._Window1._Macros.Clear();
                MainWindow._Window1._MacrosFront.Clear();
            }
            else if (Native.deviceId[Native.currentId].ToUpper().Contains("KRYPTON")) MainWindow._Window1._MacrosKrypton.Clear();
            else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A03")) MainWindow._Window1._MacrosOsmium.Clear();

            BitmapImage imgUri = null;//null value;
            // perLine is the row in a three-column layout: temperLine counts entries, so macro i
            // sits on row i / 3, and macro 8 (i = 7) is on row 2.
            int perLine = 0, temperLine = 0;

            // One entry per macro, 100 in all, numbered from 1 in the entry's first argument.
            for (int i = 0; i < 100; i++)
            {
                perLine = temperLine / 3;
                // parseMacroName turns the stored name into display text; an empty result marks
                // the macro as unnamed in the branch below.
                string macroName = MainWindow._Window1.parseMacroName(Native.StructMacro[i].MacroListString);

                // Default image per device family, numbered from 1; Krypton and 7A03 share the
                // BralelorMacro set.
                if (Native.deviceId[Native.currentId].Contains("7A04")) imgUri = new BitmapImage(new Uri("..\\pics\\Macro\\macro-" + (i + 1) + ".png", UriKind.Relative));
                else if (Native.deviceId[Native.currentId].Contains("7A05")) imgUri = new BitmapImage(new Uri("..\\pics\\K7Macro\\macro-" + (i + 1) + ".jpg", UriKind.Relative));
                else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A06")) imgUri = new BitmapImage(new Uri("..\\pics\\Macro\\macro-" + (i + 1) + ".png", UriKind.Relative));
                else if (Native.deviceId[Native.currentId].ToUpper().Contains("KRYPTON"))
                {
                    // Krypton lists only 70 macros: at i = 70 the method returns, leaving entries
                    // 1-70 in _MacrosKrypton.
                    if (i > 69)
                        return;
                    imgUri = new BitmapImage(new Uri("..\\pics\\BralelorMacro\\macro " + (i + 1) + ".jpg", UriKind.Relative));
                }
                else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A03")) imgUri = new BitmapImage(new Uri("..\\pics\\BralelorMacro\\macro " + (i + 1) + ".jpg", UriKind.Relative));

                // A custom icon replaces the default unless the stored value is the text null. A
                // value longer than five characters is taken as a file path and used only if the
                // file exists; one character is zero-padded, so 7 becomes pics\Others\07.png; any
                // other length is used as it is, so 12 gives 12.png.
                if (Native.IconPath[i] != "null")
                {
                    if (Native.IconPath[i].Length > 5)
                    {
                        if (File.Exists(Native.IconPath[i])) imgUri = new BitmapImage(new Uri(Native.IconPath[i]));
                    }
                    else if (Native.IconPath[i].Length == 1) imgUri = new BitmapImage(new Uri("..\\pics\\Others\\0" + Native.IconPath[i] + ".png", UriKind.Relative));
                    else imgUri = new BitmapImage(new Uri("..\\pics\\Others\\" + Native.IconPath[i] + ".png", UriKind.Relative));
                }


                // Named macros are added with "1" as the last argument; unnamed ones get the macro
                // number followed by MacroListStr[0] as their title and "0.3" as the last
                // argument, so unnamed macro 5 is titled "5" + MacroListStr[0].
                if (macroName != "")
                {
                    if (Native.deviceId[Native.currentId].Contains("7A04")) MainWindow._Window1._Macros.Add(new HotkeyMacro((i + 1).ToString(), macroName, imgUri, perLine.ToString(), "1"));
                    else if (Native.deviceId[Native.currentId].Contains("7A05")) MainWindow._Window1._MacrosK7.Add(new HotkeyMacro((i + 1).ToString(), macroName, imgUri, perLine.ToString(), "1"));
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A06"))
                    {
                        MainWindow._Window1._Macros.Add(new HotkeyMacro((i + 1).ToString(), macroName, imgUri, perLine.ToString(), "1"));
                        // _MacrosFront takes only macros 1-12.
                        if (i < 12)
                            MainWindow._Window1._MacrosFront.Add(new HotkeyMacro((i + 1).ToString(), macroName, imgUri, perLine.ToString(), "1"));
                    }
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("KRYPTON")) MainWindow._Window1._MacrosKrypton.Add(new HotkeyMacro((i + 1).ToString(), macroName, imgUri, perLine.ToString(), "1"));
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A03")) MainWindow._Window1._MacrosOsmium.Add(new HotkeyMacro((i + 1).ToString(), macroName, imgUri, perLine.ToString(), "1"));
                }
                else
                {
                    if (Native.deviceId[Native.currentId].Contains("7A04")) MainWindow._Window1._Macros.Add(new HotkeyMacro((i + 1).ToString(), (i + 1) + Native.MacroListStr[0], imgUri, perLine.ToString(), "0.3"));
                    else if (Native.deviceId[Native.currentId].Contains("7A05")) MainWindow._Window1._MacrosK7.Add(new HotkeyMacro((i + 1).ToString(), (i + 1) + Native.MacroListStr[0], imgUri, perLine.ToString(), "0.3"));
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A06"))
                    {
                        MainWindow._Window1._Macros.Add(new HotkeyMacro((i + 1).ToString(), (i + 1) + Native.MacroListStr[0], imgUri, perLine.ToString(), "0.3"));
                        if (i < 12)
                            MainWindow._Window1._MacrosFront.Add(new HotkeyMacro((i + 1).ToString(), (i + 1) + Native.MacroListStr[0], imgUri, perLine.ToString(), "0.3"));
                    }
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("KRYPTON")) MainWindow._Window1._MacrosKrypton.Add(new HotkeyMacro((i + 1).ToString(), (i + 1) + Native.MacroListStr[0], imgUri, perLine.ToString(), "0.3"));
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A03")) MainWindow._Window1._MacrosOsmium.Add(new HotkeyMacro((i + 1).ToString(), (i + 1) + Native.MacroListStr[0], imgUri, perLine.ToString(), "0.3"));
                }

                temperLine++;
            }
        }

        /// <summary>
        /// Encodes the editor's step list in the Krypton format and writes it one byte at a time
        /// from the EEPROM address in MacroAddress[Native.editMacroIndex]. Byte 0 is 0x04, 0x05 or
        /// 0x06 for optionRun 0-2 with no time period; key steps are two bytes (0x83 or 0x84 plus
        /// code), consumer steps are 0x85 with a low-first 16-bit code, mouse steps are one byte,
        /// points are 0xA0 plus four bytes, and the record ends with 0x00.
        /// </summary>
        public static void DatatoTempbuffer_krypton()
        {
            #region
            KeyboardStr[0] = MainWindow._Window1.KeyboardStr[0];
            KeyboardStr[1] = MainWindow._Window1.KeyboardStr[1];
            KeyboardStr[2] = MainWindow._Window1.KeyboardStr[2];

            // Only the front of Macrotemp is preset here, since only the first buffercount bytes
            // are written.
            Parallel.For(0, 1023, index =>
            {
                Macrotemp[index] = 0xff;
            });

            buffercount = 0;

            if (buffercount == 0)
            {
                // An optionRun outside 0-2 leaves byte 0 at the 0xFF fill, and that value is what
                // HaveMacro receives at the end.
                if (MainWindow._Window1.optionRun == 0)
                {
                    Macrotemp[0] = 0x04;
                }
                else if (MainWindow._Window1.optionRun == 1)
                {
                    Macrotemp[0] = 0x05;
                }
                else if (MainWindow._Window1.optionRun == 2)
                {
                    Macrotemp[0] = 0x06;
                }
                buffercount++;

            }


            int designCount = 0;
            foreach (HotkeyMacro macroDetail in MainWindow._Window1._MacroDetails)
            {

                designCount++;
                // Steps after the 300th are dropped. The longest step takes five bytes, so 300
                // steps use at most 1 + 1500 + 1 = 1502 bytes.
                if (designCount > 300)
                {
                    break;
                }
                // Titles are classified by substring in a fixed order: press prefix, release
                // prefix, MouseString[0] through [11], then X:, then TimeStr[0]. The first match
                // wins, so a title containing an earlier string is encoded by that branch, and a
                // title matching nothing adds no bytes.
                if (macroDetail.Title.IndexOf(KeyboardStr[1]) > -1)
                {
                    string idtemp = "";
                    int idvalue = 0;
                    idtemp = macroDetail.Id;
                    // Press entries carry the numeric code in Id, as the decoders store it.
                    // Convert.ToInt32 throws on an empty or non-numeric Id, and since the writes
                    // come after the loop, nothing is written in that case.
                    idvalue = Convert.ToInt32(idtemp);

                    // An Id in this list of sixteen consumer codes is encoded as a consumer event
                    // unless the title contains Alt or ALT; with Alt in the title the entry is
                    // treated as a key and only its low byte is kept.
                    if (idvalue == 0xb0 || idvalue == 0xcd || idvalue == 0x224 || idvalue == 0x225 || idvalue == 0x18a || idvalue == 0xb7 || idvalue == 0x223 || idvalue == 0x22a || idvalue == 0x221 || idvalue == 0x183 || idvalue == 0xe9 || idvalue == 0xea || idvalue == 0xb5 || idvalue == 0xb6 || idvalue == 0x192 || idvalue == 0xe2)
                    {
                        if (macroDetail.Title.IndexOf("Alt") < 0 && macroDetail.Title.IndexOf("ALT") < 0)
                        {
                            Macrotemp[buffercount] = 0x85;
                            buffercount++;
                            byte[] ByteBuffer = new byte[2];
                            // Low byte first: Id 0x18A is written as 85 8A 01.
                            ByteBuffer[0] = (byte)(idvalue & 0xff);
                            ByteBuffer[1] = (byte)((idvalue >> 8) & 0xff);
                            Macrotemp[buffercount] = ByteBuffer[0];
                            buffercount++;
                            Macrotemp[buffercount] = ByteBuffer[1];
                            buffercount++;
                        }
                        else
                        {
                            Macrotemp[buffercount] = 0x83;
                            buffercount++;
                            Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                            buffercount++;
                        }
                    }
                    else
                    {
                        // Ordinary key press: 0x83 then the code's low byte, so Id 33 is written
                        // as 83 21.
                        Macrotemp[buffercount] = 0x83;
                        buffercount++;
                        Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                        buffercount++;
                    }
                }
                else if (macroDetail.Title.IndexOf(KeyboardStr[2]) > -1)
                {
                    // A Multi-Media release becomes 85 00 00 whatever its Id. IndexOf must be
                    // above 0, so the text cannot start the title; decoded release titles put the
                    // prefix first.
                    if (macroDetail.Title.IndexOf("Multi-Media") > 0)
                    {
                        Macrotemp[buffercount] = 0x85;
                        buffercount++;
                        Macrotemp[buffercount] = 0x00;
                        buffercount++;
                        Macrotemp[buffercount] = 0x00;
                        buffercount++;
                    }
                    else
                    {
                        string idtemp = "";
                        int idvalue = 0;
                        idtemp = macroDetail.Id;
                        idvalue = Convert.ToInt32(idtemp);

                        // A release whose Id is in the consumer list and whose title lacks Alt
                        // also becomes 85 00 00, the same bytes as a Multi-Media release.
                        if (idvalue == 0xb0 || idvalue == 0xcd || idvalue == 0x224 || idvalue == 0x225 || idvalue == 0x18a || idvalue == 0xb7 || idvalue == 0x223 || idvalue == 0x22a || idvalue == 0x221 || idvalue == 0x183 || idvalue == 0xe9 || idvalue == 0xea || idvalue == 0xb5 || idvalue == 0xb6 || idvalue == 0x192 || idvalue == 0xe2)
                        {
                            if (macroDetail.Title.IndexOf("Alt") < 0 && macroDetail.Title.IndexOf("ALT") < 0)
                            {
                                Macrotemp[buffercount] = 0x85;
                                buffercount++;
                                Macrotemp[buffercount] = 0x00;
                                buffercount++;
                                Macrotemp[buffercount] = 0x00;
                                buffercount++;
                            }
                            else
                            {
                                Macrotemp[buffercount] = 0x84;
                                buffercount++;
                                Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                buffercount++;
                            }
                        }
                        else
                        {
                            // Key release: 0x84 and the code's low byte.
                            Macrotemp[buffercount] = 0x84;
                            buffercount++;
                            Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                            buffercount++;
                        }
                    }
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[0]) > -1)
                {
                    // Each mouse string maps to a single opcode byte with no operands in this
                    // format.
                    Macrotemp[buffercount] = 0x21;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[1]) > -1)
                {
                    Macrotemp[buffercount] = 0x41;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[2]) > -1)
                {
                    Macrotemp[buffercount] = 0x22;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[3]) > -1)
                {
                    Macrotemp[buffercount] = 0x42;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[4]) > -1)
                {
                    Macrotemp[buffercount] = 0x24;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[5]) > -1)
                {
                    Macrotemp[buffercount] = 0x44;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[6]) > -1)
                {
                    Macrotemp[buffercount] = 0x28;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[7]) > -1)
                {
                    Macrotemp[buffercount] = 0x48;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[8]) > -1)
                {
                    Macrotemp[buffercount] = 0x30;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[9]) > -1)
                {
                    Macrotemp[buffercount] = 0x50;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[10]) > -1)
                {
                    Macrotemp[buffercount] = 0x7f;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[11]) > -1)
                {
                    Macrotemp[buffercount] = 0x61;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf("X:") > -1)
                {
                    int ScreenWidth = (int)SystemParameters.PrimaryScreenWidth;
                    int ScreenHeight = (int)SystemParameters.PrimaryScreenHeight;

                    int realX = Native.realX, realY = Native.realY;
                    int Xtemp = macroDetail.Title.IndexOf(",");
                    // Titles look like X:961,Y:541. The X text runs from index 2 to the comma and
                    // the Y text from after Y: to the end, so this title gives 961 and 541.
                    string strX = macroDetail.Title.Substring(2, Xtemp - 2);
                    Macrotemp[buffercount] = 0xa0;
                    buffercount++;
                    int itempX = Convert.ToInt32(strX);
                    // Screen coordinates are scaled to 0-32767 with integer division and stored
                    // low byte first. Example: 961 with realX 1920 gives 961 * 32767 / 1920 =
                    // 16400, stored as 10 40.
                    int itempXx = itempX * 32767 / realX;
                    var x0 = itempXx % 256;


                    var x1 = itempXx / 256;
                    Macrotemp[buffercount] = (byte)x0;
                    buffercount++;
                    Macrotemp[buffercount] = (byte)x1;
                    buffercount++;

                    int Ytemp = macroDetail.Title.IndexOf("Y:");

                    string strY = macroDetail.Title.Substring(Ytemp + 2, macroDetail.Title.Length - (Ytemp + 1) - 1);

                    int itempY = Convert.ToInt32(strY);
                    int itempYy = itempY * 32767 / realY;
                    var y0 = itempYy % 256;


                    var y1 = itempYy / 256;
                    Macrotemp[buffercount] = (byte)y0;
                    buffercount++;
                    Macrotemp[buffercount] = (byte)y1;
                    buffercount++;

                }
                else if (macroDetail.Title.IndexOf(Native.TimeStr[0]) > -1)
                {

                    // The delay text sits between the two TimeStr parts; Substring takes what is
                    // left after removing both lengths. A non-numeric remainder makes
                    // Convert.ToInt32 throw.
                    string stemp = macroDetail.Title.Substring(Native.TimeStr[0].Length, macroDetail.Title.Length - Native.TimeStr[0].Length - Native.TimeStr[1].Length);
                    string stemp1 = stemp;
                    // Delays above 255 use 0x89 with two bytes, low byte first, so 300 becomes 89
                    // 2C 01. Smaller delays use 0x88 and one byte, so 100 becomes 88 64. A delay
                    // above 65535 keeps only its low 16 bits.
                    if (Convert.ToInt32(stemp1) > 255)
                    {
                        Macrotemp[buffercount] = 0x89;
                        buffercount++;
                        int itemp = Convert.ToInt32(stemp1);
                        byte[] ByteBuffer = new byte[2];
                        ByteBuffer[0] = (byte)(itemp & 0xff);
                        ByteBuffer[1] = (byte)((itemp >> 8) & 0xff);
                        Macrotemp[buffercount] = ByteBuffer[0];
                        buffercount++;
                        Macrotemp[buffercount] = ByteBuffer[1];
                        buffercount++;
                    }
                    else
                    {
                        Macrotemp[buffercount] = 0x88;
                        buffercount++;
                        Macrotemp[buffercount] = (byte)(Convert.ToInt32(stemp1) & 0xff);
                        buffercount++;
                    }
                }

            }
            // 0x00 closes the record; buffercount then equals the number of bytes to write.
            Macrotemp[buffercount] = 0x00;
            buffercount++;
            // HaveMacro records the option byte, so a saved macro shows 0x04-0x06 here.
            Native.StructMacro[Native.editMacroIndex].HaveMacro = Macrotemp[0];
            for (int i = 0; i < buffercount; i++)
            {
                // One Write_To_Eeprom call per byte at consecutive addresses: a 20-byte record for
                // slot k goes to MacroAddress[k] through MacroAddress[k] + 19.
                MainWindow._Window1.Write_To_Eeprom(Native.currentId, MainWindow._Window1.MacroAddress[Native.editMacroIndex] + i, Macrotemp[i]);
            }
            buffercount = 0;
            #endregion
        }

        /// <summary>
        /// Tests whether the first four bytes of a stored macro match the fixed record expected for
        /// basic hotkey indexBasic 1-28. Byte 0 must be 0x82, the option byte
        /// DatatoTempbuffer_Holtek_Auto writes. Byte 1 is the first step's opcode: 0x22 for a key
        /// press (code, then the 0xFF pad), 0x32 for a consumer press (code low byte, then high
        /// byte) or 0x11 for a mouse step. Returns false on the first mismatch, true otherwise.
        /// </summary>
        public static bool CheckBasicHotkeyInFlashrom(int indexBasic, byte DataBuf0, byte DataBuf1, byte DataBuf2, byte DataBuf3)
        {
            // An indexBasic outside 1-28 matches no case and returns true without checking any
            // byte.
            switch (indexBasic)
            {
                // Consumer press with code 0x0183: the low byte 0x83 comes first, then 0x01.
                case 1:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0x83 || DataBuf3 != 0x01)
                            return false;
                        break;
                    }
                case 2:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0x92 || DataBuf3 != 0x01)
                            return false;
                        break;
                    }
                case 3:
                    {
                        // For this index DataBuf2 and DataBuf3 are not compared.
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x11)
                            return false;
                        break;
                    }
                case 4:
                    {
                        // Key press records: 0x22, a code byte, then the 0xFF pad. Several indexes
                        // expect the same bytes, so a match cannot tell those indexes apart; a
                        // preset starting with a Ctrl press (Id 224, 0xE0) matches them.
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE0 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 5:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE0 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 6:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE0 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 7:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE0 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 8:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE0 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 9:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE0 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 10:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE0 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 11:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE2 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 12:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE2 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 13:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE0 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 14:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE0 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 15:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE2 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 16:
                    {
                        // Consumer code 0x00E9, stored low byte first as E9 00.
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0xE9 || DataBuf3 != 0x00)
                            return false;
                        break;
                    }
                case 17:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0xEA || DataBuf3 != 0x00)
                            return false;
                        break;
                    }
                case 18:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0xE2 || DataBuf3 != 0x00)
                            return false;
                        break;
                    }
                case 19:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE3 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 20:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE3 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 21:
                    {
                        // Codes above 255 use both bytes: 23 02 is 0x0223.
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0x23 || DataBuf3 != 0x02)
                            return false;
                        break;
                    }
                case 22:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0x2A || DataBuf3 != 0x02)
                            return false;
                        break;
                    }
                case 23:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE2 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
                case 24:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0x8A || DataBuf3 != 0x01)
                            return false;
                        break;
                    }
                case 25:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0xCD || DataBuf3 != 0x00)
                            return false;
                        break;
                    }
                case 26:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0xB6 || DataBuf3 != 0x00)
                            return false;
                        break;
                    }
                case 27:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x32 || DataBuf2 != 0xB5 || DataBuf3 != 0x00)
                            return false;
                        break;
                    }
                case 28:
                    {
                        if (DataBuf0 != 0x82 || DataBuf1 != 0x22 || DataBuf2 != 0xE3 || DataBuf3 != 0xFF)
                            return false;
                        break;
                    }
            }
            return true;
        }

        #region Cyprees
        /// <summary>
        /// Starts a new Cypress packet when buffercount reaches a multiple of 39. A packet is 39
        /// bytes: a 7-byte header (FF 4C 00, 24-bit address, 0x20) and 32 payload bytes, and each
        /// packet's address is 0x20 past the previous one. Example: macro 1 at buffercount 117 is
        /// packet 3, address 0x19000 + 0x1000 + 0x60 = 0x1A060, sent as 01 A0 60.
        /// </summary>
        private static void AddPacketHeaderIfDue(int macro)
        {
            // Callers must invoke this after every single byte they append; if buffercount steps
            // past a multiple of 39 without a call, no header is written at that boundary and the
            // packets shift.
            if (buffercount % 39 == 0)
            {
                UInt32 u32EEPROMADD = (UInt32)((4096 * macro) + 0x19000 + (buffercount / 39) * 0x20);
                Macrotemp[buffercount] = 0xFF;
                buffercount++;
                Macrotemp[buffercount] = 0x4C;
                buffercount++;
                Macrotemp[buffercount] = 0x00;
                buffercount++;
                Macrotemp[buffercount] = (byte)(u32EEPROMADD >> 0x10);
                buffercount++;
                Macrotemp[buffercount] = (byte)(u32EEPROMADD >> 0x8);
                buffercount++;
                Macrotemp[buffercount] = (byte)u32EEPROMADD;
                buffercount++;
                Macrotemp[buffercount] = 0x20;
                buffercount++;
            }
        }

        /// <summary>
        /// Encodes the editor's step list into Cypress packets and writes them to the region of
        /// button macro, which starts at 0x19000 + 4096 * macro. The first packet holds the option
        /// byte, a 12-byte Big5 name, an 0xCC byte and 0xFF padding; the second begins the step
        /// stream, and AddPacketHeaderIfDue cuts the later packets. At most 80 steps are encoded;
        /// after CleanMacro(macro) each 39-byte packet goes out in its own report with a 100 ms
        /// pause.
        /// </summary>
        public static void DatatoTempbuffer_Cypress(int macro, string macroName)
        {
            KeyboardStr[0] = MainWindow._Window1.KeyboardStr[0];
            KeyboardStr[1] = MainWindow._Window1.KeyboardStr[1];
            KeyboardStr[2] = MainWindow._Window1.KeyboardStr[2];
            // The full preset matters: bytes after the last step stay 0xFF and are sent as the
            // tail of the final packet.
            Parallel.For(0, 4095, index =>
            {
                Macrotemp[index] = initialValue;
            });

            byte[] strtemp = new byte[50];
            Parallel.For(0, 49, index =>
            {
                strtemp[index] = 0;
            });

            // Header of packet 0: FF 4C 00, then the address in bytes 3-5 and 0x20 in byte 6, the
            // number of payload bytes that follow (39 - 7 = 32).
            Macrotemp[0] = 0xFF;
            Macrotemp[1] = 0x4C;
            Macrotemp[2] = 0x00;


            // Example: macro 3 gives 0x19000 + 0x3000 = 0x1C000, sent as 01 C0 00.
            UInt32 u32EEPROMADD = (UInt32)((4096 * macro) + 0x19000);
            Macrotemp[3] = (byte)(u32EEPROMADD >> 0x10);
            Macrotemp[4] = (byte)(u32EEPROMADD >> 0x8);
            Macrotemp[5] = (byte)u32EEPROMADD;
            Macrotemp[6] = 0x20;
            // Option byte: 0x80, plus 0x08 for optionRun 1 or 0x0C for optionRun 2, plus
            // optionTimePeriod, where any period other than 0 or 1 counts as 2. Example: optionRun
            // 1 with period 2 gives 0x8A. An optionRun outside 0-2 leaves the 0xFF fill.
            if (MainWindow._Window1.optionRun == 0)
            {
                if (MainWindow._Window1.optionTimePeriod == 0)
                    Macrotemp[7] = 0x80;
                else if (MainWindow._Window1.optionTimePeriod == 1)
                    Macrotemp[7] = 0x81;
                else
                    Macrotemp[7] = 0x82;
            }
            else if (MainWindow._Window1.optionRun == 1)
            {
                if (MainWindow._Window1.optionTimePeriod == 0)
                    Macrotemp[7] = 0x88;
                else if (MainWindow._Window1.optionTimePeriod == 1)
                    Macrotemp[7] = 0x89;
                else
                    Macrotemp[7] = 0x8A;
            }
            else if (MainWindow._Window1.optionRun == 2)
            {
                if (MainWindow._Window1.optionTimePeriod == 0)
                    Macrotemp[7] = 0x8C;
                else if (MainWindow._Window1.optionTimePeriod == 1)
                    Macrotemp[7] = 0x8D;
                else
                    Macrotemp[7] = 0x8E;
            }

            buffercount = 8;

            byte[] nameBytes = new byte[12];
            for (int len = 0; len < 12; len++)
                nameBytes[len] = 0;

            // Big5 bytes of the name; a two-byte character takes two of the 12 name bytes, so the
            // field holds at most six of them.
            byte[] ByteArray = Encoding.GetEncoding("Big5").GetBytes(macroName);
            // A name longer than 12 Big5 bytes throws when the copy reaches index 12. By then
            // nameBytes already holds the first 12 bytes, and the catch only rewrites bytes 0-2 with
            // the same values, so the stored name is the first 12 bytes.
            try
            {
                for (int len = 0; len < ByteArray.Length; len++)
                    nameBytes[len] = ByteArray[len];
            }
            catch
            {
                for (int len = 0; len < 3; len++)
                    nameBytes[len] = ByteArray[len];
            }

            // Name bytes 0-11 go to Macrotemp[8..19], payload offsets 1-12; unused name bytes stay
            // 0.
            for (int i = 1; i < 13; i++)
                Macrotemp[i + 7] = nameBytes[i - 1];

            // 0xCC follows the name at index 0x14, and the rest of packet 0, up to index 38, is
            // 0xFF.
            Macrotemp[0x14] = 0xCC;
            buffercount++;
            for (int i = 0x15; i < 39; i++)
            {
                Macrotemp[i] = 0xFF;
                buffercount++;
            }
            Macrotemp[39] = 0xFF;
            buffercount++;
            Macrotemp[40] = 0x4C;
            buffercount++;
            Macrotemp[41] = 0x00;
            buffercount++;
            // From here on buffercount tracks the write position exactly. It reaches 49 before the
            // first event, so the first header that AddPacketHeaderIfDue inserts falls at 78.
            buffercount = 42;
            // Packet 1 header, addressed 0x20 past packet 0.
            u32EEPROMADD = (UInt32)((4096 * macro) + 0x19000 + 0x20);
            Macrotemp[42] = (byte)(u32EEPROMADD >> 0x10);
            buffercount++;
            Macrotemp[43] = (byte)(u32EEPROMADD >> 0x8);
            buffercount++;
            Macrotemp[44] = (byte)u32EEPROMADD;
            buffercount++;
            Macrotemp[45] = 0x20;
            buffercount++;

            // Three 0xFF bytes open packet 1's payload; they fall at stored offsets 32-34, which
            // LoadMacroData_X7_Cypress passes over before it decodes steps.
            Macrotemp[46] = 0xFF;
            buffercount++;
            Macrotemp[47] = 0xFF;
            buffercount++;
            Macrotemp[48] = 0xFF;
            buffercount++;
            int designCount = 0;
            foreach (HotkeyMacro macroDetail in MainWindow._Window1._MacroDetails)
            {
                designCount++;
                // Only the first 80 steps are encoded; later ones are dropped.
                if (designCount > 80)
                {
                    break;
                }
                // Same title classification order as the Krypton encoder, but with the opcodes
                // LoadMacroData_X7_Cypress decodes.
                if (macroDetail.Title.IndexOf(KeyboardStr[1]) > -1)
                {
                    string idtemp = "";
                    int idvalue = 0;
                    idtemp = macroDetail.Id;
                    idvalue = Convert.ToInt32(idtemp);

                    if (idvalue == 0xb0 || idvalue == 0xcd || idvalue == 0x224 || idvalue == 0x225 || idvalue == 0x18a || idvalue == 0xb7 || idvalue == 0x223 || idvalue == 0x22a || idvalue == 0x221 || idvalue == 0x183 || idvalue == 0xe9 || idvalue == 0xea || idvalue == 0xb5 || idvalue == 0xb6 || idvalue == 0x192 || idvalue == 0xe2)
                    {
                        if (macroDetail.Title.IndexOf("Alt") < 0 && macroDetail.Title.IndexOf("ALT") < 0)
                        {
                            // Consumer press: 0x32, low byte, high byte, so Id 0x224 becomes 32 24
                            // 02. AddPacketHeaderIfDue runs after every byte, so a step can
                            // straddle two packets.
                            Macrotemp[buffercount] = 0x32;
                            buffercount++;
                            AddPacketHeaderIfDue(macro);

                            byte[] ByteBuffer = new byte[2];
                            ByteBuffer[0] = (byte)(idvalue & 0xff);
                            ByteBuffer[1] = (byte)((idvalue >> 8) & 0xff);
                            Macrotemp[buffercount] = ByteBuffer[0];
                            buffercount++;
                            AddPacketHeaderIfDue(macro);

                            Macrotemp[buffercount] = ByteBuffer[1];
                            buffercount++;
                            AddPacketHeaderIfDue(macro);

                        }
                        else
                        {
                            // A title containing Pause is written with code 0x48 instead of its
                            // Id; Pause is the label the loaders give a key whose name lookup
                            // comes back empty.
                            if (macroDetail.Title.IndexOf("Pause") > -1)
                            {
                                Macrotemp[buffercount] = 0x22;
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = 0x48;
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++; AddPacketHeaderIfDue(macro);
                            }
                            else
                            {
                                // Key press: 0x22, low byte of the Id, then the 0xFF pad; three
                                // bytes, matching the loader's 0x22 case.
                                Macrotemp[buffercount] = 0x22;
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++; AddPacketHeaderIfDue(macro);
                            }

                        }
                    }
                    else
                    {
                        if (macroDetail.Title.IndexOf("Pause") > -1)
                        {
                            Macrotemp[buffercount] = 0x22;
                            buffercount++; AddPacketHeaderIfDue(macro);
                            Macrotemp[buffercount] = 0x48;
                            buffercount++; AddPacketHeaderIfDue(macro);
                            Macrotemp[buffercount] = 0xFF;
                            buffercount++; AddPacketHeaderIfDue(macro);
                        }
                        else
                        {
                            Macrotemp[buffercount] = 0x22;
                            buffercount++; AddPacketHeaderIfDue(macro);
                            Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                            buffercount++; AddPacketHeaderIfDue(macro);
                            Macrotemp[buffercount] = 0xFF;
                            buffercount++; AddPacketHeaderIfDue(macro);
                        }
                    }
                }
                else if (macroDetail.Title.IndexOf(KeyboardStr[2]) > -1)
                {
                    if (macroDetail.Title.IndexOf("Multi-Media") > 0)
                    {
                        // Multi-Media release: 52 00 00, which the loaders' 0x52 case shows as a
                        // release.
                        Macrotemp[buffercount] = 0x52;
                        buffercount++; AddPacketHeaderIfDue(macro);
                        Macrotemp[buffercount] = 0x00;
                        buffercount++; AddPacketHeaderIfDue(macro);
                        Macrotemp[buffercount] = 0x00;
                        buffercount++; AddPacketHeaderIfDue(macro);
                    }
                    else
                    {
                        string idtemp = "";
                        int idvalue = 0;
                        idtemp = macroDetail.Id;
                        idvalue = Convert.ToInt32(idtemp);

                        if (idvalue == 0xb0 || idvalue == 0xcd || idvalue == 0x224 || idvalue == 0x225 || idvalue == 0x18a || idvalue == 0xb7 || idvalue == 0x223 || idvalue == 0x22a || idvalue == 0x221 || idvalue == 0x183 || idvalue == 0xe9 || idvalue == 0xea || idvalue == 0xb5 || idvalue == 0xb6 || idvalue == 0x192 || idvalue == 0xe2)
                        {
                            if (macroDetail.Title.IndexOf("Alt") < 0 && macroDetail.Title.IndexOf("ALT") < 0)
                            {
                                Macrotemp[buffercount] = 0x52;
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = 0x00;
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = 0x00;
                                buffercount++; AddPacketHeaderIfDue(macro);
                            }
                            else
                            {
                                if (macroDetail.Title.IndexOf("Pause") > -1)
                                {
                                    Macrotemp[buffercount] = 0x28;
                                    buffercount++; AddPacketHeaderIfDue(macro);
                                    Macrotemp[buffercount] = 0x48;
                                    buffercount++; AddPacketHeaderIfDue(macro);
                                    Macrotemp[buffercount] = 0xFF;
                                    buffercount++; AddPacketHeaderIfDue(macro);
                                }
                                else
                                {
                                    // Key release: 0x28, the code, then the 0xFF pad.
                                    Macrotemp[buffercount] = 0x28;
                                    buffercount++; AddPacketHeaderIfDue(macro);
                                    Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                    buffercount++; AddPacketHeaderIfDue(macro);
                                    Macrotemp[buffercount] = 0xFF;
                                    buffercount++; AddPacketHeaderIfDue(macro);
                                }
                            }
                        }
                        else
                        {
                            if (macroDetail.Title.IndexOf("Pause") > -1)
                            {
                                Macrotemp[buffercount] = 0x28;
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = 0x48;
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++; AddPacketHeaderIfDue(macro);
                            }
                            else
                            {
                                Macrotemp[buffercount] = 0x28;
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                buffercount++; AddPacketHeaderIfDue(macro);
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++; AddPacketHeaderIfDue(macro);
                            }
                        }
                    }
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[0]) > -1)
                {
                    // Mouse steps are six bytes: the opcode and five 0xFF pads. The loaders skip
                    // the opcode and four pads and pass over the fifth as an unknown byte, so the
                    // pad count has to stay at five.
                    Macrotemp[buffercount] = 0x11;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[1]) > -1)
                {
                    // MouseString[1] is written as 0x1A with five 0xFF bytes, the same opcode as a
                    // point; the loaders recognise the all-0xFF operands and show MouseString[1].
                    Macrotemp[buffercount] = 0x1A;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[2]) > -1)
                {
                    Macrotemp[buffercount] = 0x12;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[3]) > -1)
                {
                    Macrotemp[buffercount] = 0x1B;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);

                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[4]) > -1)
                {
                    Macrotemp[buffercount] = 0x14;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[5]) > -1)
                {
                    Macrotemp[buffercount] = 0x1D;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[6]) > -1)
                {
                    Macrotemp[buffercount] = 0x18;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[7]) > -1)
                {
                    Macrotemp[buffercount] = 0x21;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[8]) > -1)
                {
                    Macrotemp[buffercount] = 0x20;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[9]) > -1)
                {
                    Macrotemp[buffercount] = 0x29;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[10]) > -1)
                {
                    Macrotemp[buffercount] = 0x50;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[11]) > -1)
                {
                    Macrotemp[buffercount] = 0x30;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf("X:") > -1)
                {
                    int ScreenWidth = (int)SystemParameters.PrimaryScreenWidth;
                    int ScreenHeight = (int)SystemParameters.PrimaryScreenHeight;

                    int realX = Native.realX, realY = Native.realY;
                    int Xtemp = macroDetail.Title.IndexOf(",");
                    string strX = macroDetail.Title.Substring(2, Xtemp - 2);
                    // Point: 0x1A, X low, X high, Y low, Y high, 0xFF, each coordinate scaled to
                    // 0-32767 as in the Krypton encoder. Example: X:961,Y:541 with realX 1920 and
                    // realY 1080 gives 16400 (10 40) and 541 * 32767 / 1080 = 16413 (1D 40).
                    Macrotemp[buffercount] = 0x1A;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    int itempX = Convert.ToInt32(strX);
                    int itempXx = itempX * 32767 / realX;
                    var x0 = itempXx % 256;


                    var x1 = itempXx / 256;
                    Macrotemp[buffercount] = (byte)x0;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = (byte)x1;
                    buffercount++; AddPacketHeaderIfDue(macro);

                    int Ytemp = macroDetail.Title.IndexOf("Y:");

                    string strY = macroDetail.Title.Substring(Ytemp + 2, macroDetail.Title.Length - (Ytemp + 1) - 1);

                    int itempY = Convert.ToInt32(strY);
                    int itempYy = itempY * 32767 / realY;
                    var y0 = itempYy % 256;


                    var y1 = itempYy / 256;
                    Macrotemp[buffercount] = (byte)y0;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = (byte)y1;
                    buffercount++; AddPacketHeaderIfDue(macro);
                    Macrotemp[buffercount] = 0xff;
                    buffercount++; AddPacketHeaderIfDue(macro);
                }
                else if (macroDetail.Title.IndexOf(Native.TimeStr[0]) > -1)
                {
                    string stemp = macroDetail.Title.Substring(Native.TimeStr[0].Length, macroDetail.Title.Length - Native.TimeStr[0].Length - Native.TimeStr[1].Length);
                    string stemp1 = stemp;
                    // Delays above 255 use 0x43 with the high byte first, the reverse of the
                    // Krypton order, so 1000 becomes 43 03 E8. Smaller delays use 0x41, the value
                    // and a 0x00 spare, so 100 becomes 41 64 00.
                    if (Convert.ToInt32(stemp1) > 255)
                    {
                        Macrotemp[buffercount] = 0x43;
                        buffercount++; AddPacketHeaderIfDue(macro);
                        int itemp = Convert.ToInt32(stemp1);
                        byte[] ByteBuffer = new byte[2];
                        ByteBuffer[0] = (byte)(itemp & 0xff);
                        ByteBuffer[1] = (byte)((itemp >> 8) & 0xff);
                        Macrotemp[buffercount] = ByteBuffer[1];
                        buffercount++;
                        AddPacketHeaderIfDue(macro);
                        Macrotemp[buffercount] = ByteBuffer[0];
                        buffercount++;
                        AddPacketHeaderIfDue(macro);
                    }
                    else
                    {
                        Macrotemp[buffercount] = 0x41;
                        buffercount++;
                        AddPacketHeaderIfDue(macro);
                        Macrotemp[buffercount] = (byte)(Convert.ToInt32(stemp1) & 0xff);
                        buffercount++; AddPacketHeaderIfDue(macro);
                        Macrotemp[buffercount] = 0x00;
                        buffercount++; AddPacketHeaderIfDue(macro);
                    }
                }

            }

            int packetCount = 0;

            // packetCount rounds buffercount + 1 up to whole 39-byte packets. Example: buffercount
            // 100 gives 101 / 39 = 2 with a remainder, so 3 packets covering Macrotemp[0..116].
            if (buffercount > 38)
            {
                if ((buffercount + 1) % 39 == 0)
                    packetCount = (buffercount + 1) / 39;
                else
                    packetCount = (buffercount + 1) / 39 + 1;
            }
            else
                packetCount = 1;

            // CleanMacro runs on the slot before any packet is sent; an exception raised while
            // encoding happens earlier, so in that case the stored macro is not touched.
            MainWindow._Window1.CleanMacro(macro);
            byte[] WriteData = new byte[64];
            for (int j = 0; j < packetCount; j++)
            {
                Parallel.For(0, size - 1, index =>
                {
                    WriteData[index] = initialValue;
                });
                // Packet j is Macrotemp[39j..39j+38], placed in the first 39 bytes of the report;
                // it carries its own header with its address.
                for (int i = 0; i < 39; i++)
                {
                    WriteData[i] = Macrotemp[i + j * 39];
                }


                MainWindow._Window1.WriteToEPROM64_Cypress(ref WriteData);
                // 100 ms between packets, so a 10-packet macro takes at least one second to send.
                System.Threading.Thread.Sleep(100);
            }
            // Reset so the next encoder starts from a clean cursor.
            buffercount = 0;
        }


        #endregion


        #region Holtek

        /// <summary>
        /// Writes one of the built-in preset macros to Holtek slot macro. Presets 0-9 and 88-99 are
        /// built as step lists in _MacroDetails1, encoded with the same opcodes as
        /// DatatoTempbuffer_Holtek under the fixed option byte 0x82, and written after EraseMacro
        /// in 64-byte pages at 4096 * macro. For any other macro value no steps are added, so the
        /// record is 0x82 followed by 0xFF fill.
        /// </summary>
        public static void DatatoTempbuffer_Holtek_Auto(int macro, string macroName)
        {
            Parallel.For(0, 4095, index =>
            {
                Macrotemp[index] = 0xff;
            });

            byte[] strtemp = new byte[50];
            Parallel.For(0, 49, index =>
            {
                strtemp[index] = 0;
            });

            buffercount = 0;

            // 0x82 is the option byte for optionRun 0 with optionTimePeriod 2 in the loaders'
            // table, and CheckBasicHotkeyInFlashrom expects it in byte 0.
            Macrotemp[0] = 0x82;
            // The presets use MouseString[13] and [14] as key prefixes, in this class's own copy
            // only; MainWindow's KeyboardStr stays as it is.
            KeyboardStr[1] = Native.MouseString[13];
            KeyboardStr[2] = Native.MouseString[14];
            buffercount++;
            int designCount = 0;

            // Presets are built in _MacroDetails1, so the editor's _MacroDetails is left as it is.
            MainWindow._Window1._MacroDetails1.Clear();

            // Preset 0: press Down, press Right, release Down, press 4, release Right, release 4,
            // each followed by a delay of 30. The Ids are the codes written as the key bytes.
            if (macro == 0)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Preset 1: press Right, press Down, release Right, release Down, then tap Right, then
            // tap 4, each step followed by a delay of 30; 16 entries.
            if (macro == 1)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Preset 2: press Down, press Left, release Down, press R, release Left, release R,
            // with delays of 30 between.
            if (macro == 2)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "R", null, "", "21"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "R", null, "", "21"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Preset 3: press Down, press Right, release Down, press R, release Right, release R.
            // Preset 7 builds the same list.
            if (macro == 3)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "R", null, "", "21"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "R", null, "", "21"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Preset 4: the Down-Right press and release pair twice, then a tap of 4. Its 20
            // entries encode to 1 + 20 * 3 = 61 bytes, which fit one 64-byte page.
            if (macro == 4)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Preset 5: press Down, press Left, release Down, press 4, release Left, release 4.
            if (macro == 5)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Preset 6: press Left, press Down, release both, tap Left, then tap 4.
            if (macro == 6)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Preset 7 matches preset 3 step for step.
            if (macro == 7)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "R", null, "", "21"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Right", null, "", "79"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "R", null, "", "21"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Preset 8 matches preset 2 step for step.
            if (macro == 8)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "R", null, "", "21"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "R", null, "", "21"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Preset 9: the Down-Left press and release pair twice, then a tap of 4; it is preset
            // 4 with Left in place of Right.
            if (macro == 9)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Down", null, "", "81"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Left", null, "", "80"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "30" + Native.TimeStr[1], null, "", " "));
            }
            // Presets 88-99 follow the same pattern: press Ctrl and Shift, tap one key, release
            // all three, with a delay of 65 between steps.
            if (macro == 88)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "2", null, "", "31"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "2", null, "", "31"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            // Presets 88 to 91 tap 2, 3, 4 and 5; presets 92 to 99 tap F3 through F10.
            if (macro == 89)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "3", null, "", "32"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "3", null, "", "32"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 90)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "4", null, "", "33"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 91)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "5", null, "", "34"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "5", null, "", "34"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 92)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "F3", null, "", "60"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "F3", null, "", "60"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 93)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "F4", null, "", "61"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "F4", null, "", "61"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 94)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "F5", null, "", "62"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "F5", null, "", "62"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 95)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "F6", null, "", "63"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "F6", null, "", "63"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 96)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "F7", null, "", "64"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "F7", null, "", "64"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 97)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "F8", null, "", "65"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "F8", null, "", "65"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 98)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "F9", null, "", "66"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "F9", null, "", "66"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            if (macro == 99)
            {
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[1] + "F10", null, "", "67"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "F10", null, "", "67"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", " "));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Ctrl", null, "", "224"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", KeyboardStr[2] + "Shift", null, "", "225"));
                MainWindow._Window1._MacroDetails1.Add(new HotkeyMacro("", Native.TimeStr[0] + "65" + Native.TimeStr[1], null, "", ""));
            }
            // Encoding below matches DatatoTempbuffer_Holtek, except that titles are matched
            // against this class's KeyboardStr, which now holds the preset prefixes.
            foreach (HotkeyMacro macroDetail in MainWindow._Window1._MacroDetails1)
            {
                designCount++;
                if (designCount > 300)
                {
                    break;
                }
                if (macroDetail.Title.IndexOf(KeyboardStr[1]) > -1)
                {
                    string idtemp = "";
                    int idvalue = 0;
                    idtemp = macroDetail.Id;
                    idvalue = Convert.ToInt32(idtemp);

                    if (idvalue == 0xb0 || idvalue == 0xcd || idvalue == 0x224 || idvalue == 0x225 || idvalue == 0x18a || idvalue == 0xb7 || idvalue == 0x223 || idvalue == 0x22a || idvalue == 0x221 || idvalue == 0x183 || idvalue == 0xe9 || idvalue == 0xea || idvalue == 0xb5 || idvalue == 0xb6 || idvalue == 0x192 || idvalue == 0xe2)
                    {
                        if (macroDetail.Title.IndexOf("Alt") < 0 && macroDetail.Title.IndexOf("ALT") < 0)
                        {
                            // Consumer press, low byte first. None of the preset Ids (224, 225 and
                            // the key codes) is in the consumer list, so the presets only reach
                            // the key branches.
                            Macrotemp[buffercount] = 0x32;
                            buffercount++;

                            byte[] ByteBuffer = new byte[2];
                            ByteBuffer[0] = (byte)(idvalue & 0xff);
                            ByteBuffer[1] = (byte)((idvalue >> 8) & 0xff);
                            Macrotemp[buffercount] = ByteBuffer[0];
                            buffercount++;
                            Macrotemp[buffercount] = ByteBuffer[1];
                            buffercount++;
                        }
                        else
                        {
                            if (macroDetail.Title.IndexOf("Pause") > -1)
                            {
                                Macrotemp[buffercount] = 0x22;
                                buffercount++;
                                Macrotemp[buffercount] = 0x48;
                                buffercount++;
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++;
                            }
                            else
                            {
                                // Preset key step: 0x22, code, 0xFF. Ctrl (Id 224) becomes 22 E0
                                // FF, the pattern several CheckBasicHotkeyInFlashrom indexes
                                // expect after the 0x82 option byte.
                                Macrotemp[buffercount] = 0x22;
                                buffercount++;
                                Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                buffercount++;
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++;
                            }

                        }
                    }
                    else
                    {
                        if (macroDetail.Title.IndexOf("Pause") > -1)
                        {
                            Macrotemp[buffercount] = 0x22;
                            buffercount++;
                            Macrotemp[buffercount] = 0x48;
                            buffercount++;
                            Macrotemp[buffercount] = 0xFF;
                            buffercount++;
                        }
                        else
                        {
                            Macrotemp[buffercount] = 0x22;
                            buffercount++;
                            Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                            buffercount++;
                            Macrotemp[buffercount] = 0xFF;
                            buffercount++;
                        }
                    }
                }
                else if (macroDetail.Title.IndexOf(KeyboardStr[2]) > -1)
                {
                    if (macroDetail.Title.IndexOf("Multi-Media") > 0)
                    {
                        // Multi-Media release written as 52 00 00, as in the other Holtek and
                        // Cypress encoders.
                        Macrotemp[buffercount] = 0x52;
                        buffercount++;
                        Macrotemp[buffercount] = 0x00;
                        buffercount++;
                        Macrotemp[buffercount] = 0x00;
                        buffercount++;
                    }
                    else
                    {
                        string idtemp = "";
                        int idvalue = 0;
                        idtemp = macroDetail.Id;
                        idvalue = Convert.ToInt32(idtemp);

                        if (idvalue == 0xb0 || idvalue == 0xcd || idvalue == 0x224 || idvalue == 0x225 || idvalue == 0x18a || idvalue == 0xb7 || idvalue == 0x223 || idvalue == 0x22a || idvalue == 0x221 || idvalue == 0x183 || idvalue == 0xe9 || idvalue == 0xea || idvalue == 0xb5 || idvalue == 0xb6 || idvalue == 0x192 || idvalue == 0xe2)
                        {
                            if (macroDetail.Title.IndexOf("Alt") < 0 && macroDetail.Title.IndexOf("ALT") < 0)
                            {
                                Macrotemp[buffercount] = 0x52;
                                buffercount++;
                                Macrotemp[buffercount] = 0x00;
                                buffercount++;
                                Macrotemp[buffercount] = 0x00;
                                buffercount++;
                            }
                            else
                            {
                                if (macroDetail.Title.IndexOf("Pause") > -1)
                                {
                                    Macrotemp[buffercount] = 0x28;
                                    buffercount++;
                                    Macrotemp[buffercount] = 0x48;
                                    buffercount++;
                                    Macrotemp[buffercount] = 0xFF;
                                    buffercount++;
                                }
                                else
                                {
                                    Macrotemp[buffercount] = 0x28;
                                    buffercount++;
                                    Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                    buffercount++;
                                    Macrotemp[buffercount] = 0xFF;
                                    buffercount++;
                                }
                            }
                        }
                        else
                        {
                            if (macroDetail.Title.IndexOf("Pause") > -1)
                            {
                                Macrotemp[buffercount] = 0x28;
                                buffercount++;
                                Macrotemp[buffercount] = 0x48;
                                buffercount++;
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++;
                            }
                            else
                            {
                                // Key release: 0x28, code, 0xFF; a Shift release (Id 225) becomes
                                // 28 E1 FF.
                                Macrotemp[buffercount] = 0x28;
                                buffercount++;
                                Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                buffercount++;
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++;
                            }
                        }
                    }
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[0]) > -1)
                {
                    // Mouse steps keep the six-byte layout; the presets do not use them.
                    Macrotemp[buffercount] = 0x11;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[1]) > -1)
                {
                    Macrotemp[buffercount] = 0x1A;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[2]) > -1)
                {
                    Macrotemp[buffercount] = 0x12;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[3]) > -1)
                {
                    Macrotemp[buffercount] = 0x1B;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;

                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[4]) > -1)
                {
                    Macrotemp[buffercount] = 0x14;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[5]) > -1)
                {
                    Macrotemp[buffercount] = 0x1D;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[6]) > -1)
                {
                    Macrotemp[buffercount] = 0x18;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[7]) > -1)
                {
                    Macrotemp[buffercount] = 0x21;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[8]) > -1)
                {
                    Macrotemp[buffercount] = 0x20;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[9]) > -1)
                {
                    Macrotemp[buffercount] = 0x29;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[10]) > -1)
                {
                    Macrotemp[buffercount] = 0x50;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[11]) > -1)
                {
                    Macrotemp[buffercount] = 0x30;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf("X:") > -1)
                {
                    int ScreenWidth = (int)SystemParameters.PrimaryScreenWidth;
                    int ScreenHeight = (int)SystemParameters.PrimaryScreenHeight;

                    int realX = Native.realX, realY = Native.realY;
                    int Xtemp = macroDetail.Title.IndexOf(",");
                    string strX = macroDetail.Title.Substring(2, Xtemp - 2);
                    // Point encoding is the same as in DatatoTempbuffer_Cypress, six bytes
                    // including the trailing 0xFF.
                    Macrotemp[buffercount] = 0x1A;
                    buffercount++;
                    int itempX = Convert.ToInt32(strX);
                    int itempXx = itempX * 32767 / realX;
                    var x0 = itempXx % 256;


                    var x1 = itempXx / 256;
                    Macrotemp[buffercount] = (byte)x0;
                    buffercount++;
                    Macrotemp[buffercount] = (byte)x1;
                    buffercount++;

                    int Ytemp = macroDetail.Title.IndexOf("Y:");

                    string strY = macroDetail.Title.Substring(Ytemp + 2, macroDetail.Title.Length - (Ytemp + 1) - 1);

                    int itempY = Convert.ToInt32(strY);
                    int itempYy = itempY * 32767 / realY;
                    var y0 = itempYy % 256;


                    var y1 = itempYy / 256;
                    Macrotemp[buffercount] = (byte)y0;
                    buffercount++;
                    Macrotemp[buffercount] = (byte)y1;
                    buffercount++;
                    Macrotemp[buffercount] = 0xff;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.TimeStr[0]) > -1)
                {
                    string stemp = macroDetail.Title.Substring(Native.TimeStr[0].Length, macroDetail.Title.Length - Native.TimeStr[0].Length - Native.TimeStr[1].Length);
                    string stemp1 = stemp;
                    if (Convert.ToInt32(stemp1) > 255)
                    {
                        // Long delay, high byte first; the presets use 30 or 65, so they always
                        // take the 0x41 form.
                        Macrotemp[buffercount] = 0x43;
                        buffercount++;
                        int itemp = Convert.ToInt32(stemp1);
                        byte[] ByteBuffer = new byte[2];
                        ByteBuffer[0] = (byte)(itemp & 0xff);
                        ByteBuffer[1] = (byte)((itemp >> 8) & 0xff);
                        Macrotemp[buffercount] = ByteBuffer[1];
                        buffercount++;
                        Macrotemp[buffercount] = ByteBuffer[0];
                        buffercount++;
                    }
                    else
                    {
                        // A delay of 30 becomes 41 1E 00.
                        Macrotemp[buffercount] = 0x41;
                        buffercount++;
                        Macrotemp[buffercount] = (byte)(Convert.ToInt32(stemp1) & 0xff);
                        buffercount++;
                        Macrotemp[buffercount] = 0x00;
                        buffercount++;
                    }
                }

            }

            // Pages are 64 bytes: counts of 65 and up round up, anything smaller is one page.
            // Example: 130 bytes is 3 pages, 64 bytes is 1.
            int pageCount = 0;

            if (buffercount >= 0x40 + 1)
            {
                if (((buffercount) % 64) == 0)
                    pageCount = (buffercount) / 64;
                else
                    pageCount = (buffercount) / 64 + 1;
            }
            else
                pageCount = 1;
            byte[] CmdBuf = new byte[9];
            Parallel.For(0, 8, index =>
            {
                CmdBuf[index] = 0;
            });

            // The slot is erased once before the first page is written; EraseMacro masks the
            // address to 0x7F000.
            EraseMacro(macro);
            byte[] WriteData = new byte[64];
            for (int j = 0; j < pageCount; j++)
            {
                Parallel.For(0, 63, index =>
                {
                    WriteData[index] = 0xff;
                });

                // Page j is Macrotemp[64j..64j+63]; bytes past buffercount are the 0xFF fill.
                for (int i = 0; i < 64; i++)
                {
                    WriteData[i] = Macrotemp[i + j * 64];
                }

                // Example: macro 5, page 2 goes to 0x5000 + 0x80 = 0x5080, sent as 00 50 80, with
                // 0x91 as the write command and 0x40 as the length.
                UInt32 u32EEPROMADD = (UInt32)((4096 * macro) + j * 0x40);
                CmdBuf[0] = 0x03;
                CmdBuf[1] = 0x91;
                CmdBuf[2] = (byte)(u32EEPROMADD >> 0x10);
                CmdBuf[3] = (byte)(u32EEPROMADD >> 0x8);
                CmdBuf[4] = (byte)u32EEPROMADD;
                CmdBuf[5] = 0x40;
                ReadWriteBulkHJ(ref CmdBuf, ref WriteData, true);
                Thread.Sleep(10);
            }
            buffercount = 0;
        }

        /// <summary>
        /// Encodes the editor's step list for a Holtek device and writes it to slot macro at 4096 *
        /// macro. Byte 0 is the option byte built from optionRun and optionTimePeriod, and steps
        /// follow from byte 1 with the Cypress opcodes but without packet headers. The record is
        /// sent after EraseMacro in 64-byte pages, and LoadMacroData_X7 reads this layout back.
        /// </summary>
        public static void DatatoTempbuffer_Holtek(int macro, string macroName)
        {
            Parallel.For(0, 4095, index =>
            {
                Macrotemp[index] = 0xff;
            });

            byte[] strtemp = new byte[50];
            Parallel.For(0, 49, index =>
            {
                strtemp[index] = 0;
            });

            buffercount = 0;

            // Option byte table: 80-82 for optionRun 0, 88-8A for 1, 8C-8E for 2, with the time
            // period added; a period other than 0 or 1 is treated as 2.
            if (MainWindow._Window1.optionRun == 0)
            {
                if (MainWindow._Window1.optionTimePeriod == 0)
                    Macrotemp[0] = 0x80;
                else if (MainWindow._Window1.optionTimePeriod == 1)
                    Macrotemp[0] = 0x81;
                else
                    Macrotemp[0] = 0x82;
            }
            else if (MainWindow._Window1.optionRun == 1)
            {
                if (MainWindow._Window1.optionTimePeriod == 0)
                    Macrotemp[0] = 0x88;
                else if (MainWindow._Window1.optionTimePeriod == 1)
                    Macrotemp[0] = 0x89;
                else
                    Macrotemp[0] = 0x8A;
            }
            else if (MainWindow._Window1.optionRun == 2)
            {
                if (MainWindow._Window1.optionTimePeriod == 0)
                    Macrotemp[0] = 0x8C;
                else if (MainWindow._Window1.optionTimePeriod == 1)
                    Macrotemp[0] = 0x8D;
                else
                    Macrotemp[0] = 0x8E;
            }
            buffercount++;
            int designCount = 0;
            foreach (HotkeyMacro macroDetail in MainWindow._Window1._MacroDetails)
            {
                designCount++;
                // Up to 300 steps. A six-byte step is the largest, so the record stays within 1 +
                // 1800 = 1801 bytes, inside the 4096-byte slot and below the 0xFC1 bytes the
                // loader scans.
                if (designCount > 300)
                {
                    break;
                }
                // Prefixes come straight from MainWindow._Window1.KeyboardStr here rather than
                // from this class's copy, so values left there by DatatoTempbuffer_Holtek_Auto do
                // not affect this encoder.
                if (macroDetail.Title.IndexOf(MainWindow._Window1.KeyboardStr[1]) > -1)
                {
                    string idtemp = "";
                    int idvalue = 0;
                    idtemp = macroDetail.Id;
                    idvalue = Convert.ToInt32(idtemp);

                    // Same consumer-code rule as the other encoders: a listed Id becomes 32 lo hi
                    // unless the title contains Alt or ALT.
                    if (idvalue == 0xb0 || idvalue == 0xcd || idvalue == 0x224 || idvalue == 0x225 || idvalue == 0x18a || idvalue == 0xb7 || idvalue == 0x223 || idvalue == 0x22a || idvalue == 0x221 || idvalue == 0x183 || idvalue == 0xe9 || idvalue == 0xea || idvalue == 0xb5 || idvalue == 0xb6 || idvalue == 0x192 || idvalue == 0xe2)
                    {
                        if (macroDetail.Title.IndexOf("Alt") < 0 && macroDetail.Title.IndexOf("ALT") < 0)
                        {
                            Macrotemp[buffercount] = 0x32;
                            buffercount++;

                            byte[] ByteBuffer = new byte[2];
                            ByteBuffer[0] = (byte)(idvalue & 0xff);
                            ByteBuffer[1] = (byte)((idvalue >> 8) & 0xff);
                            Macrotemp[buffercount] = ByteBuffer[0];
                            buffercount++;
                            Macrotemp[buffercount] = ByteBuffer[1];
                            buffercount++;
                        }
                        else
                        {
                            if (macroDetail.Title.IndexOf("Pause") > -1)
                            {
                                Macrotemp[buffercount] = 0x22;
                                buffercount++;
                                Macrotemp[buffercount] = 0x48;
                                buffercount++;
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++;
                            }
                            else
                            {
                                Macrotemp[buffercount] = 0x22;
                                buffercount++;
                                Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                buffercount++;
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++;
                            }

                        }
                    }
                    else
                    {
                        if (macroDetail.Title.IndexOf("Pause") > -1)
                        {
                            Macrotemp[buffercount] = 0x22;
                            buffercount++;
                            Macrotemp[buffercount] = 0x48;
                            buffercount++;
                            Macrotemp[buffercount] = 0xFF;
                            buffercount++;
                        }
                        else
                        {
                            Macrotemp[buffercount] = 0x22;
                            buffercount++;
                            Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                            buffercount++;
                            Macrotemp[buffercount] = 0xFF;
                            buffercount++;
                        }
                    }
                }
                else if (macroDetail.Title.IndexOf(MainWindow._Window1.KeyboardStr[2]) > -1)
                {
                    // Multi-Media releases and consumer-code releases without Alt both become 52
                    // 00 00.
                    if (macroDetail.Title.IndexOf("Multi-Media") > 0)
                    {
                        Macrotemp[buffercount] = 0x52;
                        buffercount++;
                        Macrotemp[buffercount] = 0x00;
                        buffercount++;
                        Macrotemp[buffercount] = 0x00;
                        buffercount++;
                    }
                    else
                    {
                        string idtemp = "";
                        int idvalue = 0;
                        idtemp = macroDetail.Id;
                        idvalue = Convert.ToInt32(idtemp);

                        if (idvalue == 0xb0 || idvalue == 0xcd || idvalue == 0x224 || idvalue == 0x225 || idvalue == 0x18a || idvalue == 0xb7 || idvalue == 0x223 || idvalue == 0x22a || idvalue == 0x221 || idvalue == 0x183 || idvalue == 0xe9 || idvalue == 0xea || idvalue == 0xb5 || idvalue == 0xb6 || idvalue == 0x192 || idvalue == 0xe2)
                        {
                            if (macroDetail.Title.IndexOf("Alt") < 0 && macroDetail.Title.IndexOf("ALT") < 0)
                            {
                                Macrotemp[buffercount] = 0x52;
                                buffercount++;
                                Macrotemp[buffercount] = 0x00;
                                buffercount++;
                                Macrotemp[buffercount] = 0x00;
                                buffercount++;
                            }
                            else
                            {
                                if (macroDetail.Title.IndexOf("Pause") > -1)
                                {
                                    Macrotemp[buffercount] = 0x28;
                                    buffercount++;
                                    Macrotemp[buffercount] = 0x48;
                                    buffercount++;
                                    Macrotemp[buffercount] = 0xFF;
                                    buffercount++;
                                }
                                else
                                {
                                    Macrotemp[buffercount] = 0x28;
                                    buffercount++;
                                    Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                    buffercount++;
                                    Macrotemp[buffercount] = 0xFF;
                                    buffercount++;
                                }
                            }
                        }
                        else
                        {
                            if (macroDetail.Title.IndexOf("Pause") > -1)
                            {
                                Macrotemp[buffercount] = 0x28;
                                buffercount++;
                                Macrotemp[buffercount] = 0x48;
                                buffercount++;
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++;
                            }
                            else
                            {
                                Macrotemp[buffercount] = 0x28;
                                buffercount++;
                                Macrotemp[buffercount] = (byte)(idvalue & 0xff);
                                buffercount++;
                                Macrotemp[buffercount] = 0xFF;
                                buffercount++;
                            }
                        }
                    }
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[0]) > -1)
                {
                    // Mouse opcodes and their five pads are the same as in the Cypress encoder.
                    Macrotemp[buffercount] = 0x11;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[1]) > -1)
                {
                    Macrotemp[buffercount] = 0x1A;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[2]) > -1)
                {
                    Macrotemp[buffercount] = 0x12;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[3]) > -1)
                {
                    Macrotemp[buffercount] = 0x1B;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;

                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[4]) > -1)
                {
                    Macrotemp[buffercount] = 0x14;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[5]) > -1)
                {
                    Macrotemp[buffercount] = 0x1D;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[6]) > -1)
                {
                    Macrotemp[buffercount] = 0x18;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[7]) > -1)
                {
                    Macrotemp[buffercount] = 0x21;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[8]) > -1)
                {
                    Macrotemp[buffercount] = 0x20;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[9]) > -1)
                {
                    Macrotemp[buffercount] = 0x29;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[10]) > -1)
                {
                    Macrotemp[buffercount] = 0x50;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.MouseString[11]) > -1)
                {
                    Macrotemp[buffercount] = 0x30;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                    Macrotemp[buffercount] = 0xFF;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf("X:") > -1)
                {
                    int ScreenWidth = (int)SystemParameters.PrimaryScreenWidth;
                    int ScreenHeight = (int)SystemParameters.PrimaryScreenHeight;

                    int realX = Native.realX, realY = Native.realY;
                    int Xtemp = macroDetail.Title.IndexOf(",");
                    string strX = macroDetail.Title.Substring(2, Xtemp - 2);
                    // Point titles are parsed and scaled as in the other encoders; a title without
                    // a comma makes Substring throw.
                    Macrotemp[buffercount] = 0x1A;
                    buffercount++;
                    int itempX = Convert.ToInt32(strX);
                    int itempXx = itempX * 32767 / realX;
                    var x0 = itempXx % 256;


                    var x1 = itempXx / 256;
                    Macrotemp[buffercount] = (byte)x0;
                    buffercount++;
                    Macrotemp[buffercount] = (byte)x1;
                    buffercount++;

                    int Ytemp = macroDetail.Title.IndexOf("Y:");

                    string strY = macroDetail.Title.Substring(Ytemp + 2, macroDetail.Title.Length - (Ytemp + 1) - 1);

                    int itempY = Convert.ToInt32(strY);
                    int itempYy = itempY * 32767 / realY;
                    var y0 = itempYy % 256;


                    var y1 = itempYy / 256;
                    Macrotemp[buffercount] = (byte)y0;
                    buffercount++;
                    Macrotemp[buffercount] = (byte)y1;
                    buffercount++;
                    Macrotemp[buffercount] = 0xff;
                    buffercount++;
                }
                else if (macroDetail.Title.IndexOf(Native.TimeStr[0]) > -1)
                {
                    string stemp = macroDetail.Title.Substring(Native.TimeStr[0].Length, macroDetail.Title.Length - Native.TimeStr[0].Length - Native.TimeStr[1].Length);
                    string stemp1 = stemp;
                    // 256 is the smallest long delay and is written as 43 01 00.
                    if (Convert.ToInt32(stemp1) > 255)
                    {
                        Macrotemp[buffercount] = 0x43;
                        buffercount++;
                        int itemp = Convert.ToInt32(stemp1);
                        byte[] ByteBuffer = new byte[2];
                        ByteBuffer[0] = (byte)(itemp & 0xff);
                        ByteBuffer[1] = (byte)((itemp >> 8) & 0xff);
                        Macrotemp[buffercount] = ByteBuffer[1];
                        buffercount++;
                        Macrotemp[buffercount] = ByteBuffer[0];
                        buffercount++;
                    }
                    else
                    {
                        Macrotemp[buffercount] = 0x41;
                        buffercount++;
                        Macrotemp[buffercount] = (byte)(Convert.ToInt32(stemp1) & 0xff);
                        buffercount++;
                        Macrotemp[buffercount] = 0x00;
                        buffercount++;
                    }
                }

            }

            int pageCount = 0;

            // Example: a 70-byte record is two pages, at offsets 0 and 0x40.
            if (buffercount >= 0x40 + 1)
            {
                if (((buffercount) % 64) == 0)
                    pageCount = (buffercount) / 64;
                else
                    pageCount = (buffercount) / 64 + 1;
            }
            else
                pageCount = 1;
            byte[] CmdBuf = new byte[9];
            Parallel.For(0, 8, index =>
            {
                CmdBuf[index] = 0;
            });

            // The slot is erased once before the page writes.
            EraseMacro(macro);
            byte[] WriteData = new byte[64];
            for (int j = 0; j < pageCount; j++)
            {
                Parallel.For(0, 63, index =>
                {
                    WriteData[index] = 0xff;
                });

                for (int i = 0; i < 64; i++)
                {
                    WriteData[i] = Macrotemp[i + j * 64];
                }

                UInt32 u32EEPROMADD = (UInt32)((4096 * macro) + j * 0x40);
                CmdBuf[0] = 0x03;
                CmdBuf[1] = 0x91;
                CmdBuf[2] = (byte)(u32EEPROMADD >> 0x10);
                CmdBuf[3] = (byte)(u32EEPROMADD >> 0x8);
                CmdBuf[4] = (byte)u32EEPROMADD;
                CmdBuf[5] = 0x40;
                // Each page goes out as one bulk write, followed by a 10 ms pause.
                ReadWriteBulkHJ(ref CmdBuf, ref WriteData, true);
                Thread.Sleep(10);
            }
            // Reset so the next encoder starts from a clean cursor.
            buffercount = 0;
        }

        /// <summary>
        /// Sends an 8-byte command frame, then moves one 64-byte data block: into DATABuf when RW
        /// is false, out of DATABuf when RW is true. Returns true when the transfer succeeds; a
        /// failed ReadFile or WriteFile raises the exception mapped from the last Win32 error.
        /// FIFOBuf needs at least 8 bytes and DATABuf at least 64.
        /// </summary>
        internal static bool ReadWriteBulkHJ(ref byte[] FIFOBuf, ref byte[] DATABuf, bool RW)
        {
            // 7A04 and 7A05 are read through the DLL (LoadMacroData, save_K7_*), so their frames
            // go through its export as well.
            if (MainWindow._Window1.IsDllDevice())
            {
                // The export receives the frame, the data block, the direction and
                // Native.currentId; this path returns true once the export returns.
                MainWindow._Window1.DllExport<MainWindow.ReadWriteBulkRW>("ReadWriteBulkRW")(FIFOBuf, DATABuf, RW, Native.currentId);
                return true;
            }
            // 65-byte report buffer: byte 0 is the report ID and bytes 1-64 the data.
            byte[] writebuffer = new byte[65];
            byte[] CmdBuf = new byte[9];
            byte ByteTemp;
            // The frame is report ID 0 followed by FIFOBuf[0..7]; byte 8 is then replaced by the
            // checksum, so FIFOBuf[7] is not sent.
            for (int i = 1; i < 9; i++)
            {


                CmdBuf[i] = FIFOBuf[i - 1];
            }

            // Checksum: 0xFF minus the byte sum of FIFOBuf[0..6], wrapping at 256. Example: 03 92
            // 00 10 40 40 00 sums to 0x125, low byte 0x25, so the checksum is 0xDA.
            ByteTemp = FIFOBuf[0];
            ByteTemp += FIFOBuf[1];
            ByteTemp += FIFOBuf[2];
            ByteTemp += FIFOBuf[3];
            ByteTemp += FIFOBuf[4];
            ByteTemp += FIFOBuf[5];
            ByteTemp += FIFOBuf[6];
            ByteTemp = (byte)(0xFF - ByteTemp);
            CmdBuf[8] = ByteTemp;
            CmdBuf[0] = 0x00;
            // The command goes out as a 9-byte feature report, and the 10 ms pause comes before
            // the data transfer.
            Win32.HidD_SetFeature(MainWindow._Window1._deviceHandleHoltek, ref CmdBuf[0], 9);
            Thread.Sleep(10);
            if (!RW)
            {
                for (int i = 0; i < 65; i++)
                {
                    writebuffer[i] = 0;
                }

                uint BytesRead1 = 0;
                // ReadFile takes a 65-byte input report; bytes 1-64 are copied to DATABuf,
                // dropping the report ID.
                if (!Win32.ReadFile(MainWindow._Window1._deviceHandleHoltek, writebuffer, 65, ref BytesRead1, IntPtr.Zero))
                {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
                else
                {
                    for (int i = 0; i < 64; i++)
                    {
                        DATABuf[i] = writebuffer[i + 1];

                    }
                    return true;
                }
            }
            else
            {
                // Report ID 0 followed by DATABuf[0..63] forms the output report.
                writebuffer[0] = 0x00;
                uint BytesRead = 0;
                for (int i = 0; i < 64; i++)
                {
                    writebuffer[i + 1] = DATABuf[i];
                }

                if (!Win32.WriteFile(MainWindow._Window1._deviceHandleHoltek, writebuffer, 65, ref BytesRead, IntPtr.Zero))
                {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
                else
                {
                    return true;
                }
            }
            // Reached only when a failed transfer's error code does not raise an exception.
            return false;
        }


        /// <summary>
        /// Sends the 0x90 command for the 4 KB slot of macro through ReadWriteFIFO and waits 100 ms
        /// before returning. The encoders call it once before writing their pages.
        /// </summary>
        private static void EraseMacro(int macro)
        {
            byte[] DataBuf = new byte[65];
            Parallel.For(0, 64, index =>
            {
                DataBuf[index] = 0;
            });

            byte[] CmdBuf = new byte[9];
            Parallel.For(0, 8, index =>
            {
                CmdBuf[index] = 0;
            });


            // The address is macro * 0x1000 masked to 0x7F000, so only slots 0-127 get distinct
            // addresses: macro 5 gives 0x05000 (00 50 00), while macro 130 gives 0x82000 & 0x7F000
            // = 0x02000.
            UInt32 u32EEPROMADD = (UInt32)(macro * 0x1000);
            u32EEPROMADD &= 0x7F000;
            CmdBuf[0] = 0x03;
            CmdBuf[1] = 0x90;
            CmdBuf[2] = (byte)(u32EEPROMADD >> 0x10);
            CmdBuf[3] = (byte)(u32EEPROMADD >> 0x8);
            CmdBuf[4] = (byte)u32EEPROMADD;
            ReadWriteFIFO(ref CmdBuf, true);
            Thread.Sleep(100);
        }

        /// <summary>
        /// Exchanges one 8-byte command frame with the device through HID feature reports, or hands
        /// it to the DLL export when the window reports a DLL device. The frame carries the same
        /// checksum as in ReadWriteBulkHJ; when RW is false the device's 9-byte feature report is
        /// read back and bytes 1-8 replace arrData[0..7]. arrData needs at least 8 bytes.
        /// </summary>
        internal static bool ReadWriteFIFO(ref byte[] arrData, bool RW)
        {
            if (MainWindow._Window1.IsDllDevice())
            {
                MainWindow._Window1.DllExport<MainWindow.ReadWriteFIFORW>("ReadWriteFIFORW")(arrData, RW, Native.currentId);
                return true;
            }
            // 16 bytes hold the 9-byte report; the rest stays zero.
            byte[] Datatemp = new byte[16];
            byte ByteTemp;
            for (int i = 1; i < 9; i++)
            {
                Datatemp[i] = arrData[i - 1];
            }

            ByteTemp = arrData[0];
            ByteTemp += arrData[1];
            ByteTemp += arrData[2];
            ByteTemp += arrData[3];
            ByteTemp += arrData[4];
            ByteTemp += arrData[5];
            ByteTemp += arrData[6];


            // Example: 00 B1 00 00 00 00 00 sums to 0xB1, so the checksum is 0xFF - 0xB1 = 0x4E.
            ByteTemp = (byte)(0xFF - ByteTemp);
            Datatemp[8] = ByteTemp;

            Datatemp[0] = 0x00;
            Win32.HidD_SetFeature(MainWindow._Window1._deviceHandleHoltek, ref Datatemp[0], 9);
            if (!RW)
            {
                for (int i = 0; i < 16; i++)
                {
                    Datatemp[i] = 0;
                }
                // The reply overwrites the caller's frame, which is how Getinfo reads its status
                // bytes from the buffer it sent.
                Win32.HidD_GetFeature(MainWindow._Window1._deviceHandleHoltek, ref Datatemp[0], 9);
                for (int i = 0; i < 8; i++)
                {
                    arrData[i] = Datatemp[i + 1];
                }
            }
            return true;

        }

        #endregion   

    }
}
