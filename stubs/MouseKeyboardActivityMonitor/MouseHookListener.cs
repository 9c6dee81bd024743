// Stand-in for the MouseKeyboardActivityMonitor hook library: raises Windows Forms mouse events from a global hook.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MouseKeyboardActivityMonitor.WinApi;

namespace MouseKeyboardActivityMonitor
{
    /// <summary>
    /// Reports mouse activity anywhere on the desktop while Enabled is true. Events are raised on
    /// the thread that set Enabled, with screen coordinates.
    /// </summary>
    public class MouseHookListener
    {
        private const int WM_MOUSEMOVE = 0x200;
        private const int WM_LBUTTONDOWN = 0x201;
        private const int WM_LBUTTONUP = 0x202;
        private const int WM_RBUTTONDOWN = 0x204;
        private const int WM_RBUTTONUP = 0x205;
        private const int WM_MBUTTONDOWN = 0x207;
        private const int WM_MBUTTONUP = 0x208;
        private const int WM_MOUSEWHEEL = 0x20A;
        private const int WM_XBUTTONDOWN = 0x20B;
        private const int WM_XBUTTONUP = 0x20C;

        /// <summary>MSLLHOOKSTRUCT: the cursor position, then mouseData (wheel delta or X button in the high word).</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MouseLowLevelHookData
        {
            public int X;
            public int Y;
            public uint MouseData;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;
        }

        private readonly GlobalHooker m_Hooker;
        // Held in a field so the delegate the system calls is not collected while hooked.
        private readonly GlobalHooker.HookProcedure m_Procedure;
        private IntPtr m_HookHandle;
        // Buttons pressed since the hook was installed; a release of one of them is a click.
        private MouseButtons m_DownButtons;

        public event MouseEventHandler MouseClick;
        public event MouseEventHandler MouseWheel;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;

        public MouseHookListener(GlobalHooker hooker)
        {
            m_Hooker = hooker;
            m_Procedure = HookProcedure;
        }

        ~MouseHookListener()
        {
            Enabled = false;
        }

        /// <summary>True while the hook is installed; setting it installs or removes the hook.</summary>
        public bool Enabled
        {
            get { return m_HookHandle != IntPtr.Zero; }
            set
            {
                if (value == Enabled)
                {
                    return;
                }
                if (value)
                {
                    m_DownButtons = MouseButtons.None;
                    m_HookHandle = m_Hooker.Subscribe(GlobalHooker.WH_MOUSE_LL, m_Procedure);
                }
                else
                {
                    m_Hooker.Unsubscribe(m_HookHandle);
                    m_HookHandle = IntPtr.Zero;
                }
            }
        }

        private IntPtr HookProcedure(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                MouseLowLevelHookData data = Marshal.PtrToStructure<MouseLowLevelHookData>(lParam);
                int message = (int)wParam;
                short highWord = (short)(data.MouseData >> 16);
                MouseButtons button = MouseButtons.None;
                bool down = false;
                switch (message)
                {
                    case WM_LBUTTONDOWN: down = true; button = MouseButtons.Left; break;
                    case WM_LBUTTONUP: button = MouseButtons.Left; break;
                    case WM_RBUTTONDOWN: down = true; button = MouseButtons.Right; break;
                    case WM_RBUTTONUP: button = MouseButtons.Right; break;
                    case WM_MBUTTONDOWN: down = true; button = MouseButtons.Middle; break;
                    case WM_MBUTTONUP: button = MouseButtons.Middle; break;
                    case WM_XBUTTONDOWN: down = true; button = highWord == 1 ? MouseButtons.XButton1 : MouseButtons.XButton2; break;
                    case WM_XBUTTONUP: button = highWord == 1 ? MouseButtons.XButton1 : MouseButtons.XButton2; break;
                }

                if (message == WM_MOUSEMOVE)
                {
                    Raise(MouseMove, new MouseEventArgs(MouseButtons.None, 0, data.X, data.Y, 0));
                }
                else if (message == WM_MOUSEWHEEL)
                {
                    Raise(MouseWheel, new MouseEventArgs(MouseButtons.None, 0, data.X, data.Y, highWord));
                }
                else if (down)
                {
                    m_DownButtons |= button;
                }
                else if (button != MouseButtons.None)
                {
                    MouseEventArgs e = new MouseEventArgs(button, 1, data.X, data.Y, 0);
                    Raise(MouseUp, e);
                    if ((m_DownButtons & button) != 0)
                    {
                        m_DownButtons &= ~button;
                        Raise(MouseClick, e);
                    }
                }
            }
            return GlobalHooker.CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
        }

        private void Raise(MouseEventHandler handler, MouseEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
