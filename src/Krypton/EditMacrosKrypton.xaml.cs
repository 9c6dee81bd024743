/*
 * Edits the steps of one macro in a WPF page. The steps live in MainWindow._Window1._MacroDetails,
 * a collection shared with the main window and bound to listViewMacros. Recording, palette drops,
 * double-click edits, deletes and imports all change that one collection, and saves hand it back
 * to the main window. Small dialogs return their results through static fields on Native, and
 * callers set or clear some of those fields before showing a dialog. Three rotating selectors step
 * the input source, time mode and run mode, and export writes the steps as a byte stream in a
 * "[MacroK]" text file that ReadDataFromFile and SetMacroList turn back into steps.
 */
using System;

using System.Text;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml;

namespace ObvoTra.Krypton
{
    /// <summary>
    /// Interaction logic for EditMacros.xaml
    /// </summary>
    public partial class EditMacrosKrypton : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// 1 while idle, so the next record click starts; 0 while recording, so the next click
        /// stops. Record_click and setStopRecord keep it in step with Native.isRecording.
        /// </summary>
        private int optionStartStop = 1;
        /// <summary>
        /// Input-source mode for recording. TimerClock_Tick steps it 1, 2, 4 and back to 1.
        /// Record_click passes it to Native, and the save methods pass it to the main window.
        /// </summary>
        private int optionKeyboardMouse = 1;
        /// <summary>
        /// Click counter for the input-source selector. Each TimerClock_Tick sets MovingGrid's top
        /// margin to -105 - 70 * (offsetNo - 1) and then adds one, so with the start value 2 the
        /// first click gives -175 and the second gives -245.
        /// </summary>
        private int offsetNo = 2;
        /// <summary>
        /// Same counters for the time selector (offsetNoa, MovingGrida) and the run-mode selector
        /// (offsetNob, MovingGridb), with the same margin formula.
        /// </summary>
        private int offsetNoa = 2;
        private int offsetNob = 2;
        private int offsetNoc = 2;
        private int offsetNod = 2;


        /// <summary>
        /// Step icons, loaded once in the constructor and shared by every step this class creates.
        /// </summary>
        private BitmapImage imgKeyDown;
        private BitmapImage imgKeyUp;
        private BitmapImage imgMouseDown;
        private BitmapImage imgMouseUp;
        private BitmapImage imgTime;
        private BitmapImage imgScroll;
        private BitmapImage imgXYPoint;
        private BitmapImage imgWheelUp;
        private BitmapImage imgWheelDown;


        /// <summary>
        /// 宏编辑界面左侧滚动框设置
        /// </summary>
        protected ObservableCollection<HotkeyMacro> _SelectOptions = new ObservableCollection<HotkeyMacro>();
        /// <summary>
        /// 宏编辑界面左侧滚动框设置
        /// </summary>
        protected ObservableCollection<HotkeyMacro> _SelectOptions2 = new ObservableCollection<HotkeyMacro>();

        /// <summary>
        /// Set on edits and cleared by a save. Native.hasChangeMacroDetails is set and cleared
        /// alongside it, and that static copy is the one visible outside this class.
        /// </summary>
        private bool hasChangeMacroDetails = false;

        /// <summary>
        /// Current phase of the blinking recording marker tagRed, flipped on each FlashRecordTimer
        /// tick.
        /// </summary>
        private bool bFlash = false;
        private bool isExistRecordingDlg = false;

        /// <summary>
        /// Windows Forms timers raise Tick on the UI thread, so their handlers touch controls
        /// directly. LoadMacroDataTimer, XyTimer, SaveTimer and LeaveSaveTimer disable themselves
        /// on their first tick, so each enabling gives one delayed call. FlashRecordTimer keeps
        /// ticking until a stop turns it off.
        /// </summary>
        private System.Windows.Forms.Timer FlashRecordTimer;
        private System.Windows.Forms.Timer LoadMacroDataTimer;
        private System.Windows.Forms.Timer XyTimer;
        private System.Windows.Forms.Timer SaveTimer;
        private System.Windows.Forms.Timer LeaveSaveTimer;
        private BitmapImage onFlashImg;
        private BitmapImage offFlashImg;

        /// <summary>
        /// Created on first export and shown again for later exports. OpenFileForm, ImportPicsForm,
        /// IconsForm and DlgTimeForm are kept the same way, while MouseFormWpf and XyDlgWpf are set
        /// back to null after each use.
        /// </summary>
        private ExportFile ExportFileForm;

        /// <summary>
        /// optionTimePeriod and optionRun are 0 to 2 and go into byte 0 of an exported file. They
        /// start as the opened macro's, which the loader left on the main window.
        /// </summary>
        private int optionTimePeriod = MainWindow._Window1.optionTimePeriod;
        private int optionRun = MainWindow._Window1.optionRun;
        private int optionPause = 0;
        private OpenFile OpenFileForm;
        /// <summary>
        /// Bytes read by ReadDataFromFile, one per numbered line. Byte 0 is the header that
        /// SetMacroList maps to optionRun and optionTimePeriod, and the remaining bytes are step
        /// records.
        /// </summary>
        private byte[] m_str_char;
        /// <summary>
        /// Last two-byte delay (code 0x43) read during an import.
        /// </summary>
        int m_timecount = 0;

        private ImportPicture ImportPicsForm;

        private CustomIcons IconsForm;


        /// <summary>
        /// 拖拽操作申请的变量
        /// </summary>
        System.Windows.Controls.ListBox dragSource = null;
        /// <summary>
        /// 0 while a palette entry is being dragged and 1 while a step inside listViewMacros is
        /// dragged. ListBox_Drop uses it to choose between adding a new step and moving an existing
        /// one.
        /// </summary>
        int DropSourceType = 0;


        private DlgTime DlgTimeForm;
        private MouseDialogWpf MouseFormWpf;
        private XyFormWpf XyDlgWpf;

        /// <summary>
        /// Each selector click creates a new one-second timer in TimerClock, TimerClocka or
        /// TimerClockb, replacing the reference left by the previous click.
        /// </summary>
        private DispatcherTimer TimerClock;
        private DispatcherTimer TimerClocka;
        private DispatcherTimer TimerClockb;
        private DispatcherTimer TimerClockc;
        private DispatcherTimer TimerClockd;
        private DispatcherTimer TimerClockd1;
        private DispatcherTimer TimerClockd2;
        private bool processTimer = false;

        #region 初始设置

