/*
 * Handles startup so that only one copy of the program keeps running. When SingleInstance.Start
 * reports that another instance exists, this copy asks that instance to show itself. It then shuts
 * itself down if more than one process with this name is running.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Resources;
using System.Windows.Interop;
namespace ObvoTra
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        private void Application_Startup(object sender, StartupEventArgs e)
        {            

            if (!ObvoTra.SingleInstance.Start()) {
                //New Macro File Double Run Issue
                SingleInstance.ShowFirstInstance();
                Process proc = Process.GetCurrentProcess();
                // The count includes this process, so a count of 2 means exactly one other copy is
                // running.
                int count = Process.GetProcesses().Where(p => p.ProcessName == proc.ProcessName).Count();
                if (count > 1) {
                    // Without this the second copy still opens its own MainWindow, which scans
                    // and writes the mice, before the shutdown takes effect.
                    StartupUri = null;
                    App.Current.Shutdown();
                }     
            }

        }
    }
}
