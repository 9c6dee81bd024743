/*
 * Hosts an XyForm inside a WPF window through a WindowsFormsHost and mirrors the coordinates that
 * form publishes. InitForm places the window relative to Native.XPos and Native.YPos, embeds a new
 * XyForm and starts a polling timer. Each tick copies Native.newXPos and Native.newYPos into the
 * text boxes, and closing the hosted form stops the timer and closes this window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;

namespace ObvoTra
{
    public partial class XyFormWpf : System.Windows.Window
    {
        System.Windows.Forms.Timer XyPosTimer;

        public XyFormWpf()
        {
            InitializeComponent();

            XyPosTimer = new System.Windows.Forms.Timer();
            // A 100 ms interval gives up to ten refreshes per second.
            XyPosTimer.Interval = 100;
            XyPosTimer.Tick += XyPosTimer_Tick;
        }
        public  void InitForm() 
        {
            // The offset depends on isP64. For example, with XPos 500 and YPos 200, isP64 gives
            // Left 600 and Top 470, and otherwise Left 675 and Top 520.
            if (MainWindow._Window1.isP64)
            {
                this.Top = Native.YPos + 270;
                this.Left = Native.XPos + 100;
            }
            else
            {
                this.Top = Native.YPos + 320;
                this.Left = Native.XPos + 175;
            }
            System.Windows.Forms.Form form = new XyForm();
            form.Closed += HostedForm_Closed;
            // A Form must be non-top-level before it can sit as the child control of the
            // WindowsFormsHost.
            form.TopLevel = false;
            form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            wfHost.Child = form;
            XyPosTimer.Enabled = true;
        }
        private void XyPosTimer_Tick(object sender, System.EventArgs e)
        {          
            // Any exception during the copy is ignored, and the next tick tries again.
            try
            {
                txtX.Text = Native.newXPos;
                txtY.Text = Native.newYPos;
            }
            catch
            {
            }
        }
        private void HookManager_MouseClick(object sender, System.Windows.Input.MouseEventArgs e)
        {
           
            Hide();
        }
        private void HostedForm_Closed(object sender, EventArgs e)
        {
            // The timer is stopped before Close so no tick runs against a closed window.
            XyPosTimer.Enabled = false;
            Close();
        }
    }
}
