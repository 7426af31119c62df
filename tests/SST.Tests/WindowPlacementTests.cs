/*
 * Tests on a live X display of placing the watched program's window and of storing its position.
 * xmessage is set as the process name, and -geometry +X+Y opens its window at a known place. Every
 * xmessage started is kept in started, and Dispose kills the ones still running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using SST.Data_Objects;
using Xunit;

namespace SST.Tests
{
    public class WindowPlacementTests : IDisposable
    {
        readonly List<Process> started = new List<Process>();

        Process XMessage(string geometry)
        {
            var xmessage = X11.Start("xmessage", "-geometry " + geometry + " SST");
            started.Add(xmessage);
            return xmessage;
        }

        static bool XMessageAt(Point position)
        {
            // Polls xwininfo for up to 15 s until an xmessage window is at exactly that position.
            return X11.WaitFor(() => X11.Windows().Any(w => w.Class == "xmessage" && w.Position == position));
        }

        public void Dispose()
        {
            foreach (var process in started.Where(p => !p.HasExited))
                process.Kill();
        }

        [Fact]
        public void StartOfTheWatchedProgramPlacesItsWindowEachTime()
        {
            Utils.cfg = new Configuration { ProcessName = "xmessage", PositionX = 123, PositionY = 77 };
            XMessage("+300+300");   // already running: raises no start event, but its window is open to be placed
            Assert.True(XMessageAt(new Point(300, 300)));
            // Initialize and then MonitorStartup, the same order Program.Main uses.
            Utils.WatcherControl(Utils.Watcher.Initialize);
            Utils.WatcherControl(Utils.Watcher.MonitorStartup);

            var second = XMessage("+300+300");
            // A second xmessage opened at 300,300 is expected to be moved to the configured 123,77
            // once its start is seen.
            Assert.True(XMessageAt(new Point(123, 77)), "not placed on start");

            second.Kill();
            Thread.Sleep(1000);     // the stop is seen and the start watched again
            // The settings change in place after the first placement, so the next start is
            // expected to use 211,99.
            Utils.cfg.PositionX = 211;
            Utils.cfg.PositionY = 99;
            XMessage("+300+300");
            Assert.True(XMessageAt(new Point(211, 99)), "not placed on the next start");
        }

        [Fact]
        public void StoreCurrentPositionWritesWhatGetWindowRectGaveOnlyWhileTheProgramRuns()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sst-" + Guid.NewGuid())).FullName;
            Utils.activeConfig = Path.Combine(dir, "SST.cfg");
            try
            {
                using (var form = new MainForm())
                {
                    var store = form.ContextMenuStrip.Items["storeCurrentPositionToolStripMenuItem"];
                    // With no such process running, storing is expected to write nothing, so no
                    // SST.cfg appears in the temp folder.
                    Utils.cfg = new Configuration { ProcessName = "sst-not-running", PositionX = 5, PositionY = 6 };
                    store.PerformClick();
                    Assert.False(File.Exists(Utils.activeConfig));

                    Utils.cfg = new Configuration { ProcessName = "xmessage", PositionX = 5, PositionY = 6 };
                    XMessage("+40+50");
                    // Waits until the configured process is seen as running, so that the store
                    // click finds it.
                    Assert.True(X11.WaitFor(Utils.IsSyncTermOpen));
                    store.PerformClick();
                    Assert.True(File.Exists(Utils.activeConfig));
                    var stored = Utils.GetConfiguration();
                    // Mono's MainWindowHandle is 0, so GetWindowRect has no window and gives 0,0
                    Assert.Equal(new[] { 0, 0 }, new[] { stored.PositionX, stored.PositionY });
                }
            }
            finally
            {
                // Restores the default name before the folder is deleted.
                Utils.activeConfig = "SST.cfg";
                Directory.Delete(dir, true);
            }
        }
    }
}
