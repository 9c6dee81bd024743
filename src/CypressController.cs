namespace ObvoTra
{
    /// <summary>
    /// Button assignments of the 7A03 (Cypress) through MainWindow's SetButtonBasicFunction and
    /// SetButtonMacro, the preset macros of the Holtek resets, and the basic-function lists.
    /// </summary>
    public static class CypressController
    {
        public static void save_X7_hotkey_Cypress(int buttonG, int selectedBasicIndex, int deviceIndex)
        {
            SetHotkeyMacro2Button_Cypress(selectedBasicIndex, buttonG, true);
        }

        public static void click_SetHotkeyMacro2Button(int selectedBtn, int iMacroIndex)
        {
            SetHotkeyMacro2Button_Cypress(iMacroIndex, selectedBtn, false);
        }

        /// <summary>
        /// Button n keeps its slot in the 4 KB block n (the macros start at block 0x19): the 0x4D
        /// erase names the block, the 0x4C write goes to its first byte, so slotHigh and slotMiddle are the two
        /// high bytes of n * 0x1000. select_Index is the basic entry or the macro index.
        /// </summary>
        public static void SetHotkeyMacro2Button_Cypress(int select_Index, int select_Button, bool isBasic)
        {
            uint slot = (uint)select_Button * 0x1000;
            if (isBasic)
            {
                Native.NowBasicIndex = select_Index;
                MainWindow._Window1.SetButtonBasicFunction((byte)select_Button, (byte)(slot >> 16), (byte)(slot >> 8));
            }
            else
                MainWindow._Window1.SetButtonMacro((byte)select_Button, (byte)(slot >> 16), (byte)(slot >> 8), select_Index);
            Native.IsMacro[select_Button] = !isBasic;
            Native.btnMacroIndex[select_Button] = Native.IndexOfHotkeyMacro[select_Button] = isBasic ? -1 : select_Index + 1;
        }

        public static void auto_save_fan_macro(int appNo)
        {
            MainWindow._Window1.saveNewMacroData_auto("", appNo);
        }

        /// <summary>
        /// _Basics holds the 28 entries of the Holtek basic table, the last named "None" because it
        /// empties a button on the X7 page; _BasicsFront its first 12 (shown while the page loads),
        /// _BasicsK7 the 27 functions.
        /// </summary>
        public static void PopulateBasics()
        {
            for (int i = 0; i < 28; i++)
            {
                MainWindow._Window1._Basics.Add(new HotkeyMacro((i + 1).ToString(), i == 27 ? Native.keyMapping[0] : Native.BasicStr[i], null, "0", "1"));
                if (i < 12)
                    MainWindow._Window1._BasicsFront.Add(new HotkeyMacro((i + 1).ToString(), Native.BasicStr[i], null, "0", "1"));
                if (i < 27)
                    MainWindow._Window1._BasicsK7.Add(new HotkeyMacro((i + 1).ToString(), Native.BasicStr[i], null, "0", "1"));
            }
        }
    }
}
