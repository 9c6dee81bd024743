using System.Windows;

namespace ObvoTra
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Shows page index of the page table in MainWindow.xaml.
        /// </summary>
        public void setView(int index)
        {
            viewList.SelectedIndex = index;
        }

        public void getMainXY()
        {
            getMainPosition();
        }

        public void showGoBackButton()
        {
            showBack(true);
        }

        public void showHome(bool yes)
        {
            if (yes)
                btnHome.Visibility = Visibility.Visible;
            else
                btnHome.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The overview calls this with false before any device is picked: the name and firmware
        /// text of the last device are cleared, as home_click clears them, and setTitle and
        /// MacroService.Getinfo (which writes only a short text) fill them at the next pick.
        /// </summary>
        public void showModelName(bool yes)
        {
            if (!yes)
            {
                modelName.Text = "";
                txtFwVersion.Text = "";
            }
        }

        /// <summary>
        /// A stored name comes back as its fixed-width Big5 bytes: it ends at the first zero byte,
        /// and erased memory (0xFF) is dropped, so an empty slot gives "".
        /// </summary>
        public string parseMacroName(string name)
        {
            int end = name.IndexOf('\0');
            if (end > -1)
                name = name.Substring(0, end);
            string erased = System.Text.Encoding.GetEncoding("Big5").GetString(new byte[] { 0xFF });
            return name.Replace(erased, "");
        }

        /// <summary>
        /// Leaves the macro editor after a save, the way no_save_click leaves it without one.
        /// </summary>
        public void leaveEditMacro_Cypress()
        {
            bLeaveEditMacro = false;
            no_save_click(this, null);
        }
    }
}
