/*
 * Backs a WPF user control that assigns the key chosen in Native.now25Index to a basic function, a
 * stored macro, one of four fixed entries, or one of eight app-launch slots. State is shared
 * through static Native fields and the MainWindow._Window1 instance. Every assignment path calls
 * setView(1) and tabchange(1), and Native.afterAssign is left true once the assignment succeeds.
 * App slots are kept in two XML files in the working directory: Hotkey.xml holds App and Enable
 * under IDs 93–100, and IconPicsData.xml holds PicPath under IDs 92–99. Native.IconPath caches
 * each PicPath by its element's position, and after a slot is assigned or cleared
 * MacroHubShortcut.exe is launched.
 */
namespace ObvoTra
{
    using MouseKeyboardActivityMonitor;
    using MouseKeyboardActivityMonitor.WinApi;
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Management;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml;
    using System.Windows.Interop;
    using System.Timers;
    using System.Drawing.Drawing2D;
    using System.Linq;

    public partial class HotkeyMacroX7 : UserControl
    {
        /// <summary>
        /// Created on the first app-slot browse in GetExeBatFile and reused for every later browse.
        /// </summary>
        private OpenFile OpenFileForm;
        /// <summary>
        /// One-shot timer: OnLoad starts it and the first Tick stops it, so it swaps the basics
        /// list source exactly once per load.
        /// </summary>
        private System.Windows.Forms.Timer basicsTimer;

        public HotkeyMacroX7()
        {
            this.InitializeComponent();
            // Tab headers come from shared Native strings rather than from the XAML.
            this.tabBasics.Header = Native.ModeStr[0];
            this.tabMacros.Header = Native.ModeStr[1];
            this.tabPage3.Header = Native.appStr;
            // A WinForms timer raises Tick on the thread that created it, which here is the UI
            // thread, so the handler may touch listBoxBasics directly.
            basicsTimer = new System.Windows.Forms.Timer();
            basicsTimer.Interval = 700;
            basicsTimer.Tick += new System.EventHandler(this.basicsTimer_Tick);
        }

        private void OnLoad(object sender, System.Windows.RoutedEventArgs e)
        {
            // Keeps the previous page index before marking this control as page 11, so whatever
            // reads lastSelectedIndex can tell where the user came from.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 11;
            
            // The basics list starts out bound to _BasicsFront, and basicsTimer rebinds it to
            // _Basics 700 ms after load.
            this.listBoxBasics.ItemsSource = MainWindow._Window1._BasicsFront;
            this.listBoxMacros.ItemsSource = MainWindow._Window1._Macros;
           
            btnSetting.FontSize = 12;
            btnSetting.FontFamily = new System.Windows.Media.FontFamily("Courier New");
            // The four fan-mode grids stay visible only when macro slot 88, the slot that
            // Hotkey_double_click89 fills, is named "qui."; any other name hides all four.
            if (MainWindow._Window1.parseMacroName(Native.StructMacro[88].MacroListString) != "qui.")
            {
                gridStealth.Visibility = System.Windows.Visibility.Hidden;
                gridAutoLow.Visibility = System.Windows.Visibility.Hidden;
                gridAutoHigh.Visibility = System.Windows.Visibility.Hidden;
                gridMax.Visibility = System.Windows.Visibility.Hidden;
            }

            // Macro keys are switched on and the main window's toggle button is hidden for as long
            // as this page is shown.
            Native.MacrokeysEnabled = true;
            MainWindow._Window1.showToggleButton(false);

            // On the isP64 layout the tab area grows to 500x500, is pulled up by 150, and all
            // eight tile images are resized to 80x80.
            if (MainWindow._Window1.isP64)
            {
                tab_HksMas.Height = 500;
                tab_HksMas.Width = 500;
                tab_HksMas.Margin = new Thickness(0, -150, 0, 0);
                img1.Width = 80;
                img1.Height = 80;
                img2.Width = 80;
                img2.Height = 80;
                img3.Width = 80;
                img3.Height = 80;
                img4.Width = 80;
                img4.Height = 80;
                img5.Width = 80;
                img5.Height = 80;
                img6.Width = 80;
                img6.Height = 80;
                img7.Width = 80;
                img7.Height = 80;
                img8.Width = 80;
                img8.Height = 80;
            }
            // Started last, so the 700 ms countdown begins only after the lists are bound.
            basicsTimer.Enabled = true;
        }
        private void basicsTimer_Tick(System.Object sender, System.EventArgs e)
        {
            // Disabling first makes the timer fire only once, however long the rebinding takes.
            basicsTimer.Enabled = false;
            this.listBoxBasics.ItemsSource = MainWindow._Window1._Basics;
        }
        private void tab_changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Tab 2 holds the app slots, so their icons are reloaded from Native.IconPath every
            // time that tab is chosen.
            if (mainTab1.SelectedIndex == 2)
               getAppIcons();

            // Keeps the content tab control in step with the header tab control, position for
            // position.
            this.tab_HksMas.SelectedIndex = this.mainTab1.SelectedIndex;
        }