        /// <summary>
        /// 构造函数
        /// </summary>
        public EditMacrosKrypton()
        {
            // Must run first, because every later line of the constructor uses controls that it
            // creates.
            InitializeComponent();

            // Blink period for tagRed while recording: 600 ms shown, then 600 ms hidden.
            FlashRecordTimer = new System.Windows.Forms.Timer();
            FlashRecordTimer.Interval = 600;
            FlashRecordTimer.Tick += new System.EventHandler(this.FlashRecordTimer_Tick);

            // Delay between OnLoad and the filling of the icon, steps and name.
            LoadMacroDataTimer = new System.Windows.Forms.Timer();
            LoadMacroDataTimer.Interval = 500;
            LoadMacroDataTimer.Tick += new System.EventHandler(this.LoadMacroDataTimer_Tick);

            // Opens the point dialog 300 ms after ModifyOneMacroItem picks a point step.
            XyTimer = new System.Windows.Forms.Timer();
            XyTimer.Interval = 300;
            XyTimer.Tick += new System.EventHandler(this.XyTimer_Tick);

            SaveTimer = new System.Windows.Forms.Timer();
            SaveTimer.Interval = 500;
            SaveTimer.Tick += new System.EventHandler(this.SaveTimer_Tick);
            LeaveSaveTimer = new System.Windows.Forms.Timer();
            LeaveSaveTimer.Interval = 500;
            LeaveSaveTimer.Tick += new System.EventHandler(this.LeaveSaveTimer_Tick);


            onFlashImg = new BitmapImage(new Uri("..\\Pics\\macro-edit_start-pause-off.png", UriKind.Relative));
            offFlashImg = new BitmapImage(new Uri("..\\Pics\\macro-edit_start-pause-on.png", UriKind.Relative));

            // Each icon is created once here and reused by all steps of its kind.
            imgKeyDown = new BitmapImage(new Uri("..\\Pics\\Hotkey\\key-press.png", UriKind.Relative));
            imgKeyUp = new BitmapImage(new Uri("..\\Pics\\Hotkey\\key-release.png", UriKind.Relative));
            imgMouseUp = new BitmapImage(new Uri("..\\Pics\\Hotkey\\release.png", UriKind.Relative));
            imgMouseDown = new BitmapImage(new Uri("..\\Pics\\Hotkey\\click.png", UriKind.Relative));
            imgScroll = new BitmapImage(new Uri("..\\Pics\\Hotkey\\Scroll.png", UriKind.Relative));
            imgTime = new BitmapImage(new Uri("..\\Pics\\Hotkey\\time.png", UriKind.Relative));
            imgXYPoint = new BitmapImage(new Uri("..\\Pics\\Hotkey\\xy-axis-normal.png", UriKind.Relative));
            imgWheelUp = new BitmapImage(new Uri("..\\Pics\\Hotkey\\scroll--forward.png", UriKind.Relative));
            imgWheelDown = new BitmapImage(new Uri("..\\Pics\\Hotkey\\scroll--backward.png", UriKind.Relative));


            // InitSelectOptions uses the step icons loaded above, so it must stay after them.
            InitSelectOptions();
            // InitStrings reads optionTimePeriod and optionRun, which the field initializers have
            // already taken from the main window.
            InitStrings();
            // As the time selector sets it: false only for optionTimePeriod 2.
            Native.isRecordPeriodTime = optionTimePeriod != 2;
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Records this page as selection 20 and keeps the page shown before it in
            // lastSelectedIndex.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 20;
            // The icon, step list and name are filled by LoadMacroDataTimer_Tick 500 ms later, not
            // here.
            LoadMacroDataTimer.Enabled = true;

            // Widths by Native.osLanguage: TW gives 14 and 14 with Segoe UI, CN gives 12, RU gives
            // 12 and 11, and any other language gives 10. newFontWidth2 keeps its current width
            // except for TW and RU.
            if (Native.osLanguage.Contains("TW"))
            {
                newFontWidth.Width = 14;
                newFontWidth.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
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
                newFontWidth.Width = 10;
            }
            // The compact window shows the page whole, at 0.65 of its size.
            if (MainWindow._Window1.isP64)
                this.LayoutTransform = new ScaleTransform(0.65, 0.65);
        }
        /// <summary>
        /// 界面语言资源加载设置
        /// </summary>
        private void InitStrings()
        {
            // The pause label follows the shared Native.Pause2Stop flag, which pause_click
            // toggles.
            btnPause.Text = Native.Pause2Stop ? Native.UsePauseStr : Native.NotUsePauseStr;
            btnRecord.Text = Native.StartStr;
            btnDeleteAll.Text = Native.DeleteAllStr;
            btnDelete.Text = Native.DeleteStr;
            btnExport.Text = Native.ExportStr;
            btnImport.Text = Native.ImportStr;
            btnEditSave.Text = Native.SaveStr[0];
            TxtDefaultIcon.Text = Native.iconDefault;
            TxtUserIcon.Text = Native.iconCustom;

            // The input-source labels start at kmString[0] over kmString[1], which is the pairing
            // TimerClock_Tick expects for optionKeyboardMouse 1.
            btnRecordSource.Text = Native.KeyboardMouseXYStr[0];
            no_1.Text = Native.kmString[0];
            no_2.Text = Native.kmString[1];
            // The time selector shows entry (p + 1) % 3, with the following entry waiting below.
            // For optionTimePeriod 0 that is TimeIntervalStr[1] over TimeIntervalStr[2].
            // TimerClocka_Tick keeps this pairing after each step.
            no_1a.Text = Native.TimeIntervalStr[(optionTimePeriod + 1) % 3];
            no_2a.Text = Native.TimeIntervalStr[(optionTimePeriod + 2) % 3];

            // The run-mode label is RunModeStr[optionRun], with (optionRun + 1) % 3 waiting below.
            // For 2 that is RunModeStr[2] over RunModeStr[0].
            no_1b.Text = Native.RunModeStr[optionRun];
            no_2b.Text = Native.RunModeStr[(optionRun + 1) % 3];

        }
        /// <summary>
        /// 初始化下拉菜单项目
        /// </summary>
        private void InitSelectOptions()
        {
            // The first argument numbers the palette entry. ListBox_Drop compares it against the
            // strings "1" to "6" to choose a dialog, so renumbering here needs the same change
            // there. Entries 1 to 3 go in the first palette and entries 4 to 6 in the second.
            _SelectOptions.Add(new HotkeyMacro("1", Native.editMacrosTips[0], imgTime, "", ""));
            _SelectOptions.Add(new HotkeyMacro("2", Native.editMacrosTips[1], imgMouseDown, "", ""));
            _SelectOptions.Add(new HotkeyMacro("3", Native.editMacrosTips[2], imgMouseUp, "", ""));
            ListBoxSelectOptions.ItemsSource = _SelectOptions;

            _SelectOptions2.Add(new HotkeyMacro("4", Native.editMacrosTips[3], imgKeyDown, "", ""));
            _SelectOptions2.Add(new HotkeyMacro("5", Native.editMacrosTips[4], imgKeyUp, "", ""));
            _SelectOptions2.Add(new HotkeyMacro("6", Native.editMacrosTips[6], imgScroll, "", ""));

            ListBoxSelectOptions2.ItemsSource = _SelectOptions2;
        }

        #endregion


        #region  录制相关定时器设置

