/*
 * Popup window that hosts the WinForms MouseDialog inside wfHost. InitForm must run after
 * construction to position the window, set its title and attach the form. Closing the hosted form
 * closes this window too.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;

namespace ObvoTra
{
    /// <summary>
    /// Interaction logic for MouseDialogWpf.xaml
    /// </summary>
    public partial class MouseDialogWpf : Window
    {
        public MouseDialogWpf()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 讀取輸入view的起始設定
        /// </summary>
        public void InitForm()
        {
            if (MainWindow._Window1.isP64)
            {
                // The offsets depend on the layout. For example, XPos 200 gives Left 300 when
                // isP64 is set and 375 otherwise.
                this.Top = Native.YPos + 270;
                this.Left = Native.XPos + 100;
            }
            else
            {
                this.Top = Native.YPos + 350;
                this.Left = Native.XPos + 175;
            }

            if (Native.isKrypton)
            {
                this.txtTitle.Text = Native.MouseString[16];
            }
            else
            {
                this.txtTitle.Text = Native.MouseInputStr;
            }

            System.Windows.Forms.Form mouseForm = new MouseDialog();
            mouseForm.Closed += new EventHandler(HostedForm_Closed);
            // A Form must be non-top-level and borderless to sit as a child control inside the
            // host.
            mouseForm.TopLevel = false;
            mouseForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.wfHost.Child = mouseForm;
          
            
            // On Taiwan-language systems the title switches to a Traditional Chinese font at size
            // 16.
            if (Native.osLanguage.Contains("TW"))
            {
                
                this.txtTitle.FontFamily = new System.Windows.Media.FontFamily("新細明體");
                this.txtTitle.FontSize = 16;
            }
        }

        private void HostedForm_Closed(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