        /// <summary>
        /// Lets other code switch pages the same way tab_changed does, including the icon refresh
        /// for page 2.
        /// </summary>
        public void setPageIndex(int index)
        {
            if (index == 2)
                getAppIcons();

            this.tab_HksMas.SelectedIndex = index;
        }

        /// <summary>
        /// Fills tiles appPic1–appPic8 from Native.IconPath[92..99], so cache slot 92 feeds tile 1
        /// and slot 99 feeds tile 8. A slot is shown only when its path is longer than 5 characters
        /// and the file exists. The "null" text that clearAppMacro stores is 4 characters long, so
        /// a cleared slot fails the check. Tiles that fail are left as they are and never reset
        /// here.
        /// </summary>
        private void getAppIcons()
        {
            BitmapImage bi = null;
            for (int i = 92; i < 100; i ++)
            {
                // The length test runs first, so File.Exists is called only for paths longer than
                // 5 characters.
                if ((Native.IconPath[i].Length > 5) && (System.IO.File.Exists(Native.IconPath[i])))
                {
                    bi = new BitmapImage(new Uri(Native.IconPath[i]));
                    switch (i)
                    {
                        case 92:
                            appPic1.Source = bi;
                            appClose1.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 93:
                            appPic2.Source = bi;
                            appClose2.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 94:
                            appPic3.Source = bi;
                            appClose3.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 95:
                            appPic4.Source = bi;
                            appClose4.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 96:
                            appPic5.Source = bi;
                            appClose5.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 97:
                            appPic6.Source = bi;
                            appClose6.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 98:
                            appPic7.Source = bi;
                            appClose7.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 99:
                            appPic8.Source = bi;
                            appClose8.Visibility = System.Windows.Visibility.Visible;
                            break;
                    }
                }
            }
        }

        private void listBoxMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Maps a position in the basics list (0–42) to a function number through a fixed table.
        /// Any other position returns 0, and several positions share a number, for example 32 and
        /// 33 both give 1.
        /// </summary>
        private int translateBasicIndex(int index)
        {
            int no = 0;
            switch (index)
            {
                case 0:     //"全鍵無訊號","Mute all keys" 
                    no = 5;
                    break;
                case 1:     //"單上鍵無訊號","Solo key UP"
                    no = 6;
                    break;
                case 2:     //"單下鍵無訊號","Solo key DOWN"
                    no = 9;
                    break;
                case 3:     //"A+轉鈕音量減(系統)","Knob up: System volume decreasing"
                    no = 11;
                    break;
                case 4:     //"A+轉鈕音量增(系統)","Knob down: System volume inreasing"
                    no = 12;
                    break;
                case 5:    //"A+轉鈕音量減(遊戲)","Knob up: Game volume decreasing"
                    no = 13;
                    break;
                case 6:    //"A+轉鈕音量增(遊戲)","Knob down: Game volume increasing"
                    no = 14;
                    break;
                case 7:    //"A+轉鈕音量減(網頁)","Knob up: Web volume decreasing"
                    no = 15;
                    break;
                case 8:    //"A+轉鈕音量增(網頁)","Knob down:Web volume increasing"
                    no = 16;
                    break;
                case 9:    //"A+轉鈕音量減(語音)","Knob up: Voice volume decreasing"
                    no = 17;
                    break;
                case 10:    //"A+轉鈕音量增(語音)","Knob down: Voice volume increaseing"
                    no = 18;
                    break;
                case 11:    //"A+轉鈕音量減(聊天)","Knob up: Chat volume decreasing"
                    no = 19;
                    break;
                case 12:     //"A+轉鈕音量增(聊天)","Knob down: Chat volume increasing"
                    no = 21;
                    break;
                case 13:     //"A+轉鈕音量減(多媒體)","Knob up: Multimedia volume decreasing"
                    no = 20;
                    break;
                case 14:    //"A+轉鈕音量增(多媒體)","Knob down: Multimedia volume increasing"
                    no = 22;
                    break;
                case 15:    //"A+轉鈕音量減(音樂)","Knob up: Music volume decreasing."
                    no = 23;
                    break;
                case 16:    //"A+轉鈕音量增(音樂)","Knob down: Music volume increasing"
                    no = 24;
                    break;
                case 17:    //"A+轉鈕音量減(麥克風)","Knob up: Mic volume decreasing"
                    no = 25;
                    break;
                case 18:    //"A+轉鈕音量增(麥克風)","Knob down: Mic volume increasing"
                    no = 30;
                    break;
                case 19:    //"A+轉鈕開啟音量介面","Knob click: Open audio panel"
                    no = 31;
                    break;
                case 20:    //"A+轉鈕LED燈效","Knob click: LED lighting effect"
                    no = 32;
                    break;
                case 21:    //"A+轉鈕LED亮度","Knob click: LED lighting intensity"
                    no = 33;
                    break;
                case 22:    //"A+轉鈕LED速度","Knob click: LED lighting speed"
                    no = 34;
                    break;
                case 23:    //"A+轉鈕LED顏色","Knob click: LED color adjustment"
                    no = 25;
                    break;
                case 24:    //"A+轉鈕HUB音量","Knob click: Adjust HUB Master Volume"
                    no = 36;
                    break;
                case 25:    //"A+轉鈕呼吸燈特效HUB","Knob up: LED lighting intensity (Breath Effect)"
                    no = 37;
                    break;
                case 26:    //"A+轉鈕呼吸燈特效HUB","Knob down: LED lighting speed (Breath Effect)"
                    no = 38;
                    break;
                case 27:    //"A+轉鈕開啟聽室","Knob click: Open music room"
                    no = 40;
                    break;

                case 28:    //"貓耳開關","Function key: Audio control"
                    no = 6;
                    break;
                case 29:    //"貓耳上外觀","Function key (push up): LEDs off"
                    no = 8;
                    break;
                case 30:    //"貓耳置中外觀","Function key (center): LED lighting effect"
                    no = 0;
                    break;
                case 31:    //"靜音(網頁)","Mute (web)"
                    no = 2;
                    break;
                case 32:    //"A+上捲前一頁","Scroll up (forward)"
                    no = 1;
                    break;
                case 33:    //"A+下捲回一頁","Scroll down (backward)"
                    no = 1;
                    break;
                case 34:    //"A+左鍵減速","Left button: Speed down"
                    no = 7;
                    break;
                case 35:    //"A+右鍵增速","Right button: Speed up"
                    no = 7;
                    break;
                case 36:    //"A+貓耳開關關閉燈光","Function key: Turn off LEDs"
                    no = 2;
                    break;
                case 37:    //"A+貓耳上外觀關閉燈光","Function key (push up): Turn off LEDs"
                    no = 9;
                    break;
                case 38:    // "A+貓耳開呼吸燈2","Function key: Breath Lighting (type 2)"
                    no = 26;
                    break;
                case 39:    //"A+貓耳開呼吸燈1","Function key: Breath Lighting (type 1)"
                    no = 29;
                    break;
                case 40:    //"A+貓耳開彩虹色","Function key: Open the rainbow"
                    no = 27;
                    break;
                case 41:    //"A+貓耳開單色","Function key: Single color"
                    no = 28;
                    break;
                case 42:    //"A+貓耳切換偵錯模式","Function key (push up):Switch to Debugging Mode"
                    no = 40;
                    break;
            }
            return no;
        }