        private void FlashRecordTimer_Tick(object sender, System.EventArgs e)
        {
            // Toggles the marker. Both stop paths hide tagRed afterwards, whatever phase it was
            // in.
            if (bFlash)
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

        private void SaveTimer_Tick(object sender, System.EventArgs e)
        {
            // Disabled first, so one enabling gives exactly one save.
            SaveTimer.Enabled = false;
            MainWindow._Window1.saveNewMacroData_Cypress();
        }

        private void LeaveSaveTimer_Tick(object sender, System.EventArgs e)
        {
            // Saves through the main window and only then leaves the editor, so the steps are
            // stored before the page changes.
            LeaveSaveTimer.Enabled = false;
            MainWindow._Window1.saveNewMacroData_Cypress();
            MainWindow._Window1.leaveEditMacro_Cypress();

        }

        /// <summary>
        ///加载数据定时器TICK处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadMacroDataTimer_Tick(object sender, System.EventArgs e)
        {

            // One-shot: disabled at once, so the load runs a single time after each OnLoad.
            LoadMacroDataTimer.Enabled = false;

            BitmapImage btm = null;
            // IconPath[index] selects the image. "null" gives the built-in
            // Macro\macro-(index+1).png. A value longer than five characters is a file path, and
            // the built-in image is used if that file is gone. A single character gets a leading
            // zero, so "7" loads Others\07.png. Any other length loads Others\<value>.png.
            // defaultIcon_click and userIcon_click store values in these forms.
            int index = Native.editMacroIndex;

            //设置任务图片信息
            if (Native.IconPath[index] == "null")
            {
                btm = new BitmapImage(new Uri("..\\pics\\Macro\\macro-" + (index + 1).ToString() + ".png", UriKind.Relative));
            }
            else if (Native.IconPath[index].Length > 5)
            {
                if (File.Exists(Native.IconPath[index]))
                {
                    btm = new BitmapImage(new Uri(Native.IconPath[index]));
                }
                else
                {
                    btm = new BitmapImage(new Uri("..\\pics\\Macro\\macro-" + (index + 1).ToString() + ".png", UriKind.Relative));
                }
            }
            else if (Native.IconPath[index].Length == 1)
            {
                btm = new BitmapImage(new Uri("..\\pics\\Others\\0" + Native.IconPath[index] + ".png", UriKind.Relative));
            }
            else
            {
                btm = new BitmapImage(new Uri("..\\pics\\Others\\" + Native.IconPath[index] + ".png", UriKind.Relative));
            }
            ImgMacroSelected.Source = btm;


            //加载宏详细信息
            listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;

            // 解析宏名字
            if (Native.deviceId[Native.currentId].Contains("7A04"))
            {
                // For device ids containing 7A04, or krypton in any case, the stored string goes
                // through parseMacroName. For 7A06 it is shown as stored. Any other device leaves
                // macroName as it was.
                macroName.Text = MainWindow._Window1.parseMacroName(Native.StructMacro[Native.editMacroIndex].MacroListString);
            }
            else if (Native.deviceId[Native.currentId].Contains("7A06"))
            {
                macroName.Text = Native.StructMacro[Native.editMacroIndex].MacroListString;
            }
            else if (Native.deviceId[Native.currentId].ToLower().Contains("krypton"))
            {
                macroName.Text = MainWindow._Window1.parseMacroName(Native.StructMacro[Native.editMacroIndex].MacroListString);
            }

            if (macroName.Text.Length < 1)
            {
                // Fallback name: MacroListStr[1] + "--" + the 1-based slot number, so slot index 2
                // ends in "--3".
                macroName.Text = Native.MacroListStr[1] + "--" + (Native.editMacroIndex + 1).ToString();
            }
        }
        #endregion


        #region 录制主要函数

        //设置宏
        public void setMacros()
        {
            // Rebinds the list to the shared steps. With more than seven steps it scrolls the last
            // one into view.
            listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
            if (MainWindow._Window1._MacroDetails.Count() > 7)
            {
                object endScrollItem = listViewMacros.Items.GetItemAt(MainWindow._Window1._MacroDetails.Count() - 1);
                listViewMacros.ScrollIntoView(endScrollItem);
            }

        }
        /// <summary>
        /// 宏录制开始/停止主函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Record_click(object sender, RoutedEventArgs e)
        {

            // A start or a stop counts as an edit, even when nothing was recorded.
            hasChangeMacroDetails = true;
            Native.hasChangeMacroDetails = true;
            // bRecordMousePoint is cleared on every press here. Only TimerClock_Tick sets it to
            // true again, so it stays false until the input-source selector moves.
            MainWindow._Window1.bRecordMousePoint = false;

            switch (optionStartStop)
            {
                default:
                    break;
                // Stop: restores the idle label and state, turns the main window's controls back
                // on through setOnOff(true), starts its RemoveItemsTimer and shows the delete
                // buttons again.
                case 0:
                    btnRecord.Text = Native.StartStr;
                    optionStartStop = 1;
                    Native.isRecording = false;
                    combo_ChangeIcon.IsEnabled = true;
                    FlashRecordTimer.Enabled = false;
                    MainWindow._Window1.RemoveItemsTimer.Enabled = true;
                    MainWindow._Window1.setOnOff(true);
                    MainWindow._Window1.showGoBackButton();
                    gridDeleteAll.Visibility = Visibility.Visible;
                    gridDeleteOne.Visibility = Visibility.Visible;
                    tagRed.Visibility = Visibility.Hidden;
                    // Moves keyboard focus off the record button, so keys pressed afterwards do
                    // not go to it.
                    Keyboard.Focus(btnFocusTarget);
                    break;
                // Start: hands the input-source and time options to Native and the main window
                // before Native.isRecording turns true. recordInputOption maps modes 0 and 1 to 0
                // and keeps modes 2 to 4 as they are.
                case 1:
                    btnRecord.Text = Native.StopStr;
                    optionStartStop = 0;
                    Native.optionKeyboardMouse = optionKeyboardMouse;
                    Native.recordInputOption = optionKeyboardMouse <= 1 ? 0 : optionKeyboardMouse;
                    Native.optionTimePeriod = optionTimePeriod;
                    MainWindow._Window1.optionTimePeriod = optionTimePeriod;
                    MainWindow._Window1.bTimerStart = false;
                    MainWindow._Window1.setOnOff(false);
                    Native.isRecording = true;
                    FlashRecordTimer.Enabled = true;
                    gridDeleteAll.Visibility = Visibility.Hidden;
                    gridDeleteOne.Visibility = Visibility.Hidden;
                    Keyboard.Focus(btnFocusTarget);
                    break;
            }
        }

        public void setStopRecord()
        {
            // Stops recording from outside this control. It performs the same local reset as the
            // stop branch of Record_click but leaves the main window's controls and timers alone.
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
            // Flips the shared flag and shows the matching label. InitStrings reads the same flag
            // when the page is built.
            Native.Pause2Stop = !Native.Pause2Stop;
            if (Native.Pause2Stop)
            {
                btnPause.Text = Native.UsePauseStr;
            }
            else
            {
                btnPause.Text = Native.NotUsePauseStr;
            }
        }
        private void photo_change(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// 宏录制选择默认图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void defaultIcon_click(object sender, EventArgs e)
        {
            if (IconsForm == null)
            {
                IconsForm = new CustomIcons();
            }
            // -1 means no choice was made. When an icon is picked, the dialog leaves its 0-based
            // index here.
            Native.newIconIndex = -1;

            MainWindow._Window1.getMainXY();
            IconsForm.changePos();
            IconsForm.ShowDialog();

            // combo_ChangeIcon returns to its first entry after every dialog, whether or not an
            // icon was chosen.
            combo_ChangeIcon.SelectedIndex = 0;

            if (Native.newIconIndex > -1)
            {
                string imgString = "";
                BitmapImage btm;

                // Builds the two-digit file name from the 0-based choice: 6 gives "07" and 11
                // gives "12".
                if (Native.newIconIndex < 9)
                {
                    imgString = "0" + (Native.newIconIndex + 1).ToString();
                }
                else
                {
                    imgString = (Native.newIconIndex + 1).ToString();
                }

                // Starts from the macro's built-in image, which is kept when the choice is 41.
                btm = new BitmapImage(new Uri("..\\Pics\\Macro\\macro-" + (Native.editMacroIndex + 1).ToString() + ".png", UriKind.Relative));

                // Choice 41 means the macro's built-in image. UpdateIconNumber stores it as "null",
                // the value LoadMacroDataTimer_Tick maps back to that image.
                if (imgString != "41")
                {
                    btm = new BitmapImage(new Uri("..\\Pics\\Others\\" + imgString + ".png", UriKind.Relative));
                }
                ImgMacroSelected.Source = btm;
                // Stores the choice plus one without padding, for example 7.
                // LoadMacroDataTimer_Tick turns a one-character value back into 07, so the same
                // image returns on the next load.
                UpdateIconNumber(Native.newIconIndex + 1, Native.editMacroIndex);
            }
        }

        private void userIcon_click(object sender, EventArgs e)
        {
            Native.XPos = System.Windows.Application.Current.MainWindow.Left;
            Native.YPos = System.Windows.Application.Current.MainWindow.Top;

            // Cleared so that an empty name after the dialog means it was closed without a
            // picture.
            Native.importPicFileName = "";
            if (ImportPicsForm == null)
            {
                ImportPicsForm = new ImportPicture();
            }
            MainWindow._Window1.getMainXY();
            ImportPicsForm.changePos();
            ImportPicsForm.ShowDialog();

            if (Native.importPicFileName.Length < 1)
            {
                return;
            }

            string imgString = Native.importPicFileName;
            BitmapImage btm;

            // The name must be an absolute path, because new Uri without a UriKind rejects
            // relative ones. UpdateIconPath stores it unchanged, and since such a path is longer
            // than five characters the loader treats it as a file.
            btm = new BitmapImage(new Uri(imgString));
            ImgMacroSelected.Source = btm;

            UpdateIconPath(imgString, Native.editMacroIndex);

        }
        /// <summary>
        /// 先更新图片数据文件，然后重新加载所有宏图标信息到内存
        /// </summary>
        /// <param name="newIconIndex"></param>
        /// <param name="macroIndexNo"></param>
        private void UpdateIconNumber(int newIconIndex, int macroIndexNo)
        {

            // Rewrites one macro's PicPath in IconPicsData.xml, then rereads every PicPath into
            // Native.IconPath and rebuilds the main window's macro list so the new icon appears
            // there too.
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading fetches no external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load("IconPicsData.xml");
            // Every child of Company, and every child of those, is cast to XmlElement. The file
            // must therefore hold only elements at these levels, because a comment or text node
            // makes the cast throw.
            XmlNodeList timeList = xmlDoc.SelectSingleNode("Company").ChildNodes;

            foreach (XmlNode node in timeList)
            {
                XmlElement xe = (XmlElement)node;
                // The target is found by its ID attribute, which holds the 0-based macro index. If
                // nothing matches, no PicPath changes, but the file is still saved and reread.
                if (xe.GetAttribute("ID") == macroIndexNo.ToString())
                {
                    XmlNodeList xnl = xe.ChildNodes;
                    foreach (XmlNode xn in xnl)
                    {
                        XmlElement xe2 = (XmlElement)xn;
                        if (xe2.Name == "PicPath")
                        {
                            if (newIconIndex == 41)
                            {
                                xe2.InnerText = "null";
                            }
                            else
                            {
                                xe2.InnerText = newIconIndex.ToString();
                            }
                            break;
                        }
                    }
                    break;
                }
            }
            xmlDoc.Save("IconPicsData.xml");

            // The reread goes by position, not by ID: the n-th child fills IconPath[n], so the
            // children must stay in macro order. A child without a PicPath leaves its slot
            // unchanged.
            int i = 0;
            XmlNodeList timeList2 = xmlDoc.SelectSingleNode("Company").ChildNodes;
            foreach (XmlNode node in timeList2)
            {
                XmlElement xe = (XmlElement)node;
                XmlNodeList xnl = xe.ChildNodes;
                foreach (XmlNode xn in xnl)
                {
                    XmlElement xe2 = (XmlElement)xn;
                    if (xe2.Name == "PicPath")
                    {
                        Native.IconPath[i] = xe2.InnerText;
                    }
                }
                i++;
            }

            MainWindow._Window1._Macros.Clear();
            MacroService.PopulateMacros();
        }
        /// <summary>
        /// 先更新图片数据文件，然后重新加载所有宏图标信息到内存
        /// </summary>
        /// <param name="IconPath"></param>
        /// <param name="macroIndexNo"></param>
        private void UpdateIconPath(String IconPath, int macroIndexNo)
        {

            // Same load, update, save and reread as UpdateIconNumber, except that the PicPath text
            // is the given path itself, with no "null" mapping.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load("IconPicsData.xml");
            XmlNodeList timeList = xmlDoc.SelectSingleNode("Company").ChildNodes;

            foreach (XmlNode node in timeList)
            {
                XmlElement xe = (XmlElement)node;
                if (xe.GetAttribute("ID") == macroIndexNo.ToString())
                {
                    XmlNodeList xnl = xe.ChildNodes;
                    foreach (XmlNode xn in xnl)
                    {
                        XmlElement xe2 = (XmlElement)xn;
                        if (xe2.Name == "PicPath")
                        {
                            xe2.InnerText = IconPath;
                            break;
                        }
                    }
                    break;
                }
            }
            xmlDoc.Save("IconPicsData.xml");


            int i = 0;
            XmlNodeList timeList2 = xmlDoc.SelectSingleNode("Company").ChildNodes;
            foreach (XmlNode node in timeList2)
            {
                XmlElement xe = (XmlElement)node;
                XmlNodeList xnl = xe.ChildNodes;
                foreach (XmlNode xn in xnl)
                {
                    XmlElement xe2 = (XmlElement)xn;
                    if (xe2.Name == "PicPath")
                    {
                        Native.IconPath[i] = xe2.InnerText;
                    }
                }
                i++;
            }

            MainWindow._Window1._Macros.Clear();
            MacroService.PopulateMacros();
        }


        /// <summary>
        /// 离开宏编辑界面之前调用，主机中保存录制的数据
        /// </summary>
        public void SaveNewMacroData()
        {
            // Public form of the save behind saveEditData_click, without its recording check. It
            // hands the step count, name and three options to the main window, which saves through
            // saveNewMacroData_krypton, and then clears both change flags.
            Keyboard.Focus(btnFocusTarget);
            MainWindow._Window1.setBlock(true);
            MainWindow._Window1.listViewMacrosItemsCount = listViewMacros.Items.Count;
            MainWindow._Window1.macroNameText = macroName.Text;
            MainWindow._Window1.optionRun = optionRun;
            MainWindow._Window1.optionKeyboardMouse = optionKeyboardMouse;
            MainWindow._Window1.optionTimePeriod = optionTimePeriod;
            MainWindow._Window1.saveNewMacroData_krypton();
            hasChangeMacroDetails = false;
            Native.hasChangeMacroDetails = false;
        }

        private void saveEditData_click(object sender, EventArgs e)
        {
            // While recording, a save only shows a warning. isExistRecordingDlg is true while the
            // box is open, and nothing is saved.
            if (Native.isRecording)
            {
                Native.isExistRecordingDlg = true;
                MessageBox.Show("Recording...", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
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
            MainWindow._Window1.saveNewMacroData_krypton();
            hasChangeMacroDetails = false;
            Native.hasChangeMacroDetails = false;

        }
        /// <summary>
        /// 导出宏到文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveDataToFile(object sender, RoutedEventArgs e)
        {

            // An empty list has nothing to export, so the file dialog is not shown.
            if (listViewMacros.Items.Count < 1)
            {
                return;
            }

            Native.XPos = System.Windows.Application.Current.MainWindow.Left;
            Native.YPos = System.Windows.Application.Current.MainWindow.Top;

            if (Native.isRecording)
            {
                Native.isExistRecordingDlg = true;
                MessageBox.Show("Recording...", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                Native.isExistRecordingDlg = false;
                return;
            }

            String fileName = "default.ini";
            // Cleared so that an empty name after the dialog means the export was cancelled.
            Native.exportFileName = "";
            if (ExportFileForm == null)
            {
                ExportFileForm = new ExportFile();
            }
            Native.DialogType = "";
            ExportFileForm.changePos();
            ExportFileForm.ShowDialog();

            if (Native.exportFileName.Length < 1)
            {
                return;
            }
            fileName = Native.exportFileName;

            // 4096-byte buffer filled with 0xff. wp is the write position, and only bytes 0 to wp
            // - 1 are written out.
            Byte[] bufTemp = new Byte[4096];
            int wp = 0;

            for (int index = 0; index < 4096; index++)
            {
                bufTemp[index] = 0xff;
            }

            // Byte 0 is a header that packs both options: 0x80, 0x88 or 0x8c for optionRun 0, 1 or
            // 2, plus optionTimePeriod 0, 1 or 2, with any other period counting as 2. For
            // example, run 1 with period 2 gives 0x8a, written as 138. An optionRun outside 0 to 2
            // leaves the byte at 0xff.
            if (optionRun == 0)
            {
                if (optionTimePeriod == 0)
                {
                    bufTemp[0] = 0x80;
                }
                else if (optionTimePeriod == 1)
                {
                    bufTemp[0] = 0x81;
                }
                else
                {
                    bufTemp[0] = 0x82;
                }
            }
            else if (optionRun == 1)
            {
                if (optionTimePeriod == 0)
                {
                    bufTemp[0] = 0x88;
                }
                else if (optionTimePeriod == 1)
                {
                    bufTemp[0] = 0x89;
                }
                else
                {
                    bufTemp[0] = 0x8a;
                }
            }
            else if (optionRun == 2)
            {
                if (optionTimePeriod == 0)
                {
                    bufTemp[0] = 0x8c;
                }
                else if (optionTimePeriod == 1)
                {
                    bufTemp[0] = 0x8d;
                }
                else
                {
                    bufTemp[0] = 0x8e;
                }
            }
            wp++;

            // Each step becomes the record chosen by the first test its Title passes, in this
            // order: key press, key release, MouseString[0] to [11], an "X:" point, then a delay.
            // A title that matches none writes nothing. SetMacroList reads the same records back.
            foreach (HotkeyMacro listHot in MainWindow._Window1._MacroDetails)
            {

                // Key press. Ids in the list below take the two-byte form 0x32, low byte, high
                // byte, unless the title mentions Alt. Every other id, and listed ids with Alt,
                // take 0x22, low byte, 0xff, which drops any high byte. For example, 0x224 without
                // Alt gives 0x32 0x24 0x02.
                if (listHot.Title.IndexOf(Native.KeyboardString[1]) > -1)
                {
                    int keyId = 0;
                    keyId = System.Convert.ToInt32(listHot.Id);

                    if ((keyId == 0xb0) || (keyId == 0xcd) || (keyId == 0x224) || (keyId == 0x225) || (keyId == 0xe2) || (keyId == 0x18a) || (keyId == 0xb7) || (keyId == 0x223) || (keyId == 0x22a) || (keyId == 0x221) || (keyId == 0x183) || (keyId == 0xe9) || (keyId == 0xea) || (keyId == 0xb5) || (keyId == 0xb6) || (keyId == 0x192) || (keyId == 0xe2))
                    {
                        if (listHot.Title.IndexOf("Alt") >= 0 || listHot.Title.IndexOf("ALT") >= 0)
                        {
                            bufTemp[wp] = 0x22;
                            wp++;
                            bufTemp[wp] = (byte)(keyId & 0x00ff);
                            wp++;
                            bufTemp[wp] = 0xff;
                            wp++;
                        }
                        else
                        {
                            bufTemp[wp] = 0x32;
                            wp++;
                            byte[] idBytes = new byte[2];
                            idBytes[0] = (byte)(keyId & 0x00ff);
                            idBytes[1] = (byte)((keyId >> 8) & 0x00ff);
                            bufTemp[wp] = idBytes[0];
                            wp++;
                            bufTemp[wp] = idBytes[1];
                            wp++;
                        }
                    }
                    else
                    {
                        bufTemp[wp] = 0x22;
                        wp++;
                        bufTemp[wp] = (byte)(keyId & 0x00ff);
                        wp++;
                        bufTemp[wp] = 0xff;
                        wp++;
                    }

                }
                else if (listHot.Title.IndexOf(Native.KeyboardString[2]) > -1)
                {
                    // Key release. A title with "Multi-Media" after its first character, or a
                    // listed id without Alt, gives 0x52 0x00 0x00, which carries no id. Any other
                    // release gives 0x28, low byte, 0xff.
                    if (listHot.Title.IndexOf("Multi-Media") > 0)
                    {
                        bufTemp[wp] = 0x52;
                        wp++;
                        bufTemp[wp] = 0x00;
                        wp++;
                        bufTemp[wp] = 0x00;
                        wp++;
                    }
                    else
                    {

                        int keyId = 0;
                        keyId = System.Convert.ToInt32(listHot.Id);

                        if ((keyId == 0xb0) || (keyId == 0xcd) || (keyId == 0x224) || (keyId == 0x225) || (keyId == 0xe2) || (keyId == 0x18a) || (keyId == 0xb7) || (keyId == 0x223) || (keyId == 0x22a) || (keyId == 0x221) || (keyId == 0x183) || (keyId == 0xe9) || (keyId == 0xea) || (keyId == 0xb5) || (keyId == 0xb6) || (keyId == 0x192) || (keyId == 0xe2))
                        {
                            if (listHot.Title.IndexOf("Alt") >= 0 || listHot.Title.IndexOf("ALT") >= 0)
                            {
                                bufTemp[wp] = 0x28;
                                wp++;
                                bufTemp[wp] = (byte)(keyId & 0x00ff);
                                wp++;
                                bufTemp[wp] = 0xff;
                                wp++;
                            }
                            else
                            {
                                bufTemp[wp] = 0x52;
                                wp++;
                                bufTemp[wp] = 0x00;
                                wp++;
                                bufTemp[wp] = 0x00;
                                wp++;
                            }
                        }
                        else
                        {
                            bufTemp[wp] = 0x28;
                            wp++;
                            bufTemp[wp] = (byte)(keyId & 0x00ff);
                            wp++;
                            bufTemp[wp] = 0xff;
                            wp++;
                        }

                    }
                }
                else if (listHot.Title.IndexOf(Native.MouseString[0]) > -1)
                {
                    // Mouse and wheel steps are a code byte followed by 0xff. The exception is
                    // MouseString[1], written as 0x1a plus five 0xff bytes, which SetMacroList
                    // reads as that release.
                    bufTemp[wp] = 0x11;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;

                }
                else if (listHot.Title.IndexOf(Native.MouseString[1]) > -1)
                {
                    bufTemp[wp] = 0x1a;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf(Native.MouseString[2]) > -1)
                {
                    bufTemp[wp] = 0x12;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;

                }
                else if (listHot.Title.IndexOf(Native.MouseString[3]) > -1)
                {
                    bufTemp[wp] = 0x1b;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf(Native.MouseString[4]) > -1)
                {
                    bufTemp[wp] = 0x14;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf(Native.MouseString[5]) > -1)
                {
                    bufTemp[wp] = 0x1d;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf(Native.MouseString[6]) > -1)
                {
                    bufTemp[wp] = 0x18;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf(Native.MouseString[7]) > -1)
                {
                    bufTemp[wp] = 0x21;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf(Native.MouseString[8]) > -1)
                {
                    bufTemp[wp] = 0x20;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf(Native.MouseString[9]) > -1)
                {
                    bufTemp[wp] = 0x29;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf(Native.MouseString[10]) > -1)
                {
                    bufTemp[wp] = 0x50;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf(Native.MouseString[11]) > -1)
                {
                    bufTemp[wp] = 0x30;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;
                }
                else if (listHot.Title.IndexOf("X:") > -1)
                {
                    // Point step "X:<x>,Y:<y>". Each coordinate is scaled to the range 0 to 32767
                    // against Native.realX or realY and written low byte first, then 0xff follows.
                    // With realX 1920, x = 960 gives 960 * 32767 / 1920 = 16383, written as 0xff
                    // 0x3f. Inside that range the high byte is at most 0x7f, so a point never
                    // reads back as the all-0xff release.
                    int xScreen = Native.realX;
                    int yScreen = Native.realY;

                    int pos = listHot.Title.IndexOf(",");
                    // For "X:960,Y:540" the comma is at index 5, so x is the three characters from
                    // index 2. "Y:" is at index 6, so y is everything from index 8.
                    string curX = listHot.Title.Substring(2, pos - 2);
                    bufTemp[wp] = 0x1a;
                    wp++;
                    int xPoint = System.Convert.ToInt32(curX);
                    int xTemp = (xPoint * 32767) / xScreen;
                    int xLow = xTemp % 256;
                    int xHigh = xTemp / 256;
                    bufTemp[wp] = (byte)xLow;
                    wp++;
                    bufTemp[wp] = (byte)xHigh;
                    wp++;

                    int pos2 = listHot.Title.IndexOf("Y:");
                    string curY = listHot.Title.Substring(pos2 + 2, listHot.Title.Length - (pos2 + 1) - 1);
                    int yPoint = System.Convert.ToInt32(curY);
                    int yTemp = (yPoint * 32767) / yScreen;
                    int yLow = yTemp % 256;
                    int yHigh = yTemp / 256;
                    bufTemp[wp] = (byte)yLow;
                    wp++;
                    bufTemp[wp] = (byte)yHigh;
                    wp++;
                    bufTemp[wp] = 0xff;
                    wp++;

                }
                else if (listHot.Title.IndexOf(Native.TimeStr[0]) > -1)
                {
                    // Takes the number between TimeStr[0] and TimeStr[1]. Above 255 it is written
                    // as 0x43 with the high byte first, so 300 gives 0x43 0x01 0x2c and only the
                    // low 16 bits are kept. Up to 255 it is written as 0x41, the value, 0x00.
                    string delayText = listHot.Title.Substring(Native.TimeStr[0].Length, listHot.Title.Length - Native.TimeStr[0].Length - Native.TimeStr[1].Length);

                    if (System.Convert.ToInt32(delayText) > 255)
                    {
                        bufTemp[wp] = 0x43;
                        wp++;
                        int delay = System.Convert.ToInt32(delayText);
                        byte[] delayBytes = new byte[2];
                        delayBytes[0] = (byte)(delay & 0x00ff);
                        delayBytes[1] = (byte)((delay >> 8) & 0x00ff);
                        bufTemp[wp] = delayBytes[1];
                        wp++;
                        bufTemp[wp] = delayBytes[0];
                        wp++;
                    }
                    else
                    {
                        bufTemp[wp] = 0x41;
                        wp++;
                        bufTemp[wp] = (byte)(System.Convert.ToInt32(delayText) & 0x00ff);
                        wp++;
                        bufTemp[wp] = 0x00;
                        wp++;
                    }
                }
            }

            if (wp > 2)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);
                using (System.IO.StreamWriter sw = fi.AppendText())
                {
                    sw.WriteLine("[MacroK]");
                    sw.WriteLine("count=" + wp.ToString());
                    for (int i = 0; i < wp; i++)
                    {
                        sw.WriteLine(i.ToString() + "=" + bufTemp[i].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 从文件导入宏数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadDataFromFile(object sender, EventArgs e)
        {
            // Import is refused while recording, as export and save are.
            if (Native.isRecording)
            {
                Native.isExistRecordingDlg = true;
                MessageBox.Show("Recording...", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                Native.isExistRecordingDlg = false;
                return;
            }

            Native.XPos = System.Windows.Application.Current.MainWindow.Left;
            Native.YPos = System.Windows.Application.Current.MainWindow.Top;

            string fileName = "";
            int nCount = 0;

            // Cleared so that an empty name after the dialog means the import was cancelled.
            Native.importFileName = "";
            if (OpenFileForm == null)
            {
                OpenFileForm = new OpenFile();
            }
            OpenFileForm.changePos();
            OpenFileForm.ShowDialog();
            if (Native.importFileName.Length < 1)
            {
                return;
            }

            fileName = Native.importFileName;
            using (StreamReader sr = new StreamReader(fileName))
            {
                string line;
                line = sr.ReadLine();
                // A file whose first line is not exactly "[MacroK]" is ignored, with no message
                // and no change.
                if (line != "[MacroK]")
                {
                    return;
                }
                line = sr.ReadLine();
                int countEq = line.IndexOf("=");
                // The count is whatever follows the first "=" on the second line. Outside 1 to
                // 4096 the import stops here, so SetMacroList always receives at least the header
                // byte.
                nCount = System.Convert.ToInt32(line.Substring(countEq + 1, line.Length - countEq - 1));
                if (nCount <= 0 || nCount > 4096)
                {
                    return;
                }

                m_str_char = new byte[nCount];
                int eq = 0; int value = 0;
                int index = 0;
                // Reads up to nCount lines and takes only the value after "=", ignoring the index,
                // so bytes are stored in file order. A shorter file leaves the remaining bytes at
                // 0. Each value keeps only its low 8 bits, so 300 becomes 44.
                while (index < nCount && (line = sr.ReadLine()) != null)
                {
                    eq = line.IndexOf("=");
                    value = System.Convert.ToInt32(line.Substring(eq + 1, line.Length - eq - 1));
                    m_str_char[index] = (byte)value;
                    index++;
                }
            }

            // The imported steps replace the current ones and the macro is marked changed. Nothing
            // is stored until a save.
            SetMacroList(nCount);
            hasChangeMacroDetails = true;
            Native.hasChangeMacroDetails = true;
        }

        private void SetMacroList(int total)
        {
            // Clears the shared steps first, so an import replaces them rather than appending to
            // them.
            MainWindow._Window1._MacroDetails.Clear();
            listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
            // Reverses the export header: 0x80 to 0x8e set optionRun and optionTimePeriod, so 0x8a
            // gives run 1 and period 2. Any other header byte leaves both options as they were.
            if (m_str_char[0] == 0x80)
            {
                optionRun = 0; optionTimePeriod = 0;
            }
            else if (m_str_char[0] == 0x81)
            {
                optionRun = 0; optionTimePeriod = 1;
            }
            else if (m_str_char[0] == 0x82)
            {
                optionRun = 0; optionTimePeriod = 2;
            }
            else if (m_str_char[0] == 0x88)
            {
                optionRun = 1; optionTimePeriod = 0;
            }
            else if (m_str_char[0] == 0x89)
            {
                optionRun = 1; optionTimePeriod = 1;
            }
            else if (m_str_char[0] == 0x8a)
            {
                optionRun = 1; optionTimePeriod = 2;
            }
            else if (m_str_char[0] == 0x8c)
            {
                optionRun = 2; optionTimePeriod = 0;
            }
            else if (m_str_char[0] == 0x8d)
            {
                optionRun = 2; optionTimePeriod = 1;
            }
            else if (m_str_char[0] == 0x8e)
            {
                optionRun = 2; optionTimePeriod = 2;
            }
            // The labels and the recorders take the header's options, as at the start.
            no_1a.Text = Native.TimeIntervalStr[(optionTimePeriod + 1) % 3];
            no_2a.Text = Native.TimeIntervalStr[(optionTimePeriod + 2) % 3];
            no_1b.Text = Native.RunModeStr[optionRun];
            no_2b.Text = Native.RunModeStr[(optionRun + 1) % 3];
            Native.isRecordPeriodTime = optionTimePeriod != 2;

            StringBuilder keyName = new StringBuilder(100);

            // Walks the bytes from index 1, and each code consumes its operand bytes by advancing
            // i. Bytes that match no code, such as the 0xff or 0x00 that ends several records, are
            // skipped one at a time. A record cut short by the end of the data stops the walk.
            for (int i = 1; i < total; i++)
            {
                //按下（code）
                if (m_str_char[i] == 0x22)
                {
                    if (i + 1 >= total) break;
                    i++;
                    // Press record. MapCodeMKandHW turns the stored byte into a code whose low
                    // byte goes into bits 16 to 23 of lParam, and any bit in 0xe000 sets bit 24,
                    // the extended-key flag read by GetKeyNameText. The key name returned fills
                    // the step title.
                    int code = MainWindow._Window1.MapCodeMKandHW(true, m_str_char[i]);

                    int lParam = (code & 0xff) << 16;
                    if ((code & 0xe000) > 0)    // Echap
                    {
                        lParam |= 0x1000000;
                    }
                    if (lParam == 0x450000)
                    {
                        lParam |= 0x1000000;
                    }
                    if (lParam == 0xc50000)
                    {
                        lParam |= 0x450000;
                    }
                    Win32.GetKeyNameText(lParam, keyName, 100);

                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[1].ToString() + " " + keyName.ToString(), imgKeyDown, "", m_str_char[i].ToString()));
                }
                else if (m_str_char[i] == 0x28)
                {
                    // Release record, decoded the same way as a press but titled with
                    // KeyboardString[2].
                    if (i + 1 >= total) break;
                    i++;
                    int code = MainWindow._Window1.MapCodeMKandHW(true, m_str_char[i]);

                    int lParam = (code & 0xff) << 16;
                    if ((code & 0xe000) > 0)    // Echap
                    {
                        lParam |= 0x1000000;
                    }
                    if (lParam == 0x450000)    //NumLock key
                    {
                        lParam |= 0x1000000;
                    }
                    if (lParam == 0xc50000)
                    {
                        lParam |= 0x450000;
                    }
                    Win32.GetKeyNameText(lParam, keyName, 100);
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[2].ToString() + " " + keyName.ToString(), imgKeyUp, "", m_str_char[i].ToString()));
                }
                else if (m_str_char[i] == 0x32 || m_str_char[i] == 0x52)
                {
                    // Two-byte id, low byte first, so 0x24 0x02 gives 0x224, which is 548.
                    if (i + 2 >= total) break;
                    byte[] idBytes = new byte[2];
                    i++;
                    idBytes[0] = m_str_char[i];
                    i++;
                    idBytes[1] = m_str_char[i];
                    int firstByteValue = idBytes[0];
                    int secondByteValue = idBytes[1] * 256;
                    int multiKeyGpKeyValue = (firstByteValue + secondByteValue);

                    // A zero low byte is the three-byte release form written for listed ids
                    // without Alt, and it becomes a Multi-Media release; a press keeps the id.
                    if (firstByteValue == 0)
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[2].ToString() + " Multi-Media", imgMouseDown, "", ""));
                    }
                    else
                    {
                        MainWindow._Window1.sc_convert_consumer_key(multiKeyGpKeyValue);
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[1].ToString() + " Multi-Media", imgMouseDown, "", multiKeyGpKeyValue.ToString()));
                    }
                }
                else if (m_str_char[i] == 0x11)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0].ToString(), imgMouseDown, "", ""));
                }
                else if (m_str_char[i] == 0x1a)
                {
                    // 0x1a carries five bytes. All 0xff is the release step MouseString[1];
                    // anything else is a point, with x and y each stored low byte first.
                    if (i + 5 >= total) break;
                    byte[] XYPos = new byte[5];
                    i++;
                    XYPos[0] = m_str_char[i];
                    i++;
                    XYPos[1] = m_str_char[i];
                    i++;
                    XYPos[2] = m_str_char[i];
                    i++;
                    XYPos[3] = m_str_char[i];
                    i++;
                    XYPos[4] = m_str_char[i];

                    if (XYPos[0] == 0xff && XYPos[1] == 0xff && XYPos[2] == 0xff && XYPos[3] == 0xff && XYPos[4] == 0xff)
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1].ToString(), imgMouseUp, "", ""));
                    }
                    else
                    {
                        int xScreen = Native.realX;
                        int yScreen = Native.realY;

                        byte xLow = XYPos[0];
                        byte xHigh = XYPos[1];
                        int xTemp = (xHigh) * 256 + xLow;
                        // Reverses the export scaling, adding one to any nonzero coordinate. With
                        // realX 1920, 16383 gives 16383 * 1920 / 32767 = 959, then 960, which is
                        // the pixel that was exported.
                        int xNew = (xTemp * xScreen) / 32767;

                        byte yLow = XYPos[2];
                        byte yHigh = XYPos[3];
                        int yTemp = (yHigh) * 256 + yLow;
                        int yNew = (yTemp * yScreen) / 32767;

                        if (xLow != 0 || xHigh != 0)
                        {
                            xNew += 1;
                        }
                        if (yLow != 0 || yHigh != 0)
                        {
                            yNew += 1;
                        }

                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", "X:" + xNew.ToString() + ",Y:" + yNew.ToString(), imgXYPoint, "", ""));
                    }
                }
                else if (m_str_char[i] == 0x12)
                {
                    // Single-byte mouse and wheel codes map back to MouseString[2] to [11] in the
                    // same pairing the export uses. The loop skips the 0xff that follows each one.
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x1b)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x14)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[4].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x1d)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[5].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x18)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[6].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x21)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[7].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x20)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[8].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x29)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[9].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x50)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[10].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x30)
                {
                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[11].ToString(), imgKeyDown, "", ""));
                }
                else if (m_str_char[i] == 0x43)
                {
                    // Long delay, high byte first, so 0x01 0x2c gives 300. m_timecount keeps the
                    // last value read.
                    if (i + 2 >= total) break;
                    byte[] delayBytes = new byte[2];
                    i++;
                    delayBytes[0] = m_str_char[i];
                    i++;
                    delayBytes[1] = m_str_char[i];
                    int low = delayBytes[1];
                    int high = delayBytes[0] * 256;
                    int delay = low + high;

                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0].ToString() + delay.ToString() + Native.TimeStr[1].ToString(), imgTime, "", ""));
                    m_timecount = delay;

                }
                else if (m_str_char[i] == 0x41)
                {
                    // Short delay of one byte, 0 to 255. The loop skips the 0x00 that follows it.
                    if (i + 1 >= total) break;
                    i++;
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

        #endregion

        #region 拖拽相关处理函数
        protected void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a drag of the palette entry under the pointer. DoDragDrop blocks until the
            // drop finishes, so ListBox_Drop has already run when focus moves on.
            ListBox source = (ListBox)sender;
            dragSource = source;
            object data = GetDataFromListBox(dragSource, e.GetPosition(source));
            if (data != null)
            {
                // 0 tells ListBox_Drop to add a new step rather than move one.
                DropSourceType = 0;
                DragDrop.DoDragDrop(source, data, System.Windows.DragDropEffects.Move);
                Keyboard.Focus(btnFocusTarget);
            }
        }
        private static object GetDataFromListBox(ListBox source, Point point)
        {
            // Walks up from the element hit at the point until ItemContainerGenerator recognizes
            // it as an item container, then returns that item. Reaching the ListBox itself, or
            // hitting nothing, returns null; a press on empty space below the last entry is one
            // such case.
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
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

        protected void ListBox_Drop(object sender, DragEventArgs e)
        {
            // Drops are ignored while recording, and the change flag is not set.
            if (Native.isRecording) return;
            hasChangeMacroDetails = true;
            ListBox dropTarget = (ListBox)sender;
            if (DropSourceType == 0)
            {
                object data = e.Data.GetData(typeof(HotkeyMacro));
                HotkeyMacro oneMacro = (HotkeyMacro)data;

                // Palette entry 1 asks for a time and appends a delay step built from
                // Native.newTimeInterval.
                if (oneMacro.No == "1")
                {
                    MainWindow._Window1.selectOptionNo = 1;
                    Native.dropOption = 1;

                    if (this.DlgTimeForm == null)
                    {
                        this.DlgTimeForm = new DlgTime();
                    }
                    MainWindow._Window1.getMainXY();
                    this.DlgTimeForm.changePos();
                    this.DlgTimeForm.ShowDialog();

                    MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + Native.newTimeInterval.ToString() + Native.TimeStr[1], imgTime, "", ""));
                }
                else if (oneMacro.No == "2")
                {
                    // Entries 2 and 3 ask for a mouse button, and Native.isMouseLeft picks the
                    // left or right title. dropOption goes back to -1 after the dialog, and the
                    // dialog is dropped so the next use builds a new one.
                    Native.dropOption = 2;
                    if (this.MouseFormWpf == null)
                    {
                        this.MouseFormWpf = new MouseDialogWpf();
                    }
                    MainWindow._Window1.getMainXY();
                    this.MouseFormWpf.InitForm();
                    this.MouseFormWpf.ShowDialog();
                    Native.dropOption = -1;
                    if (Native.isMouseLeft)
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0], imgMouseDown, "", ""));
                    }
                    else
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2], imgMouseDown, "", ""));
                    }
                    this.MouseFormWpf = null;
                }
                else if (oneMacro.No == "3")
                {
                    Native.dropOption = 3;
                    if (this.MouseFormWpf == null)
                    {
                        this.MouseFormWpf = new MouseDialogWpf();
                    }
                    MainWindow._Window1.getMainXY();
                    this.MouseFormWpf.InitForm();
                    this.MouseFormWpf.ShowDialog();
                    Native.dropOption = -1;
                    if (Native.isMouseLeft)
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1], imgMouseUp, "", ""));
                    }
                    else
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3], imgMouseUp, "", ""));
                    }
                    this.MouseFormWpf = null;
                }

                else if (oneMacro.No == "4")
                {
                    // Entries 4 and 5 pass to the main window's keyboard dialog with
                    // selectOptionNo 4 or 5. This method adds no step for them.
                    MainWindow._Window1.selectOptionNo = 4;
                    Native.dropOption = 4;
                    MainWindow._Window1.setKeyboardDialog();
                }
                else if (oneMacro.No == "5")
                {
                    MainWindow._Window1.selectOptionNo = 5;
                    Native.dropOption = 5;
                    MainWindow._Window1.setKeyboardDialog();
                }
                else if (oneMacro.No == "6")
                {
                    // Entry 6, the wheel. Native.isKrypton is true only while its dialog is open,
                    // and isWheelUp picks MouseString[11] over MouseString[10].
                    Native.dropOption = 6;
                    Native.isKrypton = true;
                    if (this.MouseFormWpf == null)
                    {
                        this.MouseFormWpf = new MouseDialogWpf();
                    }
                    MainWindow._Window1.getMainXY();
                    this.MouseFormWpf.InitForm();
                    this.MouseFormWpf.ShowDialog();
                    Native.dropOption = -1;
                    if (Native.isWheelUp)
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[11], imgWheelUp, "", ""));
                    }
                    else
                    {
                        MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[10], imgWheelDown, "", ""));
                    }
                    this.MouseFormWpf = null;
                    Native.isKrypton = false;
                }
            }
            else
            {
                // Reorder. dropIndex is read before the removal, so a step moved down lands after
                // its target and a step moved up lands before it. With A B C D E, dropping B on E
                // gives A C D E B, and dropping E on B gives A E B C D.
                HotkeyMacro dragItem = e.Data.GetData(typeof(HotkeyMacro)) as HotkeyMacro;
                HotkeyMacro dropItem = GetObjectDataFromPoint(dropTarget, e.GetPosition(dropTarget)) as HotkeyMacro;
                if (dragItem != null && dropItem != null)
                {
                    int dropIndex = MainWindow._Window1._MacroDetails.IndexOf(dropItem);

                    MainWindow._Window1._MacroDetails.Remove(dragItem);
                    MainWindow._Window1._MacroDetails.Insert(dropIndex, dragItem);
                    listViewMacros.SelectedItem = dragItem;
                }
            }
            Native.hasChangeMacroDetails = true;
        }

        #endregion

        #region 单个item的修改和删除

        private static object GetObjectDataFromPoint(ListBox source, Point point)
        {
            // Same hit-test walk as GetDataFromListBox, returning the step under the point or
            // null.
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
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

        protected void ModifyOneMacroItem(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 响应左击，判断是否需要打开对话框修改宏的元素，并记录选中宏索引
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void listViewMacros_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click opens the editor for the selected step instead of starting a drag. A
            // single press on a step starts a move drag with DropSourceType 1, so ListBox_Drop
            // reorders the list.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                ModifyOneMacroItem();
                return;
            }

            ListBox source = sender as ListBox;
            HotkeyMacro item = GetObjectDataFromPoint(source, e.GetPosition(source)) as HotkeyMacro;
            if (item != null)
            {
                DropSourceType = 1;
                DragDrop.DoDragDrop(source, item, System.Windows.DragDropEffects.Move);
            }
        }
        /// <summary>
        /// 根据选择的宏类型，打开不同的编辑单个宏的对话框
        /// </summary>
        private void ModifyOneMacroItem()
        {
            // With no selection, no dialog opens and the macro is not marked changed.
            if (listViewMacros.SelectedIndex < 0)
            {
                return;
            }

            Native.hasChangeMacroDetails = true;
            object item = listViewMacros.SelectedItem;
            HotkeyMacro oneMacro = (HotkeyMacro)item;
            int ItemIndex = listViewMacros.SelectedIndex;

            // The step kind is set by the first title test that passes, in this order. The edited
            // step is put back at the same index by a Remove and an Insert. For a delay step, the
            // value from the time dialog replaces the old one.
            if (oneMacro.Title.IndexOf(Native.TimeStr[0]) > -1) //pause time
            {
                MainWindow._Window1.selectOptionNo = 1;
                Native.dropOption = 1;

                if (this.DlgTimeForm == null)
                {
                    this.DlgTimeForm = new DlgTime();
                }
                Native.XPos = System.Windows.Application.Current.MainWindow.Left;
                Native.YPos = System.Windows.Application.Current.MainWindow.Top;
                this.DlgTimeForm.changePos();
                this.DlgTimeForm.ShowDialog();

                MainWindow._Window1._MacroDetails.Remove(oneMacro);
                HotkeyMacro newMacro = new HotkeyMacro("", Native.TimeStr[0] + Native.newTimeInterval.ToString() + Native.TimeStr[1], imgTime, "", "");
                MainWindow._Window1._MacroDetails.Insert(ItemIndex, newMacro);
            }
            else if (oneMacro.Title.IndexOf(Native.MouseString[0]) > -1) //mouseLeftclick
            {
                // For the four click and release titles, dropOption is 2 for a press and 3 for a
                // release. Native.isMouseLeft then chooses the left or right title, so a left
                // press can become a right press.
                Native.dropOption = 2;
                if (this.MouseFormWpf == null)
                {
                    this.MouseFormWpf = new MouseDialogWpf();
                }
                Native.XPos = System.Windows.Application.Current.MainWindow.Left;
                Native.YPos = System.Windows.Application.Current.MainWindow.Top;
                this.MouseFormWpf.InitForm();
                this.MouseFormWpf.ShowDialog();
                Native.dropOption = -1;
                MainWindow._Window1._MacroDetails.Remove(oneMacro);
                HotkeyMacro newMacro;
                if (Native.isMouseLeft)
                {
                    newMacro = new HotkeyMacro("", Native.MouseString[0], imgMouseDown, "", "");
                }
                else
                {
                    newMacro = new HotkeyMacro("", Native.MouseString[2], imgMouseDown, "", "");
                }
                MainWindow._Window1._MacroDetails.Insert(ItemIndex, newMacro);
                this.MouseFormWpf = null;
            }
            else if (oneMacro.Title.IndexOf(Native.MouseString[1]) > -1) //mouseLeftrelease
            {
                Native.dropOption = 3;
                if (this.MouseFormWpf == null)
                {
                    this.MouseFormWpf = new MouseDialogWpf();
                }
                Native.XPos = System.Windows.Application.Current.MainWindow.Left;
                Native.YPos = System.Windows.Application.Current.MainWindow.Top;
                this.MouseFormWpf.InitForm();
                this.MouseFormWpf.ShowDialog();
                Native.dropOption = -1;
                MainWindow._Window1._MacroDetails.Remove(oneMacro);
                HotkeyMacro newMacro;
                if (Native.isMouseLeft)
                {
                    newMacro = new HotkeyMacro("", Native.MouseString[1], imgMouseUp, "", "");
                }
                else
                {
                    newMacro = new HotkeyMacro("", Native.MouseString[3], imgMouseUp, "", "");
                }
                MainWindow._Window1._MacroDetails.Insert(ItemIndex, newMacro);
                this.MouseFormWpf = null;
            }
            else if (oneMacro.Title.IndexOf(Native.MouseString[2]) > -1) //mouseRightclick
            {
                Native.dropOption = 2;
                if (this.MouseFormWpf == null)
                {
                    this.MouseFormWpf = new MouseDialogWpf();
                }
                Native.XPos = System.Windows.Application.Current.MainWindow.Left;
                Native.YPos = System.Windows.Application.Current.MainWindow.Top;
                this.MouseFormWpf.InitForm();
                this.MouseFormWpf.ShowDialog();
                Native.dropOption = -1;
                MainWindow._Window1._MacroDetails.Remove(oneMacro);
                HotkeyMacro newMacro;
                if (Native.isMouseLeft)
                {
                    newMacro = new HotkeyMacro("", Native.MouseString[0], imgMouseDown, "", "");
                }
                else
                {
                    newMacro = new HotkeyMacro("", Native.MouseString[2], imgMouseDown, "", "");
                }
                MainWindow._Window1._MacroDetails.Insert(ItemIndex, newMacro);
                this.MouseFormWpf = null;
            }
            else if (oneMacro.Title.IndexOf(Native.MouseString[3]) > -1) //mouseRightrelease
            {
                Native.dropOption = 3;
                if (this.MouseFormWpf == null)
                {
                    this.MouseFormWpf = new MouseDialogWpf();
                }
                Native.XPos = System.Windows.Application.Current.MainWindow.Left;
                Native.YPos = System.Windows.Application.Current.MainWindow.Top;
                this.MouseFormWpf.InitForm();
                this.MouseFormWpf.ShowDialog();
                Native.dropOption = -1;
                MainWindow._Window1._MacroDetails.Remove(oneMacro);
                HotkeyMacro newMacro;
                if (Native.isMouseLeft)
                {
                    newMacro = new HotkeyMacro("", Native.MouseString[1], imgMouseUp, "", "");
                }
                else
                {
                    newMacro = new HotkeyMacro("", Native.MouseString[3], imgMouseUp, "", "");
                }
                MainWindow._Window1._MacroDetails.Insert(ItemIndex, newMacro);
                this.MouseFormWpf = null;
            }
            else if (oneMacro.Title.IndexOf(Native.KeyboardString[1]) > -1) //keyboardkey down
            {
                // Key steps are edited by the main window's keyboard dialog, with selectOptionNo
                // 14 for a press and 15 for a release.
                MainWindow._Window1.selectOptionNo = 14;
                Native.dropOption = 14;

                MainWindow._Window1.setKeyboardDialog();

            }
            else if (oneMacro.Title.IndexOf(Native.KeyboardString[2]) > -1) //keyboardkey up
            {
                MainWindow._Window1.selectOptionNo = 15;
                Native.dropOption = 15;
                MainWindow._Window1.setKeyboardDialog();

            }
            else if ((oneMacro.Title.IndexOf("X") > -1) && (oneMacro.Title.IndexOf("Y") > -1))   //xy mouse point formWpf
            {
                // Any title containing both X and Y that passed none of the earlier tests is
                // treated as a point, and XyTimer opens its dialog 300 ms later.
                Native.dropOption = 6;
                XyTimer.Enabled = true;
            }
            return;
        }

        /// <summary>
        /// 选中宏的索引位置
        /// </summary>
        /// <returns></returns>
        public int getSelectedIndex()
        {
            // -1 when no step is selected.
            return listViewMacros.SelectedIndex;
        }

        public object getSelectedObject()
        {
            return listViewMacros.SelectedItem;
        }

        private void XyTimer_Tick(object sender, System.EventArgs e)
        {
            // Reads the selection when the timer ticks and replaces that step, at the same index,
            // with "X:<newXPos>,Y:<newYPos>" from the dialog.
            XyTimer.Enabled = false;
            if (this.XyDlgWpf == null)
            {
                this.XyDlgWpf = new XyFormWpf();
            }
            Native.XPos = System.Windows.Application.Current.MainWindow.Left;
            Native.YPos = System.Windows.Application.Current.MainWindow.Top;
            this.XyDlgWpf.InitForm();
            this.XyDlgWpf.ShowDialog();

            Native.dropOption = -1;
            string title;
            title = "X:" + Native.newXPos + ",Y:" + Native.newYPos;
            this.XyDlgWpf = null;

            object item = listViewMacros.SelectedItem;
            HotkeyMacro oneMacro = (HotkeyMacro)item;
            int ItemIndex = listViewMacros.SelectedIndex;

            MainWindow._Window1._MacroDetails.Remove(oneMacro);
            HotkeyMacro newMacro = new HotkeyMacro("", title, imgXYPoint, "", "");
            MainWindow._Window1._MacroDetails.Insert(ItemIndex, newMacro);
        }


        private void click_removeAllMacros(object sender, RoutedEventArgs e)
        {
            // Clears the collection shared with the main window, so the main window sees the empty
            // list too.
            MainWindow._Window1._MacroDetails.Clear();
            listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
            hasChangeMacroDetails = true;
            Native.hasChangeMacroDetails = true;
        }

        private void click_removeOneMacro(object sender, RoutedEventArgs e)
        {
            // -1 means nothing is selected, so nothing is removed.
            if (listViewMacros.SelectedIndex < 0)
            {
                return;
            }
            object item = listViewMacros.SelectedItem;
            HotkeyMacro oneMacro = (HotkeyMacro)item;

            MainWindow._Window1._MacroDetails.Remove(oneMacro);
            hasChangeMacroDetails = true;
            Native.hasChangeMacroDetails = true;
        }

        #endregion

        #region expander

        private void g_no1b_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Blocks the main window, then applies the run-mode change one second later through a
            // DispatcherTimer, whose tick releases the block. Each press creates a new timer.
            MainWindow._Window1.setBlock(true);

            TimerClockb = new DispatcherTimer();
            TimerClockb.Interval = new TimeSpan(0, 0, 1);
            TimerClockb.IsEnabled = true;
            processTimer = true;
            TimerClockb.Tick += new System.EventHandler(this.TimerClockb_Tick);
        }
        private void TimerClockb_Tick(object sender, EventArgs e)
        {
            processTimer = false;
            TimerClockb.IsEnabled = false;
            // Slides the strip up one row and steps optionRun through 0, 1, 2 and back to 0. The
            // label from below becomes the shown one and the next mode's name goes below it, so
            // the shown label stays RunModeStr[optionRun].
            no_1b.Text = no_2b.Text;
            int offset = -105 - 70 * (offsetNob - 1);
            MovingGridb.Margin = new Thickness(-5, offset, 5, 0);
            offsetNob++;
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
            // The main window gets the new value at once, and the save methods send it again.
            MainWindow._Window1.optionRun = optionRun;
            MainWindow._Window1.setBlock(false);
        }

        private void g_no1a_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same one-second pattern as g_no1b_MouseDown, here for the time mode.
            MainWindow._Window1.setBlock(true);
            TimerClocka = new DispatcherTimer();
            TimerClocka.Interval = new TimeSpan(0, 0, 1);
            TimerClocka.IsEnabled = true;
            processTimer = true;
            TimerClocka.Tick += new System.EventHandler(this.TimerClocka_Tick);
        }
        private void TimerClocka_Tick(object sender, EventArgs e)
        {
            processTimer = false;
            TimerClocka.IsEnabled = false;
            no_1a.Text = no_2a.Text;
            int offset = -105 - 70 * (offsetNoa - 1);
            MovingGrida.Margin = new Thickness(0, offset, -15, 0);
            offsetNoa++;
            // Steps optionTimePeriod through 0, 1, 2 and back to 0. The shown label becomes
            // TimeIntervalStr[(p + 1) % 3], so moving to 1 shows TimeIntervalStr[2] with
            // TimeIntervalStr[0] below it.
            switch (optionTimePeriod)
            {
                case 0:
                    no_2a.Text = Native.TimeIntervalStr[0];
                    optionTimePeriod = 1;
                    Native.isRecordPeriodTime = true; //Period Time
                    break;
                case 1:
                    no_2a.Text = Native.TimeIntervalStr[1];
                    optionTimePeriod = 2;
                    Native.isRecordPeriodTime = false;//relative last mouse time
                    break;
                case 2:
                    no_2a.Text = Native.TimeIntervalStr[2];
                    optionTimePeriod = 0;
                    Native.isRecordPeriodTime = true; //	Keyboard Relative time  OR Mouse Absolute time；//

                    break;
            }
            MainWindow._Window1.optionTimePeriod = optionTimePeriod;
            // Period 1 also opens the time dialog immediately and stores its value in the main
            // window's NewPeriodTime. Periods 0 and 2 set isRecordPeriodTime to true and false, as
            // the first switch already did.
            switch (optionTimePeriod)
            {
                case 0://relative recording last mouse time
                    Native.isRecordPeriodTime = true;
                    break;
                case 1: //set time period
                    Native.dropOption = 1;
                    if (this.DlgTimeForm == null)
                    {
                        this.DlgTimeForm = new DlgTime();
                    }
                    Native.XPos = System.Windows.Application.Current.MainWindow.Left;
                    Native.YPos = System.Windows.Application.Current.MainWindow.Top;
                    this.DlgTimeForm.changePos();
                    this.DlgTimeForm.ShowDialog();
                    MainWindow._Window1.NewPeriodTime = Native.newTimeInterval.ToString();
                    break;
                case 2: //absolute time
                    Native.isRecordPeriodTime = false;
                    break;
            }
            MainWindow._Window1.setBlock(false);
        }


        private void g_no1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same one-second pattern, here for the recording input source.
            MainWindow._Window1.setBlock(true);
            TimerClock = new DispatcherTimer();
            TimerClock.Interval = new TimeSpan(0, 0, 1);
            TimerClock.IsEnabled = true;
            processTimer = true;
            TimerClock.Tick += new System.EventHandler(this.TimerClock_Tick);
        }
        private void TimerClock_Tick(object sender, EventArgs e)
        {
            processTimer = false;
            TimerClock.IsEnabled = false;
            no_1.Text = no_2.Text;
            int offset = -105 - 70 * (offsetNo - 1);
            MovingGrid.Margin = new Thickness(0, offset, -5, 0);
            offsetNo++;
            // From the start value 1, each press steps the mode 1, 2, 4 and back to 1, showing
            // kmString[0], [1] and [2] in turn.
            switch (optionKeyboardMouse)
            {
                case 0:
                    no_2.Text = Native.KeyboardMouseXYStr[2];
                    optionKeyboardMouse = 1;
                    break;
                case 1:
                    no_2.Text = Native.kmString[2];
                    optionKeyboardMouse = 2;
                    break;
                case 2:
                    no_2.Text = Native.kmString[0];
                    optionKeyboardMouse = 4;
                    break;
                case 3:
                    no_2.Text = Native.KeyboardMouseXYStr[0];
                    optionKeyboardMouse = 4;
                    break;
                case 4:
                    no_2.Text = Native.kmString[1];
                    optionKeyboardMouse = 1;
                    break;
            }
            // recordInputOption takes the mode number, except that modes 0 and 1 both give 0.
            switch (optionKeyboardMouse)
            {
                case 0:	//Recording Keyboard & Mouse & XY Point
                    // bRecordMousePoint is true for modes 0, 2 and 3 and false for modes 1 and 4.
                    // Record_click clears it again on every press.
                    MainWindow._Window1.bRecordMousePoint = true;
                    Native.recordInputOption = 0;
                    break;
                case 1:	//Recording Only Keyboard & Mouse
                    MainWindow._Window1.bRecordMousePoint = false;
                    Native.recordInputOption = 0;
                    break;
                case 2:	//Recording Only Mouse
                    MainWindow._Window1.bRecordMousePoint = true;
                    Native.recordInputOption = 2;
                    break;
                case 3:	//Recording Only XY Point
                    MainWindow._Window1.bRecordMousePoint = true;
                    Native.recordInputOption = 3;
                    break;
                case 4:	//Recording Only Keyboard
                    MainWindow._Window1.bRecordMousePoint = false;
                    Native.recordInputOption = 4;
                    break;
            }
            MainWindow._Window1.optionKeyboardMouse = optionKeyboardMouse;
            MainWindow._Window1.setBlock(false);
        }

        #endregion

        /// <summary>
        /// 返回宏主界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void back_click(object sender, RoutedEventArgs e)
        {
            // Blocks the main window before goBack leaves this page. No save happens here.
            MainWindow._Window1.setBlock(true);
            MainWindow._Window1.goBack();
        }
    }
}
