/*
 * Borderless dialog that shows Native.MouseInputStr and waits, through a global hook, for the next
 * mouse click or wheel turn anywhere on the desktop. A left or right click sets Native.isMouseLeft
 * and a wheel turn sets Native.isWheelUp, then the dialog closes; closing disables the hook.
 */
using MouseKeyboardActivityMonitor;
using MouseKeyboardActivityMonitor.WinApi;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObvoTra
{
    /// <summary>
    /// MouseDialog 的摘要描述。
    /// </summary>
    public class MouseDialog : System.Windows.Forms.Form
    {
        private readonly MouseHookListener m_MouseHookManager;
        private IContainer components;
        private Label labTitle;

        public MouseDialog()
        {
            //
            // InitializeComponent 為設計工具之必要動作
            //
            InitializeComponent();
            labTitle.Text = Native.MouseInputStr;
            // GlobalHooker hooks mouse input system-wide, so a click in another window also
            // answers the prompt.
            m_MouseHookManager = new MouseHookListener(new GlobalHooker());
            //累加事件
            m_MouseHookManager.Enabled = true;
            m_MouseHookManager.MouseClick += HookManager_MouseClick;
            m_MouseHookManager.MouseWheel += HookManager_MouseWheel;
        }

        public void InitString()
        {
        }

        private void HookManager_MouseClick(object sender, MouseEventArgs e)
        {
            // Only the left and right buttons close the dialog; a middle or extra button is
            // ignored and leaves isMouseLeft unchanged.
            if (e.Button == MouseButtons.Left)
            {
                Native.isMouseLeft = true;
                Close();
            }
            else if (e.Button == MouseButtons.Right)
            {
                Native.isMouseLeft = false;
                Close();
            }
        }

        private void HookManager_MouseWheel(object sender, MouseEventArgs e)
        {
            // A positive delta means the wheel turned up; a delta of zero or below is recorded as
            // down.
            if (e.Delta > 0)
            {
                Native.isWheelUp = true;
                Close();
            }
            else
            {
                Native.isWheelUp = false;
                Close();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Disabling the hook here stops input from reaching the handlers once the dialog is
            // closed.
            m_MouseHookManager.Enabled = false;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.labTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labTitle
            // 
            this.labTitle.BackColor = System.Drawing.Color.Transparent;
            this.labTitle.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labTitle.ForeColor = System.Drawing.Color.White;
            this.labTitle.Location = new System.Drawing.Point(58, 61);
            this.labTitle.Name = "labTitle";
            this.labTitle.Size = new System.Drawing.Size(200, 23);
            this.labTitle.TabIndex = 0;
            this.labTitle.Text = "label1";
            // 
            // MouseDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::ObvoTra.Properties.Resources.warn_bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(318, 152);
            this.Controls.Add(this.labTitle);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MouseDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MouseDialog";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
