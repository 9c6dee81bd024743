/*
 * Switches the pages and tabs of the main window and runs the on-device memory reset. Setting
 * viewList.SelectedIndex is the main way to change page: viewList_SelectionChanged rebinds the
 * viewer and plays a slide animation. tab_changed picks that page from the selected tab and the
 * current device id. back_click and goBack pick the page to return to from the static
 * Native.lastSelectedIndex and Native.nowSelectedIndex. Navigation relies on shared state in
 * Native (deviceId, currentId, deviceCount, hasChangeMacroDetails), on setBlock and on blockTimer.
 * Erase_Memory and Erase_Memory_ZeroInit start a BackgroundWorker whose handler is chosen by
 * device id, and the zero-init handler hands every UI change to the dispatcher thread.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics;
using MouseKeyboardActivityMonitor;
using System.ComponentModel;
using System.Media;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Xml;
using System.Threading;
namespace ObvoTra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //---------------   
        private void viewList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The viewer's DataContext must be an XmlElement, or this cast throws
            // InvalidCastException. Its "Page" child elements become the viewer's new items.
            XmlElement b = (XmlElement)(viewer.DataContext);
            XmlNodeList loadNodes = (XmlNodeList)b.SelectNodes("Page");
            // The snapshot is taken before ItemsSource is replaced, so rectanglevisual is filled
            // with an image of the page being left. A viewer with zero width or height has not
            // been laid out yet, and the snapshot is then skipped, leaving the old fill in place.
            if (viewer.ActualHeight > 0 && viewer.ActualWidth > 0)
            {
                RenderTargetBitmap rtb = RenderBitmap(viewer);
                BitmapFrame bf = BitmapFrame.Create(rtb) as BitmapFrame;
                rectanglevisual.Fill = new ImageBrush(bf);
            }
            // Rebinding comes after the snapshot; swapping these steps would capture the new page
            // instead of the outgoing one.
            viewer.ItemsSource = loadNodes;

            // Moving to a higher index plays a left-to-right slide, and an equal or lower index
            // plays right-to-left. For example, going from 9 to 13 uses slideLeftToRight, and
            // going from 13 back to 9 uses slideRightToLeft. While btestTimer is true, the
            // storyboards with the "0" suffix are used instead.
            if (oldSelectedIndex < viewList.SelectedIndex)
            {
                if (btestTimer==true)
                    viewer.BeginStoryboard((Storyboard)this.Resources["slideLeftToRight0"]);
                else
                    viewer.BeginStoryboard((Storyboard)this.Resources["slideLeftToRight"]);
            }
            else
            {
                if (btestTimer == true)
                    viewer.BeginStoryboard((Storyboard)this.Resources["slideRightToLeft0"]);
                else
                    viewer.BeginStoryboard((Storyboard)this.Resources["slideRightToLeft"]);
            }
            // The new index is remembered only after the animation is chosen, so the next change
            // compares against this page.
            oldSelectedIndex = viewList.SelectedIndex;
        }

        //---------------
        public void showTabs()
        {
            // Assigning 0 raises tab_changed only when the selected tab actually changes, because
            // SelectionChanged does not fire for an unchanged selection.
            mainTab.Visibility = Visibility.Visible;
            Timer_mainTab.Enabled = true;
            mainTab.SelectedIndex = 0;
            // The home button is shown only when more than one device is present. With a single
            // device, home_click stays inside the tabs instead of going back to the device list.
            if (Native.deviceCount > 1)
                btnHome.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Hides the home and back buttons together with the tabs; hideTabsOnly below leaves both
        /// buttons as they are.
        /// </summary>
        public void hideTabs()
        {
            mainTab.Visibility = Visibility.Hidden;
            btnHome.Visibility = Visibility.Hidden;
            btnBack.Visibility = Visibility.Hidden;
        }
        public void hideTabsOnly()
        {
            mainTab.Visibility = Visibility.Hidden;
        }
        public void show_bottomTab(bool onoff)
        {
            if (onoff)
                bottomTab.Visibility = Visibility.Visible;
            else
                bottomTab.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Only the second tab does anything. When the frame is showing a page whose source
        /// contains "recordmacro", the frame's content is cast to RecordMacro and its new macro
        /// information is saved. The first and third tabs are ignored here.
        /// </summary>
        private void bottomTab_changed(object sender, SelectionChangedEventArgs e)
        {
            if (bottomTab.SelectedIndex == 0)//SAVE Tab
            {
            }
            else if (bottomTab.SelectedIndex == 1)//REC Tab
            {
                // Lowercasing the source text makes the match independent of the URI's letter
                // case.
                if (f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                {
                    object recordMacroContent = f.Content;
                    ((RecordMacro)recordMacroContent).saveNewMacroInfo();
                }
            }
            else if (bottomTab.SelectedIndex == 2)//DELETE Tab
            {

            }
        }
        /// <summary>
        /// Changing the selection here goes through tab_changed, so it follows that handler's
        /// guards and its page choice.
        /// </summary>
        public void setTabIndex(int index)
        {
            mainTab.SelectedIndex = index;
        }
        //---
        private void tab_changed(object sender, SelectionChangedEventArgs e)
        {
            // While btestTimer is true, or while Native.enablemainTab is false, a tab change does
            // nothing. The page is not switched and input is not blocked.
            if (btestTimer == true)
            {
                return;
            }

            if (Native.enablemainTab == false)
            {
                return;
            }
            //-----------------------------------------
            TabItem itm = (TabItem)mainTab.SelectedItem;

            // Input is blocked before switching, and every branch below starts blockTimer.
            setBlock(true);
            // Page 14 is the record macro page. Leaving it through a tab hides the back button.
            if (Native.nowSelectedIndex == 14)//record macro page tab function
            {
                showBack(false);
            }
            // When one of the three hotkey macro editors is loaded in the frame, the tab index is
            // passed to that page through setPageIndex and viewList is left unchanged. The three
            // source substrings do not overlap, so at most one branch matches.
            if (f.CurrentSource.ToString().ToLower().Contains("hotkeymacrox7"))
            {
                blockTimer.Enabled = true;
                object macroContent = f.Content;
                ((HotkeyMacroX7)macroContent).setPageIndex(mainTab.SelectedIndex);
            }
            else if (f.CurrentSource.ToString().ToLower().Contains("hotkeymacropage"))
            {
                blockTimer.Enabled = true;
                object macroContent = f.Content;
                ((HotkeyMacroPage)macroContent).setPageIndex(mainTab.SelectedIndex);
            }
            else if (f.CurrentSource.ToString().ToLower().Contains("hotkeymacrokrypton"))
            {
                blockTimer.Enabled = true;
                object macroContent = f.Content;
                ((Krypton.HotkeyMacroKrypton)macroContent).setPageIndex(mainTab.SelectedIndex);
            }
            else
            {
                // In every other case, the tab index and the current device id choose the viewList
                // page. Setting viewList.SelectedIndex triggers viewList_SelectionChanged, which
                // rebinds and animates the viewer.
                blockTimer.Enabled = true;
                // Tab 0 maps 7A04 and 7A06 to page 1, KRYPTON to page 16, 7A03 to page 26, and any
                // other id to page 12, with Native.doSwitchTab cleared. Only the 7A04 test
                // compares the id without upper-casing it first.
                if (mainTab.SelectedIndex == 0)//ASSIGN BUTTON          & CtrlAlt device
                {
                    if (Native.deviceId[Native.currentId].Contains("7A04"))//FR-TKL-1
                        _Window1.viewList.SelectedIndex = 1;
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A06"))//FR-4-1
                        _Window1.viewList.SelectedIndex = 1;
                    else if ((Native.deviceId[Native.currentId].ToUpper().Contains("KRYPTON")))
                        _Window1.viewList.SelectedIndex = 16;
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A03"))
                        _Window1.viewList.SelectedIndex = 26;
                    else
                    {
                        Native.doSwitchTab = false;
                        _Window1.viewList.SelectedIndex = 12;
                    }
                }
                else if (mainTab.SelectedIndex == 1)//MACRO                 & CtrlAlt device
                {
                    // Both flags are only cleared here. Native.firstLoadMacrosList is cleared only
                    // for 7A06 and 7A03 ids.
                    if (refreshDeviceStatus)
                    {
                        refreshDeviceStatus = false;
                    }
                    // Tab 1 maps 7A06 to page 9, KRYPTON to page 18, 7A03 to page 27, and any
                    // other id to page 13.
                    if (Native.deviceId[Native.currentId].ToUpper().Contains("7A06"))
                    {
                        if (Native.firstLoadMacrosList)
                        {
                            Native.firstLoadMacrosList = false;
                        }
                        viewList.SelectedIndex = 9;
                    }
                    else if ((Native.deviceId[Native.currentId].ToUpper().Contains("KRYPTON")))
                        viewList.SelectedIndex = 18;
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A03"))
                    {
                        if (Native.firstLoadMacrosList)
                        {
                            Native.firstLoadMacrosList = false;
                        }
                        viewList.SelectedIndex = 27;
                    }
                    else
                        viewList.SelectedIndex = 13;
                }

                else if (mainTab.SelectedIndex == 2)//MODES
                {
                    // On tab 2, membership of the exact id in Native.NotebookDevices is checked
                    // first and leads to page 10. After that, KRYPTON maps to page 17, 7A03 to
                    // page 28, and any other id to page 4.
                    if (Native.NotebookDevices.Contains(Native.deviceId[Native.currentId]))
                        viewList.SelectedIndex = 10;
                    else if ((Native.deviceId[Native.currentId].ToUpper().Contains("KRYPTON")))
                        viewList.SelectedIndex = 17;
                    else if (Native.deviceId[Native.currentId].ToUpper().Contains("7A03"))
                        viewList.SelectedIndex = 28;
                    else
                        viewList.SelectedIndex = 4;
                }
            }
        }
        //----
        public void setTitle(string s)
        {
            modelName.Text = s;
        }

        private void close_click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void home_click(object sender, RoutedEventArgs e)
        {
            // With one device, home means the first tab; page 11 is the one exception. From page
            // 11 the tabs are shown again and page 1 is selected directly. With several devices,
            // home clears the model name and firmware text, returns to page 0 and hides the tabs,
            // the buttons and the bottom tab.
            if (Native.deviceCount == 1)
            {
                if (Native.nowSelectedIndex == 11)//when sub-page is bat settings, return to first home page
                {
                    _Window1.showTabs();
                    viewList.SelectedIndex = 1;
                }
                else
                    mainTab.SelectedIndex = 0;
            }
            else
            {
                modelName.Text = "";
                txtFwVersion.Text = "";
                viewList.SelectedIndex = 0;
                mainTab.Visibility = Visibility.Hidden;
                btnHome.Visibility = Visibility.Hidden;
                btnBack.Visibility = Visibility.Hidden;
                show_bottomTab(false);
            }
        }

        private void showTabTimer_Tick(object sender, EventArgs e)
        {
            // The timer disables itself first, so each time it is enabled the tick runs only once.
            showTabTimer.Enabled = false;
            this.showTabs();
            mainTab.SelectedIndex = 0;
        }
        private void back_click(object sender, RoutedEventArgs e)
        {
            // Order matters: the first matching branch wins. Pairs of last and current page are
            // tested first, then the last page alone, then the current page alone. For example,
            // last 9 with now 3 takes this branch, not the later branch for last page 9.
            if ((Native.lastSelectedIndex == 9) && (Native.nowSelectedIndex == 3))//from g mode to deck page
            {
                btnBack.Visibility = Visibility.Hidden;
                if (deviceCount > 1)
                    btnHome.Visibility = Visibility.Visible;
                // With unsaved macro changes, input is blocked and askDialog is shown instead of
                // navigating. Otherwise the macro page 9 and the tabs come back directly. When
                // isP64 is set, the dialog is moved 120 units to the left.
                if (Native.hasChangeMacroDetails)
                {
                    setBlock(true);
                    askDialog.Visibility = Visibility.Visible;
                    if (isP64)
                        askDialog.Margin = new Thickness(-120, 30, 0, 0);
                }
                else
                {
                    viewList.SelectedIndex = 9;
                    mainTab.Visibility = Visibility.Visible;
                }
            }
            else if ((Native.lastSelectedIndex == 18) && (Native.nowSelectedIndex == 20))//from g mode to deck page in krypton
            {
                btnBack.Visibility = Visibility.Hidden;
                if (deviceCount > 1)
                    btnHome.Visibility = Visibility.Visible;
                if (Native.hasChangeMacroDetails)
                {
                    setBlock(true);
                    askDialog.Visibility = Visibility.Visible;
                }
                else
                {
                    viewList.SelectedIndex = 18;
                    mainTab.Visibility = Visibility.Visible;
                }
            }
            else if (Native.nowSelectedIndex == 30)//from g mode to deck page in 7A03
            {
                btnBack.Visibility = Visibility.Hidden;
                if (deviceCount > 1)
                    btnHome.Visibility = Visibility.Visible;
                if (Native.hasChangeMacroDetails)
                {
                    setBlock(true);
                    askDialog.Visibility = Visibility.Visible;
                }
                else
                {
                    viewList.SelectedIndex = 27;
                    mainTab.Visibility = Visibility.Visible;
                }
            }
            else if ((Native.lastSelectedIndex == 13) && (Native.nowSelectedIndex == 8))//FR-TKL-1 & 7A03  where is "g"
            {
                viewList.SelectedIndex = 13;
                mainTab.Visibility = Visibility.Visible;
                btnBack.Visibility = Visibility.Hidden;
                show_bottomTab(false);
                if (deviceCount > 1)
                    btnHome.Visibility = Visibility.Visible;
            }

            else if (Native.lastSelectedIndex == 0)//+ 1  MAIN -> TAB - 0
            {
                viewList.SelectedIndex = 0;
                mainTab.Visibility = Visibility.Hidden;
                btnHome.Visibility = Visibility.Hidden;
                btnBack.Visibility = Visibility.Hidden;
            }
            else if (Native.lastSelectedIndex == 1)//+ 2  TAB - 0 -> FR-TKL-1
            {
                // The leading spaces in the headers differ by OS language: zh-TW, ru-RU and ko-KR
                // each have their own padding, and every other language uses the last set.
                // TitleStr[1], ModeStr[1] and TitleStr[2] fill the first, second and third tabs.
                btnBack.Visibility = Visibility.Hidden;
                mainTab.Visibility = Visibility.Hidden;
                if (OsLanguage == "zh-TW")
                {
                    tabPage1.Header = "      " + Native.TitleStr[1];
                    tabPage2.Header = Native.ModeStr[1];
                    tabPage3.Header = "         " + Native.TitleStr[2];
                }
                else if (OsLanguage == "ru-RU")
                {
                    tabPage1.Header = "          " + Native.TitleStr[1];
                    tabPage2.Header = Native.ModeStr[1];
                    tabPage3.Header = "        " + Native.TitleStr[2];
                }
                else if (OsLanguage == "ko-KR")
                {
                    tabPage1.Header = "           " + Native.TitleStr[1];
                    tabPage2.Header = Native.ModeStr[1];
                    tabPage3.Header = "              " + Native.TitleStr[2];
                }
                else
                {
                    tabPage1.Header = "            " + Native.TitleStr[1];
                    tabPage2.Header = Native.ModeStr[1];
                    tabPage3.Header = "           " + Native.TitleStr[2];
                }
                // showTabs selects tab 0 and, with more than one device, shows the home button.
                // IronShield3 is made visible only in this back path.
                setView(1);
                IronShield3.Visibility = Visibility.Visible;
                showTabs();
                mainTab.SelectedIndex = 0;
            }
            else if (Native.lastSelectedIndex == 10)//+ 4 modes
            {
                // Moving to tab 2 or tab 1 hands the page choice to tab_changed.
                mainTab.SelectedIndex = 2;
            }
            else if (Native.lastSelectedIndex == 9)//+ 3 macro
            {
                mainTab.SelectedIndex = 1;
            }
            else if (Native.lastSelectedIndex == 12)//+1  MAIN -> TAB - 0 -> Other Support Device
            {
                // doSwitchTab is cleared before tab 0 is selected, and the same step is taken when
                // tab_changed routes to page 12. The headers here always use the zh-TW padding,
                // whatever the language.
                Native.doSwitchTab = false;
                mainTab.SelectedIndex = 0;
                tabPage1.Header = "      " + Native.TitleStr[1];
                tabPage2.Header = Native.ModeStr[1];
                tabPage3.Header = "         " + Native.TitleStr[2];
                setView(12);
                btnBack.Visibility = Visibility.Hidden;
            }
            else if (Native.nowSelectedIndex == 14)
            {
                showBack(false);
                viewList.SelectedIndex = 4;
            }
            else if (Native.nowSelectedIndex == 9)
            {
                mainTab.SelectedIndex = 0;
            }
            else if (Native.nowSelectedIndex == 19)
            {
                setView(16);
                mainTab.Visibility = Visibility.Visible;
                showBack(false);
                
            }
            else if (Native.nowSelectedIndex == 29)
            {
                setView(26);
                mainTab.Visibility = Visibility.Visible;
                showBack(false);
            }

            else if (Native.nowSelectedIndex == 21)
            {
                // Pages 21 to 25 all return to page 17, and the home button is shown when there is
                // more than one device.
                setView(17);
                mainTab.Visibility = Visibility.Visible;
                showBack(false);
                if (Native.deviceCount > 1)
                    btnHome.Visibility = Visibility.Visible;
            }
            else if (Native.nowSelectedIndex == 22)
            {
                setView(17);
                mainTab.Visibility = Visibility.Visible;
                showBack(false);
                if (Native.deviceCount > 1)
                    btnHome.Visibility = Visibility.Visible;
            }
            else if (Native.nowSelectedIndex == 23)
            {
                setView(17);
                mainTab.Visibility = Visibility.Visible;
                showBack(false);
                if (Native.deviceCount > 1)
                    btnHome.Visibility = Visibility.Visible;
            }
            else if (Native.nowSelectedIndex == 24)
            {
                setView(17);
                mainTab.Visibility = Visibility.Visible;
                showBack(false);
                if (Native.deviceCount > 1)
                    btnHome.Visibility = Visibility.Visible;
            }
            else if (Native.nowSelectedIndex == 25)
            {
                setView(17);
                mainTab.Visibility = Visibility.Visible;
                showBack(false);
                if (Native.deviceCount > 1)
                    btnHome.Visibility = Visibility.Visible;
            }
            //--------
        }
        public void forceToggleButtonOn()
        {
            // Sets both the static flag and the toggle. setToggleOnOff below changes only the
            // toggle.
            Native.MacrokeysEnabled = true;
            toggleMicrokeys.IsChecked = true;
        }
        public void setToggleOnOff(bool yesno)
        {
            if (yesno)
                toggleMicrokeys.IsChecked = true;
            else
                toggleMicrokeys.IsChecked = false;
        }
        public void tabchange(int index)
        {
            // Only index 1 has an effect. It repeats back_click's handling for last page 1 (header
            // padding per language, then setView(1)) without showing IronShield3 or the tabs.
            if (index == 1)//for FR-TKL-1
            {
                btnBack.Visibility = Visibility.Hidden;
                mainTab.Visibility = Visibility.Hidden;
                if (OsLanguage == "zh-TW")
                {
                    tabPage1.Header = "      " + Native.TitleStr[1];
                    tabPage2.Header = Native.ModeStr[1];
                    tabPage3.Header = "         " + Native.TitleStr[2];
                }
                else if (OsLanguage == "ru-RU")
                {
                    tabPage1.Header = "          " + Native.TitleStr[1];
                    tabPage2.Header = Native.ModeStr[1];
                    tabPage3.Header = "        " + Native.TitleStr[2];
                }
                else if (OsLanguage == "ko-KR")
                {
                    tabPage1.Header = "           " + Native.TitleStr[1];
                    tabPage2.Header = Native.ModeStr[1];
                    tabPage3.Header = "              " + Native.TitleStr[2];
                }
                else
                {
                    tabPage1.Header = "            " + Native.TitleStr[1];
                    tabPage2.Header = Native.ModeStr[1];
                    tabPage3.Header = "           " + Native.TitleStr[2];
                }
                setView(1);
            }
        }
        /// <summary>
        /// Follows back_click for the cases they share, and hands the Krypton and Osmium editors'
        /// cases to it. Otherwise it leaves btnBack and btnHome alone except in the page 0 branch,
        /// and it blocks input and starts blockTimer before switching.
        /// </summary>
        public void goBack()
        {
            // Unlike back_click, this path clears the input block when there are no unsaved
            // changes. It does not hide the back button.
            if ((Native.lastSelectedIndex == 9) && (Native.nowSelectedIndex == 3))
            {
                if (Native.hasChangeMacroDetails)
                {
                    setBlock(true);
                    askDialog.Visibility = Visibility.Visible;
                }
                else
                {
                    viewList.SelectedIndex = 9;
                    mainTab.Visibility = Visibility.Visible;
                    setBlock(false);
                }
            }
            else if (((Native.lastSelectedIndex == 18) && (Native.nowSelectedIndex == 20)) || (Native.nowSelectedIndex == 30))
            {
                // back_click ignores its sender and arguments, so nulls are passed. The block then
                // stays on only when unsaved changes led back_click to show askDialog.
                back_click(null, null);
                setBlock(Native.hasChangeMacroDetails);
            }
            else
            {
                // Input stays blocked until blockTimer acts. The branches below follow
                // back_click's order, but they do not set the tab headers or handle pages 19 to
                // 25.
                setBlock(true);
                blockTimer.Enabled = true;
                if ((Native.lastSelectedIndex == 13) && (Native.nowSelectedIndex == 8))//FR-TKL-1 & 7A03    where is "g"
                {
                    viewList.SelectedIndex = 13;
                    mainTab.Visibility = Visibility.Visible;
                    show_bottomTab(false);
                }
                else if (Native.lastSelectedIndex == 0)
                {
                    viewList.SelectedIndex = 0;
                    mainTab.Visibility = Visibility.Hidden;
                    btnHome.Visibility = Visibility.Hidden;
                    btnBack.Visibility = Visibility.Hidden;
                }
                else if (Native.lastSelectedIndex == 1)
                {
                    // Unlike back_click, this only calls setView(1). The tab headers are not
                    // relabelled and the tabs are not shown.
                    setView(1);
                }
                else if (Native.lastSelectedIndex == 10)
                {
                    mainTab.SelectedIndex = 2;
                }
                else if (Native.lastSelectedIndex == 9)
                {
                    mainTab.SelectedIndex = 1;
                }
                else if (Native.lastSelectedIndex == 12)
                {
                    mainTab.SelectedIndex = 0;
                }
                else if (Native.nowSelectedIndex == 14)
                {
                    viewList.SelectedIndex = 4;
                }
                else if (Native.nowSelectedIndex == 9)
                {
                    mainTab.SelectedIndex = 0;
                }
            }
        }
        public void changeTabTitle()
        {
            // Selecting tab 0 first may trigger tab_changed. The headers then use the same padding
            // as the zh-TW branch in back_click.
            mainTab.SelectedIndex = 0;
            tabPage1.Header = "      " + Native.TitleStr[1];
            tabPage2.Header = Native.ModeStr[1];
            tabPage3.Header = "         " + Native.TitleStr[2];
        }

        private void minimize_click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        //----
        public void setOnOff(bool yesno)
        {
            // Hiding also hides the back button, but showing does not bring it back.
            if (yesno)
            {
                btnShutdown.Visibility = Visibility.Visible;
            }
            else
            {
                btnBack.Visibility = Visibility.Hidden;
                btnShutdown.Visibility = Visibility.Hidden;
            }
        }
        public void showButtons()
        {
            // The back button is always shown, and the home button only when there is more than
            // one device.
            if (Native.deviceCount > 1)
                btnHome.Visibility = Visibility.Visible;
            btnBack.Visibility = Visibility.Visible;
        }
        //-------
        public void setProgressBarStatus(int value)
        {
            // Values below 2 are raised to 2, so the bar never shows less than 2%. For example, 0
            // or -5 shows "2%". Values are not capped at the top here.
            if (value < 2)
            {
                myProgressBar.Value = 2;
                txtBarValue.Text = myProgressBar.Value + "%";
            }
            else
            {
                myProgressBar.Value = value;
                txtBarValue.Text = myProgressBar.Value + "%";
            }
        }
        public void setProgressBarVisible(bool yesno)
        {
            if (yesno)
            {
                myProgressBar.Visibility = Visibility.Visible;
                txtBarValue.Visibility = Visibility.Visible;
            }
            else
            {
                myProgressBar.Visibility = Visibility.Hidden;
                txtBarValue.Visibility = Visibility.Hidden;
            }
        }
        public void Erase_Memory()
        {
            // The bar is made visible before the work starts. isP64 moves the bar and its text to
            // the left.
            myProgressBar.Visibility = Visibility.Visible;
            txtBarValue.Visibility = Visibility.Visible;
            if (isP64)
            {
                myProgressBar.Margin = new Thickness(-120, 0, 0, 0);
                txtBarValue.Margin = new Thickness(-80, 15, 0, 0);
            }
            // Start the background worker
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            // 7a03 takes the Cypress worker, 7a06 the reset with default macros, any other id
            // (7A04, 7A05) the plain reset.
            if (Native.deviceId[Native.currentId].ToLower().Contains("7a03"))
                backgroundWorker.DoWork += new DoWorkEventHandler(worker_DoWork_Cypress);
            else if (Native.deviceId[Native.currentId].ToLower().Contains("7a06"))
                backgroundWorker.DoWork += new DoWorkEventHandler(worker_Holtek_Dowork_LoadDefault);
            else
                backgroundWorker.DoWork += new DoWorkEventHandler(worker_Holtek_Dowork);
            // RunWorkerAsync returns at once, so Erase_Memory returns before the erase is
            // finished. Progress and completion are reported through the two handlers wired above.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            backgroundWorker.RunWorkerAsync();
        }

        public void Erase_Memory_ZeroInit()
        {
            // With an id that contains neither 7a03 nor 7a06, no DoWork handler is attached. The
            // worker then finishes without doing work, and only worker_RunWorkerCompleted runs.
            myProgressBar.Visibility = Visibility.Visible;
            txtBarValue.Visibility = Visibility.Visible;
            // Start the background worker
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            // Same 7a03/7a06 choice as Erase_Memory, but the 7a06 path uses the zero-init worker
            // and the bar margins are not changed for isP64.
            if (Native.deviceId[Native.currentId].ToLower().Contains("7a03"))
                backgroundWorker.DoWork += new DoWorkEventHandler(worker_DoWork_Cypress);
            else if (Native.deviceId[Native.currentId].ToLower().Contains("7a06"))
                backgroundWorker.DoWork += new DoWorkEventHandler(worker_Holtek_Dowork_LoadDefault_ZeroInit);
            // The bar value is not reset here, so the worker's increments are added to whatever
            // value the bar already has.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            backgroundWorker.RunWorkerAsync();
        }

        private void worker_Holtek_Dowork_LoadDefault_ZeroInit(object sender, DoWorkEventArgs e)
        {
            // This handler runs on a worker thread. Every UI change goes through
            // Dispatcher.Invoke, which waits until the UI thread has run it.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                setBlock(true);
            }));

            // Every byte starts as 0xFF. Each command below overwrites only its leading bytes,
            // so the tail of the packet keeps that fill value; the FIFO packets keep it in bytes 5
            // to 8.
            byte[] tmp = new byte[9];
            
            int i;
            //clear all
            for (i = 0; i < 9; i++)
                tmp[i] = initialValue;

            int j;
            // Twenty keys, each with 6 slots of 8 bytes, so 48 bytes of DataBuf are set to the
            // fill value per key and every slot's macro flag is cleared. Each key's buffer is then
            // sent with the 0x02 0xD0 command and the key number.
            for (int key = 0; key < 20; key++)
            {
                for (j = 0; j < 6; j++)
                {
                    Native.keyaddress[key].DataBuf[j * 8] = initialValue;
                    Native.keyaddress[key].DataBuf[j * 8 + 1] = initialValue;
                    Native.keyaddress[key].DataBuf[j * 8 + 2] = initialValue;
                    Native.keyaddress[key].DataBuf[j * 8 + 3] = initialValue;
                    Native.keyaddress[key].DataBuf[j * 8 + 4] = initialValue;
                    Native.keyaddress[key].DataBuf[j * 8 + 5] = initialValue;
                    Native.keyaddress[key].DataBuf[j * 8 + 6] = initialValue;
                    Native.keyaddress[key].DataBuf[j * 8 + 7] = initialValue;
                    Native.keyaddress[key].ismacro[j] = 0;
                }
                tmp[0] = 0x02;
                tmp[1] = 0xD0;
                tmp[2] = (byte)key;
                ReadWriteBulkHJ(ref tmp, ref Native.keyaddress[key].DataBuf, true);
                // A 10 ms pause follows each device write. Each key adds 2 to the bar, so the
                // twenty keys add 40 in all.
                System.Threading.Thread.Sleep(10);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    myProgressBar.Value = myProgressBar.Value + 2;
                    txtBarValue.Text = myProgressBar.Value.ToString() + "%";
                }));
            }

            UInt32 address;
            int k;

            // All 100 macro slots are reset, both in Native.StructMacro and on the device through
            // EraseMacro. The bar moves only when k is a multiple of 5, which happens 20 times,
            // adding 40.
            for (k = 0; k < 100; k++)
            {
                Native.StructMacro[k].ImageIndex = 0xff;
                Native.StructMacro[k].HaveMacro = 0xff;
                Native.StructMacro[k].MacroListString = "";
                EraseMacro(k);
                if (k % 5 == 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        myProgressBar.Value = myProgressBar.Value + 2;
                        txtBarValue.Text = myProgressBar.Value.ToString() + "%";
                    }));
                }
            }

            for (k = 0; k < 13; k++)
            {
                // Thirteen blocks of 128 bytes, 1664 bytes in all. The address goes out high byte
                // first: k = 11 gives 1408 = 0x0580, so tmp[3] = 0x05 and tmp[4] = 0x80.
                address = (UInt32)(k * 128);
                tmp[0] = 0x03;
                tmp[1] = 0x90;
                tmp[2] = 0xFF;
                tmp[3] = (byte)(address >> 8);
                tmp[4] = (byte)(address);
                ReadWriteFIFO(ref tmp, true);
                System.Threading.Thread.Sleep(10);
                // The cached row is erased too: WriteMacroInfo_Holtek rewrites whole rows from it.
                for (int b = 0; b < 128; b++)
                    MacroinfoDataBuf[k, b] = 0xFF;
                // The thirteen rows add 26 more, so the worker's increments total 40 + 40 + 26 =
                // 106 points.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    myProgressBar.Value = myProgressBar.Value + 2;
                    txtBarValue.Text = myProgressBar.Value.ToString() + "%";
                }));
            }
            
            // The 25 button-to-macro mappings are cleared to -1 or false, and so is the pending
            // button change.
            for (int n = 0; n < 25; n++)
            {
                Native.btnMacroIndex[n] = -1;
                Native.IsMacro[n] = false;
                Native.IndexOfHotkeyMacro[n] = -1;
            }
            Native.ChangeButtonIndex = -1;
            Native.ChangeButtonTitle = "";

            // Everything from here runs inside one call on the UI thread, including the
            // Thread.Sleep pauses, so the window does not respond during them.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Helper.clearAppData();

                // Slots 88 to 91 receive preset names, which are written to the device and saved.
                // SetExeBatMacro then binds them to indices 0, 1, 2 and 4; index 3 is not bound.
                Native.StructMacro[88].MacroListString = "qui.";
                Native.StructMacro[89].MacroListString = "nor.";
                Native.StructMacro[90].MacroListString = "gam.";
                Native.StructMacro[91].MacroListString = "gau.";
                WriteMacroInfo_Holtek(88, "qui.");
                System.Threading.Thread.Sleep(10);
                WriteMacroInfo_Holtek(89, "nor.");
                System.Threading.Thread.Sleep(10);
                WriteMacroInfo_Holtek(90, "gam.");
                System.Threading.Thread.Sleep(10);
                WriteMacroInfo_Holtek(91, "gau.");
                //-----
                System.Threading.Thread.Sleep(10);
                auto_save_fan_macro(88);
                SetExeBatMacro(0, 88);
                auto_save_fan_macro(89);
                SetExeBatMacro(1, 89);
                auto_save_fan_macro(90);
                SetExeBatMacro(2, 90);
                auto_save_fan_macro(91);
                SetExeBatMacro(4, 91);

                // Slots 0 to 9 receive preset names, which are written and saved the same way but
                // not bound with SetExeBatMacro.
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

                // The button assignments and macro information are read back from the device, and
                // the macro list is rebuilt from them, so the UI matches what was written.
                Get25Buttons4Holtek(Native.currentId);
                ReadMacroinfo();
                _Macros.Clear();
                MacroService.PopulateMacros();
                
                // The progress bar is hidden before MacroHubShortcut.exe is started.
                myProgressBar.Visibility = Visibility.Hidden;
                txtBarValue.Visibility = Visibility.Hidden;
                Process.Start("MacroHubShortcut.exe");

                // When the assignx7 page is loaded, profiles are selected from 4 down to 0, ending
                // on profile 0. The current profile is recorded as 0 and the page refreshes itself
                // for the zero-init state.
                if (f.CurrentSource.ToString().ToLower().Contains("assignx7"))
                {
                    object assignMacroContent = f.Content;
                    setCurrentProfile(4);
                    setCurrentProfile(3);
                    setCurrentProfile(2);
                    setCurrentProfile(1);
                    setCurrentProfile(0);
                    Native.CurrentProfile = 0;
                    updateProfileStatus();
                    ((AssignX7)assignMacroContent).freshZeroInit();
                }

                // Input is unblocked and blockTimer is started. HoltekLoadingProcess is killed
                // only if it has been set.
                setBlock(false);
                blockTimer.Enabled = true;
                if(HoltekLoadingProcess != null)
                    HoltekLoadingProcess.Kill();
            }));
        }
    }
}
