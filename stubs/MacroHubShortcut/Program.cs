// Stand-in for MacroHubShortcut.exe: ObvoTra starts it with Process.Start("MacroHubShortcut.exe") after it
// changes an app-launch slot in Hotkey.xml. It ends the copy started before it, reads Hotkey.xml from the
// working folder (<Company>, one element per slot with ID 93..100, <App> and <Enable>) and, for every
// enabled slot with a program, registers the key the mouse sends for that slot: Ctrl+Shift+F3 for ID 93
// up to Ctrl+Shift+F10 for ID 100 (the presets of macros 92..99 in MacroService.DatatoTempbuffer_Holtek_Auto).
// The key starts the program. With no enabled slot it exits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

class Program : NativeWindow
{
    [DllImport("user32.dll")]
    static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    const int WM_HOTKEY = 0x0312;
    const uint MOD_CONTROL = 0x2, MOD_SHIFT = 0x4, VK_F3 = 0x72;
    readonly Dictionary<int, string> apps = new Dictionary<int, string>();

    [STAThread]
    static void Main()
    {
        foreach (Process p in Process.GetProcessesByName("MacroHubShortcut"))
        {
            if (p.Id != Environment.ProcessId)
            {
                p.Kill();
                p.WaitForExit();
            }
        }

        Program window = new Program();
        window.CreateHandle(new CreateParams());
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.Load("Hotkey.xml");
        foreach (XmlElement xe in xml.SelectSingleNode("Company").ChildNodes)
        {
            int id = Convert.ToInt32(xe.GetAttribute("ID"));
            string app = xe["App"].InnerText;
            if (xe["Enable"].InnerText == "true" && app != "" && RegisterHotKey(window.Handle, id, MOD_CONTROL | MOD_SHIFT, VK_F3 + (uint)(id - 93)))
                window.apps[id] = app;
        }
        if (window.apps.Count > 0)
            Application.Run();
    }

    protected override void WndProc(ref Message m)
    {
        if (m.Msg == WM_HOTKEY)
            Process.Start(new ProcessStartInfo(apps[(int)m.WParam]) { UseShellExecute = true });
        base.WndProc(ref m);
    }
}
