/*
 * Writes recorded macros and their names, icons and in-use flags to device memory along three
 * write paths named Cypress, Holtek and Krypton, clears a macro when its event list is empty, and
 * turns captured keyboard events into macro list entries. The Cypress path builds 64-byte command
 * packets, reads a macro's 4 KB block into the shared Macrotemp buffer, patches the name into it
 * and writes it back in 32-byte pieces, with a pause after each packet. The Holtek and Krypton
 * paths hand data to MacroService or write EEPROM addresses taken from the MacroAddress and
 * MacroInfoAddress tables. Every save path works on Native.editMacroIndex and refuses to run while
 * Native.isRecording is set. The macro-keys toggle and its one-shot timer keep the assign page's
 * switch in step with Native.MacrokeysEnabled.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Interop;
using MouseKeyboardActivityMonitor;
using System.Net.NetworkInformation;
using System.Linq;
using wf = System.Windows.Forms;
using ObvoTra.Krypton;
using ObvoTra.Osmium;

using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace ObvoTra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Saves or deletes the macro at Native.editMacroIndex on the Cypress path. A non-empty
        /// list writes the name, the data and the icon table. An empty list clears a macro that was
        /// stored. In both cases the Osmium list entry at the same position is retitled. The two
        /// branches test opposite conditions on listViewMacrosItemsCount, so exactly one of them
        /// runs.
        /// </summary>
        public void saveNewMacroData_Cypress()
        {
            // A save during recording is refused with a warning, and isExistRecordingDlg is true
            // only while that box is open.
            if (Native.isRecording)
            {
                isExistRecordingDlg = true;
                MessageBox.Show("Recording...", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                isExistRecordingDlg = false;
                return;
            }

            Process savingDlg = null;
            // saving.exe runs for the whole save and is killed at the end, also when a step throws.
            savingDlg = Process.Start("saving.exe");
            try
            {
                bool macroOK = true;

                if (this.listViewMacrosItemsCount > 0)
                {
                    if (macroOK)
                    {
                        // An empty name gets a default built from MacroListStr[1] and the 1-based
                        // index, so index 4 gives MacroListStr[1] followed by "--5".
                        if (this.macroNameText == "")
                            this.macroNameText = Native.MacroListStr[1] + "--" + (Native.editMacroIndex + 1).ToString();

                        Native.StructMacro[Native.editMacroIndex].MacroListString = macroNameText;

                        Native.ChangeButtonTitle = macroNameText;
                        // WriteMacroInfo first rewrites the macro's block with the name.
                        // DatatoTempbuffer_Cypress is then called with the same index and name.
                        // Last, WriteIconIndex stores icon editMacroIndex + 1 with HaveMacro 1 and
                        // rewrites the whole icon table.
                        this.WriteMacroInfo(Native.editMacroIndex, macroNameText);
                        MacroService.DatatoTempbuffer_Cypress(Native.editMacroIndex, macroNameText);
                        this.WriteIconIndex(Native.editMacroIndex, Native.editMacroIndex + 1, 1);
                        macroOK = false;
                    }
                }
                if (this.listViewMacrosItemsCount <= 0)
                {
                    // Only a macro with HaveMacro 1 is cleared. Clearing erases its block,
                    // rewrites the icon table with initialValue for this macro, and unbinds every
                    // one of the 25 buttons whose btnMacroIndex holds this macro's 1-based number.
                    if (Native.StructMacro[Native.editMacroIndex].HaveMacro == 1)
                    {
                        this.CleanMacro(Native.editMacroIndex);
                        this.WriteIconIndex(Native.editMacroIndex, initialValue, initialValue);
                        Native.StructMacro[Native.editMacroIndex].HaveMacro = initialValue;
                        Native.StructMacro[Native.editMacroIndex].MacroListString = "";
                        for (int ii = 0; ii < 25; ii++)
                        {
                            if (Native.btnMacroIndex[ii] == (Native.editMacroIndex + 1))
                                CleanButtonMacro(ii);
                        }
                        if (Native.editMacroIndex > 91)
                            clearAppMacro(Native.editMacroIndex);
                    }
                    macroOK = false;
                }

                int count = 0;
                // Walks _MacrosOsmium to the entry at editMacroIndex. An emptied macro takes
                // MacroListStr[0] as its title and any other takes _Window1.macroNameText; Id
                // becomes "1" in both cases.
                foreach (HotkeyMacro hmacro in _MacrosOsmium)
                {
                    if (count == Native.editMacroIndex)
                    {
                        if (this.listViewMacrosItemsCount <= 0)
                        {
                            hmacro.Title = Native.MacroListStr[0];
                            macroNameText = Native.MacroListStr[0];
                        }
                        else
                            hmacro.Title = _Window1.macroNameText;
                        hmacro.Id = "1";
                        break;
                    }
                    count++;
                }
            }
            finally
            {
                // The helper process is killed in finally, so it closes even when a device write
                // throws. setBlock and leaveEditMacro_Cypress below run only when the try block
                // finished normally.
                savingDlg.Kill();
                savingDlg.Dispose();
            }
            _Window1.setBlock(false);
            if (bLeaveEditMacro)
                leaveEditMacro_Cypress();
        }

        /// <summary>
        /// Unbinds button btnIndex in memory by setting its macro index and hotkey index to -1 and
        /// its macro flag to false, then erases its device record through CleanMacro.
        /// </summary>
        private void CleanButtonMacro(int btnIndex)
        {
            Native.btnMacroIndex[btnIndex] = -1;
            Native.IsMacro[btnIndex] = false;
            Native.IndexOfHotkeyMacro[btnIndex] = -1;
            // A button's record is 4 KB block btnIndex (macros start at block 25); erasing it
            // unbinds the button as the Cypress reset does.
            CleanMacro(btnIndex - 25);
        }

        /// <summary>
        /// Rewrites the Cypress icon table. It first clears the table with the same 0x4D packet
        /// CleanMacro sends, using 0x7D as the block byte. It then writes 10 packets of 32 bytes
        /// starting at 0x7D000, which is 0x7D * 0x1000. The first 128 bytes hold ImageIndex for
        /// macros 0-127, the next 128 bytes hold their HaveMacro values, and the last 64 bytes are
        /// 0xFF. The new values for macroIndex go into Native.StructMacro first, so the table
        /// includes them.
        /// </summary>
        private void WriteIconIndex(int macroIndex, int PictureIndex, int isMacro)
        {
            UInt32 SetAddress;

            byte[] WriteData = new byte[64];

            Parallel.For(0, this.size - 1, index =>
            {
                WriteData[index] = initialValue;
            });
            // Macrotemp is cleared here as well, so any block read into it earlier is gone after
            // this call.
            Parallel.For(0, 4096 - 1, index =>
            {
                Macrotemp[index] = initialValue;
            });

            WriteData[0] = 0xFF;
            WriteData[1] = 0x4D;
            WriteData[2] = 0x00;
            WriteData[3] = 0x7D;
            WriteToEPROM64_Cypress(ref WriteData);
            Thread.Sleep(200);

            Native.StructMacro[macroIndex].ImageIndex = PictureIndex;
            Native.StructMacro[macroIndex].HaveMacro = isMacro;
            int combindex = 0;
            int i, j;

            for (int ii = 0; ii < 10; ii++)
            {
                i = 0; j = this.size - 1;
                Parallel.For(i, j, index =>
                {
                    WriteData[index] = initialValue;
                }
                );
                // make WriteData
                WriteData[0] = 0xFF;
                WriteData[1] = 0x4C;
                WriteData[2] = 0x00;
                // Packet ii goes to 0x7D000 + ii * 32, and byte 6 gives its 32-byte payload
                // length. For example, ii = 4 writes combindex 128-159, the HaveMacro values of
                // macros 0-31, at 0x7D080.
                SetAddress = (uint)(0x7D000 + ii * 32);
                WriteData[3] = (byte)(SetAddress >> 16);
                WriteData[4] = (byte)(SetAddress >> 8);
                WriteData[5] = (byte)(SetAddress >> 0);
                WriteData[6] = 32;
                for (int jj = 7; jj < 32 + 7; jj++)
                {
                    if (combindex < 128)
                    {
                        WriteData[jj] = (byte)Native.StructMacro[combindex].ImageIndex;
                        combindex++;
                    }
                    else if (combindex < 256)
                    {
                        WriteData[jj] = (byte)Native.StructMacro[combindex - 128].HaveMacro;
                        combindex++;
                    }
                    else
                    {
                        WriteData[jj] = 0xFF;
                    }
                }
                WriteToEPROM64_Cypress(ref WriteData);
                Thread.Sleep(150);

            }
        }

        /// <summary>
        /// When buffercount sits on a 39-byte boundary in Macrotemp, this appends a 7-byte write
        /// header: 0xFF, 0x4C, 0x00, a 24-bit address MSB first, and length 32. That leaves room
        /// for 32 data bytes before the next boundary. The address is the macro's block, 0x19000 +
        /// 4096 * macro, plus 32 for each packet already started. Macro 2 with buffercount 78 gives
        /// 0x1B000 + 64 = 0x1B040.
        /// </summary>
        void AddPacketHeaderIfDue(int macro)
        {

            if (buffercount % 39 == 0)
            {

                UInt32 SetAddress = (UInt32)((4096L * macro) + 0x19000 + (buffercount / 39) * 32);

                Macrotemp[buffercount] = 0xFF;
                buffercount++;
                Macrotemp[buffercount] = 0x4C;
                buffercount++;
                Macrotemp[buffercount] = 0x00;
                buffercount++;
                Macrotemp[buffercount] = (byte)(SetAddress >> 16); //MSB
                buffercount++;
                Macrotemp[buffercount] = (byte)(SetAddress >> 8);
                buffercount++;
                Macrotemp[buffercount] = (byte)(SetAddress >> 0);  // LSB
                buffercount++;
                Macrotemp[buffercount] = 32;
                buffercount++;
            }
        }

        /// <summary>
        /// Stores the macro name in the macro's Cypress block while keeping its other bytes. It
        /// reads the block at 0x19000 + macroindex * 4096 chunk by chunk into Macrotemp; that is
        /// block macroindex + 25, the same number CleanMacro takes. It then puts the name bytes at
        /// Macrotemp[1..12] and 0xCC at [13], clears the block, and writes back the chunks it read.
        /// </summary>
        private void WriteMacroInfo(int macroindex, string str)
        {
            byte[] WriteData = new byte[64];
            byte[] ReadData = new byte[64];
            Parallel.For(0, this.size - 1, index =>
            {
                WriteData[index] = initialValue;
            }
                );
            Parallel.For(0, 4096 - 1, index =>
            {
                Macrotemp[index] = initialValue;
            });
            // Each pass sends this 0x4B packet with the chunk's address in bytes 3-5, waits, then
            // reads a 64-byte reply. Chunk j of the block sits at offset j * 64.
            WriteData[0] = 0xFF;
            WriteData[1] = 0x4B;
            WriteData[2] = 0x00;
            // A block without an end chunk is read whole, so all 64 chunks are written back.
            lastChunk = 63;
            for (int j = 0; j < 64; j++)
            {
                uint ReadAddress = (UInt32)(0x19000 + j * 64 + macroindex * 4096);
                WriteData[3] = (byte)(ReadAddress >> 16);
                WriteData[4] = (byte)(ReadAddress >> 8);
                WriteData[5] = (byte)(ReadAddress >> 0);
                WriteToEPROM64_Cypress(ref WriteData);
                Thread.Sleep(50);
                ReadFromEPROM64_Cypress(ref ReadData);

                Thread.Sleep(100);

                int echoed = 0;
                for (int ii = 0; ii < 6; ii++)
                {
                    if (ReadData[ii] == WriteData[ii])
                        echoed++;
                }
                // More than 3 of the first 6 bytes matching the request means the reply echoes the
                // command rather than block data; j is stepped back so the loop increment reads
                // the same chunk again, chunk 0 included.
                if (echoed > 3)
                {
                    j--;
                    continue;
                }

                // Accepted chunks land at Macrotemp[j * 64 .. j * 64 + 63], so the buffer follows
                // the block's layout.
                for (int jj = 0; jj < 64; jj++)
                    Macrotemp[jj + j * 64] = ReadData[jj];

                // A chunk whose last 6 bytes are all 0xFF marks the end of used data; lastChunk keeps
                // its index and j = 64 ends the loop. Chunk 0 never ends it.
                if (ReadData[63] == 0xFF && ReadData[62] == 0xFF && ReadData[61] == 0xFF && ReadData[60] == 0xFF && ReadData[59] == 0xFF && ReadData[58] == 0xFF)
                    if (j != 0)
                    {
                        lastChunk = j;
                        j = 64;
                    }
            }
            byte[] buf = new byte[50];

            Parallel.For(0, 49, index =>
            {
                buf[index] = initialValue;
            }
                );
            int count = str.Length;
            ASCIIEncoding ascii = new ASCIIEncoding();

            for (int i = 0; i < 12; i++)
                buf[i] = 0;
            byte[] byteStr = Encoding.GetEncoding("Big5").GetBytes(str);
            int byteCount = Enumerable.Count(byteStr);
            // Only the first 12 Big5 bytes are copied; they are all that is stored.
            for (int j = 0; j < Math.Min(byteStr.Length, 12); j++)
            {
                buf[j] = byteStr[j];
            }
            // buf is shifted by one, so Macrotemp[0] keeps the byte read from the device and the
            // name sits at 1-12. For example, "Macro--3" fills 1-8 and leaves 9-12 zero.
            for (int i = 1; i < 13; i++)
            {
                Macrotemp[i] = buf[i - 1];
            }
            Macrotemp[13] = 0xCC;
            // CleanMacro runs only after the block is held in Macrotemp. The write-back below then
            // restores it with the new name.
            this.CleanMacro(macroindex);
            Parallel.For(0, this.size - 1, index =>
            {
                WriteData[index] = initialValue;
            }
                );
            UInt32 SetAddress;
            int sourceIndex = 0;
            // Each 64-byte chunk read goes back as two 32-byte writes, up to and including chunk
            // lastChunk; lastChunk = 3 gives 8 writes covering Macrotemp[0..255].
            for (int j = 0; j < (lastChunk + 1) * 2; j++)
            {
                // make WriteData
                WriteData[0] = 0xFF;
                WriteData[1] = 0x4C;
                WriteData[2] = 0x00;
                // Write j goes to the block address plus j * 32 and takes Macrotemp[j * 32 .. j *
                // 32 + 31] through sourceIndex.
                SetAddress = (uint)(0x19000 + j * 32 + macroindex * 4096);
                WriteData[3] = (byte)(SetAddress >> 16);
                WriteData[4] = (byte)(SetAddress >> 8);
                WriteData[5] = (byte)(SetAddress >> 0);
                WriteData[6] = 32;
                for (int jj = 7; jj < 7 + 32; jj++)
                {
                    WriteData[jj] = Macrotemp[sourceIndex];
                    sourceIndex++;
                }
                WriteToEPROM64_Cypress(ref WriteData);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Sends one 0x4D packet whose byte 3 is macroIndex + 25, the macro's 4 KB block number on
        /// the Cypress path, with 0xFF in the remaining payload. It then waits 200 ms before
        /// returning.
        /// </summary>
        public void CleanMacro(int macroIndex)
        {
            byte[] WriteData = new byte[64];

            Parallel.For(0, 64 - 1, index =>
            {
                WriteData[index] = 0xFF;
            });
            WriteData[0] = 0xFF;
            WriteData[1] = 0x4D;
            WriteData[2] = 0x00;
            WriteData[3] = (byte)(macroIndex + 25);

            WriteToEPROM64_Cypress(ref WriteData);

            Thread.Sleep(200);
        }

        /// <summary>
        /// Saves or deletes the macro at Native.editMacroIndex on the Holtek path. A non-empty list
        /// goes to WriteMacroInfo_Holtek and MacroService. An empty list erases the macro and its
        /// button bindings.
        /// </summary>
        public void saveNewMacroData()
        {
            if (Native.isRecording)
            {
                isExistRecordingDlg = true;
                MessageBox.Show("Recording...", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                isExistRecordingDlg = false;
                return;
            }
            // A save in progress is detected by HoltekLoadingProcess being set. This method sets
            // it and leaves it set, so later calls return at once until it is cleared;
            // HoltekSavingTimer is switched on at the same time.
            if (HoltekLoadingProcess != null)
            {
                return;
            }
            HoltekLoadingProcess = Process.Start("saving.exe");
            this.HoltekSavingTimer.Enabled = true;

            bool macroOK = true;

            if (this.listViewMacrosItemsCount > 0)
            {
                if (macroOK)
                {
                    if (this.macroNameText == "")
                        this.macroNameText = Native.MacroListStr[1] + "--" + (Native.editMacroIndex + 1).ToString();

                    Native.StructMacro[Native.editMacroIndex].MacroListString = macroNameText;

                    this.WriteMacroInfo_Holtek(Native.editMacroIndex, macroNameText);
                    MacroService.DatatoTempbuffer_Holtek(Native.editMacroIndex, macroNameText);

                    macroOK = false;
                }
            }
            // Emptying resets the in-memory record, writes an empty name and erases the macro's 4
            // KB page. For every button bound to this macro's 1-based number, it also clears the
            // binding and its key assignment.
            if (this.listViewMacrosItemsCount <= 0)
            {
                Native.StructMacro[Native.editMacroIndex].HaveMacro = initialValue;
                Native.StructMacro[Native.editMacroIndex].ImageIndex = initialValue;
                Native.StructMacro[Native.editMacroIndex].MacroListString = "";
                this.WriteMacroInfo_Holtek(Native.editMacroIndex, "");
                this.EraseMacro(Native.editMacroIndex);
                for (int ii = 0; ii < 25; ii++)
                {
                    if (Native.btnMacroIndex[ii] == (Native.editMacroIndex + 1))
                    {
                        Button1Set_HoltekClear(ii);
                        clear_assign_key(ii);
                    }
                }
                if (Native.editMacroIndex > 91)
                    clearAppMacro(Native.editMacroIndex);
                macroOK = false;
            }
        }
        /// <summary>
        /// One-shot: the timer stops itself first. Then, if macro keys are now off and the frame
        /// shows a page whose source contains "assign", it turns that AssignX7 page's switch off.
        /// </summary>
        private void afterToggleOff_Tick(object sender, EventArgs e)
        {
            afterToggleOff.Enabled = false;
            if (!Native.MacrokeysEnabled && f.CurrentSource.ToString().ToLower().Contains("assign"))
                (f.Content as AssignX7)?.switchToggleButton(false);
        }

        /// <summary>
        /// Flips Native.MacrokeysEnabled. Turning it off selects profile 9 and leaves the assign
        /// page's switch to afterToggleOff_Tick, while turning it on updates the switch at once.
        /// Either way IronShield3 is shown and afterToggleOff and blockTimer are started.
        /// </summary>
        private void ToggleButton_Click_Macrokeys(object sender, RoutedEventArgs e)
        {
            IronShield3.Visibility = Visibility.Visible;
            if (Native.MacrokeysEnabled)
            {
                Native.MacrokeysEnabled = false;
                _Window1.setCurrentProfile(9);
            }
            else
            {
                Native.MacrokeysEnabled = true;
                if (f.CurrentSource.ToString().ToLower().Contains("assign"))
                    (f.Content as AssignX7)?.switchToggleButton(true);
            }
            afterToggleOff.Enabled = true;
            blockTimer.Enabled = true;
        }
        /// <summary>
        /// Collapsed rather than Hidden, so the hidden toggle takes no layout space.
        /// </summary>
        public void showToggleButton(bool yes)
        {
            if (yes)
                toggleMicrokeys.Visibility = Visibility.Visible;
            else
                toggleMicrokeys.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Saves or deletes the macro on the Krypton path, using the same HoltekLoadingProcess
        /// guard and HoltekSavingTimer as saveNewMacroData. A non-empty list runs
        /// DatatoTempbuffer_krypton first, then writes icon byte editMacroIndex + 1 and the name,
        /// and sets the macro's bit in the state bitmap.
        /// </summary>
        public void saveNewMacroData_krypton()
        {
            if (Native.isRecording)
            {
                isExistRecordingDlg = true;
                MessageBox.Show("Recording...", "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                isExistRecordingDlg = false;
                return;
            }
            if (HoltekLoadingProcess != null)
            {
                return;
            }
            HoltekLoadingProcess = Process.Start("saving.exe");
            this.HoltekSavingTimer.Enabled = true;
            bool macroOK = true;

            if (this.listViewMacrosItemsCount > 0)
            {
                if (macroOK)
                {
                    if (this.macroNameText == "")
                        this.macroNameText = Native.MacroListStr[1] + "--" + (Native.editMacroIndex + 1).ToString();

                    MacroService.DatatoTempbuffer_krypton();
                    this.WriteIconOnly(Native.editMacroIndex, Native.editMacroIndex);
                    this.WriteMacroInfo_krypton(Native.editMacroIndex, macroNameText);
                    this.WriteMacroindex(Native.editMacroIndex, true);

                    macroOK = false;
                }
            }
            // Emptying writes 6 zero bytes at the macro's data address and at its info address. It
            // then reloads mouse button functions for Native.CurrentProfile and clears the macro's
            // bit in the state bitmap.
            if (this.listViewMacrosItemsCount <= 0)
            {
                Native.StructMacro[Native.editMacroIndex].HaveMacro = 0;
                Native.StructMacro[Native.editMacroIndex].ImageIndex = 0;
                Native.StructMacro[Native.editMacroIndex].MacroListString = "";
                byte[] SendData;
                SendData = new byte[7];
                for (int ii = 0; ii < 7; ii++)
                    SendData[ii] = 0;

                this.Write_To_Eeprom2(0, MacroAddress[Native.editMacroIndex], SendData, 6);
                for (int ii = 0; ii < 7; ii++)
                    SendData[ii] = 0;
                this.Write_To_Eeprom2(0, MacroInfoAddress[Native.editMacroIndex], SendData, 6);

                this.LoadMouseButtonFunctionAll(Native.CurrentProfile);
                
                this.WriteMacroindex(Native.editMacroIndex, false);
                macroOK = false;
            }
        }
        private void WriteMacroInfo_krypton(int macroindex, string str)
        {
            // The name takes bytes 0 to 12 of the info record, zero padded; the icon follows.
            Native.StructMacro[macroindex].MacroListString = str;
            // The zero-filled array pads short names, and Array.Copy stops at MacroNameLength, so
            // a longer Big5 encoding is cut.
            byte[] name = new byte[MacroNameLength];
            byte[] big5 = Encoding.GetEncoding("Big5").GetBytes(str);
            Array.Copy(big5, name, Math.Min(big5.Length, MacroNameLength));
            this.Write_To_Eeprom2(Native.currentId, MacroInfoAddress[macroindex], name, MacroNameLength);
            // The Krypton list entry at the same index gets the name and Id "1", as on the Cypress
            // path.
            _MacrosKrypton[macroindex].Title = str;
            _MacrosKrypton[macroindex].Id = "1";
        }

        /// <summary>
        /// Location 14 is 1-based, so the icon byte goes at offset 13 of the info record, right
        /// after the name. The stored value is iconindex + 1: macro 5 gets 6 written at
        /// MacroInfoAddress[5] + 13, and ImageIndex holds the same 6.
        /// </summary>
        private void WriteIconOnly(int macroindex, int iconindex)
        {
            int location = 14;

            int address = MacroInfoAddress[macroindex] + (location - 1);
            this.Write_To_Eeprom(Native.currentId, address, (byte)(iconindex + 1));
            Native.StructMacro[macroindex].ImageIndex = iconindex + 1;
        }

        /// <summary>
        /// Sets or clears bit index % 8 of byte index / 8 in macrostatebuffer, then writes the
        /// whole buffer (Readbyte bytes) to MacroState. For index 13 that is byte 1, bit 5: mask
        /// 0x20 is ORed in to set it or 0xDF is ANDed to clear it. Each case's AND mask is the
        /// complement of its OR mask.
        /// </summary>
        private void WriteMacroindex(int index, bool ismacro)
        {
            int col = index / 8;

            int row = index % 8;

            switch (row)
            {
                case 0:
                    if (ismacro) macrostatebuffer[col] |= (byte)(0x01);
                    else
                        macrostatebuffer[col] &= (byte)(0xfe);
                    break;
                case 1:
                    if (ismacro) macrostatebuffer[col] |= (byte)(0x02);
                    else
                        macrostatebuffer[col] &= (byte)(0xfd);
                    break;
                case 2:
                    if (ismacro) macrostatebuffer[col] |= (byte)(0x04);
                    else
                        macrostatebuffer[col] &= (byte)(0xfb);
                    break;
                case 3:
                    if (ismacro) macrostatebuffer[col] |= (byte)(0x08);
                    else
                        macrostatebuffer[col] &= (byte)(0xf7);
                    break;

                case 4:
                    if (ismacro) macrostatebuffer[col] |= (byte)(0x10);
                    else
                        macrostatebuffer[col] &= (byte)(0xef);
                    break;
                case 5:
                    if (ismacro) macrostatebuffer[col] |= (byte)(0x20);
                    else
                        macrostatebuffer[col] &= (byte)(0xdf);
                    break;
                case 6:
                    if (ismacro) macrostatebuffer[col] |= (byte)(0x40);
                    else
                        macrostatebuffer[col] &= (byte)(0xbf);
                    break;
                case 7:
                    if (ismacro) macrostatebuffer[col] |= (byte)(0x80);
                    else
                        macrostatebuffer[col] &= (byte)(0x7f);
                    break;
            }
            Write_To_Eeprom2(Native.currentId, MacroState, macrostatebuffer, (byte)Readbyte);
        }

        /// <summary>
        /// Only unbinds the button in memory; nothing is written to the device here.
        /// </summary>
        private void Button1Set_HoltekClear(int button)
        {
            Native.btnMacroIndex[button] = -1;
        }

        private void clearAppMacro(int macroIndex)
        {

        }

        public void WriteMacroInfo_Holtek(int macroindex, string str)
        {
            MacroService.WriteMacroInfo_Holtek(macroindex, str);
        }

        /// <summary>
        /// Sends the Holtek report 0x03 with the 0x90 command for the macro's 4 KB page at macro *
        /// 0x1000, then waits 100 ms. The 0x7F000 mask keeps the address within 0-0x7F000. Macro 3
        /// gives address bytes 0x00, 0x30, 0x00, and macro 128 wraps to 0.
        /// </summary>
        private void EraseMacro(int macro)
        {
            byte[] DataBuf = new byte[65];
            byte[] CmdBuf = new byte[9];

            Parallel.For(0, 64, index =>
            {
                DataBuf[index] = 0x00;
            });
            Parallel.For(0, 8, index =>
            {
                CmdBuf[index] = 0x00;
            });

            UInt32 SetAddress = (UInt32)(macro * 0x1000);   //MACRO00
            SetAddress &= 0x7F000;
            CmdBuf[0] = 0x03;   //Report
            CmdBuf[1] = 0x90;   //Erase command
            CmdBuf[2] = (byte)(SetAddress >> 16);   //Address
            CmdBuf[3] = (byte)(SetAddress >> 8);    //Address
            CmdBuf[4] = (byte)(SetAddress >> 0);    //Address
            ReadWriteFIFO(ref CmdBuf, true);
            Thread.Sleep(100);
        }

        /// <summary>
        /// Turns one captured keyboard event into entries in _MacroDetails. It may first add a
        /// delay entry for the gap since the previous event, then adds a key-down or key-up entry.
        /// Finally it refreshes whichever edit or record page is shown.
        /// </summary>
        private void adddata(UInt16 MakeCode, UInt16 Flags, UInt32 Message, int VKey)
        {

            BitmapImage keyvalueImage = null;
            string key = "", header = "";
            // While period recording is on, the gap since the last event is stored before this
            // key. With optionTimePeriod 0 the gap is (endTime - startTime) / 10000, so 2,500,000
            // gives "250". With 1, the fixed NewPeriodTime is used.
            if (bTimerStart && Native.isRecordPeriodTime)
            {
                this.bTimerStart = false;
                CreateTimer();
                endTime = currentTime;

                string period = string.Empty;
                if (Native.optionTimePeriod == 0)
                    period = ((int)((endTime - startTime) / 10000)).ToString();
                else if (Native.optionTimePeriod == 1)
                    period = NewPeriodTime;

                keyvalueImage = imgTime;

                _MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + period + Native.TimeStr[1], keyvalueImage, "", ""));

                startTime = 0;
                endTime = 0;
            }
            UInt32 lparam;
            StringBuilder KeyName;
            // lparam follows the GetKeyNameText layout: scan code in bits 16-23 and the
            // extended-key flag in bit 24. Flags 2 or 3 force MakeCode into the 0xE0xx range, so
            // bit 24 is set. For example, scan 0x1C becomes 0xE01C and lparam 0x011C0000.
            if (Flags == 2 || Flags == 3)
            {
                MakeCode = (UInt16)(MakeCode | 0xE000);
                lparam = (UInt32)((MakeCode & 0xFF) << 16);
                if ((MakeCode & 0xE000) > 0)
                    lparam = lparam | 0x01000000;
                if (lparam == 0x00450000)
                    lparam = lparam | 0x01000000;
                if (lparam == 0x00C50000)
                    lparam = lparam | 0x00450000;
      
                const int bufferSize = 100;
                KeyName = new StringBuilder(bufferSize);
                GetKeyNameText((Int32)lparam, KeyName, bufferSize);
                key = KeyName.ToString();
            }
            else if (Flags == 4 || Flags == 5)
            {
                // Flags 4 or 5 always name the key from scan code 197, whatever MakeCode came in.
                MakeCode = 197;
                lparam = (UInt32)((MakeCode & 0xFF) << 16);
                if ((MakeCode & 0xE000) > 0)
                    lparam = lparam | 0x01000000;
                if (lparam == 0x00450000)
                    lparam = lparam | 0x01000000;
                if (lparam == 0x00C50000)
                    lparam = lparam | 0x00450000;

                const int bufferSize = 100;
                KeyName = new StringBuilder(bufferSize);
                GetKeyNameText((Int32)lparam, KeyName, bufferSize);
                key = KeyName.ToString();
            }
            else
            {
                lparam = (UInt32)((MakeCode & 0xFF) << 16);
                if ((MakeCode & 0xE000) > 0)
                    lparam = lparam | 0x01000000;
                if (lparam == 0x00450000)
                    lparam = lparam | 0x01000000;
                if (lparam == 0x00C50000)
                    lparam = lparam | 0x00450000;

                const int bufferSize = 100;
                KeyName = new StringBuilder(bufferSize);
                GetKeyNameText((Int32)lparam, KeyName, bufferSize);
                key = KeyName.ToString();
            }

            // Scan code 0x45 names both Num Lock and Pause, so VKey decides: 0x90 (VK_NUMLOCK)
            // reads as Num Lock and anything else as Pause. Only events outside the Flags 2/3 and
            // 4/5 branches reach this test with MakeCode unchanged.
            if (MakeCode == 0x0045)
                if (VKey == 0x90)
                    key = "Num Lock";
                else
                    key = "Pause";


            // Num Enter takes its direction from isnumenter instead of Message. Other keys count
            // as down for WM_KEYDOWN or WM_SYSKEYDOWN and as up for the matching key-up messages.
            if (key.ToUpper().Contains("NUM ENTER"))
            {
                if(isnumenter)
                    header = this.KeyboardStr[1] + " " + key; 
                else
                    header = this.KeyboardStr[2] + " " + key;
            }
                
            else if (Message == Native.WM_KEYDOWN || Message == Native.WM_SYSKEYDOWN)
            {
                header = this.KeyboardStr[1] + " " + key;
            }   
            else if (Message == Native.WM_KEYUP || Message == Native.WM_SYSKEYUP)
            {
                header = this.KeyboardStr[2] + " " + key;
            }
            // Only keys that MapCodeMKandHW maps to a nonzero code are recorded. Code 0x63 is kept
            // only for VKey 0x2E (VK_DELETE) or 0x6E (VK_DECIMAL). Other keys skip Flags 4/5, and
            // outside Flags 2/3 they also skip optionKeyboardMouse 3. Key-up entries other than
            // code 0x63 enable enterTimer.
            if (MapCodeMKandHW(false, MakeCode) != 0)
            {
                if (MapCodeMKandHW(false, MakeCode) == 0x63)
                {
                    if (VKey == 0x2e)
                    {
                        int keyCode = MapCodeMKandHW(false, MakeCode);
                        if (header.IndexOf(this.KeyboardStr[1]) > -1)
                            _MacroDetails.Add(new HotkeyMacro("", header, imgKeyDown, "", keyCode.ToString()));
                        else _MacroDetails.Add(new HotkeyMacro("", header, imgKeyUp, "", keyCode.ToString()));
                    }
                    else if (VKey == 0x6e)
                    {
                        int keyCode = MapCodeMKandHW(false, MakeCode);
                        if (header.IndexOf(this.KeyboardStr[1]) > -1)
                            _MacroDetails.Add(new HotkeyMacro("", header, imgKeyDown, "", keyCode.ToString()));
                        else _MacroDetails.Add(new HotkeyMacro("", header, imgKeyUp, "", keyCode.ToString()));
                    }

                }
                else
                {
                    if (Flags == 0x2 || Flags == 0x3)
                    {
                        int keyCode = MapCodeMKandHW(false, MakeCode);
                        if (header.IndexOf(this.KeyboardStr[1]) > -1)
                            _MacroDetails.Add(new HotkeyMacro("", header, imgKeyDown, "", keyCode.ToString()));
                        else
                        {
                            _MacroDetails.Add(new HotkeyMacro("", header, imgKeyUp, "", keyCode.ToString()));
                            this.enterTimer.Enabled = true;
                        }
                    }
                    else if (Flags != 0x4 && Flags != 0x5 && Native.optionKeyboardMouse != 3)
                    {
                        int keyCode = MapCodeMKandHW(false, MakeCode);
                        if (header.IndexOf(this.KeyboardStr[1]) > -1)
                            _MacroDetails.Add(new HotkeyMacro("", header, imgKeyDown, "", keyCode.ToString()));
                        else
                        {
                            _MacroDetails.Add(new HotkeyMacro("", header, imgKeyUp, "", keyCode.ToString()));
                            this.enterTimer.Enabled = true;
                        }

                    }
                }
            }

            // The timer restarts after this key is added, so the next call measures its gap from
            // this event.
            if (!bTimerStart && Native.isRecordPeriodTime)
            {
                CreateTimer();

                startTime = currentTime;
                this.bTimerStart = true;
            }

            // "editmacroskrypton" and "editmacrososmium" both contain "editmacros", so they are
            // tested before the plain EditMacros page.
            if (f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
                ((ObvoTra.Krypton.EditMacrosKrypton)f.Content).setMacros();
            else if (f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
                ((ObvoTra.Osmium.EditMacrosOsmium)f.Content).setMacros();
            else if (f.CurrentSource.ToString().ToLower().Contains("editmacros"))
                ((EditMacros)f.Content).setMacros();
            else if (f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                ((RecordMacro)f.Content).setMacros(); 
        }
    }
}
