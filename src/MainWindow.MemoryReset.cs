/*
 * Resets the attached device's memory to defaults on a BackgroundWorker thread and checks or
 * rewrites its basic-function area, with one path for the Holtek-style bulk/FIFO commands and one
 * for Cypress HID feature reports. Each reset worker first shows the blocking shield through the
 * dispatcher, then clears the 20 key-address rows, the 100 macro entries, the 13 macro-info rows
 * and the 25 button mappings. It then finishes on the UI thread by reloading the cached state,
 * repopulating the macro list, hiding the progress controls and releasing the shield. The basic
 * area starts at address 520192 and holds 64-byte blocks, so block n lives at 520192 + 64*n; the
 * format routines fill it from the Basicmem.ini or ICON1028.ini sections. The remaining handlers
 * drive the save/discard dialog, the shield, view navigation and the version label.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ObvoTra.Krypton;
using System.IO;
using ObvoTra.Osmium;


namespace ObvoTra
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Full reset for the Holtek path that also loads the default macro names when
        /// CheckSmartManagerVersion476 returns true. It runs on the worker thread, so every control
        /// access goes through Application.Current.Dispatcher.Invoke.
        /// </summary>
        void worker_Holtek_Dowork_LoadDefault(object sender, DoWorkEventArgs e)
        {

            // The shield goes up before any device traffic and is lowered only at the end of the
            // final dispatcher block.
            Application.Current.Dispatcher.Invoke(
              new Action(() =>
                {
                    setBlock(true);

                }));

            int i, j;



            // One 9-byte command buffer is reused by both write loops; bytes that a command does
            // not set keep the initialValue fill from here.
            Byte[] WriteData = new Byte[9];
            for (i = 0; i < 9; i++)
            {
                WriteData[i] = initialValue;
            }

            // Each of the 20 rows holds 6 slots of 8 bytes (48 bytes of DataBuf). The cache is
            // cleared first, and the whole row is then written to the device at the row index
            // carried in byte 2.
            for (i = 0; i < 20; i++)
            {
                for (j = 0; j < 6; j++)
                {
                    Native.keyaddress[i].DataBuf[j * 8] =initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 1] =initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 2] =initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 3] =initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 4] =initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 5] =initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 6] =initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 7] =initialValue;
                    Native.keyaddress[i].ismacro[j] = 0x00;
                }


                // Command 0x02 0xD0 with the row number; for example, i = 3 writes
                // keyaddress[3].DataBuf as row 3.
                WriteData[0] = 0x02;
                WriteData[1] = 0xD0;
                WriteData[2] = (byte)i;
                ReadWriteBulkHJ(ref WriteData, ref Native.keyaddress[i].DataBuf,true);
                // The 10 ms pause spaces consecutive device commands.
                Thread.Sleep(10);
                // Empty UI-thread action; the worker waits until the dispatcher has run it before
                // it sends the next row.
                Application.Current.Dispatcher.Invoke(
                  new Action(() =>
                  {
                  }));
               
            }

     

            // Clears the cached fields and erases the stored data for every macro slot 0..99. The
            // empty dispatcher round trip happens only on every fifth slot, which is 20 times in
            // all.
            for (i = 0; i < 100; i++)
            {
                Native.StructMacro[i].ImageIndex = initialValue;
                Native.StructMacro[i].HaveMacro = initialValue;
                Native.StructMacro[i].MacroListString = "";
                EraseMacro(i);

                if (i % 5 == 0)
                {
                    Application.Current.Dispatcher.Invoke(
                      new Action(() =>
                      {
                      }));
                }
            }



            uint add;

            // Thirteen writes whose address advances in steps of 128 and is split into bytes 3 and
            // 4, high byte first (i = 11 gives 1408 = 0x05, 0x80). Bytes 5..8 still hold the fill
            // from the start.
            for (i = 0; i < 13; i++)
            {
                add = (uint)(i * 128);

                WriteData[0] = 0x03;
                WriteData[1] = 0x90;
                WriteData[2] = initialValue;
                WriteData[3] = (byte)(add >> 8);
                WriteData[4] = (byte)add;

                ReadWriteFIFO(ref WriteData, true);
                Thread.Sleep(10);
                // The cached row is erased too: WriteMacroInfo_Holtek rewrites whole rows from it.
                for (int b = 0; b < 128; b++)
                    MacroinfoDataBuf[i, b] = initialValue;

                Application.Current.Dispatcher.Invoke(
                  new Action(() =>
                  {
                  }));
            }


            // Button mappings use -1 for "no macro"; clearApp matches buttons through these
            // values, so after this no button refers to a macro.
            for (i = 0; i < 25; i++)
            {
                Native.btnMacroIndex[i] = -1;
                Native.IsMacro[i] = false;
                Native.IndexOfHotkeyMacro[i] = -1;
            }

            Native.ChangeButtonIndex = -1;
            Native.ChangeButtonTitle = "";


            // Everything below runs on the UI thread, including the Thread.Sleep calls in the
            // default-macro branch.
            Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {

                        Helper.clearAppData();

                        //update to 4.7.6
                        if (Helper.CheckSmartManagerVersion476())
                        {
                            // The cached names are set before the device writes so that
                            // StructMacro and the device info rows agree.
                            Native.StructMacro[88].MacroListString = "qui.";
                            Native.StructMacro[89].MacroListString = "nor.";
                            Native.StructMacro[90].MacroListString = "gam.";
                            Native.StructMacro[91].MacroListString = "gau.";

                            // Each WriteMacroInfo_Holtek call rewrites a row from
                            // MacroinfoDataBuf, which was blanked in the erase loop above.
                            WriteMacroInfo_Holtek(88, "qui.");
                            Thread.Sleep(10);
                            WriteMacroInfo_Holtek(89, "nor.");
                            Thread.Sleep(10);
                            WriteMacroInfo_Holtek(90, "gam.");
                            Thread.Sleep(10);
                            WriteMacroInfo_Holtek(91, "gau.");
                            Thread.Sleep(10);

                            // Slots 88..91 are bound to button indices 0, 1, 2 and 4 in that
                            // order; index 3 gets no binding here.
                            auto_save_fan_macro(88);
                            SetExeBatMacro(0, 88);

                            auto_save_fan_macro(89);
                            SetExeBatMacro(1, 89);

                            auto_save_fan_macro(90);
                            SetExeBatMacro(2, 90);

                            auto_save_fan_macro(91);
                            SetExeBatMacro(4, 91);




                            // Slots 0..9 receive names and are saved through auto_save_fan_macro,
                            // but no button binding is made for them.
                            Native.StructMacro[0].MacroListString = "DRP";
                            Native.StructMacro[1].MacroListString = "RDRP";
                            Native.StructMacro[2].MacroListString = "DLK";
                            Native.StructMacro[3].MacroListString = "RDRK";
                            Native.StructMacro[4].MacroListString = "DRDRP";
                            Native.StructMacro[5].MacroListString = "DLP";
                            Native.StructMacro[6].MacroListString = "LDLP";
                            Native.StructMacro[7].MacroListString = "DRK";
                            Native.StructMacro[8].MacroListString = "LDLK";
                            Native.StructMacro[9].MacroListString = "DLDLP";

                            WriteMacroInfo_Holtek(0, "DRP");
                            WriteMacroInfo_Holtek(1, "RDRP");
                            WriteMacroInfo_Holtek(2, "DLK");
                            WriteMacroInfo_Holtek(3, "RDRK");
                            WriteMacroInfo_Holtek(4, "DRDRP");
                            WriteMacroInfo_Holtek(5, "DLP");
                            WriteMacroInfo_Holtek(6, "LDLP");
                            WriteMacroInfo_Holtek(7, "DRK");
                            WriteMacroInfo_Holtek(8, "LDLK");
                            WriteMacroInfo_Holtek(9, "DLDLP");

                            auto_save_fan_macro(0);
                            auto_save_fan_macro(1);
                            auto_save_fan_macro(2);
                            auto_save_fan_macro(3);
                            auto_save_fan_macro(4);
                            auto_save_fan_macro(5);
                            auto_save_fan_macro(6);
                            auto_save_fan_macro(7);
                            auto_save_fan_macro(8);
                            auto_save_fan_macro(9);

                            // The profile switch is skipped when macro keys are disabled. The
                            // cached CurrentProfile is set after setCurrentProfile(0) so that
                            // updateProfileStatus sees profile 0.
                            if (Native.MacrokeysEnabled)
                            {
                                //Set current profile, means will get data from flash
                                setCurrentProfile(0);

                                Native.CurrentProfile = 0;
                                updateProfileStatus();
                            }

                        }
                        //End
 

                        Get25Buttons4Holtek(Native.currentId);


                        // Rebuilds the macro list from scratch: the info is reread, the observable
                        // collection is emptied and then MacroService fills it again.
                        ReadMacroinfo();
                        _Macros.Clear();
                        MacroService.PopulateMacros();
                        this.myProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        this.txtBarValue.Visibility = System.Windows.Visibility.Hidden;


                        // Starts the helper executable by relative path, so it resolves against
                        // the process's working directory.
                        Process.Start("MacroHubShortcut.exe");

                        setBlock(false);

              
                        

                    }));

            
        }

        /// <summary>
        /// Binds macro slot iMacroIndex to button position now25Index for the current device id.
        /// </summary>
        void SetExeBatMacro(int now25Index, int iMacroIndex)
        {
            save_X7_macro(now25Index, iMacroIndex, Native.currentId);
 
        }

        /// <summary>
        /// Forwards to the CypressController implementation with the same slot number.
        /// </summary>
        void auto_save_fan_macro(int appNo)
        {
            CypressController.auto_save_fan_macro(appNo);
        }


        /// <summary>
        /// Builds the auto macro for slot mIndex from the name string already cached in
        /// StructMacro; exefilename is not read here.
        /// </summary>
        public void saveNewMacroData_auto(string exefilename, int mIndex)
        {
            
            //create auto macro
            MacroService.DatatoTempbuffer_Holtek_Auto(mIndex, Native.StructMacro[mIndex].MacroListString);

        }



        /// <summary>
        /// Same reset as worker_Holtek_Dowork_LoadDefault, except that no default macro names are
        /// written and no profile is switched, and the key rows are filled differently.
        /// </summary>
        void worker_Holtek_Dowork(object sender, DoWorkEventArgs e)
        {

            Application.Current.Dispatcher.Invoke(
              new Action(() =>
              {
                  setBlock(true);

              }));

            int i, j;
         

  
            Byte[] WriteData = new Byte[9];

            for (i = 0; i < 9; i++)
            {
                WriteData[i] = initialValue;
            }
            for (i = 0; i < 20; i++)
            {
                for (j = 0; j < 6; j++)
                {
                    // Unlike the default-loading worker, this worker sets the first byte of each
                    // 8-byte slot to 0xff and fills the other seven with initialValue.
                    Native.keyaddress[i].DataBuf[j * 8] = 0xff;
                    Native.keyaddress[i].DataBuf[j * 8 + 1] =initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 2] = initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 3] = initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 4] = initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 5] = initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 6] = initialValue;
                    Native.keyaddress[i].DataBuf[j * 8 + 7] =initialValue;
                    Native.keyaddress[i].ismacro[j] = 0x00;
                }


                WriteData[0] = 0x02;
                WriteData[1] = 0xD0;
                WriteData[2] = (byte)i;
                ReadWriteBulkHJ(ref WriteData, ref Native.keyaddress[i].DataBuf,true);
                Thread.Sleep(10);
                Application.Current.Dispatcher.Invoke(
                  new Action(() =>
                  {
                  }));
               
            }




            // Same per-slot erase as in the default-loading worker, with a dispatcher round trip
            // on every fifth slot.
            for (i = 0; i < 100; i++)
            {
                Native.StructMacro[i].ImageIndex = initialValue;
                Native.StructMacro[i].HaveMacro = initialValue;
                Native.StructMacro[i].MacroListString = "";
                EraseMacro(i);

                if (i % 5 == 0)
                {
                    Application.Current.Dispatcher.Invoke(
                      new Action(() =>
                      {
                      }));
                }
            }



            uint add;

            for (i = 0; i < 13; i++)
            {
                add = (uint)(i * 128);

                WriteData[0] = 0x03;
                WriteData[1] = 0x90;
                WriteData[2] = initialValue;
                WriteData[3] = (byte)(add >> 8);
                WriteData[4] = (byte)add;

                ReadWriteFIFO(ref WriteData, true);
                Thread.Sleep(10);
                // The cached row is erased too: WriteMacroInfo_Holtek rewrites whole rows from it.
                for (int b = 0; b < 128; b++)
                    MacroinfoDataBuf[i, b] = initialValue;

                Application.Current.Dispatcher.Invoke(
                  new Action(() =>
                  {
                  }));
            }




            for (i = 0; i < 25; i++)
            {
                Native.btnMacroIndex[i] = -1;
                Native.IsMacro[i] = false;
                Native.IndexOfHotkeyMacro[i] = -1;
            }
 
            Native.ChangeButtonIndex = -1;
            Native.ChangeButtonTitle = "";


            // Final UI-thread pass: clears the app data, reloads the 25 buttons and the macro
            // info, rebuilds the list, hides the progress controls, starts the helper and releases
            // the shield.
            Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {

                        Helper.clearAppData();
                        Get25Buttons4Holtek(Native.currentId);
                        ReadMacroinfo();
                        _Macros.Clear();
                        MacroService.PopulateMacros();
                        this.myProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        this.txtBarValue.Visibility = System.Windows.Visibility.Hidden;


                        Process.Start("MacroHubShortcut.exe");

                        setBlock(false);


                    }));

            
           
        }

       
        /// <summary>
        /// Cypress reset: sends 126 page commands as HID feature reports, clears the cached
        /// mappings and names, and then checks the basic memory on the UI thread.
        /// </summary>
        void worker_DoWork_Cypress(object sender, DoWorkEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(
              new Action(() =>
              {
                  setBlock(true);

              }));

            int i, j;

            Byte[] WriteData;



            // The pages are numbered 0..125 in byte 3 under command 0x4d. WriteBasicFunction sends
            // the same command with page 127.
            for (i = 0; i < 126; i++)
            {
                WriteData = new Byte[64];
                for (j = 0; j < 64; j++)
                {
                    WriteData[j] = initialValue;
                }
                WriteData[0] = initialValue;
                WriteData[1] = 0x4d;
                WriteData[2] = 0;
                WriteData[3] = (byte)i;

                // HidD_SetFeature expects the report ID in byte 0, so the 64-byte payload is
                // shifted into a 65-byte buffer behind ID 0.
                Byte[] WriteData1 = new Byte[65];
                WriteData1[0] = 0;
                for (int k = 0; k < 64; k++)
                {
                    WriteData1[k + 1] = WriteData[k];
                }

                Win32.HidD_SetFeature(_deviceHandleFlash, ref WriteData1[0], 65);
                // A 200 ms wait per page means this loop alone takes at least about 25 seconds.
                Thread.Sleep(200);

                Application.Current.Dispatcher.Invoke(
                  new Action(() =>
                  {
                  }));
            }

            for (i = 0; i < 25; i++)
            {
                Native.btnMacroIndex[i] = -1;
            }

            for (i = 0; i < 25; i++)
            {
                Native.IsMacro[i] = false;
            }

            for (i = 0; i < 25; i++)
            {
                Native.IndexOfHotkeyMacro[i] = -1;
            }

            Native.ChangeButtonIndex = -1;
            Native.ChangeButtonTitle = "";

            // The names are cleared here and again after CheckBasicMem, so every name is empty
            // when PopulateMacros runs.
            for (i = 0; i < Native.StructMacro.Length; i++)
            {
                Native.StructMacro[i].MacroListString = "";
            }



            Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {


                        Helper.clearAppData();

                        CheckBasicMem();
                        for (int index = 0; index < Native.StructMacro.Length; index++)
                        {
                            Native.StructMacro[index].MacroListString = "";
                        }
                        _Macros.Clear();
                        MacroService.PopulateMacros();
                        this.myProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        this.txtBarValue.Visibility = System.Windows.Visibility.Hidden;
                        // Only the Cypress path makes the shutdown button visible at the end.
                        this.btnShutdown.Visibility = System.Windows.Visibility.Visible ;

                        Process.Start("MacroHubShortcut.exe");

                        setBlock(false);


                    }));



        }

        /// <summary>
        /// Empty completion handler; CheckFlashRom2Data attaches it so that the worker has a
        /// completion handler.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// Empty progress handler, attached by CheckFlashRom2Data.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        #region loadXML

        /// <summary>
        /// Switches the view list to entry 2.
        /// </summary>
        public void doPage1()
        {
            viewList.SelectedIndex = 2;
        }


        /// <summary>
        /// Stores the window's current left and top position in Native.
        /// </summary>
        public void getMainPosition()
        {
            Native.XPos = Left;
            Native.YPos = Top;
        }
        #endregion

        #region shutdown
        /// <summary>
        /// Casts the content of frame f to Settings. This throws if f holds another page, and fails
        /// if testload has not yet assigned f.
        /// </summary>
        private void test_click(object sender, RoutedEventArgs e)
        {

            Settings sd = (Settings)f.Content;
            sd.setWord("it work!");
        }


        /// <summary>
        /// Frame load handler: it records the sending Frame in f, which test_click and
        /// yes_save_click read later.
        /// </summary>
        private void testload(object sender, RoutedEventArgs e)
        {
            if (sender is Frame)
            {
                testpage.Content ="111";
                f = sender as Frame;
            }
        }
        #endregion




        private void Sync_click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Saves the macro page shown in f, selecting the page type from the frame's source URI in
        /// lower case.
        /// </summary>
        private void yes_save_click(object sender, RoutedEventArgs e)
        {
            askDialog.Visibility = System.Windows.Visibility.Hidden;

            

            // "editmacroskrypton" and "editmacrososmium" both contain "editmacros", so they must
            // be tested first; otherwise the generic branch would cast a Krypton or Osmium page to
            // EditMacros. When no branch matches, the dialog is only hidden and the shield stays
            // down.
            if (f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
            {
                setBlock(true);
                bLeaveEditMacro = true;
                EditMacrosKrypton sd = (EditMacrosKrypton)f.Content;
                sd.SaveNewMacroData();
            }
            else if (f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
            {
                setBlock(true);
                bLeaveEditMacro = true;
                EditMacrosOsmium sd = (EditMacrosOsmium)f.Content;
                sd.SaveNewMacroData();
            }
            else if (f.CurrentSource.ToString().ToLower().Contains("editmacros"))
            {
                setBlock(true);
                bLeaveEditMacro = true;
                EditMacros sd = (EditMacros)f.Content;
                sd.SaveNewMacroData();
            }
                


           
        }

        /// <summary>
        /// Discards the edit and returns to a view that depends on where the user came from, then
        /// shows the main tab and lowers the shield.
        /// </summary>
        private void no_save_click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            askDialog.Visibility = System.Windows.Visibility.Hidden;
            // The first test wins: last 18 with now 20 returns to 18, now 30 goes to 27 and any
            // other pair goes to 9; for example, last 18 with now 30 gives 27.
            if (Native.lastSelectedIndex == 18 && Native.nowSelectedIndex == 20)
                viewList.SelectedIndex = 18;
            else if (Native.nowSelectedIndex == 30)
            {
                viewList.SelectedIndex = 27;
            }
            else
                viewList.SelectedIndex = 9;
            mainTab.Visibility = System.Windows.Visibility.Visible;
            setBlock(false);
        }

        /// <summary>
        /// Closes the main window.
        /// </summary>
        public void autoShutDown ()
        {
            Close();
        }

        /// <summary>
        /// Manages the display of the UI shield when blocking
        /// user interaction during critical operations.
        /// </summary>
        public void setBlock(bool yesno)
        {
            // The workers raise the shield when they start and lower it at the end of their
            // UI-thread block.
            if (yesno)
            {
                IronShield3.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                IronShield3.Visibility = System.Windows.Visibility.Hidden;
            }
        }




        /// <summary>
        /// Clears the key assignment for button position buttonG (0..24) and writes the affected
        /// key row back to the device.
        /// </summary>
        void clear_assign_key(int buttonG)
        {
            int i = 0;
            int j=0;
            // The column buttonG % 5 selects the row (0, 4, 8, 12 or 16) and buttonG / 5 selects
            // the 8-byte slot; for example, buttonG = 7 clears slot 1 (bytes 8..15) of row 8.
            // Values of 25 or more keep slot 0.
            i = buttonG % 5;
            if (buttonG < 5)
                j = 0;
            else if (buttonG < 10)
                j = 1;
            else if (buttonG < 15)
                j = 2;
            else if (buttonG < 20)
                j = 3;
            else if (buttonG < 25)
                j = 4;

            if (i == 1)
                i = 4;
            else if (i == 2)
                i = 8;
            else if (i == 3)
                i = 12;
            else if (i == 4)
                i = 16;

            {
                // Only this slot's 8 bytes and its ismacro flag are cleared; the other five slots
                // in the row keep their data.
                int a = j * 8;

                Native.keyaddress[i].DataBuf[a] = initialValue;
                Native.keyaddress[i].DataBuf[a + 1] = initialValue;
                Native.keyaddress[i].DataBuf[a + 2] = initialValue;
                Native.keyaddress[i].DataBuf[a + 3] = initialValue;
                Native.keyaddress[i].DataBuf[a + 4] = initialValue;
                Native.keyaddress[i].DataBuf[a + 5] = initialValue;
                Native.keyaddress[i].DataBuf[a + 6] = initialValue;
                Native.keyaddress[i].DataBuf[a + 7] = initialValue;
                Native.keyaddress[i].ismacro[j] = 0x00;


            }

            Byte[] CmdBuf = new Byte[9];
            Parallel.For(0, 8, index =>
            {
                CmdBuf[index] = initialValue;
            });

            // Same 0x02 0xD0 row write as the reset workers, so the whole 48-byte row is sent
            // again.
            CmdBuf[0] = 0x02;
            CmdBuf[1] = 0xD0;
            CmdBuf[2] = (byte)i;

            ReadWriteBulkHJ(ref CmdBuf, ref Native.keyaddress[i].DataBuf,true);
     
        }


        /// <summary>
        /// Removes macro slot macroIndex1: it resets the cache, blanks the info row, erases the
        /// data and unbinds any buttons that point at the slot.
        /// </summary>
        public void clearApp(int macroIndex1)
        {
            Native.StructMacro[macroIndex1].HaveMacro =initialValue;
            Native.StructMacro[macroIndex1].ImageIndex =initialValue;
            Native.StructMacro[macroIndex1].MacroListString = "";

            WriteMacroInfo_Holtek(macroIndex1, "");

            EraseMacro(macroIndex1);
            
            // btnMacroIndex holds the slot plus one, so slot 5 matches buttons that store 6.
            // Unbound buttons hold -1 and never match a slot of 0 or more.
            for (int i = 0; i < 25; i++)
            {
                if (Native.btnMacroIndex[i] == macroIndex1 + 1)
                {
                    Button1Set_HoltekClear(i);
                    clear_assign_key(i);
                }
            }
        
            // Slots above 91 get an extra cleanup through clearAppMacro.
            if (macroIndex1 > 91)
            {
                clearAppMacro(macroIndex1);
            }
    
        }


        /// <summary>
        /// Writes 28 basic blocks from Basicmem.ini to the Holtek flash, one 64-byte block every
        /// 200 ms.
        /// </summary>
        public void FormatBasicMemHoltek()
        {
            int total;
            int i, j, k;

            byte[] WriteData = new byte[64];
            byte[] CmdBuf = new byte[9];

            parser = new IniParser("Basicmem.ini");

            i = 0;

            // i and j advance together from 0 to 27, so i always equals j inside the loop.
            k = 28;
            if (i < k)
            {
                for (j = i; j < k; j++)
                {
                    // WriteData and CmdBuf are reused, so both are cleared again at the start of
                    // every block.
                    Parallel.For(0, 63, index =>
                    {
                        WriteData[index] = initialValue;
                    });

                    Parallel.For(0, 8, index =>
                    {
                        CmdBuf[index] = 0x00;
                    });


                    // Block i is written at 520192 + 64*i, and the INI section is numbered from 1;
                    // for example, i = 2 writes section basic-3 at 520320.
                    uint add = (uint)(520192 + (i) * 64);


                    String TitleName = "basic-" + (i + 1).ToString();
                    String FileTotal = parser.GetSetting(TitleName, "total");
                    total = Convert.ToInt32(FileTotal);

                    // Only the first "total" bytes come from the INI file, so total must not
                    // exceed 64. A missing or non-numeric value makes Convert.ToInt32 throw.
                    if (total != 0)
                    {
                        for (int m = 0; m < total; m++)
                        {
                                String value = parser.GetSetting(TitleName, m.ToString());
                                WriteData[m] = (byte)Convert.ToInt32(value);
                        }
                    }

                    // Command 0x03 0x91 carries a 3-byte address, high byte first, followed by the
                    // length 64.
                    CmdBuf[0] = 0x03;
                    CmdBuf[1] = 0x91;
                    CmdBuf[2] = (byte)(add >> 16);
                    CmdBuf[3] = (byte)(add >> 8);
                    CmdBuf[4] = (byte)add;
                    CmdBuf[5] = 64;

                    ReadWriteBulkHJ(ref CmdBuf, ref WriteData,true);

                    i++;

                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Sends a 0x4b request for address 520192 (bytes 7, 240, 0 = 0x07F000) and reads the
        /// reply. The basic functions are rewritten if that first byte equals 0xFF. Otherwise a
        /// second address is probed the same way.
        /// </summary>
        public void CheckIsBasicMemFormated_Cypress()
        {

            // The first request sends command 0x4b with the address as three bytes, high byte
            // first. The reply is then fetched separately by ReadFromEPROM64_Cypress.
            byte[] WriteData = new byte[64];
 
            Parallel.For(0, size - 1, index =>
            {
                WriteData[index] = initialValue;
            });

            WriteData[0] = initialValue;
            WriteData[1] = 0x4b;
            WriteData[2] = 1;
            WriteData[3] = 7;
            WriteData[4] = 240;
            WriteData[5] = 0;
            WriteToEPROM64_Cypress(ref WriteData);
            Thread.Sleep(10);



            Byte[] buf1 = new Byte[64];

            Parallel.For(0, size - 1, index =>
            {
                buf1[index] = initialValue;
            });


            ReadFromEPROM64_Cypress(ref buf1);

            if (buf1[0] != initialValue)
            {
                Parallel.For(0, size - 1, index =>
                {
                    WriteData[index] = initialValue;
                });

                WriteData[0] = initialValue;
                WriteData[1] = 0x4b;
                WriteData[2] = 1;
                // The last entry FormatFlashMemory writes.
                uint add = (uint)(520192 + (Native.Totallist - 1) * 64);

                // With Totallist = 28 the address is 520192 + 27*64 = 521920, which is sent as
                // 0x07, 0xF6, 0xC0.
                WriteData[3] = (byte)(add >> 16);
                WriteData[4] = (byte)(add >> 8);
                WriteData[5] = (byte)add;

                WriteToEPROM64_Cypress(ref WriteData);
                Thread.Sleep(10);

                Parallel.For(0, size - 1, index =>
                {
                    buf1[index] = initialValue;
                });


                ReadFromEPROM64_Cypress(ref buf1);

                // Rewritten only if the second probe does read 0xFF. Otherwise nothing is
                // written.
                if (buf1[0] == initialValue)
                {
                    // The saving.exe process stays open while the write runs and is killed after
                    // WriteBasicFunction returns.
                    Process saving = Process.Start("saving.exe");
                    WriteBasicFunction();

                    saving.Kill();

                }
              

            }
           else
            {
                Process p = Process.Start("saving.exe");
                WriteBasicFunction();
                p.Kill();
            }
        }

        /// <summary>
        /// Sends page command 0x4d with page 127, waits 200 ms and then writes all basic blocks
        /// through FormatFlashMemory.
        /// </summary>
        void WriteBasicFunction()
        {
            byte[] WriteData = new byte[64];

            Parallel.For(0, size - 1, index =>
            {
                WriteData[index] = initialValue;
            });

            WriteData[0] = initialValue;
            WriteData[1] = 0x4d;
            WriteData[2] = 0;
            WriteData[3] = 127;

            WriteToEPROM64_Cypress(ref WriteData);

            Thread.Sleep(200);
            FormatFlashMemory();

        }



        /// <summary>
        /// Writes Native.Totallist basic blocks from ICON1028.ini to the Cypress device, one 0x4c
        /// command every 200 ms.
        /// </summary>
        void FormatFlashMemory()
        {
            byte[] WriteData = new byte[64];


            int total = System.Convert.ToInt32(Native.Totallist);

            
            int basicCount = 0;
            // parser is a shared field; this replaces whatever INI file it held before.
            parser = new IniParser("ICON1028.ini");

            // The title shows the starting counter and the total, for example "0|28".
            topTitle.Text = basicCount.ToString() + "|" + total.ToString();
            if (basicCount < total)
            {
                for (int i = basicCount; i < total; i++)
                {
                    Parallel.For(0, size - 1, index =>
                    {
                        WriteData[index] = initialValue;
                    });


                    WriteData[0] = initialValue;
                    WriteData[1] = 0x4c;
                    WriteData[2] = 0x00;



                    // basicCount starts at 0 and counts up with i, so block n goes to 520192 +
                    // 64*n; for example, n = 2 gives 520320, sent as 0x07, 0xF0, 0x80.
                    uint add = (uint)(520192 + (basicCount) * 64);


                    WriteData[3] = (byte)(add >> 16);
                    WriteData[4] = (byte)(add >> 8);
                    WriteData[5] = (byte)add;

                    // The sections here are numbered from 0 (basic-0, basic-1, ...), whereas
                    // FormatBasicMemHoltek reads Basicmem.ini from basic-1.
                    String TitleName = "basic-" + basicCount.ToString();
                    String FileTotal = parser.GetSetting(TitleName, "total");

                    // Byte 6 holds the entry count and the entries follow from byte 7, so at most
                    // 57 entries fit in the 64-byte buffer.
                    WriteData[6] = (byte)Convert.ToInt32(FileTotal);



                    if (WriteData[6] != 0)
                    {
                        int n;

                        for (n = 0; n < WriteData[6]; n++)
                        {

                            String value = parser.GetSetting(TitleName, n.ToString());

                            WriteData[n + 7] = (byte)Convert.ToInt32(value);
                        }
                    }

                    WriteToEPROM64_Cypress(ref WriteData);
                    
                    basicCount++;

                    Thread.Sleep(200);

                }

            }
           

        }

        /// <summary>
        /// Issues a 0x03 0x90 FIFO command for basic block basicmacro, counted from 1. For example,
        /// 1 addresses 520192, sent as 0x07, 0xF0, 0x00, and 2 addresses 520256.
        /// </summary>
        public void EraseBasicMacroHJ(int basicmacro)
        {
            byte[] DataBuf = new Byte[65];
            byte[] CmdBuf = new Byte[9];
            Parallel.For(0, 64, index =>
            {
                DataBuf[index] = 0x00;
            });

            Parallel.For(0, 8, index =>
            {
                CmdBuf[index] = 0x00;
            });


            // A basicmacro of 0 would subtract 64 from the base address.
            uint add = 520192;
            add += (uint)(64* (basicmacro -1));


            CmdBuf[0] = 0x03;
            CmdBuf[1] = 0x90;
            CmdBuf[2] = (byte)(add >> 16);
            CmdBuf[3] = (byte)(add >> 8);
            CmdBuf[4] = (byte)add;

            ReadWriteFIFO(ref CmdBuf,true);
            Thread.Sleep(100);

        }


        /// <summary>
        /// Double check the basic macro in flashrom
        /// </summary>
        public bool DoubleCheckBasicMemHoltek()
        {

            // Blocks 1..26 are read with command 0x92 and length 64 into an 80-byte buffer; only
            // bytes 0..3 are checked.
            byte[] DataBuf = new byte[80];
            byte[] CmdBuf = new byte[9];
            bool checkflag;


            uint add = 520192;

            // Checks the 26 blocks i = 1..26 and returns false at the first one whose leading 4
            // bytes fail CheckBasicHotkeyInFlashrom.
            for (int i = 1; i < 27; i++)
            {
                Parallel.For(0, 79, index =>
                {
                    DataBuf[index] = 0x00;
                });

                Parallel.For(0, 8, index =>
                {
                    CmdBuf[index] = 0x00;
                });


                // add is reset to 520192 at the end of each pass, so block i reads 520192 +
                // 64*(i-1); for example, i = 3 reads 520320.
                add += (uint)(64 * (i - 1));

                CmdBuf[0] = 0x03;
                CmdBuf[1] = 0x92;
                CmdBuf[2] = (byte)(add >> 16);
                CmdBuf[3] = (byte)(add >> 8);
                CmdBuf[4] = (byte)add;
                CmdBuf[5] = 64;
                ReadWriteBulkHJ(ref CmdBuf, ref DataBuf,false);

                checkflag=MacroService.CheckBasicHotkeyInFlashrom(i, DataBuf[0], DataBuf[1], DataBuf[2], DataBuf[3]);
                if (!checkflag)
                {
                    return false;
                }

   

                add = 520192;
            }

            return true;
        }



        /// <summary>
        /// Runs worker_Holtek_Dowork_CheckFlashRom on a new BackgroundWorker, so the check does not
        /// block the caller.
        /// </summary>
        public void CheckFlashRom2Data()
        {
            BackgroundWorker worker4 = new BackgroundWorker();
            worker4.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_Holtek_Dowork_CheckFlashRom);
            worker4.WorkerReportsProgress = true;
            worker4.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            worker4.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker4.RunWorkerAsync();
        }


        /// <summary>
        /// Runs the same 26-block check as DoubleCheckBasicMemHoltek, but on the worker thread. If
        /// any block fails, it erases block 1 and reformats all 28 blocks.
        /// </summary>
        void worker_Holtek_Dowork_CheckFlashRom(object sender, DoWorkEventArgs e)
        {
            byte[] DataBuf = new byte[80];
            byte[] CmdBuf = new byte[9];
            

            uint add = 520192;
            bool checkflag = true;
            

            for (int i = 1; i < 27; i++)
            {
                Parallel.For(0, 79, index =>
                {
                    DataBuf[index] = 0x00;
                });

                Parallel.For(0, 8, index =>
                {
                    CmdBuf[index] = 0x00;
                });


                add += (uint)(64 * (i - 1));

                CmdBuf[0] = 0x03;
                CmdBuf[1] = 0x92;
                CmdBuf[2] = (byte)(add >> 16);
                CmdBuf[3] = (byte)(add >> 8);
                CmdBuf[4] = (byte)add;
                CmdBuf[5] = 64;
                ReadWriteBulkHJ(ref CmdBuf, ref DataBuf,false);

                checkflag = MacroService.CheckBasicHotkeyInFlashrom(i, DataBuf[0], DataBuf[1], DataBuf[2], DataBuf[3]);
                if (!checkflag)
                {
                    checkflag = false;
                    break;
                }

                add = 520192;
            }


            // checkflag stays true only if all 26 blocks pass; on a break it holds false from the
            // failing block.
            if (!checkflag)
            {
                Process p1 = Process.Start("saving.exe");

                // The first block is erased before FormatBasicMemHoltek rewrites the whole area,
                // and the 500 ms wait separates the two steps.
                EraseBasicMacroHJ(1);
                Thread.Sleep(500);

                FormatBasicMemHoltek();
                Thread.Sleep(200);
                if(p1!=null)
                    p1.Kill();
            }

            
            
        }

        /// <summary>
        /// Reads the first basic block at 520192 and formats the whole area only if its first two
        /// bytes both equal 0xFF.
        /// </summary>
        public void CheckIsBasicMemFormated()
        {
            byte[] DataBuf = new byte[80];
            byte[] CmdBuf = new byte[9];

            Parallel.For(0, 79, index =>
            {
                DataBuf[index] = 0x00;
            });

            Parallel.For(0, 8, index =>
            {
                CmdBuf[index] = 0x00;
            });
            



            // Only block 1 is read, with the same 0x92 read command that DoubleCheckBasicMemHoltek
            // uses.
            uint add = 520192;

            CmdBuf[0] = 0x03;
            CmdBuf[1] = 0x92;
            CmdBuf[2] = (byte)(add >> 16);
            CmdBuf[3] = (byte)(add >> 8);
            CmdBuf[4] = (byte)add;
            CmdBuf[5] = 64;

            ReadWriteBulkHJ(ref CmdBuf, ref DataBuf,false);

            if (DataBuf[0] == initialValue && DataBuf[1] == initialValue)
            {
                FormatBasicMemHoltek();
            }
 
            

        }



        /// <summary>
        /// Shows the text after the first '-' on the first line of version.ini. Without a '-',
        /// IndexOf returns -1 and the whole line is shown. A missing file or an empty first line
        /// throws, and the empty catch swallows it, so the label keeps its old text.
        /// </summary>
        void GetVersionNumber()
        {
            try
            {
                using (StreamReader sr = new StreamReader("version.ini"))
                {
                    string line = sr.ReadLine();
                    int postwo = line.IndexOf("-");
                    txtVersion.Text = line.Substring(postwo + 1, line.Length - postwo - 1);
                }
            }
            catch
            {
            }

        }



       



        /// <summary>
        /// Shows or hides the back button.
        /// </summary>
        public void showBack(bool yesno)
        {
            if (yesno)
            {
                btnBack.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                btnBack.Visibility = System.Windows.Visibility.Hidden;
            }
        }



    }






}
