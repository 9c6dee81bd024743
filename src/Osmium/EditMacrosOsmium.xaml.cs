/*
 * Lets the user build and change one macro's step list, shown in listViewMacros and held in the
 * main window's _MacroDetails collection. Steps come from recording, from dragging palette items,
 * or from an imported file, and can be reordered, edited, deleted, saved or exported. Options,
 * dialog results and recording state pass through static fields on Native and members of
 * MainWindow._Window1, so each dialog is modal and its result is read right after ShowDialog.
 * Windows Forms timers serve as delays, DispatcherTimers animate three rolling option selectors,
 * and the icon pickers rewrite IconPicsData.xml. SaveDataToFile and SetMacroList use one byte
 * format in opposite directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Collections.ObjectModel; 

using System.Windows.Interop;
using System.Xml;

using System.Text;
using System.Threading;

namespace ObvoTra.Osmium
{
    public partial class EditMacrosOsmium : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Local mirror of Native.hasChangeMacroDetails. Both flags are cleared together after a
        /// save, and most edits set both.
        /// </summary>
        private bool hasChangeMacroDetails = false;
        /// <summary>
        /// Current blink phase of the red recording dot. FlashRecordTimer_Tick flips it and shows
        /// tagRed when it becomes true.
        /// </summary>
        private bool bFlash = false;
        private bool isExistRecordingDlg = false;  

        /// <summary>
        /// Each Windows Forms timer below is wired in the constructor. BeginRecordTimer,
        /// LoadMacroDataTimer, XyTimer, SaveTimer and LeaveSaveTimer disable themselves on their
        /// first tick, so they act as one-shot delays. FlashRecordTimer keeps ticking until
        /// recording stops.
        /// </summary>
        private System.Windows.Forms.Timer FlashRecordTimer = null;
        private System.Windows.Forms.Timer BeginRecordTimer = null;
        private System.Windows.Forms.Timer LoadMacroDataTimer = null;
        private System.Windows.Forms.Timer XyTimer = null;
        private System.Windows.Forms.Timer SaveTimer = null;
        private System.Windows.Forms.Timer LeaveSaveTimer = null;
       
        /// <summary>
        /// Images for the two blink states of the record button, loaded in the constructor.
        /// </summary>
        private BitmapImage onFlashImg = null;
        private BitmapImage offFlashImg = null;

        /// <summary>
        /// Step icons shared by the palette items and by every HotkeyMacro this control adds to
        /// _MacroDetails. They are loaded before InitSelectOptions runs.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage imgKeyDown = null;
        private System.Windows.Media.Imaging.BitmapImage imgKeyUp = null;
        private System.Windows.Media.Imaging.BitmapImage imgMouseDown = null;
        private System.Windows.Media.Imaging.BitmapImage imgMouseUp = null;
        private System.Windows.Media.Imaging.BitmapImage imgTime = null;
        private System.Windows.Media.Imaging.BitmapImage imgXYPoint = null;

        /// <summary>
        /// The dialog windows below are created on first use and kept. MouseFormWpf and XyDlgWpf
        /// are the exceptions: the drop and edit paths set them back to null after each use.
        /// </summary>
        private ExportFile ExportFileForm = null;

        /// <summary>
        /// 1 means the next Record click starts recording, 0 means it stops. OnLoad and
        /// setStopRecord reset it to 1.
        /// </summary>
        int optionStartStop = 1;
        /// <summary>
        /// Record source mode, cycled from 0 to 4 by TimerClock_Tick. It decides recordInputOption
        /// and whether mouse points are recorded.
        /// </summary>
        int optionKeyboardMouse = 0;
        // The opened macro's modes, which the loader left on the main window.
        int optionTimePeriod = MainWindow._Window1.optionTimePeriod;
        int optionRun = MainWindow._Window1.optionRun;
        int optionPause = 1;
        
        OpenFile OpenFileForm = null;

        /// <summary>
        /// Bytes read from an imported file, one per numbered line, which SetMacroList decodes. Its
        /// length is the file's count value.
        /// </summary>
        byte[] m_str_char = null;
        /// <summary>
        /// Last two-byte delay decoded by SetMacroList.
        /// </summary>
        int m_timecount = 0;

        ImportPicture ImportPicsForm = null;
        CustomIcons IconsForm = null;
        /// <summary>
        /// ListBox that a drag started from, set in ListBox_PreviewMouseLeftButtonDown.
        /// </summary>
        System.Windows.Controls.ListBox dragSource = null;
        /// <summary>
        /// 0 when a drag comes from a palette list and adds a new step, 1 when it comes from
        /// listViewMacros and reorders. ListBox_Drop branches on it, so it is set before DoDragDrop
        /// is called.
        /// </summary>
        int DropSourceType = 0;

        DlgTime DlgTimeForm = null;
        MouseDialogWpf MouseFormWpf = null;
        XyFormWpf XyDlgWpf = null;

        /// <summary>
        /// Each selector click makes a new one-second DispatcherTimer, whose tick rolls the
        /// selector one place. TimerClock, TimerClocka and TimerClockb serve the record-source,
        /// time-period and run-mode selectors.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer TimerClock;
        private System.Windows.Threading.DispatcherTimer TimerClocka;
        private System.Windows.Threading.DispatcherTimer TimerClockb;
        private System.Windows.Threading.DispatcherTimer TimerClockc;
        private System.Windows.Threading.DispatcherTimer TimerClockd;
        private System.Windows.Threading.DispatcherTimer TimerClockd1;
        private System.Windows.Threading.DispatcherTimer TimerClockd2;
        /// <summary>
        /// Set while a selector timer is pending and cleared in its tick.
        /// </summary>
        bool processTimer = false;

        /// <summary>
        /// Roll counters for the moving grids. Each tick places its grid at -105 - 70 * (offset -
        /// 1) and then increments the counter. The first roll gives -175, the second -245, so the
        /// grid moves up 70 per click.
        /// </summary>
        int offsetNo = 2;
        int offsetNoa = 2;
        int offsetNob = 2;
        int offsetNoc = 2;
        int offsetNod = 2; 

        /// <summary>
        /// Palette items for the two drag source lists. Their No values "1" to "6" are what
        /// ListBox_Drop switches on.
        /// </summary>
        protected System.Collections.ObjectModel.ObservableCollection<HotkeyMacro> _SelectOptions = new System.Collections.ObjectModel.ObservableCollection<HotkeyMacro>();
        protected System.Collections.ObjectModel.ObservableCollection<HotkeyMacro> _SelectOptions2 = new System.Collections.ObjectModel.ObservableCollection<HotkeyMacro>();

        /// <summary>
        /// Wires the timers and loads the images before InitSelectOptions uses them, then fills the
        /// palettes and labels. It sets Native.isRecordPeriodTime from the time-period mode the
        /// main window held: true for modes 0 and 1, false for 2.
        /// </summary>
        public EditMacrosOsmium()
        {
            InitializeComponent();
            this.FlashRecordTimer = new System.Windows.Forms.Timer();
            // 600 ms per blink phase, so the red dot completes one on-off cycle every 1.2 seconds.
            FlashRecordTimer.Interval = 600;
            this.FlashRecordTimer.Tick += new System.EventHandler(this.FlashRecordTimer_Tick);

            this.BeginRecordTimer = new System.Windows.Forms.Timer();
            BeginRecordTimer.Interval = 1000;
            this.BeginRecordTimer.Tick += new System.EventHandler(this.BeginRecordTimer_Tick);

            this.LoadMacroDataTimer = new System.Windows.Forms.Timer();
            // The macro data is loaded half a second after OnLoad enables this timer, not in the
            // constructor.
            LoadMacroDataTimer.Interval = 500;
            this.LoadMacroDataTimer.Tick += new System.EventHandler(this.LoadMacroDataTimer_Tick);

            this.XyTimer = new System.Windows.Forms.Timer();
            XyTimer.Interval = 300;
            this.XyTimer.Tick += new System.EventHandler(this.XyTimer_Tick);

            this.SaveTimer = new System.Windows.Forms.Timer();
            this.SaveTimer.Interval = 500;
            this.SaveTimer.Tick += new System.EventHandler(this.SaveTimer_Tick);

            this.LeaveSaveTimer = new System.Windows.Forms.Timer();
            this.LeaveSaveTimer.Interval = 500;
            this.LeaveSaveTimer.Tick += new System.EventHandler(this.LeaveSaveTimer_Tick); 

            onFlashImg = new BitmapImage(new Uri(@"..\Pics\macro-edit_start-pause-off.png", UriKind.Relative));
            offFlashImg = new BitmapImage(new Uri(@"..\Pics\macro-edit_start-pause-on.png", UriKind.Relative)); 
            this.imgKeyDown = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Pics\Hotkey\key-press.png", UriKind.Relative));
            this.imgKeyUp = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Pics\Hotkey\key-release.png", UriKind.Relative));
            this.imgMouseUp = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Pics\Hotkey\release.png", UriKind.Relative));
            this.imgMouseDown = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Pics\Hotkey\click.png", UriKind.Relative));
            this.imgXYPoint = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Pics\Hotkey\xy-axis-normal.png", UriKind.Relative));
            this.imgTime = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Pics\Hotkey\time.png", UriKind.Relative));
            // Must follow the image loads above, since the palette items take those images.
            InitSelectOptions();
            // Reads optionTimePeriod and optionRun, which the field initializers already copied
            // from the main window.
            InitStrings();
            Native.isRecordPeriodTime = optionTimePeriod != 2;
        }
          
        /// <summary>
        /// Saves the main window's previous selection index, sets Native.nowSelectedIndex to 30,
        /// and schedules the macro load through LoadMacroDataTimer.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 30;
            LoadMacroDataTimer.Enabled = true;

            // Adjusts the two label widths and the font by the OS language code. Any language not
            // matched by TW, CN or RU takes the last branch.
            if (Native.osLanguage.Contains("TW"))
            {
                newFontWidth.Width = 14;
                newFontWidth.FontFamily = new FontFamily("Segoe UI");
                newFontWidth2.Width = 14;  
            }
            else if (Native.osLanguage.Contains("CN"))
            {
                newFontWidth.Width = 12;
            }
            else if (Native.osLanguage.Contains("RU"))
            {
                newFontWidth.Width = 12;
                newFontWidth2.Width = 11;
            }
            else 
            {
                newFontWidth.FontFamily = new FontFamily("Segoe UI"); 
                newFontWidth.Width = 12;
                newFontWidth2.Width = 12;
            }

            // So the first Record click after loading starts recording.
            optionStartStop = 1; 
        }

        private void InitStrings()
        {
            // The pause button text follows the current Native.Pause2Stop setting, which
            // pause_click toggles.
            btnPause.Text = Native.Pause2Stop ? Native.UsePauseStr : Native.NotUsePauseStr;
            btnRecord.Text = Native.StartStr;
            btnDeleteAll.Text = Native.DeleteAllStr;
            btnDelete.Text = Native.DeleteStr;

            btnExport.Text = Native.ExportStr;
            btnImport.Text = Native.ImportStr;

            btnEditSave.Text = Native.SaveStr[0];
            TxtDefaultIcon.Text = Native.iconDefault;
            TxtUserIcon.Text = Native.iconCustom;

            // Record-source labels start on mode 0: no_1 shows entry 0 and the hidden no_2 shows
            // entry 1.
            btnRecordSource.Text = Native.KeyboardMouseXYStr[0];
                      
            no_1.Text = Native.KeyboardMouseXYStr[0];
            no_2.Text = Native.KeyboardMouseXYStr[1];

            // The shown label for period p is TimeIntervalStr[(p + 1) % 3], and the hidden label
            // below it is the next entry. For p = 0 these are entries 1 and 2; for p = 2 they are
            // 0 and 1.
            no_1a.Text = Native.TimeIntervalStr[(optionTimePeriod + 1) % 3];
            no_2a.Text = Native.TimeIntervalStr[(optionTimePeriod + 2) % 3];

            // Run mode labels have no offset: mode r shows RunModeStr[r], with RunModeStr[(r + 1)
            // % 3] waiting below.
            no_1b.Text = Native.RunModeStr[optionRun];
            no_2b.Text = Native.RunModeStr[(optionRun + 1) % 3];
        }

        /// <summary>
        /// Fills two palette lists with three steps each; their items are dragged onto
        /// listViewMacros to add steps.
        /// </summary>
        private void InitSelectOptions()
        {      
            _SelectOptions.Add(new HotkeyMacro("1", Native.editMacrosTips[0] , imgTime, "", ""));
            _SelectOptions.Add(new HotkeyMacro("2", Native.editMacrosTips[1] , imgMouseDown, "", ""));
            _SelectOptions.Add(new HotkeyMacro("3", Native.editMacrosTips[2] , imgMouseUp, "", ""));
            this.ListBoxSelectOptions.ItemsSource = _SelectOptions; 

            _SelectOptions2.Add(new HotkeyMacro("4", Native.editMacrosTips[3], imgKeyDown, "", ""));
            _SelectOptions2.Add(new HotkeyMacro("5", Native.editMacrosTips[4] , imgKeyUp, "", "")); 
            _SelectOptions2.Add(new HotkeyMacro("6", Native.editMacrosTips[5], imgXYPoint, "", ""));
            this.ListBoxSelectOptions2.ItemsSource = _SelectOptions2;
        }

        /// <summary>
        /// Toggles the red dot on each tick while recording. Record_click and setStopRecord stop
        /// the timer and hide the dot.
        /// </summary>
        private void FlashRecordTimer_Tick(object sender, EventArgs e)
        {           
             if (bFlash == true)
             { 
                bFlash = false;
                tagRed.Visibility = System.Windows.Visibility.Hidden;
             }
             else 
             {
                bFlash = true;
                tagRed.Visibility = System.Windows.Visibility.Visible;
             } 
        }

        /// <summary>
        /// One-shot: sets Native.isRecording after its one-second delay and switches itself off.
        /// </summary>
        private void BeginRecordTimer_Tick(object sender, EventArgs e)
        {
            Native.isRecording = true;
            this.BeginRecordTimer.Enabled = false;
        }
        /// <summary>
        /// One-shot: saves the main window's macro data once, then stays off.
        /// </summary>
        private void SaveTimer_Tick(object sender, EventArgs e)
        {
            this.SaveTimer.Enabled = false;
            MainWindow._Window1.saveNewMacroData_Cypress();  
        }
        /// <summary>
        /// One-shot: saves first, then calls leaveEditMacro_Cypress, so the data is written before
        /// that call runs.
        /// </summary>
        private void LeaveSaveTimer_Tick(object sender, EventArgs e)
        {
            this.LeaveSaveTimer.Enabled = false;
            MainWindow._Window1.saveNewMacroData_Cypress();
            MainWindow._Window1.leaveEditMacro_Cypress(); 
        }
        /// <summary>
        /// Runs once, half a second after OnLoad. Picks the macro's icon from Native.IconPath,
        /// binds the step list to the main window's collection and fills in the macro name.
        /// </summary>
        private void LoadMacroDataTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so the load happens only once.
            this.LoadMacroDataTimer.Enabled = false;

            BitmapImage IconImg = null;

            // IconPath entries come in four forms. "null" means the default image macro-(N+1).png.
            // A value longer than five characters is a file path. A one-character icon number gets
            // a leading zero. Anything else is used as the file name as is. For macro index 2: "7"
            // loads Others\07.png, "12" loads Others\12.png, and "null" loads Macro\macro-3.png.
            int macroIndexNo = Native.editMacroIndex;
            if (Native.IconPath[macroIndexNo] == "null")
            {
                IconImg = new BitmapImage(
                    new Uri(@"..\pics\Macro\macro-" + (macroIndexNo + 1).ToString() + ".png", UriKind.Relative));
            }
            else if (Native.IconPath[macroIndexNo].Length > 5)
            {
                // A stored path whose file no longer exists falls back to the default image.
                if (File.Exists(Native.IconPath[macroIndexNo]))
                {
                    IconImg = new BitmapImage(
                    new Uri(Native.IconPath[macroIndexNo]));
                }
                else
                {
                    IconImg = new BitmapImage(
                    new Uri(@"..\pics\Macro\macro-" + (macroIndexNo + 1).ToString() + ".png", UriKind.Relative));
                }
            }
            else if (Native.IconPath[macroIndexNo].Length == 1)
            {
                IconImg = new BitmapImage(
                    new Uri(@"..\pics\Others\0" + Native.IconPath[macroIndexNo] + ".png", UriKind.Relative));
            }
            else
            {
                IconImg = new BitmapImage(
                    new Uri(@"..\pics\Others\" + Native.IconPath[macroIndexNo] + ".png", UriKind.Relative));
            }

            this.ImgMacroSelected.Source = IconImg;

            // Binds to the main window's collection, so every edit made through this control goes
            // straight into the data the main window saves.
            this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
            // parseMacroName extracts the name from the macro's list string. An empty result is
            // replaced by MacroListStr[1], "--" and the 1-based macro number, for example ending
            // in "--3" for index 2.
            this.macroName.Text = MainWindow._Window1.parseMacroName(Native.StructMacro[Native.editMacroIndex].MacroListString);
            if (this.macroName.Text.Length < 1)
                this.macroName.Text = Native.MacroListStr[1] + "--" + (Native.editMacroIndex + 1).ToString();
        }

        /// <summary>
        /// Rebinds the list and, once it holds more than seven steps, scrolls the last one into
        /// view. With seven or fewer, nothing scrolls.
        /// </summary>
        public void setMacros()
        {
            this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;

            if (MainWindow._Window1._MacroDetails.Count() > 7)
            {
                var item = listViewMacros.Items.GetItemAt(MainWindow._Window1._MacroDetails.Count() - 1);
                listViewMacros.ScrollIntoView(item);
            }  
        }

        /// <summary>
        /// Toggles recording on optionStartStop. Either way the macro counts as changed and
        /// keyboard focus moves to btnFocusTarget.
        /// </summary>
        private void Record_click(object sender, RoutedEventArgs e)
        {
            hasChangeMacroDetails = true;
            Native.hasChangeMacroDetails = true;
            // Case 0 stops a running recording, case 1 starts one.
            switch( optionStartStop)
            {
                case 0:     
                    this.btnRecord.Text = Native.StartStr; 
                    optionStartStop = 1;                
                    Native.isRecording = false;
                    this.FlashRecordTimer.Enabled = false;
                    this.tagRed.Visibility = System.Windows.Visibility.Hidden;

                    // On stop, the main window's RemoveItemsTimer is started and its switch and
                    // back button are turned on again.
                    MainWindow._Window1.RemoveItemsTimer.Enabled = true;
                    MainWindow._Window1.setOnOff(true);
                    MainWindow._Window1.showGoBackButton();

                    this.gridDeleteAll.Visibility = System.Windows.Visibility.Visible;
                    this.gridDeleteOne.Visibility = System.Windows.Visibility.Visible;
                    // Moves keyboard focus to btnFocusTarget, away from macroName and the lists.
                    System.Windows.Input.Keyboard.Focus(this.btnFocusTarget); 
                    break;
                case 1: 
                    this.btnRecord.Text = Native.StopStr;
                    optionStartStop = 0;
                    // Copies this control's options to Native and the main window before recording
                    // begins, using the same mode mapping as TimerClock_Tick.
                    Native.optionKeyboardMouse = this.optionKeyboardMouse;
                    Native.recordInputOption = this.optionKeyboardMouse <= 1 ? 0 : this.optionKeyboardMouse;
                    MainWindow._Window1.bRecordMousePoint = this.optionKeyboardMouse != 1 && this.optionKeyboardMouse != 4;
                    Native.optionTimePeriod = this.optionTimePeriod;

                    MainWindow._Window1.optionTimePeriod = this.optionTimePeriod;
                    // bTimerStart is reset and the main window's switch is turned off for as long
                    // as recording lasts.
                    MainWindow._Window1.bTimerStart = false;
                    MainWindow._Window1.setOnOff(false);

                    // isRecording is set directly here, with no delay.
                    Native.isRecording = true;
                    this.FlashRecordTimer.Enabled = true;
                    this.tagRed.Visibility = System.Windows.Visibility.Visible;

                    // The delete grids are hidden while recording and shown again by both stop
                    // paths.
                    this.gridDeleteAll.Visibility = System.Windows.Visibility.Hidden;
                    this.gridDeleteOne.Visibility = System.Windows.Visibility.Hidden;
                    System.Windows.Input.Keyboard.Focus(this.btnFocusTarget); 
                    break; 
            } 
        }

        /// <summary>
        /// Ends recording from outside this control (the Pause key). It hides the red dot and shows
        /// the delete grids that Record_click hid; the caller turns the main window's switch and
        /// back button on again.
        /// </summary>
        public void setStopRecord()
        {
            FlashRecordTimer.Enabled = false;
            Native.isRecording = false;
            // Reset to 1 so the next Record click starts a new recording.
            optionStartStop = 1; 
            this.btnRecord.Text = Native.StartStr;  
            this.tagRed.Visibility = System.Windows.Visibility.Hidden;
            this.gridDeleteAll.Visibility = System.Windows.Visibility.Visible;
            this.gridDeleteOne.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Flips Native.Pause2Stop and shows the matching label: UsePauseStr when true,
        /// NotUsePauseStr when false.
        /// </summary>
        private void pause_click(object sender, RoutedEventArgs e)
        {
            Native.Pause2Stop = !Native.Pause2Stop;

            if (Native.Pause2Stop)
            {
                this.btnPause.Text = Native.UsePauseStr;
            }
            else
            {
                this.btnPause.Text = Native.NotUsePauseStr;
            }
        }

        private void photo_change(object sender, EventArgs e)
        {
             
        }

        /// <summary>
        /// Shows the icon picker with Native.newIconIndex set to -1 beforehand. If it is still -1
        /// when the dialog closes, nothing changes; otherwise it is a 0-based icon index.
        /// </summary>
        private void defaultIcon_click(object sender, EventArgs e)
        {
            if (this.IconsForm == null)
                this.IconsForm = new CustomIcons();
            Native.newIconIndex = -1;
            MainWindow._Window1.getMainXY();
            IconsForm.changePos();
            this.IconsForm.ShowDialog();
            // Resets the icon combo to its first entry, whatever was picked.
            this.combo_ChangeIcon.SelectedIndex = 0; 

            if (Native.newIconIndex > -1)
            {
                string iconNo = "";
                // Builds a two-digit file name from the 1-based number: index 4 gives "05" and
                // index 11 gives "12".
                if (Native.newIconIndex < 9)
                    iconNo = "0" + (Native.newIconIndex + 1).ToString();
                else
                    iconNo = (Native.newIconIndex + 1).ToString();
                BitmapImage IconImg = new BitmapImage(
                    new Uri(@"..\Pics\Macro\macro-" + (Native.editMacroIndex + 1).ToString() + ".png", UriKind.Relative));
                // Icon 41 stands for the macro's default icon. UpdateIconNumber stores it as "null",
                // which LoadMacroDataTimer_Tick maps back to macro-N.png.
                if (iconNo != "41")
                {
                    IconImg = new BitmapImage(
                    new Uri(@"..\Pics\Others\" + iconNo + ".png", UriKind.Relative));
                }
                this.ImgMacroSelected.Source = IconImg;

                // Stores the unpadded 1-based number, such as 5. LoadMacroDataTimer_Tick pads it
                // back to 05 because it has one character.
                UpdateIconNumber(Native.newIconIndex + 1, Native.editMacroIndex); 
            }        
        }

        /// <summary>
        /// Shows the picture importer. When the importer leaves a file name in
        /// Native.importPicFileName, the image is shown and its full path is stored as the macro's
        /// icon.
        /// </summary>
        private void userIcon_click(object sender, EventArgs e)
        {
            Native.XPos = Application.Current.MainWindow.Left;
            Native.YPos = Application.Current.MainWindow.Top;

            Native.importPicFileName = ""; 
            if (this.ImportPicsForm == null)
                this.ImportPicsForm = new ImportPicture();
            MainWindow._Window1.getMainXY();
            this.ImportPicsForm.changePos();
            this.ImportPicsForm.ShowDialog();

            // An empty name means the dialog closed without a chosen file, so nothing changes.
            if (Native.importPicFileName.Length < 1)
                return;

            string IconPath = Native.importPicFileName;
           
            // The path is used as an absolute URI, as LoadMacroDataTimer_Tick does for values
            // longer than five characters.
            BitmapImage IconImg = new BitmapImage(new Uri(IconPath)); 
            this.ImgMacroSelected.Source = IconImg;

            UpdateIconPath(IconPath, Native.editMacroIndex); 
        }
        /// <summary>
        /// Rewrites the PicPath of the Company child whose ID attribute equals the 0-based macro
        /// index, and saves the XML. It then reloads every PicPath into Native.IconPath and
        /// rebuilds the main window's macro list.
        /// </summary>
        private void UpdateIconNumber(int iconNumber, int macroIndexNo)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load("IconPicsData.xml");
            XmlNodeList macroNodes = doc.SelectSingleNode("Company").ChildNodes;

            foreach (XmlNode n in macroNodes)
            {
                XmlElement er = (XmlElement)n;
                // The search stops at the first child with a matching ID, and only its first
                // PicPath child is changed.
                if (er.GetAttribute("ID") == macroIndexNo.ToString())
                {
                    XmlNodeList nl = er.ChildNodes;
                    foreach (XmlNode n1 in nl)
                    {
                        XmlElement e = (XmlElement)n1;
                        if (e.Name == "PicPath")
                        {
                            if (iconNumber == 41)
                                e.InnerText = "null";
                            else e.InnerText = iconNumber.ToString();
                            break;
                        }
                    }
                    break;
                }
            }

            // The reload below walks the same in-memory nodes, not the saved file.
            doc.Save("IconPicsData.xml");

            // Native.IconPath is filled by node position, not by ID, so the n-th Company child
            // fills IconPath[n]. If a child has several PicPath elements, the last one wins.
            int nodeIndex = 0;
            foreach (XmlNode n in macroNodes)
            {
                XmlElement er = (XmlElement)n;

                XmlNodeList nl = er.ChildNodes;
                foreach (XmlNode n1 in nl)
                {
                    XmlElement e = (XmlElement)n1;
                    if (e.Name == "PicPath")
                    {
                        Native.IconPath[nodeIndex] = e.InnerText;
                    }
                }
                nodeIndex++;
            }
            // _Macros is emptied first so PopulateMacros starts from an empty list.
            MainWindow._Window1._Macros.Clear();
            MacroService.PopulateMacros();
        }

        /// <summary>
        /// Same as UpdateIconNumber, but stores a file path as given.
        /// </summary>
        private void UpdateIconPath(string IconPath, int macroIndexNo)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            doc.Load("IconPicsData.xml"); 
            System.Xml.XmlNodeList macroNodes = doc.SelectSingleNode("Company").ChildNodes;

            foreach (System.Xml.XmlNode n in macroNodes)
            {
                System.Xml.XmlElement er = (System.Xml.XmlElement)n;
                if (er.GetAttribute("ID") == macroIndexNo.ToString())
                {
                    System.Xml.XmlNodeList nl = er.ChildNodes;
                    foreach (System.Xml.XmlNode n1 in nl)
                    {                        
                        System.Xml.XmlElement e = (System.Xml.XmlElement)n1;
                        if (e.Name == "PicPath")
                        {
                            // The path is written as given; LoadMacroDataTimer_Tick later treats
                            // any value over five characters as a path.
                            e.InnerText = IconPath;
                            break; 
                        }
                    }
                    break;
                }
            }

            doc.Save("IconPicsData.xml");

            int nodeIndex = 0;
            foreach (System.Xml.XmlNode n in macroNodes)
            {
                System.Xml.XmlElement er = (System.Xml.XmlElement)n;
                
                System.Xml.XmlNodeList nl = er.ChildNodes;
                foreach (System.Xml.XmlNode n1 in nl)
                {
                    System.Xml.XmlElement e = (System.Xml.XmlElement)n1;
                    if (e.Name == "PicPath")
                    {
                        Native.IconPath[nodeIndex] = e.InnerText;
                    }
                }
                nodeIndex++;
            }
            MainWindow._Window1._Macros.Clear();
            MacroService.PopulateMacros();
        }

        /// <summary>
        /// Save path callable from outside this control. Copies the step count, name and the three
        /// options onto the main window, calls saveNewMacroData_Cypress, and clears both change
        /// flags. Unlike saveEditData_click, it does not check Native.isRecording.
        /// </summary>
        public void SaveNewMacroData()
        {
            System.Windows.Input.Keyboard.Focus(this.btnFocusTarget); 
            MainWindow._Window1.setBlock(true);
            MainWindow._Window1.listViewMacrosItemsCount = listViewMacros.Items.Count;
            MainWindow._Window1.macroNameText = macroName.Text;
            MainWindow._Window1.optionRun = this.optionRun;
            MainWindow._Window1.optionKeyboardMouse = this.optionKeyboardMouse;
            MainWindow._Window1.optionTimePeriod = this.optionTimePeriod;
            MainWindow._Window1.saveNewMacroData_Cypress();
            hasChangeMacroDetails = false;
            Native.hasChangeMacroDetails = false;
        }

        /// <summary>
        /// Save button handler. While recording it refuses and shows a warning, with
        /// Native.isExistRecordingDlg true for as long as the box is open. Otherwise it saves the
        /// same way SaveNewMacroData does.
        /// </summary>
        private void saveEditData_click(object sender, EventArgs e)
        {
            if (Native.isRecording == true)
            {
                Native.isExistRecordingDlg = true;
                MessageBox.Show("Recording...", "Warning!",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                Native.isExistRecordingDlg = false;
                return;
            }
            System.Windows.Input.Keyboard.Focus(this.btnFocusTarget);
            
            MainWindow._Window1.setBlock(true);
            MainWindow._Window1.listViewMacrosItemsCount = listViewMacros.Items.Count;
            MainWindow._Window1.macroNameText = macroName.Text;
            MainWindow._Window1.optionRun = this.optionRun;
            MainWindow._Window1.optionKeyboardMouse = this.optionKeyboardMouse;
            MainWindow._Window1.optionTimePeriod = this.optionTimePeriod;
            MainWindow._Window1.saveNewMacroData_Cypress();
            hasChangeMacroDetails = false;
            Native.hasChangeMacroDetails = false;  
        } 
     

        /// <summary>
        /// Exports the steps to a text file. Byte 0 holds the run and time-period modes, then each
        /// step is appended as an opcode plus payload. The used bytes are written one per line
        /// under "[MacroK]" with a count line. Nothing happens when the list is empty, while
        /// recording, or when the export dialog returns no file name.
        /// </summary>
        private void SaveDataToFile(object sender, RoutedEventArgs e)
        {
            if (listViewMacros.Items.Count < 1)
                return;
            Native.XPos = Application.Current.MainWindow.Left;
            Native.YPos = Application.Current.MainWindow.Top;
            if (Native.isRecording == true)
            {
                Native.isExistRecordingDlg = true;
                MessageBox.Show("Recording...", "Warning!",
                     MessageBoxButton.OK, MessageBoxImage.Warning);
                Native.isExistRecordingDlg = false;
                return;
            }

            string fileName = "default.ini";
            Native.exportFileName = "";
            if (this.ExportFileForm == null)
                this.ExportFileForm = new ExportFile();
            Native.DialogType = "";
            this.ExportFileForm.changePos();
            this.ExportFileForm.ShowDialog();

            if (Native.exportFileName.Length < 1)
                return;
           
            fileName = Native.exportFileName;

            // The 4096-byte buffer starts filled with 255, so any byte a step skips reads as 0xFF.
            // Only the first index bytes are written out.
            byte[] data = new byte[4096];
            int index = 0;
            for (int i = 0; i < 4096; i++)
                data[i] = 255;
            
            // Header byte: optionRun selects a base of 128, 136 or 140, and optionTimePeriod 0, 1
            // or 2 is added to it. Run 1 with period 2 gives 138. SetMacroList maps these nine
            // values back, and any other optionRun leaves 255.
            if (optionRun == 0)
            {
                if (optionTimePeriod == 0)
                    data[0] = 128;
                else if (optionTimePeriod == 1)
                    data[0] = 129;
                else data[0] = 130;
            }
            else if (optionRun == 1)
            {
                if (optionTimePeriod == 0)
                    data[0] = 136;
                else if (optionTimePeriod == 1)
                    data[0] = 137;
                else data[0] = 138;
            }
            else if(optionRun==2)
            {
                if (optionTimePeriod == 0)
                    data[0] = 140;
                else if (optionTimePeriod == 1)
                    data[0] = 141;
                else data[0] = 142;
            }

            // Steps start at byte 1.
            index++; 

            // Each step is classified by text found in its Title. The tests run in this order and
            // the first match wins; a title matching none adds no bytes.
            foreach (HotkeyMacro hotM in MainWindow._Window1._MacroDetails)
            {
                // KeyboardString[1] steps parse Id as an integer. An id from the list below, in a
                // title without "Alt" or "ALT", becomes 0x32 plus the id's low byte then high
                // byte; 0x224 gives 0x32, 0x24, 0x02. Every other key becomes 0x22, the id's low
                // byte, and 0xFF.
                if (hotM.Title.IndexOf(Native.KeyboardString[1]) > -1)
                {
                    int intValue = 0;
                    intValue = Convert.ToInt32(hotM.Id);
                    
                    if ( intValue == 0xB0 || 
                        intValue == 0xCD || 
                        intValue == 0x224 || 
                        intValue == 0x225 ||
                        intValue == 0x18A ||
                        intValue == 0xb7 ||
                        intValue == 0x223 ||
                        intValue == 0x22a ||
                        intValue == 0x221 ||
                        intValue == 0x183 ||
                        intValue == 0xe9 ||
                        intValue == 0xEA ||
                        intValue == 0xb5 ||
                        intValue == 0xb6 ||
                        intValue == 0x192 ||
                        intValue == 0xe2
                        )
                    {
                        if (hotM.Title.IndexOf("Alt") < 0 && hotM.Title.IndexOf("ALT") < 0)
                        {
                            data[index] = 0x32;
                            index++;
                            byte[] twoBytes = new byte[2];
                            twoBytes[0] = (byte)(intValue & 0xff);
                            twoBytes[1] = (byte)((intValue >> 8) & 0xff);
                            data[index] = twoBytes[0];
                            index++;
                            data[index] = twoBytes[1];
                            index++;
                        }
                        else
                        {
                            data[index] = 0x22;
                            index++;
                            data[index] = (byte)(intValue & 0xff);
                            index++;
                            data[index] = 0xff;
                            index++;
                        }
                    }
                    else
                    {
                        data[index] = 0x22;
                        index++;
                        data[index] = (byte)(intValue & 0xff);
                        index++;
                        data[index] = 0xff;
                        index++;
                    }
                }
                else if (hotM.Title.IndexOf(Native.KeyboardString[2]) > -1)
                {
                    // KeyboardString[2] steps: a title containing "Multi-Media" after its first
                    // character, or a listed id without Alt, is written as 0x52, 0, 0. Every other
                    // key is 0x28, the id's low byte, and 0xFF.
                    if (hotM.Title.IndexOf("Multi-Media") > 0)
                    {
                        data[index] = 0x52;
                        index++;
                        data[index] = 0x00;
                        index++;
                        data[index] = 0x00;
                        index++;                        
                    }
                    else
                    {
                        int intValue = 0;
                        intValue = Convert.ToInt32(hotM.Id);

                        if (intValue == 0xB0 ||
                        intValue == 0xCD ||
                        intValue == 0x224 ||
                        intValue == 0x225 ||
                        intValue == 0x18A ||
                        intValue == 0xb7 ||
                        intValue == 0x223 ||
                        intValue == 0x22a ||
                        intValue == 0x221 ||
                        intValue == 0x183 ||
                        intValue == 0xe9 ||
                        intValue == 0xEA ||
                        intValue == 0xb5 ||
                        intValue == 0xb6 ||
                        intValue == 0x192 ||
                        intValue == 0xe2
                        )
                        {
                            if (hotM.Title.IndexOf("Alt") < 0 && hotM.Title.IndexOf("ALT") < 0)
                            {
                                data[index] = 0x52;
                                index++;
                                data[index] = 0x00;
                                index++;
                                data[index] = 0x00;
                                index++;  
                            }
                            else
                            {
                                data[index] = 0x28;
                                index++;
                                data[index] = (byte)(intValue & 0xff);
                                index++;
                                data[index] = 0xff;
                                index++;
                            }
                        }
                        else
                        {
                            data[index] = 0x28;
                            index++;
                            data[index] = (byte)(intValue & 0xff);
                            index++;
                            data[index] = 0xff;
                            index++;
                        }
                    }
                }
                else if (hotM.Title.IndexOf(Native.MouseString[0]) > -1)
                {
                    // Mouse steps are a single opcode followed by 0xFF, except MouseString[1]. Its
                    // 0x1A is followed by five 0xFF bytes, and SetMacroList tells it apart from a
                    // point because all five bytes are 255.
                    data[index] = 0x11;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[1]) > -1)
                {
                    data[index] = 0x1a;
                    index++;
                    data[index] = 0xff;
                    index++;
                    data[index] = 0xff;
                    index++;
                    data[index] = 0xff;
                    index++;
                    data[index] = 0xff;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[2]) > -1)
                {
                    data[index] = 0x12;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[3]) > -1)
                {
                    data[index] = 0x1b;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[4]) > -1)
                {
                    data[index] = 0x14;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[5]) > -1)
                {
                    data[index] = 0x1d;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[6]) > -1)
                {
                    data[index] = 0x18;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[7]) > -1)
                {
                    data[index] = 0x21;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[8]) > -1)
                {
                    data[index] = 0x20;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[9]) > -1)
                {
                    data[index] = 0x29;
                    index++;
                    data[index] = 0xff;
                    index++;

                }
                else if (hotM.Title.IndexOf(Native.MouseString[10]) > -1)
                {
                    data[index] = 0x50;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.MouseString[11]) > -1)
                {
                    data[index] = 0x30;
                    index++;
                    data[index] = 0xff;
                    index++;

                }
                else if (hotM.Title.IndexOf("X:") > -1)
                {
                    // Point steps have titles like "X:960,Y:540". Each coordinate is scaled to
                    // 0..32767 across Native.realX or Native.realY, rounding down, and stored low
                    // byte first. 960 on a width of 1920 gives 16383, stored as 0xFF, 0x3F. Five
                    // payload bytes follow 0x1A: low X, high X, low Y, high Y, then 0xFF.
                    int width = Native.realX;
                    int height = Native.realY;
                    int commaIndex = hotM.Title.IndexOf(","); 
                    // Text between "X:" and the comma. In the example the comma is at 5, so
                    // Substring(2, 3) gives "960".
                    string xPosStr = hotM.Title.Substring(2, commaIndex-2);

                    data[index] = 0x1a;
                    index++;
                    int xPos = Convert.ToInt32(xPosStr);
                    int scaledX = xPos * 32767 / width;
                    int lowX = scaledX % 256;
                    int highX = scaledX / 256;
                    data[index] = (byte)lowX;
                    index++;
                    data[index] = (byte)highX;
                    index++;

                    int yIndex = hotM.Title.IndexOf("Y:");
                    // Takes everything after "Y:" to the end of the title. The length works out to
                    // Length - yIndex - 2, which gives "540" in the example.
                    string yPosStr = hotM.Title.Substring(yIndex + 2, hotM.Title.Length - (yIndex + 1) - 1);

                    int yPos = Convert.ToInt32(yPosStr);
                    // 540 on a height of 1080 gives 16383, since 16383.5 is rounded down.
                    int scaledY = yPos * 32767 / height;
                    int lowY = scaledY % 256;
                    int highY = scaledY / 256;
                    data[index] = (byte)lowY;
                    index++;
                    data[index] = (byte)highY;
                    index++;
                    data[index] = 0xff;
                    index++;
                }
                else if (hotM.Title.IndexOf(Native.TimeStr[0]) > -1)
                {
                    // Time titles are TimeStr[0] + number + TimeStr[1]; the number is cut out from
                    // between the two affixes.
                    string time = hotM.Title.Substring(Native.TimeStr[0].Length, hotM.Title.Length - Native.TimeStr[0].Length - Native.TimeStr[1].Length);

                    // Delays over 255 are written as 0x43 followed by the high byte then the low
                    // byte, so 300 gives 0x43, 0x01, 0x2C. Smaller delays are written as 0x41, the
                    // value, then 0x00.
                    if (Convert.ToInt32(time) > 255)
                    {
                        data[index] = 0x43;
                        index++;
                        int intValue = Convert.ToInt32(time);
                        byte[] twoBytes = new byte[2];
                        twoBytes[0] = (byte)(intValue & 0xff);
                        twoBytes[1] = (byte)((intValue >> 8) & 0xff);
                        data[index] = twoBytes[1];
                        index++;
                        data[index] = twoBytes[0];
                        index++;
                    }
                    else
                    {
                        data[index] = 0x41;
                        index++;
                        data[index] = (byte)(Convert.ToInt32(time) & 0xff);
                        index++;
                        data[index] = 0x00;
                        index++;
                    }
                }
            }

            // index counts the header byte, so a file is written only when the steps added at
            // least two bytes. Any existing file is deleted first, and AppendText then creates a
            // new one.
            if (index > 2)
            {
                System.IO.FileInfo FileInfo = new System.IO.FileInfo(fileName);
                if (System.IO.File.Exists(fileName))
                {
                    System.IO.File.Delete(fileName);
                }
                using (StreamWriter writer = FileInfo.AppendText())
                {
                    writer.WriteLine("[MacroK]");
                    // count is the number of bytes. Each following line is "i=value" in decimal,
                    // such as "0=138".
                    writer.WriteLine("count=" + index.ToString());

                    for (int i = 0; i < index; i++)
                    {
                        writer.WriteLine(i.ToString() + "=" + data[i].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Imports a file written by SaveDataToFile. Refuses while recording, asks for a file name
        /// through OpenFile, reads the bytes into m_str_char, and rebuilds the list with
        /// SetMacroList.
        /// </summary>
        private void ReadDataFromFile(object sender, EventArgs e)
        {
            if (Native.isRecording == true)
            {
                Native.isExistRecordingDlg = true;
                MessageBox.Show("Recording...", "Warning!",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                Native.isExistRecordingDlg = false;
                return;
            }
            Native.XPos = Application.Current.MainWindow.Left;
            Native.YPos = Application.Current.MainWindow.Top;
            string fileName = "";
            int count = 0;
            Native.importFileName = "";
            if (this.OpenFileForm == null)
                this.OpenFileForm = new OpenFile();
            this.OpenFileForm.changePos();
            this.OpenFileForm.ShowDialog();

            if (Native.importFileName.Length < 1)
                return;
            fileName = Native.importFileName; 

            using (StreamReader sr = new StreamReader(fileName))
            {
                string line = "";
                // A first line other than "[MacroK]" ends the import without changes, as does a
                // count of 0.
                if (sr.ReadLine() != "[MacroK]")
                    return;
                line = sr.ReadLine();
                int equalsIndex = line.IndexOf("=");
                // count is the number after "=", for example 7 from "count=7", and it sizes
                // m_str_char.
                count = Convert.ToInt32(line.Substring(equalsIndex+1, line.Length - equalsIndex - 1));
                if (count == 0) return;
                m_str_char = new byte[count];
                               
                int pos = 0;
                int intValue = 0;
                int i=0;
                // The number before "=" is ignored. Bytes are stored in line order, and each value
                // is cut to its low byte.
                while ((line = sr.ReadLine()) != null)
                {
                    pos = line.IndexOf("=");
                    intValue = Convert.ToInt32(line.Substring(pos + 1, line.Length - pos - 1));
                    m_str_char[i] = (byte)intValue;
                    i++;
                }
            }
            // Runs after the reader is closed; the change flags are set only once the file has
            // parsed.
            SetMacroList(count);

            hasChangeMacroDetails = true;  
            Native.hasChangeMacroDetails = true;
            
        }

        /// <summary>
        /// Replaces all steps with those decoded from m_str_char[0..total-1]. Byte 0 restores the
        /// run and time-period modes and their labels; then each opcode adds one step and consumes
        /// its payload.
        /// </summary>
        private void SetMacroList(int total)
        {
            // The shared collection is cleared before decoding, so an import replaces the macro
            // rather than appending to it.
            MainWindow._Window1._MacroDetails.Clear();
            this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;

            // Reverses the export header. 0x80 to 0x82 are run 0, 0x88 to 0x8A run 1, and 0x8C to
            // 0x8E run 2, with the lowest two bits giving the period. An unknown header keeps the
            // current modes.
            if (m_str_char[0] == 0x80)
            {
                optionRun = 0;
                optionTimePeriod = 0;
            }
            else if (m_str_char[0] == 0x81)
            {
                optionRun = 0;
                optionTimePeriod = 1; 
            }
            else if (m_str_char[0] == 0x82)
            {
                optionRun = 0;
                optionTimePeriod = 2;
            }
            else if (m_str_char[0] == 0x88)
            {
                optionRun = 1;
                optionTimePeriod = 0;
            }
            else if (m_str_char[0] == 0x89)
            {
                optionRun = 1;
                optionTimePeriod = 1;
            }
            else if (m_str_char[0] == 0x8A)
            {
                optionRun = 1;
                optionTimePeriod = 2;
            }
            else if (m_str_char[0] == 0x8C)
            {
                optionRun = 2;
                optionTimePeriod = 0;
            }
            else if (m_str_char[0] == 0x8D)
            {
                optionRun = 2;
                optionTimePeriod = 1;
            }
            else if (m_str_char[0] == 0x8E)
            {
                optionRun = 2;
                optionTimePeriod = 2;
            }
            // The labels and the recorders take the header's options, as at the start.
            no_1a.Text = Native.TimeIntervalStr[(optionTimePeriod + 1) % 3];
            no_2a.Text = Native.TimeIntervalStr[(optionTimePeriod + 2) % 3];
            no_1b.Text = Native.RunModeStr[optionRun];
            no_2b.Text = Native.RunModeStr[(optionRun + 1) % 3];
            Native.isRecordPeriodTime = optionTimePeriod != 2;

            StringBuilder sb = new StringBuilder(100);
            BitmapImage IconImg = null;
            // Each branch advances i past its own payload, and the loop's increment then moves to
            // the next byte. Filler bytes, such as the 0xFF after a 0x22 code or the 0x00 after a
            // 0x41 delay, match no opcode and are skipped.
            for (int i = 1; i < total; i++)
            { 
                // 0x22 adds a KeyboardString[1] step. The stored byte goes through MapCodeMKandHW,
                // and the low byte of the result, placed in bits 16 to 23, forms the lParam that
                // GetKeyNameText turns into a name in sb. The raw file byte is kept as the step's
                // Id, so export writes it back unchanged.
                if (m_str_char[i] == 0x22)
                {
                    i++;
                    int intValue = MainWindow._Window1.MapCodeMKandHW(true, (m_str_char[i]));
                    int param = (intValue & 0xff) << 16;
                    // Bit 24 is set when the mapped code has any of bits 13 to 15 set, and two
                    // particular param values get extra bits before the name lookup.
                    if ((intValue & 0xe000) > 0)
                        param |= 0x1000000;
                    if (param == 0x452E00)
                        param |= 0x1000000;
                    if (param == 0xC51E00)
                        param |= 0x452E00;
                    Win32.GetKeyNameText(param, sb, 100);

                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[1].ToString() + " " + sb.ToString(),
                        this.imgKeyDown, "", m_str_char[i].ToString()));
                }
                else if (m_str_char[i] == 0x28)
                {
                    // Decoded the same way as 0x22, but adds a KeyboardString[2] step with the
                    // key-up image.
                    i++;
                    int intValue = MainWindow._Window1.MapCodeMKandHW(true, (m_str_char[i]));
                    int param = (intValue & 0xff) << 16;
                    if ((intValue & 0xe000) > 0)
                        param |= 0x1000000;
                    if (param == 0x452E00)
                        param |= 0x1000000;
                    if (param == 0xC51E00)
                        param |= 0x452E00;

                    Win32.GetKeyNameText(param, sb, 100);
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[2].ToString() + " " + sb.ToString(),
                        this.imgKeyUp, "", m_str_char[i].ToString()));
                }
                else if (m_str_char[i] == 0x32 || m_str_char[i] == 0x52)
                {
                    // Two-byte payload, low byte first, matching the 0x32 export. A zero low byte
                    // becomes a KeyboardString[2] Multi-Media step, and every 0x52 written by the
                    // export carries zeros, so it lands there.
                    byte[] twoBytes = new byte[2];
                    i++;
                    twoBytes[0] = m_str_char[i];
                    i++;
                    twoBytes[1] = m_str_char[i];
                    byte low = twoBytes[0];
                    int highPart = twoBytes[1] * 256;
                    int keyCode = highPart + low;

                    if (low == 0)
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            Native.KeyboardString[2].ToString() + " Multi-Media", this.imgMouseDown, "", ""));
                    }
                    else
                    {
                        // A non-zero id goes through sc_convert_consumer_key and is kept as the
                        // step's Id.
                        MainWindow._Window1.sc_convert_consumer_key(keyCode);
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            Native.KeyboardString[1].ToString() + " Multi-Media", this.imgMouseDown, "", keyCode.ToString()));
                    }
                }
                else if (m_str_char[i] == 0x11)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[0].ToString(), this.imgMouseDown, "", ""));
                }
                else if (m_str_char[i] == 0x1a)
                {
                    // 0x1A is followed by five bytes: all 255 means MouseString[1], anything else
                    // means a point.
                    byte[] fiveBytes = new byte[5];
                    i++;
                    fiveBytes[0] = m_str_char[i];
                    i++;
                    fiveBytes[1] = m_str_char[i];
                    i++;
                    fiveBytes[2] = m_str_char[i];
                    i++;
                    fiveBytes[3] = m_str_char[i];
                    i++;
                    fiveBytes[4] = m_str_char[i];

                    if (fiveBytes[0] == 255 && fiveBytes[1] == 255 && fiveBytes[2] == 255
                        && fiveBytes[3] == 255 && fiveBytes[4] == 255)
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[1].ToString(), this.imgMouseUp, "", ""));
                    }
                    else
                    {
                        int width = Native.realX;
                        int height = Native.realY;

                        // Reverses the export scaling, rounding down, then adds one to any
                        // non-zero coordinate. X 16383 on width 1920 gives 959, then 960, which
                        // recovers the exported value; a zero coordinate stays 0.
                        byte lowX = fiveBytes[0];
                        byte highX = fiveBytes[1];
                        int storedX = (highX * 256) + lowX;
                        int xPos = storedX * width / 32767;
                        byte lowY = fiveBytes[2];
                        byte highY = fiveBytes[3];
                        int storedY = (highY * 256) + lowY;
                        int yPos = storedY * height / 32767;
                                            
                        if (lowX != 0 || highX != 0) xPos++;
                        if (lowY != 0 || highY != 0) yPos++;

                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            "X:" + xPos.ToString() + ",Y:" + yPos.ToString(), this.imgXYPoint, "", ""));
                    }
                }
                else if (m_str_char[i] == 0x12)
                {
                    // These single-byte mouse opcodes map back to MouseString[2] to [11] in the
                    // export's order, and are added with IconImg, which is null here.
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[2].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x1b)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[3].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x14)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[4].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x1d)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[5].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x18)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[6].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x21)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[7].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x20)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[8].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x29)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[9].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x50)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[10].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x30)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        Native.MouseString[11].ToString(), IconImg, "", ""));
                }
                else if (m_str_char[i] == 0x43)
                {
                    // 0x43 carries the delay high byte first, as exported: 0x01, 0x2C gives 300.
                    byte[] twoBytes = new byte[2];
                    i++;
                    twoBytes[0] = m_str_char[i];
                    i++; 
                    twoBytes[1] = m_str_char[i]; 

                    byte low = twoBytes[1];
                    int highPart = twoBytes[0] * 256;
                    int delay = low + highPart;

                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            Native.TimeStr[0].ToString() + (delay).ToString() + Native.TimeStr[1].ToString(),
                            this.imgTime, "", "")); 
                    
                    m_timecount = delay;
                }
                else if (m_str_char[i] == 0x41)
                {
                    // 0x41 carries a one-byte delay from 0 to 255.
                    i++; 
                    byte delay = m_str_char[i];
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            Native.TimeStr[0].ToString() + delay.ToString() + Native.TimeStr[1].ToString(),
                            this.imgTime, "", "")); 
                }
            }
            this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
        }
        
        private void iconOptionKM_change(object sender, RoutedEventArgs e)
        {
           
        }

        private void iconOptionTP_change(object sender, EventArgs e)
        {
             
        }

        private void iconOptionCycle_change(object sender, RoutedEventArgs e)
        {
             
        }
      
        /// <summary>
        /// Palette press: if it hit an item, starts a move drag with DropSourceType 0.
        /// DragDrop.DoDragDrop returns only after the drag ends, so focus moves to btnFocusTarget
        /// after ListBox_Drop has run.
        /// </summary>
        private void ListBox_PreviewMouseLeftButtonDown(object sender,
            MouseButtonEventArgs e)
        {
            System.Windows.Controls.ListBox parent = (System.Windows.Controls.ListBox)sender;
            dragSource = parent;
            object data = GetDataFromListBox(dragSource, e.GetPosition(parent));

            if (data != null)
            {
                DropSourceType = 0;
                DragDrop.DoDragDrop(parent, data, DragDropEffects.Move);
                System.Windows.Input.Keyboard.Focus(this.btnFocusTarget);
            }
        }

        /// <summary>
        /// Finds the item under a point by walking up the visual tree from the hit element until
        /// ItemContainerGenerator maps a container to an item. Reaching the ListBox itself, or
        /// hitting nothing, returns null.
        /// </summary>
        private static object GetDataFromListBox(ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;

            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.
                        ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.
                            GetParent(element) as UIElement;
                    }

                    if (element == source)
                    {
                        return null;
                    }
                }

                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Drop handler for listViewMacros, ignored while recording. Palette drops open the
        /// matching dialog and append a new step at the end; list drops move the dragged step.
        /// </summary>
        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            if (Native.isRecording == true)
                return;
            hasChangeMacroDetails = true;       
            System.Windows.Controls.ListBox parent = (System.Windows.Controls.ListBox)sender;

            if (DropSourceType == 0)
            {
                HotkeyMacro hotMacro = (HotkeyMacro)e.Data.GetData(typeof(HotkeyMacro));

                // Time step: DlgTime leaves its value in Native.newTimeInterval, which becomes
                // TimeStr[0] + value + TimeStr[1].
                if (hotMacro.No == "1")
                {
                    MainWindow._Window1.selectOptionNo = 1;
                    Native.dropOption = 1;
                    if (DlgTimeForm == null)
                        DlgTimeForm = new DlgTime();
                    MainWindow._Window1.getMainXY();
                    DlgTimeForm.changePos();
                    DlgTimeForm.ShowDialog();
                    
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            Native.TimeStr[0] + Native.newTimeInterval.ToString() + Native.TimeStr[1], 
                            this.imgTime, "", ""));                    
                }
                else if (hotMacro.No == "2")
                {
                    Native.dropOption = 2;
                    if (this.MouseFormWpf == null)
                        this.MouseFormWpf = new MouseDialogWpf();
                    MainWindow._Window1.getMainXY();
                    this.MouseFormWpf.InitForm();
                    this.MouseFormWpf.ShowDialog();
                    Native.dropOption = -1;

                    // Native.isMouseLeft picks MouseString[0] over MouseString[2]; the mouse-up
                    // branch below picks MouseString[1] over MouseString[3].
                    if (Native.isMouseLeft == true)
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            Native.MouseString[0], this.imgMouseDown, "", ""));
                    }
                    else
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            Native.MouseString[2], this.imgMouseDown, "", ""));
                    }
                    // Cleared so the next drop builds a fresh mouse dialog.
                    this.MouseFormWpf = null;
                }
                else if (hotMacro.No == "3")
                {
                    Native.dropOption = 3;
                    if (this.MouseFormWpf == null)
                        this.MouseFormWpf = new MouseDialogWpf();
                    MainWindow._Window1.getMainXY();
                    this.MouseFormWpf.InitForm();
                    this.MouseFormWpf.ShowDialog();
                    Native.dropOption = -1;

                    if (Native.isMouseLeft == true)
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            Native.MouseString[1], this.imgMouseUp, "", ""));
                    }
                    else
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                            Native.MouseString[3], this.imgMouseUp, "", ""));
                    }
                    this.MouseFormWpf = null;
                }
                else if (hotMacro.No == "4")
                {
                    // Keyboard steps are added through the main window's keyboard dialog, which is
                    // told the kind, 4 or 5, through selectOptionNo and Native.dropOption. Nothing
                    // is added here.
                    MainWindow._Window1.selectOptionNo = 4;
                    Native.dropOption = 4;
                    MainWindow._Window1.setKeyboardDialog();
                }
                else if (hotMacro.No == "5")
                {
                    MainWindow._Window1.selectOptionNo = 5;
                    Native.dropOption = 5;
                    MainWindow._Window1.setKeyboardDialog();
                }
                else if (hotMacro.No == "6")
                {
                    Native.dropOption = 6;
                    if (this.XyDlgWpf == null)
                        this.XyDlgWpf = new XyFormWpf();
                    MainWindow._Window1.getMainXY();
                    this.XyDlgWpf.InitForm();
                    this.XyDlgWpf.ShowDialog();
                    Native.dropOption = -1;

                    // The point dialog's result is stored as the "X:..,Y:.." title that
                    // SaveDataToFile parses.
                    string strXYPos = "X:" + Native.newXPos + ",Y:" + Native.newYPos;
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("",
                        strXYPos, this.imgXYPoint, "", ""));
                    XyDlgWpf = null;
                }
            }
            else
            {
                HotkeyMacro myOngoingDragable = e.Data.GetData(typeof(HotkeyMacro)) as HotkeyMacro;

                HotkeyMacro target = GetObjectDataFromPoint(parent,
                    e.GetPosition(parent)) as HotkeyMacro;
                if (myOngoingDragable != null && target != null)
                {
                    // The target's index is taken before the dragged step is removed. With
                    // [A,B,C,D], dragging A onto C gives index 2, removal leaves [B,C,D], and
                    // insertion yields [B,C,A,D]. Dragging D onto B gives [A,D,B,C]. A step
                    // dropped downward lands after its target, upward before it.
                    int targetIdx = MainWindow._Window1._MacroDetails.IndexOf(target);

                    MainWindow._Window1._MacroDetails.Remove(myOngoingDragable);
                    MainWindow._Window1._MacroDetails.Insert(targetIdx, myOngoingDragable);
                 
                    listViewMacros.SelectedItem = myOngoingDragable;                    
                }
            }
            Native.hasChangeMacroDetails = true; 
        }

        /// <summary>
        /// Same visual-tree walk as GetDataFromListBox, used for the reorder drag and its drop
        /// target.
        /// </summary>
        private static object GetObjectDataFromPoint(ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;

            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.
                        ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.
                            GetParent(element) as UIElement;
                    }

                    if (element == source)
                    {
                        return null;
                    }
                }

                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }

            return null;
        }

        private void ModifyOneMacroItem(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// A left double-click edits the selected step. Otherwise, a press on a step starts a
        /// reorder drag with DropSourceType 1.
        /// </summary>
        private void listViewMacros_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                ModifyOneMacroItem();
                return;
            }

            ListBox parent = sender as ListBox;
            HotkeyMacro data = GetObjectDataFromPoint(parent, e.GetPosition(parent)) as HotkeyMacro;

            if (data != null)
            {
                DropSourceType = 1;
                DragDrop.DoDragDrop(parent, data, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Edits the selected step according to its title. The first matching test among time,
        /// MouseString[0] to [3], KeyboardString[1], KeyboardString[2], and X-and-Y decides the
        /// dialog. Time and mouse edits remove the step and insert the new one at the same index.
        /// Keyboard edits go to the main window's dialog with codes 14 and 15, and a point edit is
        /// deferred to XyTimer.
        /// </summary>
        private void ModifyOneMacroItem()
        {
            if (listViewMacros.SelectedIndex < 0)
                return;
            Native.hasChangeMacroDetails = true;
            HotkeyMacro hotMacro = (HotkeyMacro)listViewMacros.SelectedItem;
            int removedIdx = listViewMacros.SelectedIndex;
            if (hotMacro.Title.IndexOf(Native.TimeStr[0]) > -1)
            {
                MainWindow._Window1.selectOptionNo = 1;
                Native.dropOption = 1;
                if (DlgTimeForm == null)
                    DlgTimeForm = new DlgTime();
                Native.XPos = Application.Current.MainWindow.Left;
                Native.YPos = Application.Current.MainWindow.Top;
                DlgTimeForm.changePos();
                DlgTimeForm.ShowDialog();
                
                MainWindow._Window1._MacroDetails.Remove(hotMacro);
                HotkeyMacro myDragable = new HotkeyMacro("",
                            Native.TimeStr[0] + Native.newTimeInterval.ToString() + Native.TimeStr[1],
                            this.imgTime, "", "");
                MainWindow._Window1._MacroDetails.Insert(removedIdx, myDragable);  	
            }
            else if (hotMacro.Title.IndexOf(Native.MouseString[0]) > -1)
            {
                Native.dropOption = 2;
                if (this.MouseFormWpf == null)
                    this.MouseFormWpf = new MouseDialogWpf();
                Native.XPos = Application.Current.MainWindow.Left;
                Native.YPos = Application.Current.MainWindow.Top;
                this.MouseFormWpf.InitForm();
                this.MouseFormWpf.ShowDialog();
                Native.dropOption = -1;
                MainWindow._Window1._MacroDetails.Remove(hotMacro);
                HotkeyMacro myData;
                if (Native.isMouseLeft == true)
                {
                    myData = new HotkeyMacro("",
                        Native.MouseString[0], this.imgMouseDown, "", "");
                }
                else
                {
                    myData = new HotkeyMacro("",
                        Native.MouseString[2], this.imgMouseDown, "", "");
                }
                MainWindow._Window1._MacroDetails.Insert(removedIdx, myData); 

                this.MouseFormWpf = null;
            }
            else if (hotMacro.Title.IndexOf(Native.MouseString[1]) > -1)
            {
                Native.dropOption = 3;
                if (this.MouseFormWpf == null)
                    this.MouseFormWpf = new MouseDialogWpf();
                Native.XPos = Application.Current.MainWindow.Left;
                Native.YPos = Application.Current.MainWindow.Top;
                this.MouseFormWpf.InitForm();
                this.MouseFormWpf.ShowDialog();
                Native.dropOption = -1;
                MainWindow._Window1._MacroDetails.Remove(hotMacro);
                HotkeyMacro myData;
                if (Native.isMouseLeft == true)
                {
                    myData = new HotkeyMacro("",
                        Native.MouseString[1], this.imgMouseUp, "", "");
                }
                else
                {
                    myData = new HotkeyMacro("",
                        Native.MouseString[3], this.imgMouseUp, "", "");
                }
                MainWindow._Window1._MacroDetails.Insert(removedIdx, myData); 
                this.MouseFormWpf = null;
            }
            else if (hotMacro.Title.IndexOf(Native.MouseString[2]) > -1)
            {
                Native.dropOption = 2;
                if (this.MouseFormWpf == null)
                    this.MouseFormWpf = new MouseDialogWpf();
                Native.XPos = Application.Current.MainWindow.Left;
                Native.YPos = Application.Current.MainWindow.Top;
                this.MouseFormWpf.InitForm();
                this.MouseFormWpf.ShowDialog();
                Native.dropOption = -1;
                MainWindow._Window1._MacroDetails.Remove(hotMacro);
                HotkeyMacro myData;
                if (Native.isMouseLeft == true)
                {
                    myData = new HotkeyMacro("",
                        Native.MouseString[0], this.imgMouseDown, "", "");
                }
                else
                {
                    myData = new HotkeyMacro("",
                        Native.MouseString[2], this.imgMouseDown, "", "");
                }
                MainWindow._Window1._MacroDetails.Insert(removedIdx, myData); 
                this.MouseFormWpf = null;
            }
            else if (hotMacro.Title.IndexOf(Native.MouseString[3]) > -1)
            {
                Native.dropOption = 3;
                if (this.MouseFormWpf == null)
                    this.MouseFormWpf = new MouseDialogWpf();
                Native.XPos = Application.Current.MainWindow.Left;
                Native.YPos = Application.Current.MainWindow.Top;
                this.MouseFormWpf.InitForm();
                this.MouseFormWpf.ShowDialog();
                Native.dropOption = -1;
                MainWindow._Window1._MacroDetails.Remove(hotMacro);
                HotkeyMacro myData;
                if (Native.isMouseLeft == true)
                {
                    myData = new HotkeyMacro("",
                    Native.MouseString[1], this.imgMouseUp, "", "");
                }
                else
                {
                    myData = new HotkeyMacro("",
                        Native.MouseString[3], this.imgMouseUp, "", "");
                }
                MainWindow._Window1._MacroDetails.Insert(removedIdx, myData);  
                this.MouseFormWpf = null;
            }
            else if (hotMacro.Title.IndexOf(Native.KeyboardString[1]) > -1)
            {
                MainWindow._Window1.selectOptionNo = 14;
                Native.dropOption = 14;
                MainWindow._Window1.setKeyboardDialog();
            }
            else if (hotMacro.Title.IndexOf(Native.KeyboardString[2]) > -1)
            {
                MainWindow._Window1.selectOptionNo = 15;
                Native.dropOption = 15;
                MainWindow._Window1.setKeyboardDialog();
            }
            else if (hotMacro.Title.IndexOf("X") > -1 && hotMacro.Title.IndexOf("Y") > -1)
            {
                Native.dropOption = 6;
                XyTimer.Enabled = true;
            }
        }

        public int getSelectedIndex()
        {
            return listViewMacros.SelectedIndex;
        }

        public object getSelectedObject()
        {
            return listViewMacros.SelectedItem;
        }

        /// <summary>
        /// Opens the point dialog, then replaces the currently selected step with a new point step
        /// at the same index.
        /// </summary>
        private void XyTimer_Tick(object sender, EventArgs e)
        {
            XyTimer.Enabled = false;

            if (this.XyDlgWpf == null)
                this.XyDlgWpf = new XyFormWpf();
            Native.XPos = Application.Current.MainWindow.Left;
            Native.YPos = Application.Current.MainWindow.Top;
            this.XyDlgWpf.InitForm();
            this.XyDlgWpf.ShowDialog();
            Native.dropOption = -1;

            string strXYPos = "X:" + Native.newXPos + ",Y:" + Native.newYPos;
            this.XyDlgWpf = null;

            // The selection is read after the dialog closes, so the step replaced is whichever one
            // is selected at that moment.
            HotkeyMacro hotM = (HotkeyMacro)listViewMacros.SelectedItem;
            int removedIdx = listViewMacros.SelectedIndex;

            MainWindow._Window1._MacroDetails.Remove(hotM);
            HotkeyMacro myDragable = new HotkeyMacro("", 
                strXYPos, this.imgXYPoint, "", "");
            MainWindow._Window1._MacroDetails.Insert(removedIdx, myDragable);  

        }
        
        /// <summary>
        /// Empties the shared collection and rebinds; this works even when the list is already
        /// empty.
        /// </summary>
        private void click_removeAllMacros(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1._MacroDetails.Clear();
            this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
            hasChangeMacroDetails = true; 
            Native.hasChangeMacroDetails = true;
        }

        /// <summary>
        /// Removes the selected step; with no selection it does nothing.
        /// </summary>
        private void click_removeOneMacro(object sender, RoutedEventArgs e)
        {
            if (listViewMacros.SelectedIndex < 0)
                return;
            HotkeyMacro hotM = (HotkeyMacro)listViewMacros.SelectedItem;
            MainWindow._Window1._MacroDetails.Remove(hotM); 
            hasChangeMacroDetails = true; 
            Native.hasChangeMacroDetails = true;
        }

        /// <summary>
        /// Starts a one-second roll of the run-mode selector. The main window stays blocked until
        /// TimerClockb_Tick lowers the block.
        /// </summary>
        private void g_no1b_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow._Window1.setBlock(true);
            this.TimerClockb = new System.Windows.Threading.DispatcherTimer();
            this.TimerClockb.Interval = new TimeSpan(0, 0, 1);
            this.TimerClockb.IsEnabled = true;
            this.processTimer = true;
            this.TimerClockb.Tick += new EventHandler(this.TimerClockb_Tick); 
        }

        /// <summary>
        /// Moves the hidden label up into view, slides MovingGridb up 70 more, and advances
        /// optionRun from 0 to 1 to 2 and back to 0. The hidden label then shows the mode after the
        /// new one. From 0, no_1b becomes RunModeStr[1] and no_2b becomes RunModeStr[2].
        /// </summary>
        private void TimerClockb_Tick(object sender, EventArgs e)
        {
            this.processTimer = false;
            this.TimerClockb.IsEnabled = false;
            this.no_1b.Text = no_2b.Text;
            double top = -105 - 70 * (offsetNob - 1);
            this.MovingGridb.Margin = new Thickness(-5, top, 5, 0);
            offsetNob++; 
            
            switch (optionRun)
            {
                case 0:
                    this.no_2b.Text = Native.RunModeStr[2];
                    optionRun = 1;
                    break;
                case 1:
                    this.no_2b.Text = Native.RunModeStr[0];
                    optionRun = 2;
                    break;
                 case 2:
                    this.no_2b.Text = Native.RunModeStr[1];
                    optionRun = 0;
                    break;
            }
            // The main window's copy is updated on every roll, not only on save.
            MainWindow._Window1.optionRun = this.optionRun;
            MainWindow._Window1.setBlock(false); 
        }

        /// <summary>
        /// Starts a one-second roll of the time-period selector, blocked the same way as the
        /// run-mode selector.
        /// </summary>
        private void g_no1a_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow._Window1.setBlock(true);
            this.TimerClocka = new System.Windows.Threading.DispatcherTimer();
            this.TimerClocka.Interval = new TimeSpan(0, 0, 1);
            this.TimerClocka.IsEnabled = true;
            this.processTimer = true;
            this.TimerClocka.Tick += new EventHandler(this.TimerClocka_Tick); 			
        }

        /// <summary>
        /// Advances optionTimePeriod from 0 to 1 to 2 and back to 0. From period 0, no_1a shows
        /// TimeIntervalStr[2], the new mode is 1, and no_2a becomes TimeIntervalStr[0], which
        /// matches the label rule in InitStrings.
        /// </summary>
        private void TimerClocka_Tick(object sender, EventArgs e)
        {
            this.processTimer = false;
            this.TimerClocka.IsEnabled = false;
            this.no_1a.Text = no_2a.Text;

            double top = -105 - 70 * (offsetNoa - 1);
            this.MovingGrida.Margin = new Thickness(0, top, -15, 0);
            offsetNoa++;

            int orgPeriodType = this.optionTimePeriod;
            switch (orgPeriodType)
            {
                case 0:
                    this.no_2a.Text = Native.TimeIntervalStr[0];
                    this.optionTimePeriod = 1;
                    Native.isRecordPeriodTime = true;
                    break;
                case 1:
                    this.no_2a.Text = Native.TimeIntervalStr[1];
                    this.optionTimePeriod = 2;
                    Native.isRecordPeriodTime = false;
                    break;
                case 2:
                    this.no_2a.Text = Native.TimeIntervalStr[2];
                    this.optionTimePeriod = 0;
                    Native.isRecordPeriodTime = true;
                    break; 
            }

            MainWindow._Window1.optionTimePeriod = this.optionTimePeriod;
            // Period 1 asks for an interval with DlgTime and stores it in NewPeriodTime. Periods 0
            // and 1 record time; period 2 does not.
            switch (this.optionTimePeriod)
            {
                case 0:
                    Native.isRecordPeriodTime = true;
                    break;
                case 1:
                    Native.dropOption = 1;
                    if (DlgTimeForm == null)
                        DlgTimeForm = new DlgTime();
                    Native.XPos = Application.Current.MainWindow.Left;
                    Native.YPos = Application.Current.MainWindow.Top;
                    DlgTimeForm.changePos();
                    DlgTimeForm.ShowDialog();

                    MainWindow._Window1.NewPeriodTime = Native.newTimeInterval.ToString();
                    break;
                case 2:
                    Native.isRecordPeriodTime = false;
                    break;
            }
            MainWindow._Window1.setBlock(false);
        }

        /// <summary>
        /// Starts a one-second roll of the record-source selector, blocked the same way as the
        /// other selectors.
        /// </summary>
        private void g_no1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow._Window1.setBlock(true);
            this.TimerClock = new System.Windows.Threading.DispatcherTimer();
            this.TimerClock.Interval = new TimeSpan(0, 0, 1);
            this.TimerClock.IsEnabled = true;
            this.processTimer = true;
            this.TimerClock.Tick += new EventHandler(this.TimerClock_Tick);
        }     

        /// <summary>
        /// Cycles optionKeyboardMouse from 0 to 4 and back to 0. The shown label for mode m is
        /// KeyboardMouseXYStr[m], and the hidden label shows the next mode's entry, wrapping
        /// around. After moving to 3 it shows [4]; after moving to 4 it shows [0].
        /// </summary>
        private void TimerClock_Tick(object sender, EventArgs e)
        {
            this.processTimer = false;
            this.TimerClock.IsEnabled = false;  
            this.no_1.Text = no_2.Text;

            double top = -105 - 70 * (offsetNo - 1);
            this.MovingGrid.Margin = new Thickness(0, top, -5, 0); 
            offsetNo++; 

            int orgKeyMouseType = this.optionKeyboardMouse;
            switch (orgKeyMouseType)
            {
                case 0:
                    this.no_2.Text = Native.KeyboardMouseXYStr[2];
                    this.optionKeyboardMouse = 1;
                    break;
                case 1:
                    this.no_2.Text = Native.KeyboardMouseXYStr[3];
                    this.optionKeyboardMouse = 2;
                    break;
                case 2:
                    this.no_2.Text = Native.KeyboardMouseXYStr[4];
                    this.optionKeyboardMouse = 3;
                    break;
                case 3:
                    this.no_2.Text = Native.KeyboardMouseXYStr[0];
                    this.optionKeyboardMouse = 4;
                    break;
                case 4:
                    this.no_2.Text = Native.KeyboardMouseXYStr[1];
                    this.optionKeyboardMouse = 0;
                    break; 
            }

            // Modes 1 and 4 turn off mouse point recording. recordInputOption is 0 for modes 0 and 1
            // and equals the mode number otherwise.
            switch (this.optionKeyboardMouse)
            {
                case 0:
                    MainWindow._Window1.bRecordMousePoint = true;
                    Native.recordInputOption = 0;
                    break;
                case 1:
                    MainWindow._Window1.bRecordMousePoint = false;
                    Native.recordInputOption = 0;
                    break;
                case 2:
                    MainWindow._Window1.bRecordMousePoint = true;
                    Native.recordInputOption = 2;
                    break;
                case 3:
                    MainWindow._Window1.bRecordMousePoint = true;
                    Native.recordInputOption = 3;
                    break;
                case 4:
                    MainWindow._Window1.bRecordMousePoint = false;
                    Native.recordInputOption = 4;
                    break;
            }
            MainWindow._Window1.optionKeyboardMouse = this.optionKeyboardMouse;
            MainWindow._Window1.setBlock(false);
        }

        /// <summary>
        /// Blocks the main window and returns through its goBack; nothing is saved here.
        /// </summary>
        private void back_click(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.setBlock(true);
            MainWindow._Window1.goBack();  
        }  
    }
}
