using System;
using System.Diagnostics;
using System.Threading;

namespace ObvoTra
{
    /// <summary>
    /// Keeps one running copy of the program: the first instance holds a named mutex for its
    /// whole life; a later one brings the first one's window forward.
    /// </summary>
    public static class SingleInstance
    {
        private const int SW_RESTORE = 9;
        // Held in a static field so it is neither collected nor released before the process ends.
        private static Mutex mutex;

        /// <summary>
        /// Returns true when no other instance holds the mutex, named after the process, in this
        /// session.
        /// </summary>
        public static bool Start()
        {
            bool createdNew;
            mutex = new Mutex(true, "Local\\" + Process.GetCurrentProcess().ProcessName, out createdNew);
            return createdNew;
        }

        public static void ShowFirstInstance()
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process other in Process.GetProcessesByName(current.ProcessName))
            {
                IntPtr hWnd = other.MainWindowHandle;
                if (other.Id == current.Id || hWnd == IntPtr.Zero)
                {
                    continue;
                }
                if (Win32.IsIconic(hWnd))
                {
                    Win32.ShowWindow(hWnd, SW_RESTORE);
                }
                Win32.SetForegroundWindow(hWnd);
                return;
            }
        }
    }
}
