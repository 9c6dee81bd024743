/*
 * Edits the step list of one macro. It shows the macro's icon and name, records input, and lets
 * the user drag palette steps into the list. Steps can then be edited, reordered and deleted,
 * saved through the main window, or exported to and imported from an INI-style byte file. The step
 * rows live in MainWindow._Window1._MacroDetails, and most other state is exchanged through static
 * Native fields and fields on the main window. OnLoad defers the data load to a 500 ms timer. The
 * three option carousels change their value only when a 1 s DispatcherTimer started by the click
 * fires, and Record_click and the save paths copy the current options out before they act.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Threading;

namespace ObvoTra
{
        public partial class EditMacros : UserControl
	{
                /// <summary>
                /// Ranges: optionKeyboardMouse 0..4, optionTimePeriod 0..2, optionRun 0..2.
                /// optionStartStop is 1 when idle and 0 while recording. optionTimePeriod and
                /// optionRun start as the opened macro's, which the loader left on the main window.
                /// </summary>
                protected int optionKeyboardMouse = 0;
                /// <summary>
                /// Field initializers run before the constructor body, so these two read
                /// MainWindow._Window1 when the control is constructed. The main window's static
                /// instance must therefore already exist before an EditMacros is created.
                /// </summary>
                protected int optionTimePeriod = MainWindow._Window1.optionTimePeriod;
                protected int optionRun = MainWindow._Window1.optionRun;
                protected int optionStartStop = 1;
                protected int optionPause = 0;

                /// <summary>
                /// offsetNo, offsetNoa and offsetNob count the scroll steps of the three option
                /// carousels. Each tick handler moves its moving grid's top margin to -105 - 70 *
                /// (offset - 1) and then increments the offset. Starting from 2, the first step
                /// gives -175, the second -245, and so on.
                /// </summary>
                protected int offsetNo = 2;
                protected int offsetNoa = 2;
                protected int offsetNob = 2;
                protected int offsetNoc = 2;
                protected int offsetNod = 2;

                /// <summary>
                /// These six images are loaded once in the constructor and shared by the palette
                /// entries and by every list row built for the matching step kind.
                /// </summary>
                protected BitmapImage imgKeyDown = null;
                protected BitmapImage imgKeyUp = null;
                protected BitmapImage imgMouseDown = null;
                protected BitmapImage imgMouseUp = null;
                protected BitmapImage imgTime = null;
                protected BitmapImage imgXYPoint = null;

                /// <summary>
                /// These collections back the two palette list boxes. Each entry's first
                /// constructor argument, "1" to "6", is the No value that ListBox_Drop switches on
                /// to decide which dialog to open.
                /// </summary>
                protected ObservableCollection<HotkeyMacro> _SelectOptions = new ObservableCollection<HotkeyMacro>();
                protected ObservableCollection<HotkeyMacro> _SelectOptions2 = new ObservableCollection<HotkeyMacro>();

                /// <summary>
                /// A local mirror of Native.hasChangeMacroDetails. Edits, recording and imports set
                /// both to true, and SaveNewMacroData and saveEditData_click reset both to false.
                /// </summary>
                protected bool hasChangeMacroDetails = false;
                /// <summary>
                /// Holds the blink phase of the red recording tag. FlashRecordTimer_Tick flips it
                /// on every tick.
                /// </summary>
                protected bool bFlash = false;
                protected bool isExistRecordingDlg = false;

                /// <summary>
                /// WinForms timers that run their Tick handlers on the UI thread. FlashRecordTimer
                /// repeats, while the others disable themselves on their first tick and so act as
                /// one-shot delays.
                /// </summary>
                System.Windows.Forms.Timer FlashRecordTimer;
                System.Windows.Forms.Timer BeginRecordTimer;
                System.Windows.Forms.Timer LoadMacroDataTimer;
                System.Windows.Forms.Timer XyTimer;
                System.Windows.Forms.Timer SaveTimer;
                System.Windows.Forms.Timer LeaveSaveTimer;

                BitmapImage onFlashImg = null;
                BitmapImage offFlashImg = null;
                ExportFile ExportFileForm = null;
                OpenFile OpenFileForm = null;

                /// <summary>
                /// Filled by ReadDataFromFile with the byte values from an imported file, in file
                /// line order, and decoded by SetMacroList.
                /// </summary>
                protected byte[] m_str_char;
                /// <summary>
                /// Holds the last two-byte delay value that SetMacroList decoded from an 0x43
                /// record.
                /// </summary>
                protected int m_timecount = 0;

                ImportPicture ImportPicsForm = null;
                CustomIcons IconsForm = null;

                /// <summary>
                /// The list box a drag started from, and the kind of drag: 0 from a palette, 1 from
                /// the macro list. ListBox_Drop uses the kind to choose between adding a new step
                /// and moving an existing row.
                /// </summary>
                ListBox dragSource = null;
                int DropSourceType = 0;

                DlgTime DlgTimeForm = null;
                MouseDialogWpf MouseFormWpf = null;
                XyFormWpf XyDlgWpf = null;

                /// <summary>
                /// Each carousel click creates a fresh DispatcherTimer in one of these fields.
                /// processTimer is true from the click until that timer's tick.
                /// </summary>
                System.Windows.Threading.DispatcherTimer TimerClock;
                System.Windows.Threading.DispatcherTimer TimerClocka;
                System.Windows.Threading.DispatcherTimer TimerClockb;
                System.Windows.Threading.DispatcherTimer TimerClockc;
                System.Windows.Threading.DispatcherTimer TimerClockd;
                System.Windows.Threading.DispatcherTimer TimerClockd1;
                System.Windows.Threading.DispatcherTimer TimerClockd2;
                bool processTimer = false;

                public EditMacros()
                {
                    InitializeComponent();
                    // The red tag toggles every 600 ms, so one full on-off blink takes 1.2 s.
                    FlashRecordTimer = new System.Windows.Forms.Timer();
                    FlashRecordTimer.Interval = 600;
                    FlashRecordTimer.Tick += new EventHandler(FlashRecordTimer_Tick);
                    // One second after it is enabled, this timer sets Native.isRecording and turns
                    // itself off.
                    BeginRecordTimer = new System.Windows.Forms.Timer();
                    BeginRecordTimer.Interval = 1000;
                    BeginRecordTimer.Tick += new EventHandler(BeginRecordTimer_Tick);
                    // OnLoad enables this timer, and 500 ms later LoadMacroDataTimer_Tick fills in
                    // the icon, the step list and the macro name.
                    LoadMacroDataTimer = new System.Windows.Forms.Timer();
                    LoadMacroDataTimer.Interval = 500;
                    LoadMacroDataTimer.Tick += new EventHandler(LoadMacroDataTimer_Tick);
                    // ModifyOneMacroItem enables this timer for XY rows, so the XY dialog opens
                    // 300 ms after the double-click instead of inside the mouse handler.
                    XyTimer = new System.Windows.Forms.Timer();
                    XyTimer.Interval = 300;
                    XyTimer.Tick += new EventHandler(XyTimer_Tick);
                    SaveTimer = new System.Windows.Forms.Timer();
                    SaveTimer.Interval = 500;
                    SaveTimer.Tick += new EventHandler(SaveTimer_Tick);
                    // SaveNewMacroData starts this timer for the exact id "7a04". Its tick saves
                    // and then leaves the editor, 500 ms after the request.
                    LeaveSaveTimer = new System.Windows.Forms.Timer();
                    LeaveSaveTimer.Interval = 500;
                    LeaveSaveTimer.Tick += new EventHandler(LeaveSaveTimer_Tick);
                    // The relative URIs use ".." paths, so the picture folders are found relative
                    // to the application's base location rather than hard-coded drive paths.
                    onFlashImg = new BitmapImage(new Uri("..\\Pics\\macro-edit_start-pause-off.png", UriKind.Relative));
                    offFlashImg = new BitmapImage(new Uri("..\\Pics\\macro-edit_start-pause-on.png", UriKind.Relative));
					
					imgKeyDown = new BitmapImage(new Uri(@"..\Pics\Hotkey\key-press.png", UriKind.Relative)); 
                    imgKeyUp = new BitmapImage(new Uri(@"..\Pics\Hotkey\key-release.png", UriKind.Relative));
                    imgMouseUp = new BitmapImage(new Uri(@"..\Pics\Hotkey\release.png", UriKind.Relative));
                    imgMouseDown = new BitmapImage(new Uri(@"..\Pics\Hotkey\click.png", UriKind.Relative));
                    imgXYPoint = new BitmapImage(new Uri(@"..\Pics\Hotkey\xy-axis-normal.png", UriKind.Relative));
                    imgTime = new BitmapImage(new Uri(@"..\Pics\Hotkey\time.png", UriKind.Relative));
                    // InitSelectOptions passes the images loaded just above into the palette
                    // entries, so it must run after them or the palette would get null icons.
                    InitSelectOptions();
                    // InitStrings reads optionTimePeriod and optionRun, which the field
                    // initializers have already taken from the main window.
                    InitStrings();
                    // As the timing selector sets it: false only for optionTimePeriod 2.
                    Native.isRecordPeriodTime = optionTimePeriod != 2;
                }

                /// <summary>
                /// Saves the previously selected screen index, marks this screen as index 3 and
                /// starts the deferred data load. It then sizes the spacer controls for the OS
                /// language and, on the compact isP64 layout, shrinks and repositions the main
                /// controls.
                /// </summary>
                void OnLoad(object sender, RoutedEventArgs e)
                {
                    // The old nowSelectedIndex must be copied before it is overwritten with 3, or
                    // lastSelectedIndex would lose the screen the user came from.
                    Native.lastSelectedIndex = Native.nowSelectedIndex;
                    Native.nowSelectedIndex = 3;
                    LoadMacroDataTimer.Enabled = true;

                    // These are substring tests checked in order. A language string containing
                    // both "TW" and "CN" takes the TW branch, and any string matching none of the
                    // three gets the Verdana defaults.
                    if (Native.osLanguage.Contains("TW"))
                    {
                        fontSpacer.FontFamily = new FontFamily("Segoe UI");
                        fontSpacer.Width = 14;
                        fontSpacer2.Width = 14;
                    }
                    else if (Native.osLanguage.Contains("CN"))
                        fontSpacer.Width = 12;
                    else if (Native.osLanguage.Contains("RU"))
                    {
                        fontSpacer.Width = 12;
                        fontSpacer2.Width = 11;
                    }
                    else
                    {
                        fontSpacer.FontFamily = new FontFamily("Verdana");
                        fontSpacer.Width = 12;
                        fontSpacer2.Width = 12;
                    }
                    // On each load this screen starts idle.
                    optionStartStop = 1;
                    MainWindow._Window1.showToggleButton(false);
                    // This block runs after the language widths, so on the compact layout
                    // fontSpacer and fontSpacer2 end up at 10 whatever language branch ran.
                    if (MainWindow._Window1.isP64)
                    {
                        this.Width = 480;
                        this.Height = 520;
                        this.gridRec.Width = 80;
                        this.gridPause.Width = 85;
                        this.fontSpacer.Width = 10;
                        this.btnPause.Margin = new Thickness(10, 10, 0, 0);
                        this.btnPause.Width = 70;
                        this.gridSave.Width = 90;
                        this.gridSave.Height = 27;
                        this.gridExp.Width = 90;
                        this.gridExp.Height = 27;
                        this.gridImp.Width = 90;
                        this.gridImp.Height = 27;
                        this.gridName.Width = 120;
                        this.gridName.Height = 50;
                        this.gridIcons.Width = 120;
                        this.gridIcons.Height = 25;
                        this.combo_ChangeIcon.Margin = new Thickness(-1, -6, -1, -1);
                        this.ImgMacroSelected1.Width = 75;
                        this.ImgMacroSelected1.Height = 78;
                        this.ImgMacroSelected1.Margin = new Thickness(0, 0, 0, 0);
                        this.ImgMacroSelected.Width = 55;
                        this.compactSpacer.Width = 70;
                        this.compactSpacer2.Width = 50;
                        this.compactSpacer2.Margin = new Thickness(0, -60, 0, 0);
                        this.gridDeleteAll.Margin = new Thickness(80, -45, 0, 0);
                        this.gridDeleteOne.Margin = new Thickness(330, -45, 0, 0);
                        this.gridOpt1.Margin = new Thickness(-75, 10, -30, 10);
                        this.gridOpt3.Margin = new Thickness(-40, 10, -50, 10);
                        this.gridOpt3.Width = 230;
                        this.pOpt3.Margin = new Thickness(-5, 10, -50, 0);
                        this.macroName.FontSize = 12;
                        this.macroName.Margin = new Thickness(5, 0, 0, 0);
                        this.fontSpacer2.Width = 10;
                    }
                }

                /// <summary>
                /// Fills every button and carousel label from the Native string tables. Each
                /// carousel shows a current label in no_1* and the next label in no_2*, which the
                /// tick handlers slide into view.
                /// </summary>
                protected void InitStrings()
                {
                        btnPause.Text = Native.Pause2Stop ? Native.UsePauseStr : Native.NotUsePauseStr;

                        btnRecord.Text = Native.StartStr;

                        btnDeleteAll.Text = Native.DeleteAllStr;
                        btnDelete.Text = Native.DeleteStr;
                        btnExport.Text = Native.ExportStr;
                        btnImport.Text = Native.ImportStr;
                        btnEditSave.Text = Native.SaveStr[0];
                        TxtDefaultIcon.Text = Native.iconDefault;
                        TxtUserIcon.Text = Native.iconCustom;

                        // The input-source carousel always starts at option 0, showing
                        // KeyboardMouseXYStr[0] with [1] as the next label. TimerClock_Tick keeps
                        // this rule: option k shows label k.
                        btnRecordSource.Text = Native.KeyboardMouseXYStr[0];
                        no_1.Text = Native.KeyboardMouseXYStr[0];
                        no_2.Text = Native.KeyboardMouseXYStr[1];

                        // For the timing carousel, option p is shown by label (p + 1) % 3. For
                        // example, p = 0 shows TimeIntervalStr[1] with [2] next, and
                        // TimerClocka_Tick then moves to p = 1 showing [2] with [0] next.
                        no_1a.Text = Native.TimeIntervalStr[(optionTimePeriod + 1) % 3];
                        no_2a.Text = Native.TimeIntervalStr[(optionTimePeriod + 2) % 3];

                        // For the run-mode carousel, option r is shown by label r. With r = 1 the
                        // current label is RunModeStr[1] and the next is RunModeStr[2].
                        no_1b.Text = Native.RunModeStr[optionRun];
                        no_2b.Text = Native.RunModeStr[(optionRun + 1) % 3];
                }

                /// <summary>
                /// Builds the two palettes. The first holds time, mouse press and mouse release;
                /// the second holds key press, key release and XY point. Their tooltips come in
                /// order from editMacrosTips[0] to [5].
                /// </summary>
                protected void InitSelectOptions()
                {
                        _SelectOptions.Add(new HotkeyMacro("1", Native.editMacrosTips[0], imgTime, "", ""));
                        _SelectOptions.Add(new HotkeyMacro("2", Native.editMacrosTips[1], imgMouseDown, "", ""));
                        _SelectOptions.Add(new HotkeyMacro("3", Native.editMacrosTips[2], imgMouseUp, "", ""));
                        ListBoxSelectOptions.ItemsSource = _SelectOptions;

                        _SelectOptions2.Add(new HotkeyMacro("4", Native.editMacrosTips[3], imgKeyDown, "", ""));
                        _SelectOptions2.Add(new HotkeyMacro("5", Native.editMacrosTips[4], imgKeyUp, "", ""));
                        _SelectOptions2.Add(new HotkeyMacro("6", Native.editMacrosTips[5], imgXYPoint, "", ""));
                        ListBoxSelectOptions2.ItemsSource = _SelectOptions2;
                }

                /// <summary>
                /// Alternates the red tag between hidden and visible. Record_click and
                /// setStopRecord hide it again when recording ends, whatever phase bFlash was in.
                /// </summary>
                private void FlashRecordTimer_Tick(object sender, EventArgs e)
                {
                        if (bFlash == true)
                        {
                                bFlash = false;
                                tagRed.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                                bFlash = true;
                                tagRed.Visibility = Visibility.Visible;
                        }
                }

                private void BeginRecordTimer_Tick(object sender, EventArgs e)
                {
                    Native.isRecording = true;
                    BeginRecordTimer.Enabled = false;
                }

                private void SaveTimer_Tick(object sender, EventArgs e)
                {
                    // Disabling the timer before saving turns this periodic timer into a single
                    // delayed save for each time it is enabled.
                    SaveTimer.Enabled = false;
                    MainWindow._Window1.saveNewMacroData_Cypress();
                }

                private void LeaveSaveTimer_Tick(object sender, EventArgs e)
                {
                    // The save is issued before leaveEditMacro_Cypress, so the data is handed over
                    // while the editor is still the active screen.
                    LeaveSaveTimer.Enabled = false;
                    MainWindow._Window1.saveNewMacroData_Cypress();
                    MainWindow._Window1.leaveEditMacro_Cypress();
                }

                /// <summary>
                /// Picks the macro's icon from Native.IconPath. The value "null" means the built-in
                /// macro-N.png, where N is editMacroIndex + 1. A value longer than 5 characters is
                /// a file path, falling back to the built-in icon if the file is gone. Anything
                /// else is a number under pics\Others.
                /// </summary>
                private void LoadMacroDataTimer_Tick(object sender, EventArgs e)
                {
                    // Disabled first so this load runs once per OnLoad.
                    LoadMacroDataTimer.Enabled = false;
                    BitmapImage newIcon = null; int MacroNo = Native.editMacroIndex;
                    if (Native.IconPath[MacroNo] == "null")
                    {
                        newIcon = new BitmapImage(new Uri(@"..\pics\Macro\macro-" + (MacroNo + 1).ToString() + ".png", UriKind.Relative));
                    }
                    else if (Native.IconPath[MacroNo].Length > 5)
                    {
                        if (System.IO.File.Exists(Native.IconPath[MacroNo]))
                            newIcon = new BitmapImage(new Uri(Native.IconPath[MacroNo]));
                        else
                            newIcon = new BitmapImage(new Uri(@"..\pics\Macro\macro-" + (MacroNo + 1).ToString() + ".png", UriKind.Relative));
                    }
                    else
                    {
                        // A one-character number is zero-padded. "7" opens 07.png and "12" opens
                        // 12.png, which are the same names defaultIcon_click builds from its
                        // two-digit IconPath.
                        if (Native.IconPath[MacroNo].Length == 1)
                            newIcon = new BitmapImage(new Uri(@"..\pics\Others\0" + Native.IconPath[MacroNo] + ".png", UriKind.Relative));
                        else
                            newIcon = new BitmapImage(new Uri(@"..\pics\Others\" + Native.IconPath[MacroNo] + ".png", UriKind.Relative));
                    }

                    ImgMacroSelected.Source = newIcon;
                    // Binding to the main window's shared collection means every later Add, Remove
                    // or Clear on _MacroDetails shows up in the list at once.
                    listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
                    // Only device ids containing "7A04" (case-sensitive), "7A06" or "krypton"
                    // (either case) get their name parsed from StructMacro. For any other id
                    // macroName keeps its current text until the fallback below.
                    if (Native.deviceId[Native.currentId].Contains("7A04"))
                        this.macroName.Text = MainWindow._Window1.parseMacroName(Native.StructMacro[Native.editMacroIndex].MacroListString);
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A06"))
                        macroName.Text = MainWindow._Window1.parseMacroName(Native.StructMacro[Native.editMacroIndex].MacroListString);
                    else if (Native.deviceId[Native.currentId].ToLower().Contains("krypton"))
                        this.macroName.Text = MainWindow._Window1.parseMacroName(Native.StructMacro[Native.editMacroIndex].MacroListString);

                    // If the name came out empty, a default is used. For editMacroIndex 2 it
                    // becomes MacroListStr[1] + "--3".
                    if (this.macroName.Text.Length < 1)
                        this.macroName.Text = Native.MacroListStr[1] + "--" + (Native.editMacroIndex + 1).ToString();
                }

                /// <summary>
                /// Rebinds the list to the shared collection. When it holds more than 7 rows, it
                /// scrolls the last row into view so newly appended steps are visible.
                /// </summary>
                public void setMacros()
                {
                    this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
                    if (MainWindow._Window1._MacroDetails.Count() > 7)
                    {
                        object obj = this.listViewMacros.Items.GetItemAt(MainWindow._Window1._MacroDetails.Count()-1);
                        listViewMacros.ScrollIntoView(obj);
                    }
                }

                /// <summary>
                /// Toggles recording on optionStartStop: 1 (idle) starts and 0 stops. Both
                /// directions mark the macro as changed before acting.
                /// </summary>
                private void Record_click(object sender, RoutedEventArgs e)
                {
                    hasChangeMacroDetails = true;
                    Native.hasChangeMacroDetails = true;
                    switch (optionStartStop)
                    {
                    case 0:
                        // The stop branch returns the button, state, flags and tag to idle. It
                        // also enables the main window's RemoveItemsTimer, calls setOnOff(true),
                        // shows the go-back button and brings the delete buttons back.
                        btnRecord.Text = Native.StartStr;
                        optionStartStop = 1;
                        Native.isRecording = false;
                        FlashRecordTimer.Enabled = false; //force to stop
                        tagRed.Visibility = Visibility.Hidden;
                        MainWindow._Window1.RemoveItemsTimer.Enabled = true;
                        MainWindow._Window1.setOnOff(true); // turn on
                        MainWindow._Window1.showGoBackButton();
                        this.gridDeleteAll.Visibility = Visibility.Visible;
                        this.gridDeleteOne.Visibility = Visibility.Visible;
                        // Focus goes to the zero-size, transparent btnFocusTarget rather than to a
                        // visible control.
                        Keyboard.Focus(btnFocusTarget);
                        break;
                    case 1:
                        btnRecord.Text = Native.StopStr;
                        optionStartStop = 0;
                        // The input-source option is pushed to Native and the main window here as
                        // well as by TimerClock_Tick. That way a recording started without ever
                        // clicking the carousel still uses the current option.
                        Native.optionKeyboardMouse = optionKeyboardMouse;
                        Native.recordInputOption = optionKeyboardMouse <= 1 ? 0 : optionKeyboardMouse;
                        MainWindow._Window1.bRecordMousePoint = optionKeyboardMouse != 1 && optionKeyboardMouse != 4;
                        // The timing option is copied to both Native and the main window before
                        // Native.isRecording is turned on, so recording starts with these values
                        // already in place.
                        Native.optionTimePeriod = optionTimePeriod;
                        
                        MainWindow._Window1.optionTimePeriod = optionTimePeriod;
                        MainWindow._Window1.bTimerStart = false;
                        MainWindow._Window1.setOnOff(false);
                        Native.isRecording = true;
                        FlashRecordTimer.Enabled = true;
                        tagRed.Visibility = Visibility.Visible;
                        // The delete buttons are hidden for as long as recording runs, so rows
                        // cannot be removed from _MacroDetails while steps are being added to it.
                        this.gridDeleteAll.Visibility = Visibility.Hidden;
                        this.gridDeleteOne.Visibility = Visibility.Hidden;
                        Keyboard.Focus(btnFocusTarget);
                        break;
                    }
                }

                /// <summary>
                /// A public way to end recording. It resets the tag, button text, state and flags
                /// like the stop branch of Record_click, but leaves the main window's timer, toggle
                /// and go-back button alone and does not move focus.
                /// </summary>
                public void setStopRecord()
                {
                        FlashRecordTimer.Enabled = false;
                        Native.isRecording = false;
                        optionStartStop = 1;
                        btnRecord.Text = Native.StartStr;
                        tagRed.Visibility = Visibility.Hidden;
                        this.gridDeleteAll.Visibility = Visibility.Visible;
                        this.gridDeleteOne.Visibility = Visibility.Visible;
                }

                private void pause_click(object sender, RoutedEventArgs e)
                {
                        // Native.Pause2Stop is a shared setting, so the toggle outlives this
                        // control. InitStrings picks the matching label again on the next
                        // construction.
                        Native.Pause2Stop = !Native.Pause2Stop;

                        if (Native.Pause2Stop == true)
                                btnPause.Text = Native.UsePauseStr;
                        else
                                btnPause.Text = Native.NotUsePauseStr;
                }

                private void photo_change(object sender, EventArgs e)
                {
                }

                /// <summary>
                /// Opens the CustomIcons dialog modally. Native.newIconIndex is set to -1 first, so
                /// closing the dialog without a choice leaves it at -1 and nothing changes.
                /// </summary>
                private void defaultIcon_click(object sender, EventArgs e) // custom icons
                {
                        if (IconsForm == null)
                                IconsForm = new CustomIcons();
                        Native.newIconIndex = -1;
                        MainWindow._Window1.getMainXY();
                        this.IconsForm.changePos();
                        this.IconsForm.ShowDialog();
                        // The icon combo box is returned to its first entry after every dialog,
                        // whether or not an icon was chosen.
                        this.combo_ChangeIcon.SelectedIndex=0;

                        if (Native.newIconIndex > -1)
                        {
                                string IconPath = "";
                                // The chosen 0-based index is turned into a two-digit, 1-based
                                // name. Index 4 gives "05" and index 15 gives "16".
                                if (Native.newIconIndex < 9)
                                        IconPath = "0"+(Native.newIconIndex+1).ToString();
                                else
                                        IconPath = (Native.newIconIndex+1).ToString();
                                BitmapImage newIcon = new BitmapImage(new Uri(@"..\Pics\Macro\macro-"+(Native.editMacroIndex+1).ToString()+".png", UriKind.Relative));
                                // Index 40 gives "41", which keeps the built-in macro-N image.
                                // UpdateIconNumber then stores "null" for it, the value
                                // LoadMacroDataTimer_Tick maps back to that same image.
                                if (IconPath!="41")
                                        newIcon = new BitmapImage(new Uri(@"..\Pics\Others\" + IconPath + ".png", UriKind.Relative));
                                ImgMacroSelected.Source = newIcon ;
                                // The 1-based number is passed, so the XML stores "5" for index 4
                                // rather than the padded "05". The loader pads it back when
                                // building the file name.
                                UpdateIconNumber(Native.newIconIndex + 1, Native.editMacroIndex);
                        }
                }

                /// <summary>
                /// Stores the main window's position for the dialog and clears importPicFileName,
                /// so a cancelled ImportPicture dialog hits the early return below.
                /// </summary>
                private void userIcon_click(object sender, EventArgs e) // The custom file path is selected.
                {
                        Native.XPos = Application.Current.MainWindow.Left;
                        Native.YPos = Application.Current.MainWindow.Top;
                        Native.importPicFileName = "";
                        if (ImportPicsForm == null)
                                ImportPicsForm = new ImportPicture();
                        MainWindow._Window1.getMainXY();
                        this.ImportPicsForm.changePos();
                        this.ImportPicsForm.ShowDialog();

                        if (Native.importPicFileName.Length < 1) return;

                        string IconPath = Native.importPicFileName;
                        // The chosen name is used as an absolute URI. The same string is stored by
                        // UpdateIconPath, and the loader treats any value longer than 5 characters
                        // as such a path.
                        BitmapImage newIcon = new BitmapImage(new Uri(IconPath));
                        ImgMacroSelected.Source = newIcon;
                        UpdateIconPath(IconPath, Native.editMacroIndex);
                }

                /// <summary>
                /// Rewrites the PicPath of the Company child whose ID attribute equals macroIndexNo
                /// in IconPicsData.xml and saves the file. It then reloads every PicPath into
                /// Native.IconPath and rebuilds the main window's macro list so the new icon shows
                /// there too.
                /// </summary>
                private void UpdateIconNumber(int newIconIndex, int macroIndexNo)
                {
                        XmlDocument xmlDoc = new XmlDocument();
                        // With no resolver, loading the XML does not fetch any external DTD or
                        // entity it refers to.
                        xmlDoc.XmlResolver = null;
                        // The relative name resolves against the process's current directory.
                        xmlDoc.Load("IconPicsData.xml");      //Loads the file via a file path.
                        // Company must be the document's root element. Otherwise SelectSingleNode
                        // returns null and reading ChildNodes throws.
                        XmlNodeList nodeList = xmlDoc.SelectSingleNode("Company").ChildNodes;
                        foreach (XmlNode nodeItem in nodeList) //Nodes.
                        {
                                // The cast requires every child of Company to be an element. A
                                // comment or text node there would throw InvalidCastException.
                                XmlElement node = (XmlElement)nodeItem;   //Converts the node to an element type.
                                // The comparison is by string, so the ID attribute must hold the
                                // plain 0-based index, such as "3" for the fourth macro.
                                if (node.GetAttribute("ID") == macroIndexNo.ToString())   //Gets their values according to the attribute.
                                {
                                        XmlNodeList subNodeList = node.ChildNodes;   //Gets sub-nodes.
                                        foreach (XmlNode subNodeItem in subNodeList)
                                        {
                                                XmlElement subNode = (XmlElement)subNodeItem;   //Converts the node to an element type.
                                                if (subNode.Name == "PicPath")  //You can also get attribute values.
                                                {
                                                        // 41 is stored as "null", which
                                                        // LoadMacroDataTimer_Tick maps to the built-in
                                                        // macro-N image.
                                                        if (newIconIndex == 41)
                                                                subNode.InnerText = "null";
                                                        else
                                                                subNode.InnerText = newIconIndex.ToString();
                                                        break;
                                                }
                                        }
                                        // Only the first child with a matching ID is changed. A
                                        // later duplicate keeps its old PicPath.
                                        break;
                                }
                        }

                        xmlDoc.Save("IconPicsData.xml");

                        // This pass reads the in-memory document just edited, not the saved file.
                        // Native.IconPath[i] is filled by the child's position under Company, not
                        // by its ID attribute.
                        int i = 0;
                        foreach (XmlNode nodeItem in nodeList) //Nodes.
                        {
                                XmlElement node = (XmlElement)nodeItem;   //Converts the node to an element type.
                                XmlNodeList subNodeList = node.ChildNodes;   //Gets sub-nodes.
                                foreach (XmlNode subNodeItem in subNodeList)
                                {
                                        XmlElement subNode = (XmlElement)subNodeItem;   //Converts the node to an element type.
                                        if (subNode.Name == "PicPath")  //You can also get attribute values.
                                                Native.IconPath[i] = subNode.InnerText;
                                }
                                // i advances once per Company child, even for a child without a
                                // PicPath, so positions stay aligned with child order.
                                i++;
                        }

                        // The main window's macro collection is cleared before PopulateMacros so
                        // its rows are rebuilt rather than appended twice.
                        MainWindow._Window1._Macros.Clear();
                        MacroService.PopulateMacros();
                }

                /// <summary>
                /// Same steps as UpdateIconNumber, but stores a full file path.
                /// </summary>
                private void UpdateIconPath(string IconPath, int macroIndexNo)
                {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load("IconPicsData.xml");      //Loads the file via a file path.
                        XmlNodeList nodeList = xmlDoc.SelectSingleNode("Company").ChildNodes;
                        foreach (XmlNode nodeItem in nodeList) //Nodes.
                        {
                                XmlElement node = (XmlElement)nodeItem;   //Converts the node to an element type.
                                if (node.GetAttribute("ID") == macroIndexNo.ToString())   //Gets their values according to the attribute.
                                {
                                        XmlNodeList subNodeList = node.ChildNodes;   //Gets sub-nodes.
                                        foreach (XmlNode subNodeItem in subNodeList)
                                        {
                                                XmlElement subNode = (XmlElement)subNodeItem;   //Converts the node to an element type.
                                                if (subNode.Name == "PicPath")  //You can also get attribute values.
                                                {
                                                        // The path is stored verbatim. Its length is what
                                                        // later tells the loader it is a file path rather
                                                        // than an icon number.
                                                        subNode.InnerText = IconPath;
                                                        break;
                                                }
                                        }
                                        break;
                                }
                        }

                        xmlDoc.Save("IconPicsData.xml");

                        int i = 0;
                        foreach (XmlNode nodeItem in nodeList) //Nodes.
                        {
                                XmlElement node = (XmlElement)nodeItem;   //Converts the node to an element type.
                                XmlNodeList subNodeList = node.ChildNodes;   //Gets sub-nodes.
                                foreach (XmlNode subNodeItem in subNodeList)
                                {
                                        XmlElement subNode = (XmlElement)subNodeItem;   //Converts the node to an element type.
                                        if (subNode.Name == "PicPath")  //You can also get attribute values.
                                                Native.IconPath[i] = subNode.InnerText;
                                }
                                i++;
                        }

                        MainWindow._Window1._Macros.Clear();
                        MacroService.PopulateMacros();
                }

                /// <summary>
                /// Device-specific save. An id of exactly "7a04" (any case) goes through
                /// LeaveSaveTimer, which saves and then leaves the editor 500 ms later. Ids containing
                /// "7a06" or "krypton" save at once.
                /// </summary>
                public void SaveNewMacroData()
                {
                    // Focus goes to btnFocusTarget before macroName.Text and the option fields are
                    // copied into the main window's fields, which the device save routines then
                    // read.
                    Keyboard.Focus(btnFocusTarget);
                    MainWindow._Window1.setBlock(true);
                    MainWindow._Window1.listViewMacrosItemsCount = listViewMacros.Items.Count;
                    MainWindow._Window1.macroNameText = macroName.Text;
                    MainWindow._Window1.optionRun = optionRun;
                    MainWindow._Window1.optionKeyboardMouse = optionKeyboardMouse;
                    MainWindow._Window1.optionTimePeriod = optionTimePeriod;
                    // "7a04" must match the whole lower-cased id, while the other two are
                    // substring tests. For an id matching none of the three no save call is made,
                    // but the change flags below are still cleared.
                    if (Native.deviceId[Native.currentId].ToLower() == "7a04")
                        LeaveSaveTimer.Enabled = true;
                    else if (Native.deviceId[Native.currentId].ToLower().Contains("7a06"))
                        MainWindow._Window1.saveNewMacroData();
                    else if (Native.deviceId[Native.currentId].ToLower().Contains("krypton"))
                        MainWindow._Window1.saveNewMacroData_krypton();
                    hasChangeMacroDetails = false;
                    Native.hasChangeMacroDetails = false;
                }

                /// <summary>
                /// Saves through the main window's saveNewMacroData for every device id, unlike
                /// SaveNewMacroData. While recording is running it only shows a modal warning and
                /// returns.
                /// </summary>
                private void saveEditData_click(object sender, EventArgs e)
                {
                        if (Native.isRecording)
                        {
                                // Native.isExistRecordingDlg is true only while the warning box is
                                // open.
                                Native.isExistRecordingDlg = true;
                                MessageBox.Show("Recording...", "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                Native.isExistRecordingDlg = false;
                                return;
                        }
                        Keyboard.Focus(btnFocusTarget);
                        MainWindow._Window1.setBlock(true);
                        MainWindow._Window1.listViewMacrosItemsCount = listViewMacros.Items.Count;
                        MainWindow._Window1.macroNameText = macroName.Text;
                        MainWindow._Window1.optionRun = optionRun;
                        MainWindow._Window1.optionKeyboardMouse = optionKeyboardMouse;
                        MainWindow._Window1.optionTimePeriod = optionTimePeriod;
                        MainWindow._Window1.saveNewMacroData();
                        hasChangeMacroDetails = false;
                        Native.hasChangeMacroDetails = false;
                }

                /// <summary>
                /// Encodes the step list into a byte buffer and writes it as an INI-style [MacroK]
                /// section: a count= line, then one "index=decimal value" line per byte. Returns
                /// early on an empty list, while recording, or when the export dialog gives no
                /// name.
                /// </summary>
                private void SaveDataToFile(object sender, RoutedEventArgs e)
                {
                        if (this.listViewMacros.Items.Count < 1) return;
                        Native.XPos = Application.Current.MainWindow.Left;
                        Native.YPos = Application.Current.MainWindow.Top;

                        if (Native.isRecording)
                        {
                                Native.isExistRecordingDlg = true;
                                MessageBox.Show("Recording...", "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                Native.isExistRecordingDlg = false;
                                return;
                        }

                        // The default.ini name is always replaced by the export dialog's name. An
                        // empty name returns before anything is written.
                        String fileName = "default.ini";
                        Native.exportFileName = "";
                        if (ExportFileForm == null)
                                ExportFileForm = new ExportFile();
                        Native.DialogType = "";
                        this.ExportFileForm.changePos();
                        ExportFileForm.ShowDialog();

                        if (Native.exportFileName.Length < 1) return;

                        fileName = Native.exportFileName;

                        // The 4096-byte buffer is pre-filled with 0xff, so bytes that a record
                        // does not set explicitly read as 0xff. Only the first
                        // out_char_array_count bytes are written out.
                        byte[] out_char_array = new byte[4096]; int out_char_array_count=0; 
                        for (int j=0;j<4096;j++)
                                out_char_array[j] = 0xff;

                        // The header byte is 0x80 plus optionTimePeriod, plus 8 for run mode 1 or
                        // 12 for run mode 2. Run mode 1 with period 2 gives 0x8a. SetMacroList
                        // maps these nine values back to the two options, and a run mode outside
                        // 0..2 leaves the header at 0xff.
                        if (optionRun == 0)
                        {
                                 if(optionTimePeriod == 0)
                                      out_char_array[0] = 0x80;
                                 else if(optionTimePeriod == 1)
                                          out_char_array[0] = 0x81;
                                 else
                                          out_char_array[0] = 0x82;
                        }
                        else if (optionRun == 1)
                        {
                                 if(optionTimePeriod == 0)
                                          out_char_array[0] = 0x88;
                                 else if(optionTimePeriod == 1)
                                          out_char_array[0] = 0x89;
                                 else
                                          out_char_array[0] = 0x8a;
                        }
                        else if (optionRun == 2)
                        {
                                 if(optionTimePeriod == 0)
                                          out_char_array[0] = 0x8c;
                                 else if(optionTimePeriod == 1)
                                          out_char_array[0] = 0x8d;
                                 else
                                          out_char_array[0] = 0x8e;
                        }

                        // Step records start at offset 1, after the header byte.
                        out_char_array_count += 1;

                        // Each row is classified by substrings of its Title and the first matching
                        // test wins. A title containing KeyboardString[1] is never tested against
                        // KeyboardString[2] or the mouse strings.
                        foreach (HotkeyMacro item in MainWindow._Window1._MacroDetails)
                        {
                                if (item.Title.IndexOf(Native.KeyboardString[1]) > -1)
                                {
                                        int keyCode = 0;
                                        // The row's Id must hold a decimal key code, because
                                        // Convert.ToInt32 throws FormatException otherwise.
                                        keyCode = Convert.ToInt32(item.Id);

                                        // Codes in this fixed set are written as a key-press
                                        // record if the title contains "Alt" or "ALT", and
                                        // otherwise as a 3-byte consumer record: 0x32, low byte,
                                        // high byte. For example, 0x224 without Alt becomes 32 24
                                        // 02.
                                        if ((keyCode == 0xb0) || (keyCode == 0xcd) || (keyCode == 0x224) || (keyCode == 0x225) || (keyCode == 0xe2) || (keyCode == 0x18a) || (keyCode == 0xb7) || (keyCode == 0x223) || (keyCode == 0x22a) || (keyCode == 0x221) || (keyCode == 0x183) || (keyCode == 0xe9) || (keyCode == 0xea) || (keyCode == 0xb5) || (keyCode == 0xb6) || (keyCode == 0x192)) /// DO NOT DELETE!!!!!!!!!!!!!!!!!!!!!
                                        {
                                                if ((item.Title.IndexOf("Alt") >= 0) || (item.Title.IndexOf("ALT") >= 0)) // if alt
                                                {
                                                        out_char_array[out_char_array_count] = 0x22; out_char_array_count++;
                                                        out_char_array[out_char_array_count] = (byte)(keyCode & 0xff); out_char_array_count ++;
                                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++; // === Keyboard ===
                                                }
                                                else // === consumer ===
                                                {
                                                        byte[] consumer = new byte[2];
                                                        out_char_array[out_char_array_count] = 0x32; out_char_array_count ++;
                                                        consumer[0] = (byte)(keyCode & 0xff);
                                                        consumer[1] = (byte)((keyCode >> 8) & 0xff);
                                                        out_char_array[out_char_array_count] = consumer[0]; out_char_array_count ++;
                                                        out_char_array[out_char_array_count] = consumer[1]; out_char_array_count ++;
                                                }
                                        }
                                        else
                                        {
                                                // Any other key press becomes 0x22, the low byte of
                                                // the code, then 0xff. Key code 0x41 becomes 22 41
                                                // FF.
                                                out_char_array[out_char_array_count] = 0x22; out_char_array_count ++;
                                                out_char_array[out_char_array_count] = (byte)(keyCode & 0xff); out_char_array_count ++;
                                                out_char_array[out_char_array_count] = 0xff; out_char_array_count ++; // === Keyboard ===
                                        }

                                }
                                else if (item.Title.IndexOf(Native.KeyboardString[2]) > -1)
                                {
                                        // A key-release title with "Multi-Media" after its first
                                        // character is written as 52 00 00, the record
                                        // SetMacroList reads back as a Multi-Media release.
                                        if (item.Title.IndexOf("Multi-Media") > 0)
                                        {
                                                out_char_array[out_char_array_count] = 0x52; out_char_array_count ++;
                                                out_char_array[out_char_array_count] = 0x00; out_char_array_count ++;
                                                out_char_array[out_char_array_count] = 0x00; out_char_array_count ++; // === (byte)valueH  = 0x00; (byte)valueL  = 0x00; ===
                                        }
                                        else
                                        {
                                                int keyCode = 0;
                                                keyCode = Convert.ToInt32(item.Id);

                                                // The same fixed set applies to releases. With Alt a
                                                // code is written as 0x28, low byte, 0xff; without
                                                // Alt it becomes the fixed 52 00 00 record, so its
                                                // code is not kept.
                                                if ((keyCode == 0xb0) || (keyCode == 0xcd) || (keyCode == 0x224) || (keyCode == 0x225) || (keyCode == 0xe2) || (keyCode == 0x18a) || (keyCode == 0xb7) || (keyCode == 0x223) || (keyCode == 0x22a) || (keyCode == 0x221) || (keyCode == 0x183) || (keyCode == 0xe9) || (keyCode == 0xea) || (keyCode == 0xb5) || (keyCode == 0xb6) || (keyCode == 0x192)) /// DO NOT DELETE!!!!!!!!!!!!!!!!!!!!!
                                                {
                                                        if ((item.Title.IndexOf("Alt") >= 0) || (item.Title.IndexOf("ALT") >= 0)) // if alt
                                                        {
                                                                out_char_array[out_char_array_count] = 0x28; out_char_array_count ++;
                                                                out_char_array[out_char_array_count] = (byte)(keyCode & 0xff); out_char_array_count ++;
                                                                out_char_array[out_char_array_count] = 0xff; out_char_array_count ++; // === Keyboard ===
                                                        }
                                                        else // === consumer ===
                                                        {
                                                                out_char_array[out_char_array_count] = 0x52; out_char_array_count ++;
                                                                out_char_array[out_char_array_count] = 0x00; out_char_array_count ++;
                                                                out_char_array[out_char_array_count] = 0x00; out_char_array_count ++; // === (byte)valueH  = 0x00; (byte)valueL  = 0x00; ===
                                                        }
                                                }
                                                else
                                                {
                                                        // Any other key release becomes 0x28, the low byte,
                                                        // then 0xff. Code 0x41 becomes 28 41 FF.
                                                        out_char_array[out_char_array_count] = 0x28; out_char_array_count ++;
                                                        out_char_array[out_char_array_count] = (byte)(keyCode & 0xff); out_char_array_count ++;
                                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++; // === Keyboard ===
                                                }
                                        }
                                }
                                else if (item.Title.IndexOf(Native.MouseString[0]) > -1)
                                {
                                        // Each plain mouse action is a two-byte record, its type
                                        // byte followed by 0xff. SetMacroList skips that 0xff
                                        // because no record type uses it.
                                        out_char_array[out_char_array_count] = 0x11; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[1]) > -1)
                                {
                                        // MouseString[1] is written as 0x1a followed by five 0xff
                                        // bytes, the same length as an XY record. SetMacroList
                                        // tells the two apart by that all-0xff payload.
                                        out_char_array[out_char_array_count] = 0x1a; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[2]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x12; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[3]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x1b; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[4]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x14; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[5]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x1d; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[6]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x18; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[7]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x21; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[8]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x20; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[9]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x29; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[10]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x50; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.MouseString[11]) > -1)
                                {
                                        out_char_array[out_char_array_count] = 0x30; out_char_array_count ++;
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf("X:") > -1)
                                {
                                        int screenWidth = Native.realX;  int screenHeight = Native.realY;
                                        // The x digits are the characters between the leading "X:"
                                        // and the first comma.
                                        int XPosEnd = item.Title.IndexOf(","); string newXPos = item.Title.Substring(2, (XPosEnd - 2));
                                        out_char_array[out_char_array_count] = 0x1a; out_char_array_count ++;
                                        int iXPos = Convert.ToInt32(newXPos);
                                        // Integer division truncates, and a zero realX or realY
                                        // would throw DivideByZeroException.
                                        int scaledX = (iXPos * 32767) / screenWidth;
                                        int lowX = scaledX % 256; int highX = scaledX / 256;
                                        out_char_array[out_char_array_count] = (byte)lowX; out_char_array_count ++; // === x low(byte)===
                                        out_char_array[out_char_array_count] = (byte)highX; out_char_array_count ++; // === x high(byte) ===

                                        // The y digits run from just after "Y:" to the end of the
                                        // title, since the length works out to Title.Length - YPos
                                        // - 2.
                                        int YPos = item.Title.IndexOf("Y:"); string newYPos = item.Title.Substring(YPos + 2, (item.Title.Length - (YPos + 1)) - 1);
                                        int iYPos = Convert.ToInt32(newYPos);
                                        int scaledY = (iYPos * 32767) / screenHeight;
                                        int lowY = scaledY % 256; int highY = scaledY / 256;
                                        out_char_array[out_char_array_count] = (byte)lowY; out_char_array_count ++; // === y low(byte)===
                                        out_char_array[out_char_array_count] = (byte)highY; out_char_array_count ++; // === y high(byte) ===
                                        out_char_array[out_char_array_count] = 0xff; out_char_array_count ++;
                                }
                                else if (item.Title.IndexOf(Native.TimeStr[0]) > -1) // upper
                                {
                                        string timeInterval = item.Title.Substring(Native.TimeStr[0].Length, item.Title.Length - Native.TimeStr[0].Length - Native.TimeStr[1].Length);
                                        String newTimeInterval = timeInterval;
                                        int nLen= Convert.ToInt32(newTimeInterval);

                                        // Values over 255 become 0x43 followed by the high byte
                                        // and then the low byte, the reverse of the XY byte order.
                                        // 1000 = 0x03E8 becomes 43 03 E8. Only the low 16 bits are
                                        // kept.
                                        if(nLen>255)
                                        {
                                            out_char_array[out_char_array_count] = 0x43; out_char_array_count++;

                                            int i32Value = Convert.ToInt32(newTimeInterval);
                                            byte[] dataInt = new byte[2];
                                            dataInt[0] = (byte)(i32Value & 0xff); // === low ===
                                            dataInt[1] = (byte)((i32Value >> 8) & 0xff); // === high ===
                                            out_char_array[out_char_array_count] = dataInt[1]; out_char_array_count ++;
                                            out_char_array[out_char_array_count] = dataInt[0]; out_char_array_count ++;
                                        }
                                        else
                                        {
                                            // Values from 0 to 255 become 0x41, the value, then
                                            // 0x00. 100 becomes 41 64 00.
                                            out_char_array[out_char_array_count] = 0x41; out_char_array_count ++;
                                            out_char_array[out_char_array_count] = (byte)(Convert.ToInt32(newTimeInterval) & 0xff); out_char_array_count ++;
                                            out_char_array[out_char_array_count] = 0x00; out_char_array_count ++;
                                        }
                                }
                        }

                        // A file is written only when there are more than 2 bytes, that is, the
                        // header plus at least one record. If no row matched any test the count
                        // stays 1 and nothing is written.
                        if (out_char_array_count > 2)
                        {
                                System.IO.FileInfo finfo = new System.IO.FileInfo(fileName);
                                // Any existing file is deleted first, so AppendText starts a new
                                // file instead of adding to the old one.
                                if (System.IO.File.Exists(fileName))
                                        System.IO.File.Delete(fileName);

                                using (StreamWriter writer = finfo.AppendText())
                                {
                                        writer.WriteLine("[MacroK]");
                                        // The count includes the header byte, and values are
                                        // written in decimal. A header of 0x8a appears as "0=138".
                                        writer.WriteLine("count=" + out_char_array_count.ToString());
                                        for (int i = 0; i < out_char_array_count; i++)
                                                writer.WriteLine(i.ToString() + "=" + out_char_array[i].ToString());
                                }
                        }
                }

                /// <summary>
                /// Imports a file written by SaveDataToFile. It refuses while recording, takes the
                /// name from the OpenFile dialog, reads the bytes into m_str_char and hands them to
                /// SetMacroList.
                /// </summary>
                private void ReadDataFromFile(object sender, EventArgs e)
                {
                        if (Native.isRecording)
                        {
                                Native.isExistRecordingDlg = true;
                                MessageBox.Show("Recording...", "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                Native.isExistRecordingDlg = false;
                                return;
                        }
                        Native.XPos = Application.Current.MainWindow.Left;
                        Native.YPos = Application.Current.MainWindow.Top;

                        String fileName = "";
                        int count = 0;
                        Native.importFileName = "";
                        if (OpenFileForm == null)
                                OpenFileForm = new OpenFile();
                        this.OpenFileForm.changePos();
                        OpenFileForm.ShowDialog();

                        if (Native.importFileName.Length < 1) return;

                        fileName = Native.importFileName;

                        using (StreamReader reader = new StreamReader(fileName))
                        {
                                String line = "";
                                // The first line must be exactly "[MacroK]". Any other file
                                // returns without changing the list.
                                if ((line = reader.ReadLine()) != "[MacroK]") return;

                                line = reader.ReadLine();
                                int pos0 = line.IndexOf("=");
                                // The second line is split at its first '=', and everything after
                                // it must be a decimal count.
                                count = Convert.ToInt32(line.Substring(pos0 + 1, line.Length - pos0 - 1));

                                // A zero count returns before the list is cleared, so the current
                                // steps stay.
                                if (count == 0) return;

                                m_str_char = new byte[count];
                                int pos = 0; int iValue = 0;
                                int itemNo = 0;
                                // Bytes are stored in file line order. The index before each '='
                                // is not read, so lines must appear in the order they were
                                // written.
                                while ((line = reader.ReadLine()) != null) // read every value line
                                {
                                        pos = line.IndexOf("=");
                                        iValue = Convert.ToInt32(line.Substring(pos + 1, line.Length - pos - 1)); // remove Strings=value,space
                                        m_str_char[itemNo] = (byte)iValue;
                                        itemNo ++;
                                }
                        }
                        // SetMacroList runs after the reader is disposed, using the bytes already
                        // copied into m_str_char.
                        SetMacroList(count);
                        hasChangeMacroDetails = true;
                        Native.hasChangeMacroDetails = true;
                }

                /// <summary>
                /// Rebuilds the step list from the first total bytes of m_str_char. It first
                /// applies the header byte's options and labels, then walks the records from offset
                /// 1. Each record's type byte decides how many payload bytes it consumes, and any
                /// byte matching no type, such as a trailing 0xff or 0x00, is passed over by the
                /// loop.
                /// </summary>
                private void SetMacroList(int total)
                {
                    // The shared collection is cleared first, so an import replaces the current
                    // steps rather than adding to them.
                    MainWindow._Window1._MacroDetails.Clear();
                    listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;

                    // Unrecognised header values leave optionRun and optionTimePeriod as they
                    // were.
                    if (m_str_char[0] == 0x80)
                    {
                             optionRun = 0;    optionTimePeriod = 0;
                    }
                    else if (m_str_char[0] == 0x81)
                    {
                             optionRun = 0;    optionTimePeriod = 1;
                    }
                    else if (m_str_char[0] == 0x82)
                    {
                             optionRun = 0;    optionTimePeriod = 2;
                    }
                    else if (m_str_char[0] == 0x88)
                    {
                             optionRun = 1;    optionTimePeriod = 0;
                    }
                    else if (m_str_char[0] == 0x89)
                    {
                             optionRun = 1;    optionTimePeriod = 1;
                    }
                    else if (m_str_char[0] == 0x8a)
                    {
                             optionRun = 1;    optionTimePeriod = 2;
                    }
                    else if (m_str_char[0] == 0x8c)
                    {
                             optionRun = 2;     optionTimePeriod = 0;
                    }
                    else if (m_str_char[0] == 0x8d)
                    {
                             optionRun = 2;     optionTimePeriod = 1;
                    }
                    else if (m_str_char[0] == 0x8e)
                    {
                             optionRun = 2;     optionTimePeriod = 2;
                    }
                    // The labels and the recorders take the header's options, as at the start.
                    no_1a.Text = Native.TimeIntervalStr[(optionTimePeriod + 1) % 3];
                    no_2a.Text = Native.TimeIntervalStr[(optionTimePeriod + 2) % 3];
                    no_1b.Text = Native.RunModeStr[optionRun];
                    no_2b.Text = Native.RunModeStr[(optionRun + 1) % 3];
                    Native.isRecordPeriodTime = optionTimePeriod != 2;

                    StringBuilder sb = new StringBuilder(100);
                    BitmapImage imgMouseMove = null;
                    // Trace for the bytes 22 41 FF: the 0x22 branch moves i onto 41 and adds the
                    // row, the loop's i++ lands on FF which matches no type, and the next i++
                    // reaches the following record.
                    for (int i = 1; i < total; i++)
                    {
                            if (m_str_char[i] == 0x22)
                            {
                                    i++; // enter real key
                                    // The stored key byte is mapped to a scan code. The scan code
                                    // goes into bits 16 to 23 of the value passed to
                                    // GetKeyNameText, and bit 24, the extended-key bit, is added
                                    // when the scan code has any of the 0xe000 bits.
                                    int scanCode = MainWindow._Window1.MapCodeMKandHW(true, m_str_char[i]);
                                    int lParam = (scanCode & 0xff) << 16;
                                    if( (scanCode&0xe000) >0)
                                        lParam |= 0x01000000;
                                    if(lParam == 0x450000)
                                        lParam |= 0x01000000;
                                    if(lParam == 0xc50000)
                                        lParam |= 0x00450000;

                                    // The same StringBuilder is reused for every key row. Each
                                    // call writes its name into sb, which is read right away into
                                    // the new row's title.
                                    Win32.GetKeyNameText(lParam, sb, 100);

                                    // The raw key byte is kept as the row's last constructor
                                    // argument, in the same slot the consumer branch below uses
                                    // for its full code.
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[1].ToString() + " " + sb.ToString(), imgKeyDown, "", m_str_char[i].ToString()));
                            }
                            else if (m_str_char[i] == 0x28)
                            {
                                    i++;
                                    int scanCode = MainWindow._Window1.MapCodeMKandHW(true, m_str_char[i]);
                                    int lParam = (scanCode & 0xff) << 16;
                                    if ((scanCode & 0xe000) > 0)
                                        lParam |= 0x01000000;
                                    if (lParam == 0x450000)
                                        lParam |= 0x01000000;
                                    if (lParam == 0xc50000)
                                        lParam |= 0x00450000;

                                    Win32.GetKeyNameText(lParam, sb, 100);

                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[2].ToString() + " " + sb.ToString(), imgKeyUp, "", m_str_char[i].ToString()));
                            }
                            else if ((m_str_char[i] == 0x32) || (m_str_char[i] == 0x52))
                            {
                                    // The two payload bytes are little-endian, so 32 24 02 gives
                                    // 0x24 + 0x02 * 0x100 = 0x224.
                                    byte[] dataInt = new byte[2];
                                    i++; // enter real key
                                    dataInt[0] = m_str_char[i]; // low byte
                                    i++; // enter real key
                                    dataInt[1] = m_str_char[i]; // high byte
                                    int keyLow = dataInt[0];
                                    int keyHigh = dataInt[1] * 0x100;
                                    int newKeyCode = keyLow + keyHigh;
                                    // 0x32 and 0x52 share this reader. A zero low byte comes back
                                    // as a KeyboardString[2] Multi-Media entry, which is what the
                                    // 0x52 00 00 record from the export turns into.
                                    if (keyLow == 0x00)
                                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[2].ToString() + " Multi-Media", imgMouseDown, "", ""));
                                    else
                                    {
                                        // sc_convert_consumer_key receives the full 16-bit code,
                                        // and the list entry keeps it as its Id.
                                        MainWindow._Window1.sc_convert_consumer_key(newKeyCode);
                                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[1].ToString() + " Multi-Media", imgMouseDown, "", newKeyCode.ToString()));
                                    }
                            }
                            else if (m_str_char[i] == 0x11)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0].ToString(), imgMouseDown, "", ""));
                            else if (m_str_char[i] == 0x1a)
                            {
                                    // An 0x1a record always consumes five payload bytes: x low, x
                                    // high, y low, y high and a trailing byte.
                                    byte[] dataInt = new byte[5];
                                    i++; // enter real key
                                    dataInt[0] = m_str_char[i]; // 0xff = key release
                                    i++; // enter real key
                                    dataInt[1] = m_str_char[i]; // 0xff = key release
                                    i++; // enter real key
                                    dataInt[2] = m_str_char[i]; // 0xff = key release
                                    i++; // enter real key
                                    dataInt[3] = m_str_char[i]; // 0xff = key release
                                    i++; // enter real key
                                    dataInt[4] = m_str_char[i]; // 0xff = key release
                                    if ((dataInt[0] == 0xff) && (dataInt[1] == 0xff) && (dataInt[2] == 0xff) && (dataInt[3] == 0xff) && (dataInt[4] == 0xff))
                                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1].ToString(), imgMouseUp, "", ""));                                                        
                                    else
                                    {
                                            // Scaling is reversed against realX and realY. For the
                                            // export example, 16383 * 1920 / 32767 truncates to
                                            // 959, and the +1 below for a nonzero raw value brings
                                            // it back to 960.
                                            int screenWidth = Native.realX; int screenHeight = Native.realY;

                                            byte hvalueL = dataInt[0]; byte hvalueH = dataInt[1];
                                            int pointHx = hvalueH * 0x100 + hvalueL;
                                            int pointX = pointHx * screenWidth / 32767;

                                            byte vvalueL = dataInt[2]; byte vvalueH = dataInt[3];
                                            int pointHy = vvalueH * 0x100 + vvalueL;
                                            int pointY = pointHy * screenHeight / 32767;
                                            if((hvalueL >0) || (hvalueH > 0))
                                                pointX += 1;
                                            if((vvalueL >0) || (vvalueH > 0))
                                                pointY += 1;

                                            MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", "X:" + pointX.ToString() + "," + "Y:" + pointY.ToString(), imgXYPoint, "", ""));
                                    }
                            }
                            else if (m_str_char[i] == 0x12)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x1b)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x14)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[4].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x1d)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[5].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x18)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[6].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x21)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[7].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x20)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[8].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x29)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[9].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x50)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[10].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x30)
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[11].ToString(), imgMouseMove, "", ""));
                            else if (m_str_char[i] == 0x43)
                            {
                                    // The 0x43 payload is big-endian, so 43 03 E8 gives 3 * 0x100
                                    // + 0xE8 = 1000.
                                    byte[] dataInt = new byte[2];
                                    i++; // enter real key
                                    dataInt[0] = m_str_char[i]; // high byte
                                    i++; // enter real key
                                    dataInt[1] = m_str_char[i]; // low byte

                                    int delayLow = dataInt[1];
                                    int delayHigh = dataInt[0] * 0x100;
                                    int i32Value = delayLow + delayHigh;
                                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0].ToString() + i32Value.ToString() + Native.TimeStr[1].ToString(), imgTime, "", ""));
                                    m_timecount = i32Value;
                            }
                            else if (m_str_char[i] == 0x41)
                            {
                                // The single delay byte gives 0 to 255. The record's trailing 0x00
                                // matches no type and is passed over by the loop.
                                i++; // enter real key
                                int delay = m_str_char[i];

                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0].ToString() + delay.ToString() + Native.TimeStr[1].ToString(), imgTime, "", ""));
                            }
                    }

                    listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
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
        /// Starts a drag from a palette list box. DoDragDrop does not return until the drop
        /// finishes, so focus moves to btnFocusTarget only after ListBox_Drop has run.
        /// </summary>
        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
                var listBox = sender as ListBox;
                dragSource = listBox;
                object data = GetDataFromListBox(dragSource, e.GetPosition(listBox));
                if (data != null)
                {
                        DropSourceType = 0;
                        DragDrop.DoDragDrop(listBox, data, DragDropEffects.Move);
                        Keyboard.Focus(btnFocusTarget);
                }
        }

        /// <summary>
        /// Hit-tests the point and walks up the visual tree until an element is recognised as an
        /// item container, then returns that item. It returns null when nothing is hit or the walk
        /// reaches the list box itself.
        /// </summary>
        private static object GetDataFromListBox(ListBox source, Point point)
        {
                UIElement element = source.InputHitTest(point) as UIElement;
                if (element != null)
                {
                        object data = DependencyProperty.UnsetValue;
                        while (data == DependencyProperty.UnsetValue)
                        {
                                // Try to get the object value for the corresponding visual
                                data = source.ItemContainerGenerator.ItemFromContainer(element);

                                // If we couldn't get the value, move to the parent visual and try again
                                if (data == DependencyProperty.UnsetValue)
                                        element = VisualTreeHelper.GetParent(element) as UIElement;

                                // If we've reached the top of the tree, return 
                                if (element == source)
                                        return null;
                        }
                        if (data != DependencyProperty.UnsetValue)
                                return data;
                }
                return null;
        }

        /// <summary>
        /// Handles drops on the macro list. A palette drop opens the dialog for that step kind and
        /// appends the new row at the end. A drop from the macro list moves the dragged row to the
        /// position of the row under the pointer. Drops are ignored while recording.
        /// </summary>
        private void ListBox_Drop(object sender, DragEventArgs e)
        {
                if (Native.isRecording) return;
                hasChangeMacroDetails = true;
                ListBox listBox = sender as ListBox;
                if (DropSourceType == 0) // insert one item
                {
                        // For palette drops the HotkeyMacro is the palette entry itself, and only
                        // its No is read.
                        object objData = e.Data.GetData(typeof(HotkeyMacro));
                        HotkeyMacro item = (HotkeyMacro)objData; // this can get Data

                        if (item.No == "1")
                        {
                                MainWindow._Window1.selectOptionNo = 1;
                                Native.dropOption = 1;// 0: no go; 1:new macro; 2:left down; 3:left up; 4:key down; 5:key up; 6:XY-pos; 
                                if (DlgTimeForm == null)
                                        DlgTimeForm = new DlgTime();
                                MainWindow._Window1.getMainXY();
                                this.DlgTimeForm.changePos();
                                DlgTimeForm.ShowDialog();
                                // The row is added after the modal DlgTime closes, taking whatever
                                // Native.newTimeInterval holds then. The prefix + number + suffix
                                // title is the format SaveDataToFile parses.
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + Native.newTimeInterval.ToString() + Native.TimeStr[1], imgTime, "", ""));
                        }
                        else if (item.No == "2")
                        {
                                Native.dropOption = 2;// 0: no go; 1:new macro; 2:left down; 3:left up; 4:key down; 5:key up; 6:XY-pos; 
                                if (MouseFormWpf == null)
                                        MouseFormWpf = new MouseDialogWpf();
                                MainWindow._Window1.getMainXY();
                                this.MouseFormWpf.InitForm();
                                MouseFormWpf.ShowDialog();
                                Native.dropOption = -1;
                                // Native.isMouseLeft, set by the dialog, picks MouseString[0] or
                                // [2] for a press. The dialog field is cleared afterwards, so each
                                // drop gets a freshly built MouseDialogWpf.
                                if (Native.isMouseLeft)
                                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0], imgMouseDown, "", ""));
                                else
                                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2], imgMouseDown, "", ""));
                                MouseFormWpf = null;
                        }
                        else if (item.No == "3")
                        {
                                Native.dropOption = 3;// 0: no go; 1:new macro; 2:left down; 3:left up; 4:key down; 5:key up; 6:XY-pos; 
                                if (MouseFormWpf == null)
                                        MouseFormWpf = new MouseDialogWpf();
                                MainWindow._Window1.getMainXY();
                                this.MouseFormWpf.InitForm();
                                MouseFormWpf.ShowDialog();
                                Native.dropOption = -1;
                                if (Native.isMouseLeft)
                                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1], imgMouseUp, "", ""));
                                else
                                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3], imgMouseUp, "", ""));
                                MouseFormWpf = null;
                        }
                        else if (item.No == "4")
                        {
                                MainWindow._Window1.selectOptionNo = 4;
                                Native.dropOption = 4; // 0: no go; 1:new macro; 2:left down; 3:left up; 4:Key Down; 5:keyup; 6:XY-pos; 
                                // For key steps this handler adds no row itself. It sets
                                // selectOptionNo and dropOption and leaves the rest to the main
                                // window's setKeyboardDialog.
                                MainWindow._Window1.setKeyboardDialog();
                        }
                        else if (item.No == "5")
                        {
                                MainWindow._Window1.selectOptionNo = 5;
                                Native.dropOption = 5; // 0: no go; 1:new macro; 2:left down; 3:left up; 4:Key Down; 5:Key up; 6:XY-pos; 
                                MainWindow._Window1.setKeyboardDialog();
                        }
                        else if (item.No == "6") // XY type
                        {
                                Native.dropOption = 6; // 0: no go; 1:new macro; 2:left down; 3:left up; 4:key down; 5:key up; 6:XY-pos; 
                                if (XyDlgWpf == null)
                                        XyDlgWpf = new XyFormWpf();
                                MainWindow._Window1.getMainXY();
                                XyDlgWpf.InitForm();
                                XyDlgWpf.ShowDialog();
                                Native.dropOption = -1;
                                // The "X:<x>,Y:<y>" title built here is the format SaveDataToFile
                                // parses back into coordinates.
                                string itemTitle = "X:" + Native.newXPos + "," + "Y:" + Native.newYPos;
                                MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", itemTitle, imgXYPoint, "", ""));
                                XyDlgWpf = null;
                        }
                }
                else  // change items in listboxmacros
                {
                        HotkeyMacro item = e.Data.GetData(typeof(HotkeyMacro)) as HotkeyMacro;
                        HotkeyMacro target = GetObjectDataFromPoint(listBox, e.GetPosition(listBox)) as HotkeyMacro;
                        if (item != null && target != null)
                        {
                                // The target's index is taken before the dragged row is removed.
                                // In A B C, dropping A onto C gives index 2, and the list becomes
                                // B C A. Dropping C onto A gives index 0, and it becomes C A B.
                                int index = MainWindow._Window1._MacroDetails.IndexOf(target);
                                MainWindow._Window1._MacroDetails.Remove(item);
                                MainWindow._Window1._MacroDetails.Insert(index, item);
                                // Select the newly moved item.
                                listViewMacros.SelectedItem = item;
                        }
                }
                // Native's change flag is set for both drop paths, including palette drops whose
                // dialog added nothing.
                Native.hasChangeMacroDetails = true;
        }

        /// <summary>
        /// The same item lookup as GetDataFromListBox, used for the macro list when reordering and
        /// when starting a drag from it.
        /// </summary>
        private static object GetObjectDataFromPoint(ListBox source, Point point)
        {
                UIElement element = source.InputHitTest(point) as UIElement;
                if (element != null)
                {
                        object data = DependencyProperty.UnsetValue;
                        while (data == DependencyProperty.UnsetValue)
                        {
                                data = source.ItemContainerGenerator.ItemFromContainer(element);  // Try to get the object value for the corresponding visual
                                if (data == DependencyProperty.UnsetValue)  // If we couldn't get the value, move to the parent visual and try again
                                        element = VisualTreeHelper.GetParent(element) as UIElement;

                                // If we've reached the top of the tree, return
                                if (element == source)
                                        return null;
                        }
                        if (data != DependencyProperty.UnsetValue)
                                return data;
                }

                return null;
        }

        private void ModifyOneMacroItem(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// A left double-click edits the selected row. Any other press starts a reorder drag of the
        /// row under the pointer, with DropSourceType 1 so ListBox_Drop moves it instead of adding.
        /// </summary>
        private void listViewMacros_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                  this.ModifyOneMacroItem();
            }
            else
            {
                var listBox = sender as ListBox;
                HotkeyMacro data = GetObjectDataFromPoint(listBox, e.GetPosition(listBox)) as HotkeyMacro;
                if (data != null)
                {
                    DropSourceType = 1;
                    DragDrop.DoDragDrop(listBox, data, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Edits the selected row by its Title. Time and mouse rows are replaced in place after
        /// their dialog, key rows are handed to the main window's keyboard dialog, and XY rows are
        /// deferred to XyTimer. With no selection it returns.
        /// </summary>
        private void ModifyOneMacroItem()
        {
                if (listViewMacros.SelectedIndex < 0)
                        return;

                Native.hasChangeMacroDetails = true;
                object obj = listViewMacros.SelectedItem;
                HotkeyMacro item = (HotkeyMacro)obj;
                int items_selectedIndex = listViewMacros.SelectedIndex;

                // The title tests run in this order: time, MouseString[0] to [3],
                // KeyboardString[1], KeyboardString[2], then any title containing both "X" and
                // "Y". A title matching an earlier test never reaches a later one.
                if (item.Title.IndexOf(Native.TimeStr[0]) > -1)
                {
                        MainWindow._Window1.selectOptionNo = 1; // selected Macro # 1 TIMER
                        Native.dropOption = 1;// 0: no go; 1:new macro; 2:left down; 3:left up; 4:key down; 5:key up; 6:XY-pos; 
                        if (DlgTimeForm == null)
                                DlgTimeForm = new DlgTime();
                        Native.XPos = Application.Current.MainWindow.Left;
                        Native.YPos = Application.Current.MainWindow.Top;
                        this.DlgTimeForm.changePos();
                        DlgTimeForm.ShowDialog();
                        // Removing and then inserting at the saved index keeps the edited row in
                        // the same place.
                        MainWindow._Window1._MacroDetails.Remove(item);
                        HotkeyMacro itemInsert = new HotkeyMacro("", Native.TimeStr[0] + Native.newTimeInterval.ToString() + Native.TimeStr[1], imgTime, "", "");
                        MainWindow._Window1._MacroDetails.Insert(items_selectedIndex, itemInsert);
                }
                else if (item.Title.IndexOf(Native.MouseString[0]) > -1)
                {
                        Native.dropOption = 2;// 0: no go; 1:new macro; 2:left down; 3:left up; 4:key down; 5:key up; 6:XY-pos; 
                        if (MouseFormWpf == null)
                                MouseFormWpf = new MouseDialogWpf();
                        Native.XPos = Application.Current.MainWindow.Left;
                        Native.YPos = Application.Current.MainWindow.Top;
                        this.MouseFormWpf.InitForm();
                        MouseFormWpf.ShowDialog();
                        Native.dropOption = -1;
                        MainWindow._Window1._MacroDetails.Remove(item);
                        HotkeyMacro itemInsert;
                        if (Native.isMouseLeft)
                                itemInsert = new HotkeyMacro("", Native.MouseString[0], imgMouseDown, "", "");
                        else
                                itemInsert = new HotkeyMacro("", Native.MouseString[2], imgMouseDown, "", "");
                        MainWindow._Window1._MacroDetails.Insert(items_selectedIndex, itemInsert);
                        MouseFormWpf = null;
                }
                else if (item.Title.IndexOf(Native.MouseString[1]) > -1)
                {
                        Native.dropOption = 3;// 0: no go; 1:new macro; 2:left down; 3:left up; 4:key down; 5:key up; 6:XY-pos; 
                        if (MouseFormWpf == null)
                                MouseFormWpf = new MouseDialogWpf();
                        Native.XPos = Application.Current.MainWindow.Left;
                        Native.YPos = Application.Current.MainWindow.Top;
                        this.MouseFormWpf.InitForm();
                        MouseFormWpf.ShowDialog();
                        Native.dropOption = -1;
                        MainWindow._Window1._MacroDetails.Remove(item);
                        HotkeyMacro itemInsert;
                        if (Native.isMouseLeft)
                                itemInsert= new HotkeyMacro("", Native.MouseString[1], imgMouseUp, "", "");
                        else
                                itemInsert= new HotkeyMacro("", Native.MouseString[3], imgMouseUp, "", "");
                        MainWindow._Window1._MacroDetails.Insert(items_selectedIndex, itemInsert);
                        MouseFormWpf = null;
                }
                else if (item.Title.IndexOf(Native.MouseString[2]) > -1)
                {
                        // Both press strings use dropOption 2 and both release strings use 3. The
                        // dialog's isMouseLeft result then decides between MouseString[0] and [2],
                        // or [1] and [3].
                        Native.dropOption = 2;
                        if (MouseFormWpf == null)
                                MouseFormWpf = new MouseDialogWpf();
                        Native.XPos = Application.Current.MainWindow.Left;
                        Native.YPos = Application.Current.MainWindow.Top;
                        this.MouseFormWpf.InitForm();
                        MouseFormWpf.ShowDialog();
                        Native.dropOption = -1;
                        MainWindow._Window1._MacroDetails.Remove(item);
                        HotkeyMacro itemInsert;
                        if (Native.isMouseLeft)
                                itemInsert = new HotkeyMacro("", Native.MouseString[0], imgMouseDown, "", "");
                        else
                                itemInsert = new HotkeyMacro("", Native.MouseString[2], imgMouseDown, "", "");
                        MainWindow._Window1._MacroDetails.Insert(items_selectedIndex, itemInsert);
                        MouseFormWpf = null;
                }
                else if (item.Title.IndexOf(Native.MouseString[3]) > -1)
                {
                        Native.dropOption = 3;
                        if (MouseFormWpf == null)
                                MouseFormWpf = new MouseDialogWpf();
                        Native.XPos = Application.Current.MainWindow.Left;
                        Native.YPos = Application.Current.MainWindow.Top;
                        this.MouseFormWpf.InitForm();
                        MouseFormWpf.ShowDialog();
                        Native.dropOption = -1;
                        MainWindow._Window1._MacroDetails.Remove(item);
                        HotkeyMacro itemInsert;
                        if (Native.isMouseLeft)
                                itemInsert = new HotkeyMacro("", Native.MouseString[1], imgMouseUp, "", "");
                        else
                                itemInsert = new HotkeyMacro("", Native.MouseString[3], imgMouseUp, "", "");
                        MainWindow._Window1._MacroDetails.Insert(items_selectedIndex, itemInsert);
                        MouseFormWpf = null;
                }
                else if (item.Title.IndexOf(Native.KeyboardString[1]) > -1)
                {
                        // Keyboard edits use selectOptionNo 14 and 15, not the 4 and 5 used for
                        // new palette drops.
                        MainWindow._Window1.selectOptionNo = 14;
                        Native.dropOption = 14;
                        MainWindow._Window1.setKeyboardDialog();
                }
                else if (item.Title.IndexOf(Native.KeyboardString[2]) > -1)
                {
                        MainWindow._Window1.selectOptionNo = 15;
                        Native.dropOption = 15;
                        MainWindow._Window1.setKeyboardDialog();
                }
                else if (item.Title.IndexOf("X") > -1 && item.Title.IndexOf("Y") > -1)
                {
                        Native.dropOption = 6;// 0: no go; 1:new macro; 2:left down; 3:left up; 4:key down; 5:key up; 6:XY-pos; 
                        // The XY dialog opens in XyTimer_Tick 300 ms later, and that handler
                        // replaces whatever row is selected then.
                        XyTimer.Enabled = true;
                }
        }

        /// <summary>
        /// Exposes the macro list's current selection as an index, -1 when nothing is selected.
        /// </summary>
        public int getSelectedIndex()
        {
                return listViewMacros.SelectedIndex;
        }

        public object getSelectedObject()
        {
                return listViewMacros.SelectedItem;
        }

        /// <summary>
        /// Opens the XY dialog and replaces the selected row with a new "X:&lt;x&gt;,Y:&lt;y&gt;"
        /// row at the same index. The timer is disabled first, so the dialog opens once per
        /// double-click.
        /// </summary>
        private void XyTimer_Tick(object sender, EventArgs e)
        {
                XyTimer.Enabled = false;
                if (XyDlgWpf == null)
                        XyDlgWpf = new XyFormWpf();
                Native.XPos = Application.Current.MainWindow.Left;
                Native.YPos = Application.Current.MainWindow.Top;
                XyDlgWpf.InitForm();
                XyDlgWpf.ShowDialog();
                Native.dropOption = -1;
                string itemTitle = "X:" + Native.newXPos + "," + "Y:" + Native.newYPos;
                XyDlgWpf = null;

                object obj = listViewMacros.SelectedItem;
                HotkeyMacro item = (HotkeyMacro)obj;
                int items_selectedIndex = listViewMacros.SelectedIndex;
                MainWindow._Window1._MacroDetails.Remove(item);
                HotkeyMacro itemInsert = new HotkeyMacro("", itemTitle, imgXYPoint, "", "");
                MainWindow._Window1._MacroDetails.Insert(items_selectedIndex, itemInsert);
        }

        /// <summary>
        /// Clears the shared collection and rebinds the list to it, marking the macro as changed.
        /// </summary>
        private void click_removeAllMacros(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1._MacroDetails.Clear();
            this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
            hasChangeMacroDetails = true;
            Native.hasChangeMacroDetails = true;
        }

        /// <summary>
        /// Removes the selected row from the shared collection. It does nothing when no row is
        /// selected.
        /// </summary>
        private void click_removeOneMacro(object sender, RoutedEventArgs e)
        {
            if (listViewMacros.SelectedIndex < 0)
                return;

            object obj = listViewMacros.SelectedItem;
            HotkeyMacro item = (HotkeyMacro)obj;
            MainWindow._Window1._MacroDetails.Remove(item);
            hasChangeMacroDetails = true;
            Native.hasChangeMacroDetails = true;
        }

        /// <summary>
        /// Each click creates a new one-second DispatcherTimer. The run-mode value changes only
        /// when that timer ticks in TimerClockb_Tick, and setBlock(true) here is released with
        /// setBlock(false) there.
        /// </summary>
        private void g_no1b_MouseDown(object sender, MouseButtonEventArgs e)
        {
                MainWindow._Window1.setBlock(true);
                TimerClockb = new System.Windows.Threading.DispatcherTimer();
                TimerClockb.Interval = new TimeSpan(0, 0, 1);
                TimerClockb.IsEnabled = true;
                processTimer = true;
                TimerClockb.Tick += new EventHandler(TimerClockb_Tick);
        }
        /// <summary>
        /// Slides the run-mode carousel one step and cycles optionRun 0 to 1, 1 to 2, then 2 to 0.
        /// The next label shown is RunModeStr[(new value + 1) % 3]. It stops its own timer first,
        /// so one click makes one step.
        /// </summary>
        private void TimerClockb_Tick(object sender, EventArgs e)
        {
            processTimer = false;
            TimerClockb.IsEnabled = false;
            no_1b.Text = no_2b.Text;
            // With offsetNob at 2 the margin becomes -105 - 70 = -175. After the increment the
            // next step gives -245.
            int top = -105 - (70 * (offsetNob - 1));
            MovingGridb.Margin = new Thickness(-5, top, 5, 0);

            offsetNob += 1;
            switch (optionRun)
            {
                case 0:
                    no_2b.Text = Native.RunModeStr[2];
                    optionRun = 1;
                    break;
                case 1:
                    no_2b.Text = Native.RunModeStr[0];
                    optionRun = 2;
                    break;
                case 2:
                    no_2b.Text = Native.RunModeStr[1];
                    optionRun = 0;
                    break;
            }
            MainWindow._Window1.optionRun = optionRun;
            MainWindow._Window1.setBlock(false);
        }

        /// <summary>
        /// Works like g_no1b_MouseDown for the timing carousel. TimerClocka_Tick applies the change
        /// a second later.
        /// </summary>
        private void g_no1a_MouseDown(object sender, MouseButtonEventArgs e)
        {
                MainWindow._Window1.setBlock(true);
                TimerClocka = new System.Windows.Threading.DispatcherTimer();
                TimerClocka.Interval = new TimeSpan(0, 0, 1);
                TimerClocka.IsEnabled = true;
                processTimer = true;
                TimerClocka.Tick += new EventHandler(TimerClocka_Tick);
        }
        /// <summary>
        /// Cycles optionTimePeriod 0 to 1, 1 to 2, then 2 to 0, and updates the labels and the main
        /// window's value. Moving to 1 opens DlgTime modally and stores the chosen interval as
        /// NewPeriodTime. Native.isRecordPeriodTime ends up false only for 2.
        /// </summary>
        private void TimerClocka_Tick(object sender, EventArgs e)
        {
            processTimer = false;
            TimerClocka.IsEnabled = false;
            no_1a.Text = no_2a.Text;
            int top = -105 - (70 * (offsetNoa - 1));
            MovingGrida.Margin = new Thickness(0, top, -15, 0);

            offsetNoa = offsetNoa + 1;
            int ot = optionTimePeriod;
            switch (ot)
            {
                case 0:
                    no_2a.Text = Native.TimeIntervalStr[0];
                    optionTimePeriod = 1;
                    Native.isRecordPeriodTime = true;
                    break;
                case 1:
                    no_2a.Text = Native.TimeIntervalStr[1];
                    optionTimePeriod = 2;
                    Native.isRecordPeriodTime = false;
                    break;
                case 2:
                    no_2a.Text = Native.TimeIntervalStr[2];
                    optionTimePeriod = 0;
                    Native.isRecordPeriodTime = true;
                    break;
            }
            MainWindow._Window1.optionTimePeriod = optionTimePeriod;
            switch (optionTimePeriod)
            {
                case 0:
                    Native.isRecordPeriodTime = true;
                    break; // REAL
                case 1:
                    Native.dropOption = 1;// 0: no go; 1:new macro; 2:left down; 3:left up; 4:key down; 5:key up; 6:XY-pos; 
                    if (DlgTimeForm == null)
                        DlgTimeForm = new DlgTime();
                    Native.XPos = Application.Current.MainWindow.Left;
                    Native.YPos = Application.Current.MainWindow.Top;
                    this.DlgTimeForm.changePos();
                    DlgTimeForm.ShowDialog();
                    MainWindow._Window1.NewPeriodTime = Native.newTimeInterval.ToString();
                    break; // TIMING
                case 2:
                    Native.isRecordPeriodTime = false;
                    break; // DELAY
            }
            MainWindow._Window1.setBlock(false);
        }

        /// <summary>
        /// Works like the other carousel clicks for the input-source option. TimerClock_Tick
        /// applies the change a second later.
        /// </summary>
        private void g_no1_MouseDown(object sender, MouseButtonEventArgs e)
        {
                MainWindow._Window1.setBlock(true);
                TimerClock = new System.Windows.Threading.DispatcherTimer();
                TimerClock.Interval = new TimeSpan(0, 0, 1);
                TimerClock.IsEnabled = true;
                processTimer = true;
                TimerClock.Tick += new EventHandler(TimerClock_Tick);
        }
        /// <summary>
        /// Cycles optionKeyboardMouse through 0, 1, 2, 3, 4 and back to 0. The next label shown is
        /// KeyboardMouseXYStr[(new value + 1) % 5]. It then pushes bRecordMousePoint,
        /// Native.recordInputOption and the option itself to the main window.
        /// </summary>
        private void TimerClock_Tick(object sender, EventArgs e)
        {
            processTimer = false;
            TimerClock.IsEnabled = false;
            no_1.Text = no_2.Text;

            // With offsetNo at 2 the margin is -175, and each later step moves it up by another
            // 70.
            int top = -105 - (70 * (offsetNo - 1));
            MovingGrid.Margin = new Thickness(0, top, -5, 0);

            offsetNo = offsetNo + 1;
            int okm = optionKeyboardMouse;
            switch (okm)
            {
                case 0:
                    no_2.Text = Native.KeyboardMouseXYStr[2];
                    optionKeyboardMouse = 1;
                    break;
                case 1:
                    no_2.Text = Native.KeyboardMouseXYStr[3];
                    optionKeyboardMouse = 2;
                    break;
                case 2:
                    no_2.Text = Native.KeyboardMouseXYStr[4];
                    optionKeyboardMouse = 3;
                    break;
                case 3:
                    no_2.Text = Native.KeyboardMouseXYStr[0];
                    optionKeyboardMouse = 4;
                    break;
                case 4:
                    no_2.Text = Native.KeyboardMouseXYStr[1];
                    optionKeyboardMouse = 0;
                    break;
            }

            // Options 1 and 4 turn bRecordMousePoint off. Native.recordInputOption is 0 for options 0
            // and 1 and equals the option for 2 to 4.
            switch (optionKeyboardMouse)
            {
                case 0:
                    MainWindow._Window1.bRecordMousePoint = true;
                    Native.recordInputOption =0;
                    break;
                case 1:
                    MainWindow._Window1.bRecordMousePoint = false;
                    Native.recordInputOption =0;
                    break;
                case 2:
                    MainWindow._Window1.bRecordMousePoint = true;
                    Native.recordInputOption =2;
                    break;
                case 3:
                    MainWindow._Window1.bRecordMousePoint = true;
                    Native.recordInputOption =3;
                    break;
                case 4:
                    MainWindow._Window1.bRecordMousePoint = false;
                    Native.recordInputOption =4;
                    break;
            }
            MainWindow._Window1.optionKeyboardMouse = optionKeyboardMouse;
            MainWindow._Window1.setBlock(false);
        }

        /// <summary>
        /// Calls setBlock(true) on the main window before goBack, so the block is in place when
        /// goBack runs.
        /// </summary>
        private void back_click(object sender, RoutedEventArgs e)
        {
                MainWindow._Window1.setBlock(true);
                MainWindow._Window1.goBack();
        }
	}
}
