/*
 * Loads the settings and sets up the watcher. It then watches for the program's shutdown if it
 * already runs, or for its startup otherwise, before running the main form.
 */
using System;
using System.Windows.Forms;

namespace SST
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Utils.Init();
            Utils.WatcherControl(Utils.Watcher.Initialize);
            Utils.WatcherControl(Utils.IsSyncTermOpen() ? Utils.Watcher.MonitorShutdown : Utils.Watcher.MonitorStartup);
            Application.Run(new MainForm());
        }
    }
}
