// Stand-in for saving.exe: ObvoTra starts it with Process.Start("saving.exe") while it writes to the
// mouse and ends it with Process.Kill. It shows a small "Saving..." window until it is killed.
using System.Drawing;
using System.Windows.Forms;

static class Program
{
    [System.STAThread]
    static void Main()
    {
        Form form = new Form { Text = "saving", Width = 240, Height = 90, TopMost = true, ControlBox = false,
            FormBorderStyle = FormBorderStyle.FixedToolWindow, StartPosition = FormStartPosition.CenterScreen };
        form.Controls.Add(new Label { Text = "Saving...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        Application.Run(form);
    }
}
