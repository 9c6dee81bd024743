/*
 * Shows the key assignments for five profile tabs of one device and lets the user pick the active
 * profile. On load, a one-shot 600 ms timer does the setup: it reloads the device's assignment
 * data when the device id has changed, binds the five list boxes, reads which profiles are
 * disabled and selects the tab that matches the device's stored profile index. Profile images
 * follow one shading rule everywhere: a disabled profile is hidden at opacity 0, the selected one
 * is at 1 and the rest are at 0.3. Tab changes write the chosen index back to the device and to
 * Native.CurrentProfile only after that first tick. The buttons inside the lists pass the current
 * tab and their Tag on to view 19.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace ObvoTra.Krypton
{
    public partial class AssignKrypton : UserControl
    {
        /// <summary>
        /// One-shot timer started by OnLoad. A Windows Forms timer raises Tick through the UI
        /// thread's message loop, so its handler can touch the WPF controls directly.
        /// </summary>
        private System.Windows.Forms.Timer getProfileDataTimer;
        private System.Windows.Forms.Timer getMacroListTimer;
        private System.Windows.Forms.Timer timer2;
        /// <summary>
        /// False from OnLoad until the first timer tick, so tab_changed does not write selections
        /// made before the device data is loaded back to the device.
        /// </summary>
        bool doSwitchTab;
        private Process HoltekLoadingProcess;

        public AssignKrypton()
        {
            InitializeComponent();
            // The timer is created once per control, but OnLoad re-enables it on each load, so
            // every load refreshes the data again.
            getProfileDataTimer = new System.Windows.Forms.Timer();
            getProfileDataTimer.Interval = 600;
            getProfileDataTimer.Tick += new System.EventHandler(this.getProfileDataTimer_Tick);
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Reset to profile 0 until the timer tick reads the device's stored profile index.
            Native.CurrentProfile = 0;
            doSwitchTab = false;
            // The previous view number is kept in lastSelectedIndex and 16 marks this view as
            // current; MacroListEditKrypton reads lastSelectedIndex the same way to learn which
            // view came before it.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 16;
            getProfileDataTimer.Enabled = true;
        }

        private void getProfileDataTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first, so the handler runs once per OnLoad instead of every 600 ms.
            getProfileDataTimer.Enabled = false;

            // Device data is reloaded only when the current device id differs from the one last
            // loaded, and only when exactly one device is counted; otherwise the lists are bound
            // to the collections the main window already holds.
            if (Native.lastId != Native.currentId)
            {
                Native.lastId = Native.currentId;
                if (Native.deviceCount == 1)
                {
                    MainWindow._Window1.getDeviceAssignInfo(Native.currentId);
                    MainWindow._Window1.assignProfileDetails_Krypton();
                }
            }

            // All five collections are bound on every tick, one per profile tab, whether or not
            // they were reloaded above.
            listBoxTab0.ItemsSource = MainWindow._Window1._ProfileAssigns0;
            listBoxTab1.ItemsSource = MainWindow._Window1._ProfileAssigns1;
            listBoxTab2.ItemsSource = MainWindow._Window1._ProfileAssigns2;
            listBoxTab3.ItemsSource = MainWindow._Window1._ProfileAssigns3;
            listBoxTab4.ItemsSource = MainWindow._Window1._ProfileAssigns4;

            // Must run before the shading below, because it sets p1 to p5 from the device mask
            // that the later steps test.
            GetProfileState();

            // Set before choosing the tab so the tab_changed raised here writes the index back to
            // the device and to Native.CurrentProfile. A tab already selected raises no
            // tab_changed, so Native.CurrentProfile is set from it here as well.
            doSwitchTab = true;
            tab_HksMas.SelectedIndex = MainWindow._Window1.Get_Profile_Index(0);
            Native.CurrentProfile = tab_HksMas.SelectedIndex;
            MainWindow._Window1.setBlock(false);
            // GetProfileState left every enabled image at full opacity, so these steps dim each
            // enabled one to 0.3 before the switch raises the selected one again; disabled images
            // stay at 0.
            if (p1)
            {
                img1.Opacity = 0.3;
            }
            if (p2)
            {
                img2.Opacity = 0.3;
            }
            if (p3)
            {
                img3.Opacity = 0.3;
            }
            if (p4)
            {
                img4.Opacity = 0.3;
            }
            if (p5)
            {
                img5.Opacity = 0.3;
            }
            // Index 5, the sixth tab, has no image, so nothing is highlighted for it. A disabled
            // selected profile stays hidden.
            switch (tab_HksMas.SelectedIndex)
            {
                // Example: with index 2 selected and a mask of 0x01, img1 stays at 0, img3 goes
                // back to 1, and img2, img4 and img5 stay at 0.3.
                case 0:
                    if (p1)
                    {
                        img1.Opacity = 1;
                    }
                    break;
                case 1:
                    if (p2)
                    {
                        img2.Opacity = 1;
                    }
                    break;
                case 2:
                    if (p3)
                    {
                        img3.Opacity = 1;
                    }
                    break;
                case 3:
                    if (p4)
                    {
                        img4.Opacity = 1;
                    }
                    break;
                case 4:
                    if (p5)
                    {
                        img5.Opacity = 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// One flag per profile image, true while that profile is enabled; the shading code changes
        /// the opacity of an image only while its flag is true. They start true until
        /// GetProfileState sets them from the device.
        /// </summary>
        bool p1 = true;
        bool p2 = true;
        bool p3 = true;
        bool p4 = true;
        bool p5 = true;

        /// <summary>
        /// Reads the mode mask for argument 0 and maps bits 0 to 4 onto profiles 1 to 5. A set bit
        /// hides the image at opacity 0 and clears its flag; a clear bit shows it at 1 and sets the
        /// flag. For example, a mask of 0x05 has bits 0 and 2 set, so profiles 1 and 3 are hidden
        /// while 2, 4 and 5 stay visible. Bits above 0x10 are not read.
        /// </summary>
        private void GetProfileState()
        {
            byte mode_mask = MainWindow._Window1.get_mode_mask(0);
            byte temp = (byte)(mode_mask & 0x01);
            if (temp != 0) 
            {
                img1.Opacity = 0;
                p1 = false;
            }
            else
            {
                img1.Opacity = 1;
                p1 = true;
            }
            temp = (byte)(mode_mask & 0x02);
            if (temp != 0)
            {
                img2.Opacity = 0;
                p2 = false;
            }
            else
            {
                img2.Opacity = 1;
                p2 = true;
            }
            temp = (byte)(mode_mask & 0x04);
            if (temp != 0)
            {
                img3.Opacity = 0;
                p3 = false;
            }
            else
            {
                img3.Opacity = 1;
                p3 = true;
            }
            temp = (byte)(mode_mask & 0x08);
            if (temp != 0)
            {
                img4.Opacity = 0;
                p4 = false;
            }
            else
            {
                img4.Opacity = 1;
                p4 = true;
            }
            temp = (byte)(mode_mask & 0x10);
            if (temp != 0)
            {
                img5.Opacity = 0;
                p5 = false;
            }
            else
            {
                img5.Opacity = 1;
                p5 = true;
            }
        }

        /// <summary>
        /// Mouse handler for the first profile image. Setting SelectedIndex raises tab_changed when
        /// the index actually changes, which repeats this shading and, once doSwitchTab is set,
        /// saves the index to the device. select_click2 to select_click5 follow the same pattern
        /// for indexes 1 to 4.
        /// </summary>
        private void select_click1(object sender, MouseButtonEventArgs e)
        {
            tab_HksMas.SelectedIndex = 0;
            if (p1)
            {
                img1.Opacity = 1;
            }
            if (p2)
            {
                img2.Opacity = 0.3;
            }
            if (p3)
            {
                img3.Opacity = 0.3;
            }
            if (p4)
            {
                img4.Opacity = 0.3;
            }
            if (p5)
            {
                img5.Opacity = 0.3;
            }
        }

        private void select_click2(object sender, MouseButtonEventArgs e)
        {
            tab_HksMas.SelectedIndex = 1;
            if (p1)
            {
                img1.Opacity = 0.3;
            }
            if (p2)
            {
                img2.Opacity = 1;
            }
            if (p3)
            {
                img3.Opacity = 0.3;
            }
            if (p4)
            {
                img4.Opacity = 0.3;
            }
            if (p5)
            {
                img5.Opacity = 0.3;
            }
        }

        private void select_click3(object sender, MouseButtonEventArgs e)
        {
            tab_HksMas.SelectedIndex = 2;
            if (p1)
            {
                img1.Opacity = 0.3;
            }
            if (p2)
            {
                img2.Opacity = 0.3;
            }
            if (p3)
            {
                img3.Opacity = 1;
            }
            if (p4)
            {
                img4.Opacity = 0.3;
            }
            if (p5)
            {
                img5.Opacity = 0.3;
            }
        }

        private void select_click4(object sender, MouseButtonEventArgs e)
        {
            tab_HksMas.SelectedIndex = 3;
            if (p1)
            {
                img1.Opacity = 0.3;
            }
            if (p2)
            {
                img2.Opacity = 0.3;
            }
            if (p3)
            {
                img3.Opacity = 0.3;
            }
            if (p4)
            {
                img4.Opacity = 1;
            }
            if (p5)
            {
                img5.Opacity = 0.3;
            }
        }

        private void select_click5(object sender, MouseButtonEventArgs e)
        {
            tab_HksMas.SelectedIndex = 4;
            if (p1)
            {
                img1.Opacity = 0.3;
            }
            if (p2)
            {
                img2.Opacity = 0.3;
            }
            if (p3)
            {
                img3.Opacity = 0.3;
            }
            if (p4)
            {
                img4.Opacity = 0.3;
            }
            if (p5)
            {
                img5.Opacity = 1;
            }
        }

        /// <summary>
        /// Does nothing until the first timer tick sets doSwitchTab. After that, each selection
        /// change reshades the images for indexes 0 to 4 and then stores the index on the device
        /// and in Native.CurrentProfile; for index 5 the shading is skipped but the index is still
        /// stored.
        /// </summary>
        private void tab_changed(object sender, SelectionChangedEventArgs e)
        {
            if (doSwitchTab)
            {
                switch (tab_HksMas.SelectedIndex)
                {
                    case 0:
                        if (p1)
                        {
                            img1.Opacity = 1;
                        }
                        if (p2)
                        {
                            img2.Opacity = 0.3;
                        }
                        if (p3)
                        {
                            img3.Opacity = 0.3;
                        }
                        if (p4)
                        {
                            img4.Opacity = 0.3;
                        }
                        if (p5)
                        {
                            img5.Opacity = 0.3;
                        }
                        break;
                    case 1:
                        if (p1)
                        {
                            img1.Opacity = 0.3;
                        }
                        if (p2)
                        {
                            img2.Opacity = 1;
                        }
                        if (p3)
                        {
                            img3.Opacity = 0.3;
                        }
                        if (p4)
                        {
                            img4.Opacity = 0.3;
                        }
                        if (p5)
                        {
                            img5.Opacity = 0.3;
                        }
                        break;
                    case 2:
                        if (p1)
                        {
                            img1.Opacity = 0.3;
                        }
                        if (p2)
                        {
                            img2.Opacity = 0.3;
                        }
                        if (p3)
                        {
                            img3.Opacity = 1;
                        }
                        if (p4)
                        {
                            img4.Opacity = 0.3;
                        }
                        if (p5)
                        {
                            img5.Opacity = 0.3;
                        }
                        break;
                    case 3:
                        if (p1)
                        {
                            img1.Opacity = 0.3;
                        }
                        if (p2)
                        {
                            img2.Opacity = 0.3;
                        }
                        if (p3)
                        {
                            img3.Opacity = 0.3;
                        }
                        if (p4)
                        {
                            img4.Opacity = 1;
                        }
                        if (p5)
                        {
                            img5.Opacity = 0.3;
                        }
                        break;
                    case 4:
                        if (p1)
                        {
                            img1.Opacity = 0.3;
                        }
                        if (p2)
                        {
                            img2.Opacity = 0.3;
                        }
                        if (p3)
                        {
                            img3.Opacity = 0.3;
                        }
                        if (p4)
                        {
                            img4.Opacity = 0.3;
                        }
                        if (p5)
                        {
                            img5.Opacity = 1;
                        }
                        break;
                }
                MainWindow._Window1.Set_Profile_Index(0, (byte)tab_HksMas.SelectedIndex);  //同時設定設備的CurrentIndex與UI所選擇的Profile做連結
                Native.CurrentProfile = tab_HksMas.SelectedIndex;
            }
        }

        /// <summary>
        /// Handler for the buttons inside the profile lists. It stores the current tab in
        /// Native.groupid and the button's Tag in Native.selectby, shows the main window's
        /// navigation buttons and switches the main view to index 19.
        /// </summary>
        private void OpenList(object sender, EventArgs e)
        {
            Native.groupid = tab_HksMas.SelectedIndex;
            Button myButton = (Button)sender;
            string selectbyString = myButton.Tag.ToString();
            // The Tag must hold an integer string, or Convert.ToInt32 throws.
            Native.selectby = Convert.ToInt32(selectbyString);
            MainWindow._Window1.showButtons();
            MainWindow._Window1.showHome(true);
            MainWindow._Window1.showBack(true);
            MainWindow._Window1.viewList.SelectedIndex = 19;
        }

        // set profile
        public void setProfile(int index)
        {
            // Setting SelectedIndex raises tab_changed when the index changes, so once the first
            // tick has run this also stores the new profile on the device.
            tab_HksMas.SelectedIndex = index;
        }

        /// <summary>
        /// Selecting an item in a profile list has no effect here; editing starts from OpenList
        /// instead.
        /// </summary>
        private void listBoxTab0_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
