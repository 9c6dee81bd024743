/*
 * Keeps five profiles' LED colours and enabled states in step with a settings panel, through calls
 * on MainWindow._Window1. On load it reads each profile's colour into the shared
 * Native.StructProfile cache and draws a preview image per profile from that cache. It then reads
 * a mode mask to set each toggle and preview opacity. Opening the colour panel from a profile
 * records that profile in ProfileNow, and a colour choice writes the cache, sends the colour and
 * redraws the preview. A toggle handler rebuilds the whole mask from the five flags and writes it
 * back, unless it undoes a change that would leave no profile enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using WinForms = System.Windows.Forms;

namespace ObvoTra.Krypton
{
    /// <summary>
    /// SettingsMode.xaml 的互動邏輯
    /// </summary>
    public partial class SettingsMode : UserControl
    {
        /// <summary>
        /// Index 0 to 4 of the profile whose colour the panel will change; set by the ChangeColorP
        /// handlers and read by every Set...Color method and by SetLedColor. It starts at 0, so a
        /// colour applied before any ChangeColorP handler runs goes to the first profile.
        /// </summary>
        private int ProfileNow = 0;
        /// <summary>
        /// Enabled flags for profiles 1 to 5, where true matches a clear bit in the mode mask.
        /// GetProfileState overwrites them on load, and each toggle handler changes one flag and
        /// then encodes all five into the mask it writes.
        /// </summary>
        private bool p1 = true;
        private bool p2 = true;
        private bool p3 = true;
        private bool p4 = true;
        private bool p5 = true;

        /// <summary>
        /// Every per-profile colour button label gets the same shared text from Native.edit.
        /// </summary>
        public SettingsMode()
        {
            InitializeComponent();            
            gridColorP1.Text = Native.edit;
            gridColorP2.Text = Native.edit;
            gridColorP3.Text = Native.edit;
            gridColorP4.Text = Native.edit;
            gridColorP5.Text = Native.edit;
        }

        /// <summary>
        /// The steps run in order for a reason: previews are built from the cache that the first
        /// loop fills, and the toggles are set from flags that GetProfileState has just read.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // The previous value of Native.nowSelectedIndex is kept in Native.lastSelectedIndex
            // before it is replaced with 21.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 21;

            Int32 profile_count;
            // Both loops below use this count as the number of profiles to read and then draw.
            profile_count = MainWindow._Window1.Get_Profile_Count(0);

            // The three bytes start at 0 so they are definitely assigned before being passed by
            // ref.
            byte redVal, greenVal, blueVal;
            redVal = 0;
            greenVal = 0;
            blueVal = 0;
            
            for (int i = 0; i < profile_count; i++)
            {
                // Each call overwrites the three bytes with profile i's colour. They are then
                // copied into Native.StructProfile[i] so ProfileLedInEdit and the colour setters
                // can read them later.
                MainWindow._Window1.Get_Profile_Led_Color(0, i, ref redVal, ref greenVal, ref blueVal);

                Native.StructProfile[i].r = redVal;
                Native.StructProfile[i].g = greenVal;
                Native.StructProfile[i].b = blueVal;
            }

            MainWindow._Window1.Get_Profile_Index(0);

            // Previews are drawn only after every colour has been cached.
            for(int i=0; i< profile_count; i++)
            {
                ProfileLedInEdit(i);
            }

            // Sets p1 to p5 and the preview opacities from the mask. The if/else blocks below copy
            // each flag into its toggle, with checked meaning enabled.
            GetProfileState();

            if (p1)
            {
                toggleP1.IsChecked = true;
            }
            else
            {
                toggleP1.IsChecked = false;
            }

            if (p2)
            {
                toggleP2.IsChecked = true;
            }
            else
            {
                toggleP2.IsChecked = false;
            }

            if(p3)
            {
                toggleP3.IsChecked = true;
            }
            else
            {
                toggleP3.IsChecked = false;
            }

            if (p4)
            {
                toggleP4.IsChecked = true;
            }
            else
            {
                toggleP4.IsChecked = false;
            }

            if (p5)
            {
                toggleP5.IsChecked = true;
            }
            else
            {
                toggleP5.IsChecked = false;
            }
        }

        /// <summary>
        /// Picks a preview image for the cached colour of the profile. Each channel uses levels 0 to
        /// 2. Any combination not listed here, including 0,0,0, falls through to the black image. A
        /// profile outside 0 to 4 loads an image but changes no preview.
        /// </summary>
        private void ProfileLedInEdit(int profile)
        {
            // Reads the cached colour, so Native.StructProfile[profile] must already be filled,
            // either by OnLoad's first loop or by a Set...Color method.
            byte redVal, greenVal, blueVal;
            redVal = Native.StructProfile[profile].r;
            greenVal = Native.StructProfile[profile].g;
            blueVal = Native.StructProfile[profile].b;

            BitmapImage colorImg = null;

            // Each channel must match exactly. For example, 2,1,0 selects orange, while 2,2,0
            // matches no branch and shows black.
            if (redVal == 2 && greenVal == 0 && blueVal == 0)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-red.jpg", UriKind.Relative));
            }
            else if (redVal == 0 && greenVal == 2 && blueVal == 0)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-green.jpg", UriKind.Relative));
            }
            else if (redVal == 0 && greenVal == 0 && blueVal == 2)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-blue.jpg", UriKind.Relative));
            }
            else if (redVal == 1 && greenVal == 0 && blueVal == 2)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-purple.jpg", UriKind.Relative));
            }
            else if (redVal == 2 && greenVal == 1 && blueVal == 0)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-orange.jpg", UriKind.Relative));
            }
            else if (redVal == 0 && greenVal == 2 && blueVal == 2)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-sblue.jpg", UriKind.Relative));
            }
            else if (redVal == 0 && greenVal == 1 && blueVal == 2)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-lblue.jpg", UriKind.Relative));
            }
            else if (redVal == 1 && greenVal == 2 && blueVal == 0)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-yellowgreen.jpg", UriKind.Relative));
            }
            else if (redVal == 2 && greenVal == 0 && blueVal == 1)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-magenta.jpg", UriKind.Relative));
            }
            else if (redVal == 2 && greenVal == 0 && blueVal == 2)
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-purple.jpg", UriKind.Relative));
            }
            else
            {
                colorImg = new BitmapImage(new Uri(@"..\pics\Krypton\1-black.jpg", UriKind.Relative));
            }

            // Only the chosen profile's preview changes; the other four keep their images.
            if (profile == 0)
            {
                imgP1.Source = colorImg;
            }
            else if (profile == 1)
            {
                imgP2.Source = colorImg;
            }
            else if (profile == 2)
            {
                imgP3.Source = colorImg;
            }
            else if (profile == 3)
            {
                imgP4.Source = colorImg;
            }
            else if (profile == 4)
            {
                imgP5.Source = colorImg;
            }
        }

        /// <summary>
        /// Turns bits 0x01 to 0x10 of the mode mask into the five flags. A set bit marks its
        /// profile disabled and dims its preview to 0.3 opacity. A clear bit marks it enabled at
        /// full opacity. For example, a mask of 0x05 disables profiles 1 and 3 and leaves 2, 4 and
        /// 5 enabled. Bits above 0x10 are ignored.
        /// </summary>
        private void GetProfileState()
        {
            byte mask = MainWindow._Window1.get_mode_mask(0);

            // Masking leaves either 0 or the tested bit, so the test below only needs to check for
            // non-zero.
            byte bit = (byte)(mask & 0x01);

            if(0 != bit)
            {
                p1 = false;
                imgP1.Opacity = 0.3;
            }
            else
            {
                p1 = true;
                imgP1.Opacity = 1;
            }

            // Same test for bit 0x02 and profile 2.
            bit = (byte)(mask & 0x02);

            if (0 != bit)
            {
                p2 = false;
                imgP2.Opacity = 0.3;
            }
            else
            {
                p2 = true;
                imgP2.Opacity = 1;
            }

            // Same test for bit 0x04 and profile 3.
            bit = (byte)(mask & 0x04);

            if (0 != bit)
            {
                p3 = false;
                imgP3.Opacity = 0.3;
            }
            else
            {
                p3 = true;
                imgP3.Opacity = 1;
            }

            // Same test for bit 0x08 and profile 4.
            bit = (byte)(mask & 0x08);

            if (0 != bit)
            {
                p4 = false;
                imgP4.Opacity = 0.3;
            }
            else
            {
                p4 = true;
                imgP4.Opacity = 1;
            }

            // Same test for bit 0x10 and profile 5.
            bit = (byte)(mask & 0x10);

            if (0 != bit)
            {
                p5 = false;
                imgP5.Opacity = 0.3;
            }
            else
            {
                p5 = true;
                imgP5.Opacity = 1;
            }
        }
        

        private void ChangeColor(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Records profile 1 (index 0) as the target and shows the colour panel. One of the
        /// change_to_ handlers then applies the chosen colour.
        /// </summary>
        private void ChangeColorP1(object sender, RoutedEventArgs e)
        {
            ProfileNow = 0;
            ColorPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same for profile 2, index 1.
        /// </summary>
        private void ChangeColorP2(object sender, RoutedEventArgs e)
        {
            ProfileNow = 1;
            ColorPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same for profile 3, index 2.
        /// </summary>
        private void ChangeColorP3(object sender, RoutedEventArgs e)
        {
            ProfileNow = 2;
            ColorPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same for profile 4, index 3.
        /// </summary>
        private void ChangeColorP4(object sender, RoutedEventArgs e)
        {
            ProfileNow = 3;
            ColorPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same for profile 5, index 4.
        /// </summary>
        private void ChangeColorP5(object sender, RoutedEventArgs e)
        {
            ProfileNow = 4;
            ColorPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Enabling a profile only updates the flag and opacity before the mask is written.
        /// Disabling profile 1 while it is active moves the active index to the next enabled
        /// profile in the order 2, 3, 4, 5. If none of those is enabled, the flag, toggle and
        /// opacity are restored and the method returns before writing the mask, so the device
        /// never has every profile disabled.
        /// </summary>
        private void ToggleButton_P1(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and Value throws if it is null, so this relies on the
            // toggle being either checked or unchecked.
            if (toggleP1.IsChecked.Value)
            {
                imgP1.Opacity = 1;
                p1 = true;
            }
            else
            {
                imgP1.Opacity = 0.3;
                p1 = false;

                // The active index is read fresh each time. When it is not 0, the chain below is
                // skipped and the same index is written back unchanged.
                int bindex = MainWindow._Window1.Get_Profile_Index(0);

                if(0 == bindex)
                {
                    // Each step tries the next profile and moves on only if that profile's flag is
                    // false. For example, with p2 false and p3 true the chain stops at bindex 2,
                    // so profile 3 becomes active.
                    bindex = 1;

                    if (1 == bindex && p2 == false)
                    {
                        bindex = 2;

                        if (2 == bindex && p3 == false)
                        {
                            bindex = 3;

                            if (3 == bindex && p4 == false)
                            {
                                bindex = 4;

                                if (4 == bindex && p5 == false)
                                {
                                    // All four other profiles are disabled, so the change is
                                    // undone and neither the index nor the mask is written.
                                    p1 = true;
                                    imgP1.Opacity = 1;
                                    toggleP1.IsChecked = true;
                                    return;
                                }
                            }
                        }
                    }
                }

                // The active index is written before the mask, so when profile 1's bit is set, the
                // active index already points at an enabled profile.
                MainWindow._Window1.Set_Profile_Index_Krypton(0, (byte)bindex);
            }

            // The mask is rebuilt from all five flags rather than flipping one bit, so it always
            // matches p1 to p5. For example, with only p2 and p4 false it becomes 0x02 + 0x08 =
            // 0x0A.
            int bitcode = 0x00;

            if (p1 == false)
            {
                bitcode += 0x01;
            }

            if(p2 == false)
            {
                bitcode += 0x02;
            }

            if (p3 == false)
            {
                bitcode += 0x04;
            }

            if (p4 == false)
            {
                bitcode += 0x08;
            }

            if (p5 == false)
            {
                bitcode += 0x10;
            }

            // Written when enabling as well; in that case the only change is that this profile's
            // bit is clear.
            MainWindow._Window1.Set_Mode_Mask(0, bitcode);
        }

        /// <summary>
        /// Works like ToggleButton_P1 for profile 2 (index 1). Disabling it while active searches
        /// profiles 3, 4 and 5, then wraps to 1. If all of those are disabled, it restores the
        /// flag, toggle and opacity and returns without writing.
        /// </summary>
        private void ToggleButton_P2(object sender, RoutedEventArgs e)
        {
            if (toggleP2.IsChecked.Value)
            {
                imgP2.Opacity = 1;
                p2 = true;
            }
            else
            {
                imgP2.Opacity = 0.3;
                p2 = false;

                int bindex = MainWindow._Window1.Get_Profile_Index(0);

                // Only an active index of 1 starts the search; any other index is written back as
                // read.
                if (1 == bindex)
                {
                    bindex = 2;

                    if (2 == bindex && p3 == false)
                    {
                        bindex = 3;

                        if (3 == bindex && p4 == false)
                        {
                            bindex = 4;

                            if (4 == bindex && p5 == false)
                            {
                                // The search wraps from index 4 to index 0 before giving up.
                                bindex = 0;
                                if(0 == bindex && p1 == false)
                                {
                                    // Every other profile is disabled, so profile 2 is re-enabled
                                    // and nothing is written.
                                    p2 = true;
                                    imgP2.Opacity = 1;
                                    toggleP2.IsChecked = true;
                                    return;
                                }
                            }
                        }
                    }
                }

                MainWindow._Window1.Set_Profile_Index_Krypton(0, (byte)bindex);
            }

            // Same five-flag encoding as ToggleButton_P1, where bit 0x02 now reflects this toggle.
            int bitcode = 0x00;

            if (p1 == false)
            {
                bitcode += 0x01;
            }

            if (p2 == false)
            {
                bitcode += 0x02;
            }

            if (p3 == false)
            {
                bitcode += 0x04;
            }

            if (p4 == false)
            {
                bitcode += 0x08;
            }

            if (p5 == false)
            {
                bitcode += 0x10;
            }

            MainWindow._Window1.Set_Mode_Mask(0, bitcode);
        }

        /// <summary>
        /// Works like ToggleButton_P1 for profile 3 (index 2). The search order for a new active
        /// profile is 4, 5, 1, 2, with rollback and no writes if all are disabled.
        /// </summary>
        private void ToggleButton_P3(Object sender, RoutedEventArgs e)
        {
            if (toggleP3.IsChecked.Value)
            {
                imgP3.Opacity = 1;
                p3 = true;
            }
            else
            {
                imgP3.Opacity = 0.3;
                p3 = false;

                int bindex = MainWindow._Window1.Get_Profile_Index(0);

                // Only an active index of 2 starts the search; otherwise the read index is written
                // back.
                if (2 == bindex)
                {
                    bindex = 3;

                    if (3 == bindex && p4 == false)
                    {
                        bindex = 4;

                        if (4 == bindex && p5 == false)
                        {
                            bindex = 0;
                            if (0 == bindex && p1 == false)
                            {
                                bindex = 1;
                                if(1 == bindex && p2 == false)
                                {
                                    // No other profile is enabled, so profile 3's disable is
                                    // undone.
                                    p3 = true;
                                    imgP3.Opacity = 1;
                                    toggleP3.IsChecked = true;
                                    return;
                                }
                            }
                        }
                    }
                }

                MainWindow._Window1.Set_Profile_Index_Krypton(0, (byte)bindex);
            }

            int bitcode = 0x00;

            if (p1 == false)
            {
                bitcode += 0x01;
            }

            if (p2 == false)
            {
                bitcode += 0x02;
            }

            if (p3 == false)
            {
                bitcode += 0x04;
            }

            if (p4 == false)
            {
                bitcode += 0x08;
            }

            if (p5 == false)
            {
                bitcode += 0x10;
            }

            MainWindow._Window1.Set_Mode_Mask(0, bitcode);
        }

        /// <summary>
        /// Works like ToggleButton_P1 for profile 4 (index 3). The search order is 5, 1, 2, 3, with
        /// rollback and no writes if all are disabled.
        /// </summary>
        private void ToggleButton_P4(Object sender, RoutedEventArgs e)
        {
            if (toggleP4.IsChecked.Value)
            {
                imgP4.Opacity = 1;
                p4 = true;
            }
            else
            {
                imgP4.Opacity = 0.3;
                p4 = false;

                int bindex = MainWindow._Window1.Get_Profile_Index(0);

                // Only an active index of 3 starts the search; otherwise the read index is written
                // back.
                if (3 == bindex)
                {
                    bindex = 4;

                    if (4 == bindex && p5 == false)
                    {
                        bindex = 0;
                        if (0 == bindex && p1 == false)
                        {
                            bindex = 1;
                            if(1 == bindex && p2 == false)
                            {
                                bindex = 2;
                                if(2 == bindex && p3 == false)
                                {
                                    // No other profile is enabled, so profile 4's disable is
                                    // undone.
                                    p4 = true;
                                    imgP4.Opacity = 1;
                                    toggleP4.IsChecked = true;
                                    return;
                                }
                            }
                        }
                    }
                }

                MainWindow._Window1.Set_Profile_Index_Krypton(0, (byte)bindex);
            }

            int bitcode = 0x00;

            if (p1 == false)
            {
                bitcode += 0x01;
            }

            if (p2 == false)
            {
                bitcode += 0x02;
            }

            if (p3 == false)
            {
                bitcode += 0x04;
            }

            if (p4 == false)
            {
                bitcode += 0x08;
            }

            if (p5 == false)
            {
                bitcode += 0x10;
            }

            MainWindow._Window1.Set_Mode_Mask(0, bitcode);
        }

        /// <summary>
        /// Works like ToggleButton_P1 for profile 5 (index 4). The search wraps at once to 1, then
        /// tries 2, 3, 4, with rollback and no writes if all are disabled.
        /// </summary>
        private void ToggleButton_P5(Object sender, RoutedEventArgs e)
        {
            if (toggleP5.IsChecked.Value)
            {
                imgP5.Opacity = 1;
                p5 = true;
            }
            else
            {
                imgP5.Opacity = 0.3;
                p5 = false;

                int bindex = MainWindow._Window1.Get_Profile_Index(0);

                // Only an active index of 4 starts the search; otherwise the read index is written
                // back.
                if (4 == bindex)
                {
                    bindex = 0;

                    if (0 == bindex && p1 == false)
                    {
                        bindex = 1;

                        if (1 == bindex && p2 == false)
                        {
                            bindex = 2;

                            if (2 == bindex && p3 == false)
                            {
                                bindex = 3;

                                if (3 == bindex && p4 == false)
                                {                                  
                                    // No other profile is enabled, so profile 5's disable is
                                    // undone.
                                    p5 = true;
                                    imgP5.Opacity = 1;
                                    toggleP5.IsChecked = true;
                                    return;
                                }
                            }
                        }
                    }
                }

                MainWindow._Window1.Set_Profile_Index_Krypton(0, (byte)bindex);
            }

            int bitcode = 0x00;

            if (p1 == false)
            {
                bitcode += 0x01;
            }

            if (p2 == false)
            {
                bitcode += 0x02;
            }

            if (p3 == false)
            {
                bitcode += 0x04;
            }

            if (p4 == false)
            {
                bitcode += 0x08;
            }

            if (p5 == false)
            {
                bitcode += 0x10;
            }

            MainWindow._Window1.Set_Mode_Mask(0, bitcode);
        }

        /// <summary>
        /// Each Set...Color method stores a fixed level triple for ProfileNow in the cache and then
        /// calls SetLedColor, which reads the cache back; the store must come first. Blue is 0,0,2.
        /// </summary>
        private void SetBlueColor()
        {
            Native.StructProfile[ProfileNow].r = 0;
            Native.StructProfile[ProfileNow].g = 0;
            Native.StructProfile[ProfileNow].b = 2;

            SetLedColor();
        }

        /// <summary>
        /// Red is 2,0,0.
        /// </summary>
        private void SetRedColor()
        {
            Native.StructProfile[ProfileNow].r = 2;
            Native.StructProfile[ProfileNow].g = 0;
            Native.StructProfile[ProfileNow].b = 0;

            SetLedColor();
        }

        /// <summary>
        /// Green is 0,2,0.
        /// </summary>
        private void SetGreenColor()
        {
            Native.StructProfile[ProfileNow].r = 0;
            Native.StructProfile[ProfileNow].g = 2;
            Native.StructProfile[ProfileNow].b = 0;

            SetLedColor();
        }

        /// <summary>
        /// Purple is stored as 2,0,2. ProfileLedInEdit also shows the purple image for 1,0,2, which
        /// no method in this class writes.
        /// </summary>
        private void SetPurpleColor()
        {
            Native.StructProfile[ProfileNow].r = 2;
            Native.StructProfile[ProfileNow].g = 0;
            Native.StructProfile[ProfileNow].b = 2;

            SetLedColor();
        }

        /// <summary>
        /// 0,2,2 selects the sblue image in ProfileLedInEdit.
        /// </summary>
        private void SetSblueColor()
        {
            Native.StructProfile[ProfileNow].r = 0;
            Native.StructProfile[ProfileNow].g = 2;
            Native.StructProfile[ProfileNow].b = 2;

            SetLedColor();
        }

        /// <summary>
        /// Orange is 2,1,0.
        /// </summary>
        private void SetOrangeColor()
        {
            Native.StructProfile[ProfileNow].r = 2;
            Native.StructProfile[ProfileNow].g = 1;
            Native.StructProfile[ProfileNow].b = 0;

            SetLedColor();
        }

        /// <summary>
        /// 0,0,0 has no branch of its own in ProfileLedInEdit and reaches the black image through
        /// the fallback.
        /// </summary>
        private void SetBlackColor()
        {
            Native.StructProfile[ProfileNow].r = 0;
            Native.StructProfile[ProfileNow].g = 0;
            Native.StructProfile[ProfileNow].b = 0;

            SetLedColor();
        }

        /// <summary>
        /// Sends ProfileNow's cached colour through Set_Profile_Led_Color, then redraws only that
        /// profile's preview from the same cache.
        /// </summary>
        private void SetLedColor()
        {
            byte r = Native.StructProfile[ProfileNow].r;
            byte g = Native.StructProfile[ProfileNow].g;
            byte b = Native.StructProfile[ProfileNow].b;

            MainWindow._Window1.Set_Profile_Led_Color(0, ProfileNow, r, g, b);
            ProfileLedInEdit(ProfileNow);
        }

        /// <summary>
        /// Applies red to ProfileNow and hides the panel. The panel stays hidden until a
        /// ChangeColorP handler shows it again.
        /// </summary>
        private void change_to_red(object sender, RoutedEventArgs e)
        {
            SetRedColor();
            ColorPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Applies blue to ProfileNow and hides the panel.
        /// </summary>
        private void change_to_blue(object sender, RoutedEventArgs e)
        {
            SetBlueColor();
            ColorPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Applies green to ProfileNow and hides the panel.
        /// </summary>
        private void change_to_green(object sender, RoutedEventArgs e)
        {
            SetGreenColor();
            ColorPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Applies purple (2,0,2) to ProfileNow and hides the panel.
        /// </summary>
        private void change_to_purple(object sender, RoutedEventArgs e)
        {
            SetPurpleColor();
            ColorPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Applies orange to ProfileNow and hides the panel.
        /// </summary>
        private void change_to_orange(object sender, RoutedEventArgs e)
        {
            SetOrangeColor();
            ColorPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Applies 0,0,0 to ProfileNow and hides the panel.
        /// </summary>
        private void change_to_black(object sender, RoutedEventArgs e)
        {
            SetBlackColor();
            ColorPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Applies 0,2,2 to ProfileNow and hides the panel.
        /// </summary>
        private void change_to_sblue(object sender, RoutedEventArgs e)
        {
            SetSblueColor();
            ColorPanel.Visibility = Visibility.Hidden;
        }

    }
}
