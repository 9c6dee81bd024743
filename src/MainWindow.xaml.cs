/*
 * Reacts to device changes and raw input for the main window. A one-shot timer recounts attached
 * devices and resets the view when the count changes. A window hook reads WM_INPUT data for three
 * jobs: capturing single keys for macro editing, following profile switches reported in HID
 * packets, and passing keyboard and mouse events to macro recording. Captured keys are named with
 * GetKeyNameText and mapped by MapCodeMKandHW, then appended to or substituted into the shared
 * _MacroDetails list, after which the page shown in frame f is asked to redraw. State is shared
 * mostly through static Native fields such as dropOption, which selects the capture mode and is
 * set to -1 after one key, and CurrentProfile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Xml.XPath;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;
using Microsoft.Win32;
using System.IO.MemoryMappedFiles;

namespace ObvoTra
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Runs once per start, because it stops its own timer first. It recounts devices with
        /// Helper.FindDevices and acts only when the total differs from the stored one, so a
        /// repeated arrival notice with no net change costs only the count. isTimerDeviceArrival is
        /// cleared at the end on both outcomes.
        /// </summary>
        private void TimerDeviceArrival_Tick(Object sender, EventArgs e)
        {
            TimerDeviceArrival.Stop();
            int totalcount = ObvoTra.Helper.FindDevices();
            if (totalcount != totalGigabyteGadgets)
            {
                totalGigabyteGadgets = totalcount;
                // Native.deviceCount is kept equal to the new total so code reading the static
                // copy sees the same count as this window.
                ObvoTra.Native.deviceCount = totalGigabyteGadgets;
                // The slots are counted again, so the data loaded last belongs to none of them.
                ObvoTra.Native.lastId = -1;
                // When the AllModels page is showing, only its device photos are re-placed. Any
                // other page is left: the window goes to tab 0, hides the tab strip, switches to
                // view 0 and enables refreshDeviceTimer.
                if (f.CurrentSource.ToString().ToLower().Contains("allmodels"))
                {
                    var page = f.Content as AllModels;
                    page.placeDevicePhoto();
                }
                else
                {
                    if (mainTab.SelectedIndex != 0)
                    {
                        mainTab.SelectedIndex = 0;
                    }
                    mainTab.Visibility = System.Windows.Visibility.Hidden;
                    setView(0);
                    refreshDeviceTimer.Enabled = true;
                }
            }
            isTimerDeviceArrival = false;
        }
        /// <summary>
        /// Returns false in every case, so any caller branching on it takes the false path.
        /// </summary>
        bool isKryptonMouse()
        {
            return false;

        }

        /// <summary>
        /// Window hook with the HwndSourceHook signature. Every path returns IntPtr.Zero and
        /// handled is never set, so each message still goes on to normal processing after this
        /// method has seen it. Three blocks run in order: key capture, HID profile reports and
        /// macro recording. A WM_INPUT that passes the first two without returning reaches the
        /// third and is read again there.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Input is ignored unless some device needs raw input: a Cypress or Krypton handle is
            // open, the current device id contains "7a04", a Holtek device exists, a macro is being
            // recorded, or a single key is being captured.
            if (_deviceHandleCyp == IntPtr.Zero && _deviceHandleKrypton == IntPtr.Zero && !Native.deviceId[Native.currentId].ToLower().Contains("7a04") && !Native.existHoltek && !Native.isRecording && Native.dropOption != 4 && Native.dropOption != 5 && Native.dropOption != 14 && Native.dropOption != 15)
            {
                return IntPtr.Zero;
            }
            // Capture mode takes precedence. With dropOption 4, 5, 14 or 15 the message is handled
            // here and the method returns, so profile reports and recording are not seen while a
            // key is awaited. A non-keyboard raw input record leaves the capture active.
            if (Native.dropOption == 4 || Native.dropOption == 5 || Native.dropOption == 14 || Native.dropOption == 15)
            {
                if (msg == WM_INPUT)
                {

                    int size = Marshal.SizeOf(typeof(RAWINPUTHEADER));
                    uint dataSize = 0;
                    // Two-call pattern: the first call, with a null buffer, only stores the
                    // required size in dataSize; the second fills a buffer of that size.
                    Win32.GetRawInputData(lParam, Constants.RID_INPUT, IntPtr.Zero, ref dataSize, size);
                    byte[] bytes = new byte[dataSize];

                    if (bytes == null)
                        return IntPtr.Zero;

                    // PtrToStructure copies the data into the managed RAWINPUT value, which is why
                    // the unmanaged buffer can be freed straight after.
                    IntPtr buffer = Marshal.AllocHGlobal((int)dataSize);
                    Win32.GetRawInputData(lParam, Constants.RID_INPUT, buffer, ref dataSize, size);
                    RAWINPUT rawInput = (RAWINPUT)Marshal.PtrToStructure(buffer, typeof(RAWINPUT));
                    Marshal.FreeHGlobal(buffer);

                    if (rawInput.Header.dwType == Native.RIM_TYPEKEYBOARD)
                    {
                        // The key fields are kept in Native statics as well as passed on, so they
                        // stay readable after this message is done.
                        Native.MakeCode = rawInput.Keyboard.MakeCode;
                        Native.Flags = rawInput.Keyboard.Flags;
                        Native.Message = rawInput.Keyboard.Message;
                        Native.VKey = rawInput.Keyboard.VKey;
                        // Options 4 and 5 append a new entry to _MacroDetails. Options 14 and 15
                        // replace the entry selected on the current page.
                        if (Native.dropOption == 4 || Native.dropOption == 5)
                        {
                            adddata45(Native.MakeCode, Native.Flags, Native.Message, Native.VKey, Native.dropOption);
                        }
                        else
                        {
                            adddata45_OneItemModify(Native.MakeCode, Native.Flags, Native.Message, Native.VKey, Native.dropOption);
                        }

                        // Resetting dropOption to -1 ends capture after this one keyboard event,
                        // so the next WM_INPUT goes through the normal checks. KeyboardDialog,
                        // IronShield2 and IronShield3 are hidden with it.
                        Native.dropOption = -1;
                        KeyboardDialog.Visibility = System.Windows.Visibility.Hidden;
                        IronShield2.Visibility = System.Windows.Visibility.Hidden;
                        IronShield3.Visibility = System.Windows.Visibility.Hidden;
                    }

                }
                return IntPtr.Zero;
            }
            // HID block: a profile change is recognised by the report length and fixed byte
            // values, and the profile number is read from another byte of the same report.
            if (msg == WM_INPUT)
            {
                int size = Marshal.SizeOf(typeof(RAWINPUTHEADER));
                uint dataSize = 0;
                uint dwSize = 1000;
                Win32.GetRawInputData(lParam, Constants.RID_INPUT, IntPtr.Zero, ref dataSize, size);
                IntPtr buffer = Marshal.AllocHGlobal((int)dataSize);


                if (buffer == IntPtr.Zero)
                    return IntPtr.Zero;

                Win32.GetRawInputData(lParam, Constants.RID_INPUT, buffer, ref dwSize, size);
                RAWINPUT rawInput = (RAWINPUT)Marshal.PtrToStructure(buffer, typeof(RAWINPUT));
                Marshal.FreeHGlobal(buffer);

                if (rawInput.Header.dwType == Native.RIM_TYPEHID)
                {
                    // An 8-byte report whose byte 2 is 0x12 goes only to this branch, even when
                    // the inner check fails, so it never reaches the general 8-byte branch below.
                    // It is consumed only when the Krypton handle is open, byte 4 is 1 and
                    // AssignKrypton is the page in frame f; byte 5 is then passed on as the
                    // profile.
                    if (rawInput.HID.dwSizHid == 8 &&
                        rawInput.HID.bRawData2 == 0x12)
                    {
                        if (_deviceHandleKrypton != IntPtr.Zero &&
                            rawInput.HID.bRawData4 == 1 && f.CurrentSource.ToString().ToLower().Contains("assignkrypton"))
                        {
                            var page = f.Content as ObvoTra.Krypton.AssignKrypton;

                            int profile = rawInput.HID.bRawData5;

                            page.setProfile(profile);


                            return IntPtr.Zero;
                        }
                    }
                    else if (rawInput.HID.dwSizHid == 8)
                    {
                        topTitle1.Visibility = System.Windows.Visibility.Visible;
                        topTitle1.Width = 100;
                        if (rawInput.HID.bRawData4 != 0xBB)
                        {
                            Native.CurrentProfile = rawInput.HID.bRawData8;
                            if (f.CurrentSource.ToString().ToLower().Contains("assignosmium"))
                            {
                                var page = f.Content as ObvoTra.Osmium.AssignOsmium;
                                page.SetCurrentTab(Native.CurrentProfile);
                                return IntPtr.Zero;
                            }
                        }
                    }
                    else if (rawInput.HID.dwSizHid == 6 &&
                        rawInput.HID.bRawData1 == 0x03 &&
                        rawInput.HID.bRawData3 == 0xB0)
                    {
                        Native.CurrentProfile = rawInput.HID.bRawData4;

                        // assignx7 is tested before the plain assign check because that URL also
                        // contains "assign"; in the other order, AssignX7 pages would be handled
                        // as Assign.
                        if (f.CurrentSource.ToString().ToLower().Contains("assignx7"))
                        {
                            var page = f.Content as AssignX7;

                            page.setCurrentBar(Native.CurrentProfile);
                            // A profile report while macro keys are off turns them back on and
                            // ticks the toggle, and resets the page's profile status unless
                            // Native.isWaiting is set. Profile 9 then turns them off again. When 9
                            // arrives with the keys off, they are first enabled and
                            // ResetProfileStatus may run, and then both the flag and the toggle
                            // end up false.
                            if (!Native.MacrokeysEnabled)
                            {
                                Native.MacrokeysEnabled = true;
                                if (!Native.isWaiting)
                                {
                                    page.ResetProfileStatus();
                                }
                                toggleMicrokeys.IsChecked = true;

                            }
                            if (Native.CurrentProfile == 9)
                            {
                                Native.MacrokeysEnabled = false;
                                toggleMicrokeys.IsChecked = false;
                            }
                        }
                        else if (f.CurrentSource.ToString().ToLower().Contains("assign"))
                        {
                            var page = f.Content as Assign;
                            // The as cast with ?. makes this do nothing when the URL contains
                            // "assign" but the content is not an Assign.
                            page?.setCurrentProfile(Native.CurrentProfile);
                        }

                    }

                }
            }

            // Recording block: it runs for any WM_INPUT that the earlier blocks did not return on,
            // including HID reports that matched no profile rule.
            if (msg == WM_INPUT)
            {
                if (Native.isRecording == true)
                {
                    // While the recording dialog exists, no input is recorded.
                    if (Native.isExistRecordingDlg == true)
                    {
                        return IntPtr.Zero;
                    }
                    int size = Marshal.SizeOf(typeof(RAWINPUTHEADER));
                    uint dataSize = 0;
                    Win32.GetRawInputData(lParam, Constants.RID_INPUT, IntPtr.Zero, ref dataSize, size);
                    byte[] bytes = new byte[dataSize];

                    if (bytes == null)
                        return IntPtr.Zero;

                    IntPtr buffer = Marshal.AllocHGlobal((int)dataSize);
                    Win32.GetRawInputData(lParam, Constants.RID_INPUT, buffer, ref dataSize, size);
                    RAWINPUT rawInput = (RAWINPUT)Marshal.PtrToStructure(buffer, typeof(RAWINPUT));
                    Marshal.FreeHGlobal(buffer);

                    if (rawInput.Header.dwType == Native.RIM_TYPEKEYBOARD)
                    {
                        // recordInputOption values 3 and 4 drop keyboard events while recording, and
                        // value 2 drops mouse events.
                        if (Native.recordInputOption != 3 && Native.recordInputOption != 4)
                        {
                            KeyboardInputParser(rawInput, Native.recordInputOption);
                        }
                    }
                    else if (rawInput.Header.dwType == Native.RIM_TYPEMOUSE)
                    {
                        if (Native.recordInputOption != 2)
                        {
                            // Only ulButtons is passed on, cast to int; no other field of the
                            // mouse record is used here.
                            MouseInputParser((int)rawInput.Mouse.ulButtons);
                        }
                    }
                }
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Appends one captured key to _MacroDetails. It builds the key's name from the scan code,
        /// puts a label chosen by option in front, maps the scan code to a value and adds a
        /// HotkeyMacro. It then asks the open macro editor page to redraw.
        /// </summary>
        void adddata45(ushort MakeCode, ushort Flags, uint Message, int VKey, int option)
        {
            BitmapImage bm = null;
            String macrosdetailtype = "";
            String onestr = "";

            int lParam;

            // Flags 2 or 3 mean the raw key carried the E0 prefix, with the break bit 1 possibly
            // set as well, so MakeCode is tagged with 0xE000. The tag also changes the value that
            // MapCodeMKandHW looks up further down.
            if (Flags == 2 || Flags == 3)
            {
                MakeCode = (ushort)(MakeCode | 0xE000);
                // GetKeyNameText takes the scan code in bits 16 to 23 and the extended-key flag in
                // bit 24. Example: MakeCode 0x1D with Flags 2 becomes 0xE01D; 0x1D << 16 gives
                // 0x1D0000, and the 0xE000 test then sets bit 24, giving 0x11D0000.
                lParam = (MakeCode & 0xFF) << 16;
                if ((MakeCode & 0xE000) > 0)
                {
                    lParam |= 0x1000000;
                }
                // Fixed adjustments for scan codes 0x45 and 0xC5, repeated in all three branches.
                // A plain 0x45 gets bit 24: 0x450000 becomes 0x1450000.
                if (lParam == 0x45 << 16)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0xC5 << 16)
                {
                    lParam |= 0x45 << 16;
                }

                StringBuilder Name = new StringBuilder(100);
                GetKeyNameText(lParam, Name, 100);
                onestr = Name.ToString();
            }
            else if (Flags == 4 || Flags == 5)
            {
                MakeCode = 0xC5;
                lParam = (MakeCode & 0xFF) << 16;
                if ((MakeCode & 0xE000) > 0)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0x45 << 16)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0xC5 << 16)
                {
                    lParam |= 0x45 << 16;
                }
                StringBuilder Name = new StringBuilder(100);
                GetKeyNameText(lParam, Name, 100);
                onestr = Name.ToString();
            }
            else
            {
                lParam = (MakeCode & 0xFF) << 16;
                if ((MakeCode & 0xE000) > 0)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0x45 << 16)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0xC5 << 16)
                {
                    lParam |= 0x45 << 16;
                }
                StringBuilder Name = new StringBuilder(100);
                GetKeyNameText(lParam, Name, 100);
                onestr = Name.ToString();
            }

            // The label depends only on option, not on press or release: option 4 uses
            // KeyboardStr[1] and any other option uses KeyboardStr[2]. A message that is neither a
            // key-down nor a key-up leaves the text empty.
            if (Message == Native.WM_KEYDOWN || Message == Native.WM_SYSKEYDOWN)
            {
                if (option == 4)
                {
                    macrosdetailtype = KeyboardStr[1] + " " + onestr;
                }
                else
                {
                    macrosdetailtype = KeyboardStr[2] + " " + onestr;
                }
            }
            else if (Message == Native.WM_KEYUP || Message == Native.WM_SYSKEYUP)
            {
                if (option == 4)
                {
                    macrosdetailtype = KeyboardStr[1] + " " + onestr;
                }
                else
                {
                    macrosdetailtype = KeyboardStr[2] + " " + onestr;
                }
            }
            // An entry is added only when MapCodeMKandHW returns something other than 0 or 99 and
            // Flags is not 4 or 5. In every other case the list is unchanged, but the page is
            // still refreshed below.
            if (this.MapCodeMKandHW(false, MakeCode) != 0)
            {
                if (this.MapCodeMKandHW(false, MakeCode) == 99)
                {
                }
                else if (Flags == 2 || Flags == 3)
                {
                    // The icon follows the label: text containing KeyboardStr[1] gets imgKeyDown,
                    // so option 4 always shows the key-down image.
                    if (macrosdetailtype.IndexOf(KeyboardStr[1]) > -1)
                    {
                        bm = imgKeyDown;
                    }
                    else
                    {
                        bm = imgKeyUp;
                    }

                    int onevalue = this.MapCodeMKandHW(false, MakeCode);
                    // The mapped value is stored as its decimal string in the last HotkeyMacro
                    // argument; a mapped value of 27 is stored as "27".
                    _MacroDetails.Add(new HotkeyMacro("", macrosdetailtype, bm, "", onevalue.ToString()));
                }
                else if (Flags != 4 && Flags != 5)
                {
                    if (macrosdetailtype.IndexOf(KeyboardStr[1]) > -1)
                    {
                        bm = imgKeyDown;
                    }
                    else
                    {
                        bm = imgKeyUp;
                    }

                    int onevalue = this.MapCodeMKandHW(false, MakeCode);
                    _MacroDetails.Add(new HotkeyMacro("", macrosdetailtype, bm, "", onevalue.ToString()));
                }
            }

            // The Osmium and Krypton editors are matched before editmacros because their URLs
            // contain "editmacros" too. A page matching none of the three gets no setMacros call.
            if (f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
            {
                var page = f.Content as ObvoTra.Osmium.EditMacrosOsmium;
                page.setMacros();
            }
            else if (f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
            {
                var page = f.Content as ObvoTra.Krypton.EditMacrosKrypton;
                page.setMacros();
            }
            else if (f.CurrentSource.ToString().ToLower().Contains("editmacros"))
            {
                var page = f.Content as EditMacros;
                page.setMacros();
            }
        }
        /// <summary>
        /// Names the key exactly as adddata45 does, with option 14 in place of 4. Instead of
        /// appending, it replaces the entry selected on the open macro page with the new one, at
        /// the same index.
        /// </summary>
        void adddata45_OneItemModify(ushort MakeCode, ushort Flags, uint Message, int VKey, int option)
        {

            BitmapImage bm = null;
            String macrosdetailtype = "";
            String onestr = "";

            int lParam;

            if (Flags == 2 || Flags == 3)
            {
                MakeCode = (ushort)(MakeCode | 0xE000);
                lParam = (MakeCode & 0xFF) << 16;
                if ((MakeCode & 0xE000) > 0)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0x45 << 16)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0xC5 << 16)
                {
                    lParam |= 0x45 << 16;
                }

                StringBuilder Name = new StringBuilder(100);
                GetKeyNameText(lParam, Name, 100);
                onestr = Name.ToString();
            }
            else if (Flags == 4 || Flags == 5)
            {
                MakeCode = 0xC5;
                lParam = (MakeCode & 0xFF) << 16;
                if ((MakeCode & 0xE000) > 0)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0x45 << 16)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0xC5 << 16)
                {
                    lParam |= 0x45 << 16;
                }

                StringBuilder Name = new StringBuilder(100);
                GetKeyNameText(lParam, Name, 100);
                onestr = Name.ToString();
            }
            else
            {
                lParam = (MakeCode & 0xFF) << 16;
                if ((MakeCode & 0xE000) > 0)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0x45 << 16)
                {
                    lParam |= 0x1000000;
                }
                if (lParam == 0xC5 << 16)
                {
                    lParam |= 0x45 << 16;
                }

                StringBuilder Name = new StringBuilder(100);
                GetKeyNameText(lParam, Name, 100);
                onestr = Name.ToString();
            }

            // Option 14 gives the KeyboardStr[1] label and every other option gives
            // KeyboardStr[2], again regardless of press or release.
            if (Message == Native.WM_KEYDOWN || Message == Native.WM_SYSKEYDOWN)
            {
                if (option == 14)
                {
                    macrosdetailtype = KeyboardStr[1] + " " + onestr;
                }
                else
                {
                    macrosdetailtype = KeyboardStr[2] + " " + onestr;
                }
            }
            else if (Message == Native.WM_KEYUP || Message == Native.WM_SYSKEYUP)
            {
                if (option == 14)
                {
                    macrosdetailtype = KeyboardStr[1] + " " + onestr;
                }
                else
                {
                    macrosdetailtype = KeyboardStr[2] + " " + onestr;
                }
            }

            if (this.MapCodeMKandHW(false, MakeCode) != 0)
            {
                // A mapped value of 99 leaves the list unchanged for any VKey: 46 and 110 return
                // at once, and every other key leaves the branch with nothing done.
                if (this.MapCodeMKandHW(false, MakeCode) == 99)
                {
                    if (VKey == 46)
                    {
                        return;
                    }
                    else if (VKey == 110)
                    {
                        return;
                    }
                }
                else if (Flags == 2 || Flags == 3)
                {
                    if (macrosdetailtype.IndexOf(KeyboardStr[1]) > -1)
                    {
                        bm = imgKeyDown;
                    }
                    else
                    {
                        bm = imgKeyUp;
                    }

                    int onevalue = this.MapCodeMKandHW(false, MakeCode);
                    // The EditMacrosKrypton page is cast to its type. Every other page whose URL
                    // contains "editmacros" or "recordmacro", including the Osmium editor, is
                    // reached through dynamic. That content must expose getSelectedIndex and
                    // getSelectedObject, or the call fails at run time with a binder exception.
                    if (f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
                    {
                        var page = f.Content as ObvoTra.Krypton.EditMacrosKrypton;
                        int selIndex = page.getSelectedIndex();
                        // A negative index means nothing is selected, and the captured key is
                        // dropped without changing the list.
                        if (selIndex < 0)
                            return;
                        var item = page.getSelectedObject();
                        HotkeyMacro selObj = (HotkeyMacro)item;
                        // The index is read before the removal and the new item goes back in at
                        // that index, so it takes the old item's place. Example: with five entries
                        // and index 2 selected, Remove leaves four and Insert at 2 restores five,
                        // with the new entry third.
                        _MacroDetails.Remove(selObj);
                        HotkeyMacro newItem = new HotkeyMacro("", macrosdetailtype, bm, "", onevalue.ToString());
                        _MacroDetails.Insert(selIndex, newItem);

                    }
                    else if (f.CurrentSource.ToString().ToLower().Contains("editmacros") || f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                    {
                        dynamic page = f.Content;
                        int selIndex = page.getSelectedIndex();
                        if (selIndex < 0)
                            return;
                        var item = page.getSelectedObject();
                        HotkeyMacro selObj = (HotkeyMacro)item;
                        _MacroDetails.Remove(selObj);
                        HotkeyMacro newItem = new HotkeyMacro("", macrosdetailtype, bm, "", onevalue.ToString());
                        _MacroDetails.Insert(selIndex, newItem);
                    }
                }
                else if (Flags == 4 || Flags == 5)
                {
                    return;
                }
                else
                {
                    // Keys with no prefix follow the same replace steps as the E0 branch above;
                    // the only difference is that MakeCode carries no 0xE000 tag.
                    if (macrosdetailtype.IndexOf(KeyboardStr[1]) > -1)
                    {
                        bm = imgKeyDown;
                    }
                    else
                    {
                        bm = imgKeyUp;
                    }
                    int onevalue = this.MapCodeMKandHW(false, MakeCode);
                    if (f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
                    {
                        var page = f.Content as ObvoTra.Krypton.EditMacrosKrypton;
                        int selIndex = page.getSelectedIndex();
                        if (selIndex < 0)
                            return;
                        var item = page.getSelectedObject();
                        HotkeyMacro selObj = (HotkeyMacro)item;
                        _MacroDetails.Remove(selObj);
                        HotkeyMacro newItem = new HotkeyMacro("", macrosdetailtype, bm, "", onevalue.ToString());
                        _MacroDetails.Insert(selIndex, newItem);

                    }
                    else if (f.CurrentSource.ToString().ToLower().Contains("editmacros") || f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                    {
                        dynamic page = f.Content;
                        int selIndex = page.getSelectedIndex();
                        if (selIndex < 0)
                            return;
                        var item = page.getSelectedObject();
                        HotkeyMacro selObj = (HotkeyMacro)item;
                        _MacroDetails.Remove(selObj);
                        HotkeyMacro newItem = new HotkeyMacro("", macrosdetailtype, bm, "", onevalue.ToString());
                        _MacroDetails.Insert(selIndex, newItem);
                    }
                }
            }
        }
        /// <summary>
        /// Passes CmdBuf, with its first five bytes set, to ReadWriteBulkHJ, then reads DataBuf as
        /// six 8-byte profile records. Each record's values go into both Native.profileinfos and
        /// Native.profileinfotemp, so the working copy starts equal to what was read.
        /// </summary>
        public void GetProfileinfo_Holtek()
        {

            var DataBuf = new Byte[80];
            var CmdBuf = new Byte[16];

            Parallel.For(0, DataBuf.Length - 1, index =>
            {
                DataBuf[index] = 0;
            });
            Parallel.For(0, CmdBuf.Length - 1, index =>
            {
                CmdBuf[index] = 0;
            });

            CmdBuf[0] = 0x01;
            CmdBuf[1] = 0xC3;
            CmdBuf[2] = 0x00;
            CmdBuf[3] = 0x00;
            CmdBuf[4] = 0x27;

            ReadWriteBulkHJ(ref CmdBuf, ref DataBuf, false);

            // Record n starts at offset n * 8. Byte 0 is the enable flag, true only for 0xFF,
            // followed by LED status, velocity and LED color; bytes 4 to 7 of each record are not
            // read. Example: profile 3 reads bytes 0x18 to 0x1B. colorfile is derived from the
            // ledcolor just stored.
            Native.profileinfotemp[0].enable = Native.profileinfos[0].enable = (DataBuf[0x00] == 0xFF) ? true : false;
            Native.profileinfotemp[0].ledstatus = Native.profileinfos[0].ledstatus = DataBuf[0x01];
            Native.profileinfotemp[0].velocity = Native.profileinfos[0].velocity = DataBuf[0x02];
            Native.profileinfotemp[0].ledcolor = Native.profileinfos[0].ledcolor = DataBuf[0x03];
            Native.profileinfotemp[0].colorfile = Native.profileinfos[0].colorfile = colorfile(Native.profileinfos[0].ledcolor);

            Native.profileinfotemp[1].enable = Native.profileinfos[1].enable = (DataBuf[0x08] == 0xFF) ? true : false;
            Native.profileinfotemp[1].ledstatus = Native.profileinfos[1].ledstatus = DataBuf[0x09];
            Native.profileinfotemp[1].velocity = Native.profileinfos[1].velocity = DataBuf[0x0A];
            Native.profileinfotemp[1].ledcolor = Native.profileinfos[1].ledcolor = DataBuf[0x0B];
            Native.profileinfotemp[1].colorfile = Native.profileinfos[1].colorfile = colorfile(Native.profileinfos[1].ledcolor);

            Native.profileinfotemp[2].enable = Native.profileinfos[2].enable = (DataBuf[0x10] == 0xFF) ? true : false;
            Native.profileinfotemp[2].ledstatus = Native.profileinfos[2].ledstatus = DataBuf[0x11];
            Native.profileinfotemp[2].velocity = Native.profileinfos[2].velocity = DataBuf[0x12];
            Native.profileinfotemp[2].ledcolor = Native.profileinfos[2].ledcolor = DataBuf[0x13];
            Native.profileinfotemp[2].colorfile = Native.profileinfos[2].colorfile = colorfile(Native.profileinfos[2].ledcolor);

            Native.profileinfotemp[3].enable = Native.profileinfos[3].enable = (DataBuf[0x18] == 0xFF) ? true : false;
            Native.profileinfotemp[3].ledstatus = Native.profileinfos[3].ledstatus = DataBuf[0x19];
            Native.profileinfotemp[3].velocity = Native.profileinfos[3].velocity = DataBuf[0x1A];
            Native.profileinfotemp[3].ledcolor = Native.profileinfos[3].ledcolor = DataBuf[0x1B];
            Native.profileinfotemp[3].colorfile = Native.profileinfos[3].colorfile = colorfile(Native.profileinfos[3].ledcolor);

            Native.profileinfotemp[4].enable = Native.profileinfos[4].enable = (DataBuf[0x20] == 0xFF) ? true : false;
            Native.profileinfotemp[4].ledstatus = Native.profileinfos[4].ledstatus = DataBuf[0x21];
            Native.profileinfotemp[4].velocity = Native.profileinfos[4].velocity = DataBuf[0x22];
            Native.profileinfotemp[4].ledcolor = Native.profileinfos[4].ledcolor = DataBuf[0x23];
            Native.profileinfotemp[4].colorfile = Native.profileinfos[4].colorfile = colorfile(Native.profileinfos[4].ledcolor);

            Native.profileinfotemp[5].enable = Native.profileinfos[5].enable = (DataBuf[0x28] == 0xFF) ? true : false;
            Native.profileinfotemp[5].ledstatus = Native.profileinfos[5].ledstatus = DataBuf[0x29];
            Native.profileinfotemp[5].velocity = Native.profileinfos[5].velocity = DataBuf[0x2A];
            Native.profileinfotemp[5].ledcolor = Native.profileinfos[5].ledcolor = DataBuf[0x2B];
            Native.profileinfotemp[5].colorfile = Native.profileinfos[5].colorfile = colorfile(Native.profileinfos[5].ledcolor);

            System.Threading.Thread.Sleep(10);
        }

        /// <summary>
        /// Maps LED color bits to a color name: bit 0x02 is red, 0x04 green and 0x08 blue, and all
        /// other bits are ignored. Example: 0x0A sets red and blue and gives "purple", 0x0E gives
        /// "white", and 0x00 or 0x01 gives "black".
        /// </summary>
        String colorfile(byte ledcolor)
        {
            string tempstr;
            bool red_flag = ((ledcolor & 0x02) == 0x02) ? true : false;
            bool green_flag = ((ledcolor & 0x04) == 0x04) ? true : false;
            bool blue_flag = ((ledcolor & 0x08) == 0x08) ? true : false;
            if (red_flag == true && green_flag == false && blue_flag == false)
            {
                tempstr = "red";
            }
            else if (red_flag == false && green_flag == true && blue_flag == false)
            {
                tempstr = "green";
            }
            else if (red_flag == false && green_flag == false && blue_flag == true)
            {
                tempstr = "blue";
            }
            else if (red_flag == true && green_flag == false && blue_flag == true)
            {
                tempstr = "purple";
            }
            else if (red_flag == true && green_flag == true && blue_flag == false)
            {
                tempstr = "yellow";
            }
            else if (red_flag == false && green_flag == true && blue_flag == true)
            {
                tempstr = "skyblue";
            }
            else if (red_flag == true && green_flag == true && blue_flag == true)
            {
                tempstr = "white";
            }
            else if (red_flag == false && green_flag == false && blue_flag == false)
            {
                tempstr = "black";
            }
            else
            {
                tempstr = "black";
            }

            return tempstr;
        }
        /// <summary>
        /// Trims _MacroDetails back to RecordItemsCount entries by removing from the end, then
        /// redraws the open macro page. The timer is disabled first, so each enable gives one run.
        /// Every branch performs the same trim. It happens when optionKeyboardMouse is 0, 1, 3 or
        /// 4, whatever optionTimePeriod is; for any other value the list is left as is.
        /// </summary>
        void RemoveItemsTimer_Tick(Object sender, EventArgs e)
        {

            RemoveItemsTimer.Enabled = false;
            if (Native.optionTimePeriod != 2 && Native.optionKeyboardMouse == 0)
            {
                // Removal runs from the last index downward so lower indices stay valid. Example:
                // with 12 entries and RecordItemsCount 9, indices 11, 10 and 9 are removed. With
                // no more entries than RecordItemsCount, nothing is removed.
                int count2 = _MacroDetails.Count() - 1;
                for (int n = count2; n > this.RecordItemsCount - 1; n--)
                {
                    _MacroDetails.RemoveAt(n);
                }
            }
            else if (Native.optionTimePeriod == 2 && Native.optionKeyboardMouse == 0)
            {
                int count2 = _MacroDetails.Count() - 1;
                for (int n = count2; n > this.RecordItemsCount - 1; n--)
                {
                    _MacroDetails.RemoveAt(n);
                }
            }
            else if (Native.optionKeyboardMouse == 1)
            {
                int count2 = _MacroDetails.Count() - 1;
                for (int n = count2; n > this.RecordItemsCount - 1; n--)
                {
                    _MacroDetails.RemoveAt(n);
                }
            }
            else if (Native.optionKeyboardMouse == 3)
            {
                int count2 = _MacroDetails.Count() - 1;
                for (int n = count2; n > this.RecordItemsCount - 1; n--)
                {
                    _MacroDetails.RemoveAt(n);
                }
            }
            else if (Native.optionKeyboardMouse == 4)
            {
                int count2 = _MacroDetails.Count() - 1;
                for (int n = count2; n > this.RecordItemsCount - 1; n--)
                {
                    _MacroDetails.RemoveAt(n);
                }
            }

            // The Krypton and Osmium editors are matched before editmacros, since both of their
            // URLs contain that text. Here the RecordMacro page also gets a setMacros call.
            if (f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
            {
                var page = f.Content as ObvoTra.Krypton.EditMacrosKrypton;
                page.setMacros();
            }
            else if (f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
            {
                var page = f.Content as ObvoTra.Osmium.EditMacrosOsmium;
                page.setMacros();

            }
            else if (f.CurrentSource.ToString().ToLower().Contains("editmacros"))
            {
                var page = f.Content as EditMacros;
                page.setMacros();
            }
            else if (f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
            {
                var page = f.Content as RecordMacro;
                page.setMacros();
            }

        }

    }
}
