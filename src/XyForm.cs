/*
 * Shows the live screen cursor position in a borderless WinForms window and publishes it through
 * the static Native.newXPos and Native.newYPos fields. The constructor builds the labels, enables
 * a global mouse hook and subscribes to move and button-up events. Each move reads the cursor with
 * GetCursorPos and writes the coordinates to both labels and the shared fields. The first mouse-up
 * after that disables the hook, copies the label text into the shared fields and closes the form.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using MouseKeyboardActivityMonitor.WinApi;
using MouseKeyboardActivityMonitor;

namespace ObvoTra
{
    public class XyForm : Form
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);
        private System.ComponentModel.IContainer components;
        private Label label1;

        private Label label2;
        private Label labX;
        private Label labY;
        /// <summary>
        /// The golobal mouse event monitor
        /// </summary>
        private readonly MouseKeyboardActivityMonitor.MouseHookListener m_MouseHookManager;

        /// <summary>
        /// The override method for disposing
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The global hook is switched off here too, so it stops delivering events once the
                // form is disposed, even if MouseUp never ran.
                m_MouseHookManager.Enabled = false;
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// init the designing form
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            label2 = new Label();
            labX = new Label();
            labY = new Label();
            SuspendLayout();
            
            label1.BackColor = Color.Transparent;
            label1.Font = new Font("Georgia", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
           
            label1.Location = new Point(40, 62);
            label1.Name = "label1";
            label1.Size = new Size(26, 23);
            label1.TabIndex = 0;
            label1.Text = "X:";

            label2.AutoSize = true;
            label2.BackColor = Color.Transparent;
            label2.Font = new Font("Georgia", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
          
            label2.Location = new Point(175, 62);
            label2.Name = "label2";
            label2.Size = new Size(24, 18);
            label2.TabIndex = 1;
            label2.Text = "Y:";

            labX.BorderStyle = BorderStyle.Fixed3D;
      
            labX.Location = new Point(75, 62);
            labX.Name = "labX";
            labX.Size = new Size(78, 22);
            labX.TabIndex = 2;

            labY.BorderStyle = BorderStyle.Fixed3D;
          
            labY.Location = new Point(210, 62);
            labY.Name = "labY";
            labY.Size = new Size(78, 22);
            labY.TabIndex = 3;
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = Properties.Resources.warn_bg;
            BackgroundImageLayout = ImageLayout.Stretch;

            ClientSize = new Size(334, 151);
            Controls.Add(labY);
            Controls.Add(labX);
            Controls.Add(label2);
            Controls.Add(label1);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Name = "XyForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "XyForm";
            ResumeLayout(false);
            PerformLayout();


        }
        public XyForm()
        {
            InitializeComponent();
            // The hook is created after InitializeComponent, so labX and labY already exist when
            // the first move event arrives.
            m_MouseHookManager = new MouseKeyboardActivityMonitor.MouseHookListener(new MouseKeyboardActivityMonitor.WinApi.GlobalHooker());
            m_MouseHookManager.Enabled = true;

            m_MouseHookManager.MouseUp += HookManager_MouseUp;
            m_MouseHookManager.MouseMove += HookManager_MouseMove;

            var width = System.Windows.SystemParameters.PrimaryScreenWidth;
            var height = System.Windows.SystemParameters.PrimaryScreenHeight;

            // This centres the form on the primary screen using WPF screen units. For example, a
            // width of 1920 and a form width of 334 give Left (1920 - 334) / 2 = 793.
            this.Left = ((int)width - this.Width) / 2;  
            this.Top = ((int)height - this.Height) / 2;
            this.BackColor = Color.Gray;

        }
        private void HookManager_MouseUp(object sender, MouseEventArgs e)
        {
            // Disabling the hook first stops further move events from overwriting the coordinates
            // that are about to become final.
            m_MouseHookManager.Enabled = false;
            Native.newXPos = this.labX.Text;
            Native.newYPos = this.labY.Text;
            this.Close();
        }
        private void HookManager_MouseMove(object sender, MouseEventArgs e)
        {
            POINT p = new POINT();
            GetCursorPos(out p);
            var xpos = p.X;
            var ypos = p.Y;
            this.labX.Text = xpos.ToString();
            this.labY.Text = ypos.ToString();
            // The coordinates go to the shared fields as well as the labels, so code outside this
            // form can poll the latest position.
            Native.newXPos = xpos.ToString();
            Native.newYPos = ypos.ToString();
        }
        /// <summary>
        /// Refreshes only the labels from the current cursor and leaves the Native fields
        /// unchanged.
        /// </summary>
        public void changePos()
        {
            POINT p = new POINT();
            GetCursorPos(out p);
            var xpos = p.X;
            var ypos = p.Y;
            this.labX.Text = xpos.ToString();
            this.labY.Text = ypos.ToString();
        }
        
    }

}
