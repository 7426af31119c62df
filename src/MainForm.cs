/*
 * Shows or hides the main window according to the configured flags, which are read from Utils on
 * every event. It hides on first show with AutoHideOnOpen, on minimizing with MinimizeToTray, and
 * instead of closing on a user close with CloseToTray. The tray icon's double-click brings the
 * window back, and Exit ends the program.
 */
using System;
using System.Windows.Forms;

namespace SST
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
            // The tray icon takes the form's own icon, so this must follow InitializeComponent,
            // which creates notifyIcon.
            notifyIcon.Icon = Icon;
        }
        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (Utils.HasFlag(Utils.Flags.AutoHideOnOpen))
                Hide();
        }
        private void MainForm_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized && Utils.HasFlag(Utils.Flags.MinimizeToTray))
                Hide();
        }
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is kept in the tray; Application.Exit from the Exit item closes
            // with another reason, so it still ends the program.
            if (e.CloseReason != CloseReason.UserClosing || !Utils.HasFlag(Utils.Flags.CloseToTray))
                return;
            e.Cancel = true;
            Hide();
        }
        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
    }
}