        private void listBoxBasics_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only on a left double-click; single clicks just move the selection.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                // Set before the calls so it is already true while they run. The catch turns it
                // back off, so it stays true only when the save and the page switch all succeed.
                Native.afterAssign = true;
                try
                {
                    // Basics position 27 is sent to empty_X7_hotkey instead of save_X7_hotkey;
                    // every other position is saved as a hotkey for the current key and id.
                    if (listBoxBasics.SelectedIndex == 27)
                        MainWindow._Window1.empty_X7_hotkey(Native.now25Index, listBoxBasics.SelectedIndex, Native.currentId);
                    else
                        MainWindow._Window1.save_X7_hotkey(Native.now25Index, listBoxBasics.SelectedIndex, Native.currentId);

                    // Returns to view 1 and tab 1 once the key has its new assignment.
                    MainWindow._Window1.setView(1);
                    MainWindow._Window1.tabchange(1);

                }
                catch
                {
                    // Any exception from the calls above ends here, and the key is then not marked
                    // as assigned.
                    Native.afterAssign = false;
                }
            }
        }

        
        private void listBoxMacros_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same double-click gate as the basics list.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                Native.afterAssign = true;
                try
                {
                    // A macro slot whose parsed name is empty is not saved, but the page still
                    // switches back. An exception while reading the slot lands in the catch and
                    // clears afterAssign.
                    if (MainWindow._Window1.parseMacroName(Native.StructMacro[listBoxMacros.SelectedIndex].MacroListString) != "")
                        MainWindow._Window1.save_X7_macro(Native.now25Index, listBoxMacros.SelectedIndex, Native.currentId);

                    MainWindow._Window1.setView(1);
                    MainWindow._Window1.tabchange(1);

                }
                catch
                {
                    Native.afterAssign = false;
                }
            }
        }

        private void Basic_change_focus(object sender, MouseButtonEventArgs e)
        {
        }

        private void Macro_change_focus(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Sets the Enable text of the Hotkey.xml entry whose ID matches macroIndexNo, then turns
        /// the main window's toggle on. Only the first matching entry changes. If nothing matches,
        /// the file is still saved unchanged and the toggle is still forced on.
        /// </summary>
        private void WriteHotkeyXmlEnable(string truefalse, int macroIndexNo)
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, the document loads without fetching any external resources it
            // refers to.
            xml.XmlResolver = null;
            xml.Load("Hotkey.xml");
            // Every child of the root Company element is cast to XmlElement, so the file must hold
            // only element children there.
            XmlNodeList xnList = xml.SelectSingleNode("Company").ChildNodes;
            foreach (XmlNode xn in xnList)
            {
                XmlElement xe = (XmlElement)xn;
                // IDs are compared as text, so an entry written with a leading zero or with spaces
                // would not match.
                if (xe.GetAttribute("ID") == macroIndexNo.ToString())
                {
                    XmlNodeList xnl = xe.ChildNodes;     //開始查找得到元素的子節點
                    foreach (XmlNode xn1 in xnl)
                    {
                        XmlElement xe2 = (XmlElement)xn1;
                        // Stops at the first child named Enable, so only that one child changes.
                        if (xe2.Name == "Enable")
                        {
                            xe2.InnerText = truefalse;
                            break;
                        }
                    }
                    break;
                }
            }
            // The whole document is rewritten, even when no entry matched.
            xml.Save("Hotkey.xml");                  //保存成xml文件 
            MainWindow._Window1.forceToggleButtonOn();
        }

        private void SetExeBatMacro(int fileNo, string picPath)
        {
            // The 91 is overwritten at once by fileNo, which the callers pass as their own number
            // minus one. The handler for 93, for example, saves macro index 92. GetIconPath then
            // reloads the icon cache after the save.
            int no = 91;

            //Set IndexOfHotkeyMacro to start from 0 
            no = fileNo;
            //Save app start data to Struct Data
            MainWindow._Window1.save_X7_macro(Native.now25Index, no, Native.currentId);
            //Update hotkey icon picture
            GetIconPath();

            // The key is flagged as a macro key, and both index arrays store fileNo + 1, which is
            // the calling handler's own number. The handler for 93 passes 92, so 93 is stored.
            Native.IsMacro[Native.now25Index] = true;             //This Key is a Macro Key
            Native.IndexOfHotkeyMacro[Native.now25Index] = fileNo + 1;                  //btnMacroIndex[i] is the correct start from 0
            Native.btnMacroIndex[Native.now25Index] = fileNo + 1;
        }

        /// <summary>
        /// Reloads all of Native.IconPath from IconPicsData.xml without writing the file.
        /// Native.IconPath must have room for every child of Company.
        /// </summary>
        public static void GetIconPath()
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load("IconPicsData.xml");
            // Every child is cast to XmlElement, so comments or text directly under Company would
            // make the cast fail.
            XmlNodeList xnList = xml.SelectSingleNode("Company").ChildNodes;
            // Same positional fill as in UpdateIconPath: the n-th child of Company lands in
            // Native.IconPath[n], whatever its ID says.
            int n = 0;
            foreach (XmlNode xn in xnList)
            {
                XmlElement xe = (XmlElement)xn;
                XmlNodeList xnl = xe.ChildNodes;     //開始查找得到元素的子節點  
                foreach (XmlNode xn1 in xnl)
                {
                    XmlElement xe2 = (XmlElement)xn1;
                    // An element with no PicPath leaves its cache slot unchanged, and one with
                    // several PicPath children keeps the last.
                    if (xe2.Name == "PicPath")
                        Native.IconPath[n] = xe2.InnerText;
                }
                // n grows once per child element, matched or not, so the positions stay aligned
                // with document order.
                n++;
            }
        }

        /// <summary>
        /// Fixed entry 89: no file is picked. Macro slot 88 is assigned, the same slot OnLoad
        /// checks for "qui.".
        /// </summary>
        private void Hotkey_double_click89(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                // SetExeBatMacro gets fileNo - 1 (88) and stores 89 in the key's index arrays.
                int fileNo = 89;
                string filname = Path.Combine(Environment.CurrentDirectory, "pics", "fan-control_quiet.png");

                SetExeBatMacro(fileNo - 1, filname);
                Native.afterAssign = true;
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// Fixed entry 90: assigns macro slot 89 the same way as entry 89.
        /// </summary>
        private void Hotkey_double_click90(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 90;
                string filname = Path.Combine(Environment.CurrentDirectory, "pics", "fan-control_normal.png");

                SetExeBatMacro(fileNo - 1, filname);
                Native.afterAssign = true;
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// Fixed entry 91: assigns macro slot 90.
        /// </summary>
        private void Hotkey_double_click91(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 91;
                string filname = Path.Combine(Environment.CurrentDirectory, "pics", "fan-control_gaming.png");

                SetExeBatMacro(fileNo - 1, filname);
                Native.afterAssign = true;
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// Fixed entry 92: assigns macro slot 91. Unlike entries 93–100 it does not touch
        /// Hotkey.xml or start MacroHubShortcut.exe.
        /// </summary>
        private void Hotkey_double_click92(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 92;
                string filname = Path.Combine(Environment.CurrentDirectory, "pics", "system-gauge.png");

                SetExeBatMacro(fileNo - 1, filname);
                Native.afterAssign = true;
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// Assigns the first app slot to the current key. Hotkey.xml is addressed by ID 93, while
        /// macro and icon data use index 92, one lower.
        /// </summary>
        private void Hotkey_double_click93(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 93;        //run exe, bat index from 92
                Native.afterAssign = true;

                // Built from the working directory as Data\93.png and passed along to
                // SetExeBatMacro.
                string filname = Path.Combine(Environment.CurrentDirectory, "Data\\" + fileNo.ToString() + ".png");
                SetExeBatMacro(fileNo - 1, filname);

                // Turns on Hotkey.xml entry 93, which is the ID clearAppMacro(92) turns off again.
                WriteHotkeyXmlEnable("true", fileNo);
                // Starts MacroHubShortcut.exe from the working directory once the XML change is
                // saved.
                System.Diagnostics.Process.Start("MacroHubShortcut.exe");
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// A double-click on the first app tile opens the file picker only while the tile has no
        /// image. A filled tile must be cleared with its close button first.
        /// </summary>
        private void App_double_click93(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                // Looked up by the name declared in the XAML; the handler does not check the
                // result for null.
                Image appImage = (Image)FindName("appPic1");
                if (appImage.Source != null)
                    return;
                GetExeBatFile(93);  //Exe start from 93 - 100
            }
        }

        /// <summary>
        /// Clears the first app slot at index 92: first in the main window's data, then in this
        /// control's XML, tile and helper process.
        /// </summary>
        private void clearApp93(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.clearApp(92);
            clearAppMacro(92);
        }

        /// <summary>
        /// Undoes an app slot: stores "null" as the slot's PicPath, resets its tile, turns off its
        /// Hotkey.xml entry and restarts MacroHubShortcut.exe. macroIndex must be 92–99; any other
        /// value still updates the XML but changes no tile.
        /// </summary>
        private void clearAppMacro(int macroIndex)
        {
            // UpdateIconPath also reloads Native.IconPath and rebuilds the macro list, so the
            // cleared slot reaches both caches before the tile is reset.
            UpdateIconPath("null", macroIndex);     //UnHardCode

            switch (macroIndex)
            {
                case 92:
                    appPic1.Source = null;
                    appClose1.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 93:
                    appPic2.Source = null;
                    appClose2.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 94:
                    appPic3.Source = null;
                    appClose3.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 95:
                    appPic4.Source = null;
                    appClose4.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 96:
                    appPic5.Source = null;
                    appClose5.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 97:
                    appPic6.Source = null;
                    appClose6.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 98:
                    appPic7.Source = null;
                    appClose7.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 99:
                    appPic8.Source = null;
                    appClose8.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
            // Hotkey.xml IDs sit one above the macro index, so clearing 92 disables ID 93.
            WriteHotkeyXmlEnable("false", macroIndex + 1);     //Clear ListBox Index = appNo
            System.Diagnostics.Process.Start("MacroHubShortcut.exe");
        }
        /// <summary>
        /// Same steps as Hotkey_double_click93 for the second app slot: macro index 93, Hotkey.xml
        /// ID 94, icon Data\94.png.
        /// </summary>
        private void Hotkey_double_click94(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                Native.afterAssign = true;

                int fileNo = 94;
                string filname = Path.Combine(Environment.CurrentDirectory, "Data\\" + fileNo.ToString() + ".png");
                SetExeBatMacro(fileNo - 1, filname);

                WriteHotkeyXmlEnable("true", fileNo);
                System.Diagnostics.Process.Start("MacroHubShortcut.exe");
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);

            }
        }

        /// <summary>
        /// Picker for the second tile (appPic2). It is shown only while the tile is empty, and the
        /// result goes to GetExeBatFile(94).
        /// </summary>
        private void App_double_click94(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                Image appImage = (Image)FindName("appPic2");
                if (appImage.Source != null)
                    return;
                GetExeBatFile(94);  //Exe start from 93 - 100
            }
        }

        /// <summary>
        /// Clears the second app slot at index 93 and disables Hotkey.xml ID 94.
        /// </summary>
        private void clearApp94(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.clearApp(93);
            clearAppMacro(93);
        }

        /// <summary>
        /// Third app slot: macro index 94, Hotkey.xml ID 95.
        /// </summary>
        private void Hotkey_double_click95(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 95;
                Native.afterAssign = true;

                string filname = Path.Combine(Environment.CurrentDirectory, "Data\\" + fileNo.ToString() + ".png");
                SetExeBatMacro(fileNo - 1, filname);

                WriteHotkeyXmlEnable("true", fileNo);
                System.Diagnostics.Process.Start("MacroHubShortcut.exe");
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// Picker for the third tile (appPic3), which feeds slot 95.
        /// </summary>
        private void App_double_click95(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                Image appImage = (Image)FindName("appPic3");
                if (appImage.Source != null)
                    return;
                GetExeBatFile(95);  //Exe start from 93 - 100
            }
        }

        /// <summary>
        /// Clears index 94 and disables Hotkey.xml ID 95.
        /// </summary>
        private void clearApp95(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.clearApp(94);
            clearAppMacro(94);
        }

        /// <summary>
        /// Fourth app slot: macro index 95, Hotkey.xml ID 96.
        /// </summary>
        private void Hotkey_double_click96(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 96;
                Native.afterAssign = true;

                string filname = Path.Combine(Environment.CurrentDirectory, "Data\\" + fileNo.ToString() + ".png");
                SetExeBatMacro(fileNo - 1, filname);

                WriteHotkeyXmlEnable("true", fileNo);
                System.Diagnostics.Process.Start("MacroHubShortcut.exe");
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// Picker for the fourth tile (appPic4), which feeds slot 96.
        /// </summary>
        private void App_double_click96(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                Image appImage = (Image)FindName("appPic4");
                if (appImage.Source != null)
                    return;
                GetExeBatFile(96);  //Exe start from 93 - 100
            }
        }

        /// <summary>
        /// Clears index 95 and disables Hotkey.xml ID 96.
        /// </summary>
        private void clearApp96(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.clearApp(95);
            clearAppMacro(95);
        }

        /// <summary>
        /// Fifth app slot: macro index 96, Hotkey.xml ID 97.
        /// </summary>
        private void Hotkey_double_click97(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 97;
                Native.afterAssign = true;

                string filname = Path.Combine(Environment.CurrentDirectory, "Data\\" + fileNo.ToString() + ".png");
                SetExeBatMacro(fileNo - 1, filname);

                WriteHotkeyXmlEnable("true", fileNo);
                System.Diagnostics.Process.Start("MacroHubShortcut.exe");
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// Picker for the fifth tile (appPic5), which feeds slot 97.
        /// </summary>
        private void App_double_click97(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                Image appImage = (Image)FindName("appPic5");
                if (appImage.Source != null)
                    return;
                GetExeBatFile(97);  //Exe start from 93 - 100
            }
        }

        /// <summary>
        /// Clears index 96 and disables Hotkey.xml ID 97.
        /// </summary>
        private void clearApp97(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.clearApp(96);
            clearAppMacro(96);
        }

        /// <summary>
        /// Sixth app slot: macro index 97, Hotkey.xml ID 98.
        /// </summary>
        private void Hotkey_double_click98(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 98;
                Native.afterAssign = true;

                string filname = Path.Combine(Environment.CurrentDirectory, "Data\\" + fileNo.ToString() + ".png");
                SetExeBatMacro(fileNo - 1, filname);

                WriteHotkeyXmlEnable("true", fileNo);
                System.Diagnostics.Process.Start("MacroHubShortcut.exe");
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }

        }

        /// <summary>
        /// Picker for the sixth tile (appPic6), which feeds slot 98.
        /// </summary>
        private void App_double_click98(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                Image appImage = (Image)FindName("appPic6");
                if (appImage.Source != null)
                    return;
                GetExeBatFile(98);  //Exe start from 93 - 100
            }
        }

        /// <summary>
        /// Clears index 97 and disables Hotkey.xml ID 98.
        /// </summary>
        private void clearApp98(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.clearApp(97);
            clearAppMacro(97);
        }

        /// <summary>
        /// Seventh app slot: macro index 98, Hotkey.xml ID 99.
        /// </summary>
        private void Hotkey_double_click99(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 99;
                Native.afterAssign = true;

                string filname = Path.Combine(Environment.CurrentDirectory, "Data\\" + fileNo.ToString() + ".png");
                SetExeBatMacro(fileNo - 1, filname);

                WriteHotkeyXmlEnable("true", fileNo);
                System.Diagnostics.Process.Start("MacroHubShortcut.exe");
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// Picker for the seventh tile (appPic7), which feeds slot 99.
        /// </summary>
        private void App_double_click99(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                Image appImage = (Image)FindName("appPic7");
                if (appImage.Source != null)
                    return;
                GetExeBatFile(99);  //Exe start from 93 - 100
            }
        }

        /// <summary>
        /// Clears index 98 and disables Hotkey.xml ID 99.
        /// </summary>
        private void clearApp99(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.clearApp(98);
            clearAppMacro(98);
        }

        /// <summary>
        /// Eighth and last app slot: macro index 99, Hotkey.xml ID 100.
        /// </summary>
        private void Hotkey_double_click100(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                int fileNo = 100;
                Native.afterAssign = true;

                string filname = Path.Combine(Environment.CurrentDirectory, "Data\\" + fileNo.ToString() + ".png");
                SetExeBatMacro(fileNo - 1, filname);

                WriteHotkeyXmlEnable("true", fileNo);
                System.Diagnostics.Process.Start("MacroHubShortcut.exe");
                MainWindow._Window1.setView(1);
                MainWindow._Window1.tabchange(1);
            }
        }

        /// <summary>
        /// Picker for the eighth tile (appPic8), which feeds slot 100.
        /// </summary>
        private void App_double_click100(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                Image appImage = (Image)FindName("appPic8");
                if (appImage.Source != null)
                    return;
                GetExeBatFile(100);  //Exe start from 93 - 100
            }
        }

        /// <summary>
        /// Clears index 99 and disables Hotkey.xml ID 100.
        /// </summary>
        private void clearApp100(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.clearApp(99);
            clearAppMacro(99);
        }

        /// <summary>
        /// Lets the user pick a program for app slot appNo (93–100). It saves the program's icon as
        /// a 32x32 PNG under Data, writes the program path into Hotkey.xml, shows the icon on the
        /// matching tile, and stores a short macro name plus the icon path under index appNo - 1. A
        /// cancelled or empty pick returns before any file is touched.
        /// </summary>
        private void GetExeBatFile(int appNo)
        {
            // The main window's position is stored in shared Native fields just before the dialog
            // is positioned.
            Native.XPos = Application.Current.MainWindow.Left;
            Native.YPos = Application.Current.MainWindow.Top;
            string filename = "";
            // Cleared first, so a dialog closed without a choice leaves it empty and the length
            // check below ends the method.
            Native.importFileName = "";

            // DialogType is "exe" only while the modal dialog is open and is reset as soon as
            // ShowDialog returns.
            Native.DialogType = "exe";
            if (OpenFileForm == null)
                OpenFileForm = new OpenFile();
            OpenFileForm.changePos();
            OpenFileForm.ShowDialog();
            Native.DialogType = "";

            if (Native.importFileName.Length < 1)
                return;
            
            filename = Native.importFileName;
            appNo.ToString();

            // Any pick whose path contains this text is replaced by the copy of that program in
            // the current directory.
            if (filename.Contains("GfxUIEx"))
                filename = System.IO.Directory.GetCurrentDirectory() + "\\GfxUIEx.exe";

            // Takes the icon Windows associates with the file, so shortcuts and scripts get an
            // icon as well. A path with no file behind it makes this call throw.
            System.Drawing.Icon ico = System.Drawing.Icon.ExtractAssociatedIcon(filename);
            System.Drawing.Bitmap imgs = ico.ToBitmap();
            // Rescaled to 32x32, whatever size the extracted icon has.
            System.Drawing.Bitmap img = new System.Drawing.Bitmap(imgs, 32, 32);

            //Creat PNG Pic File
            string iconFile = Path.Combine(Environment.CurrentDirectory, "Data\\" + appNo.ToString() + ".png");

            // An existing Data\{appNo}.png is deleted so the new icon can take its name.
            if (System.IO.File.Exists(iconFile))
            {
                try
                {
                    System.IO.File.Delete(iconFile);
                }
                catch
                {
                    // When the old file cannot be deleted, the new icon gets a unique name
                    // instead: Data\{appNo} followed by the current short date and long time, with
                    // every '/' and ':' removed. Any other separators the current culture uses
                    // stay in the name.
                    DateTime addDate = System.DateTime.Now;
                    string shortDate = addDate.ToString("d");
                    int dateLength = shortDate.Length;
                    string dateDigits = "";
                    for (int i = 0; i < dateLength; i++)
                    {
                        if (shortDate.Substring(i, 1) != "/")
                            dateDigits = dateDigits + shortDate.Substring(i, 1);
                    }

                    string longTime = System.DateTime.Now.ToString("T");
                    int timeLength = longTime.Length;
                    string timeDigits = "";
                    for (int i = 0; i < timeLength; i++)
                    {
                        if (longTime.Substring(i, 1) != ":")
                            timeDigits = timeDigits + longTime.Substring(i, 1);
                    }
                    iconFile = Path.Combine(Environment.CurrentDirectory, "Data\\" + appNo.ToString() + dateDigits + timeDigits + ".png");
                }
            }
            // Written to iconFile, which is either the plain name or the timestamped fallback. The
            // tile and IconPicsData.xml below use this same path.
            img.Save(iconFile, System.Drawing.Imaging.ImageFormat.Png);
            img.Dispose();
            imgs.Dispose();
            ico.Dispose();

            // Stores the picked path as the App text of Hotkey.xml entry appNo. It is written
            // again at the end of the method, with the same arguments, after the macro data and
            // icon cache are updated.
            WriteHotkeyXml(filename, appNo);

            string path = iconFile;

            // iconFile is an absolute path from Environment.CurrentDirectory, so the Uri is an
            // absolute file Uri.
            Uri uri = new Uri(path);

            // appNo 93 maps to appPic1 and so on up to 100 and appPic8, and the slot's close
            // button is shown. Any other appNo shows no tile, though the file and XML writes above
            // still happen.
            switch (appNo)
            {
                case 93:
                    appPic1.Source = new BitmapImage(uri);
                    appClose1.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 94:
                    appPic2.Source = new BitmapImage(uri);
                    appClose2.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 95:
                    appPic3.Source = new BitmapImage(uri);
                    appClose3.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 96:
                    appPic4.Source = new BitmapImage(uri);
                    appClose4.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 97:
                    appPic5.Source = new BitmapImage(uri);
                    appClose5.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 98:
                    appPic6.Source = new BitmapImage(uri);
                    appClose6.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 99:
                    appPic7.Source = new BitmapImage(uri);
                    appClose7.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 100:
                    appPic8.Source = new BitmapImage(uri);
                    appClose8.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
            //Save New Macro Data Function
            saveNewMacroData_auto(filename, (appNo - 1));
            // Stored under appNo - 1 (92–99), the same positions getAppIcons reads.
            UpdateIconPath(path, appNo - 1);    //HardCode
            WriteHotkeyXml(filename, appNo);
        }
        //Save New Macro Data Function
        private void saveNewMacroData_auto(string exefilename, int mIndex)
        {
            //save exe file name without full path
            int lastIndex = exefilename.LastIndexOf("\\");
            // The name is the text between the last backslash and the last dot, capped at 8
            // characters. "C:\Tools\notepad.exe" gives lastIndex 8 and extIndex 16, so strLength
            // is 7 and the name is "notepad".
            int extIndex = exefilename.LastIndexOf(".");
            int strLength = extIndex - lastIndex - 1;
            // "D:\x\launcher_x.exe" gives lastIndex 4 and extIndex 15, so strLength is 10; the cap
            // cuts it to 8 and the name becomes "launcher".
            if (strLength > 8)
                strLength = 8;
            string newMacroName = exefilename.Substring(lastIndex + 1, strLength);

            // The name goes to the in-memory macro table, then to the main window's macro info,
            // and then to the temporary buffer, all under the same index.
            Native.StructMacro[mIndex].MacroListString = newMacroName;
            MainWindow._Window1.WriteMacroInfo_Holtek(mIndex, newMacroName);
            MacroService.DatatoTempbuffer_Holtek_Auto((mIndex), newMacroName);
        }

        /// <summary>
        /// Sets the App text of the Hotkey.xml entry whose ID equals macroIndexNo. If no entry
        /// matches, the file is saved unchanged.
        /// </summary>
        private void WriteHotkeyXml(string appPath, int macroIndexNo)
        {
            // The check is on lower-cased text, so a path containing either of these two names in
            // any letter case is swapped for the fixed launcher path before it is stored.
            if (appPath.ToLower().Contains("chrome.lnk") || appPath.ToLower().Contains("chrome.exe"))
               appPath = @"C:\Program Files (x86)\MacroEngine\OpenChrome.exe";

            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load("Hotkey.xml");
            XmlNodeList xnList = xml.SelectSingleNode("Company").ChildNodes;
            foreach (XmlNode xn in xnList)
            {
                XmlElement xe = (XmlElement)xn;
                // Only the first entry with a matching ID and only its first App child are
                // changed.
                if (xe.GetAttribute("ID") == macroIndexNo.ToString())
                {
                    XmlNodeList xnl = xe.ChildNodes;     //開始查找得到元素的子節點
                    foreach (XmlNode xn1 in xnl)
                    {
                        XmlElement xe2 = (XmlElement)xn1;
                        if (xe2.Name == "App")
                        {
                            xe2.InnerText = appPath;
                            break;
                        }
                    }
                    break;
                }
            }
            // The file is rewritten in place in the working directory, replacing the earlier
            // content.
            xml.Save("Hotkey.xml");                  //保存成xml文件 
        }

        /// <summary>
        /// Sets PicPath for the IconPicsData.xml entry with the given ID, then rebuilds
        /// Native.IconPath by position in the same way as GetIconPath, and repopulates the main
        /// window's macro list.
        /// </summary>
        private void UpdateIconPath(string IconPath, int macroIndexNo)
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load("IconPicsData.xml");
            XmlNodeList xnList = xml.SelectSingleNode("Company").ChildNodes;
            foreach (XmlNode xn in xnList)
            {
                XmlElement xe = (XmlElement)xn;
                if (xe.GetAttribute("ID") == macroIndexNo.ToString())
                {
                    XmlNodeList xnl = xe.ChildNodes;     //開始查找得到元素的子節點
                    foreach (XmlNode xn1 in xnl)
                    {
                        XmlElement xe2 = (XmlElement)xn1;
                        if (xe2.Name == "PicPath")
                        {
                            xe2.InnerText = IconPath;
                            break;
                        }
                    }
                    break;
                }
            }
            // Saved before the cache refill, but the refill reads the same in-memory nodes, so it
            // sees the new PicPath without loading the file again.
            xml.Save("IconPicsData.xml");                  //保存成xml文件 

            // Same positional fill as GetIconPath: the n-th child goes to Native.IconPath[n],
            // whatever its ID.
            int n = 0;
            foreach (XmlNode xn in xnList)
            {
                XmlElement xe = (XmlElement)xn;
                XmlNodeList xnl = xe.ChildNodes;     //開始查找得到元素的子節點  
                foreach (XmlNode xn1 in xnl)
                {
                    XmlElement xe2 = (XmlElement)xn1;
                    if (xe2.Name == "PicPath")
                        Native.IconPath[n] = xe2.InnerText;
                }
                n++;
            }
            // The list is emptied first so PopulateMacros rebuilds it from the current macro data.
            MainWindow._Window1._Macros.Clear();
            MacroService.PopulateMacros();
        }
        /// <summary>
        /// Leaves this page through the main window's goBack.
        /// </summary>
        private void back_click(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.goBack();
        }
    }
}
