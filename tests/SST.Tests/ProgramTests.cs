/*
 * Tests of the program's start and of the main form's tray flags. Every test instance points the
 * static Utils.activeConfig at a fresh temp folder, and Dispose restores it and deletes the
 * folder. The form tests set Utils.cfg directly, because the form's handlers read the flags from
 * it at each event.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SST.Data_Objects;
using Xunit;

namespace SST.Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder, named with
        /// a new Guid.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sst-" + Guid.NewGuid())).FullName;

        public ProgramTests()
        {
            Utils.activeConfig = Path.Combine(dir, "SST.cfg");
        }

        public void Dispose()
        {
            // Restores the relative name, so later code again uses SST.cfg in the working folder.
            Utils.activeConfig = "SST.cfg";
            Directory.Delete(dir, true);
        }

        [Fact]
        public void StartShowsTheMainWindowWithNoConfigurationFile()
        {
            // Runs the built SST.exe under mono with the empty temp folder as working folder, so
            // no SST.cfg is there; the path is quoted in case it has spaces.
            using (var sst = X11.Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SST.exe") + "\"", dir))
            {
                try
                {
                    Assert.True(X11.WaitFor(() => X11.Windows().Any(w => w.Name == "SST")), "no SST window");
                }
                finally
                {
                    // In finally, so a failed wait doesn't leave SST running after the test.
                    sst.Kill();
                }
            }
        }

        [Fact]
        public void ConfigurationDefaultsRoundTripAndBrokenFile()
        {
            // With no file at activeConfig, Init is expected to give Configuration's defaults:
            // syncterm, scale 100 and zeros.
            Utils.Init();
            Assert.Equal("syncterm", Utils.cfg.ProcessName);
            Assert.Equal(100, Utils.cfg.DefaultScale);
            Assert.Equal(new[] { 0, 0, 0 }, new[] { Utils.cfg.PositionX, Utils.cfg.PositionY, Utils.cfg.Flags });

            // A negative X and non-zero flags check that every field survives the write and the
            // read.
            Utils.SetConfiguration(new Configuration { ProcessName = "xterm", PositionX = -5, PositionY = 40, DefaultScale = 150, Flags = 12 });
            var read = Utils.GetConfiguration();
            Assert.Equal(new object[] { "xterm", -5, 40, 150, 12 }, new object[] { read.ProcessName, read.PositionX, read.PositionY, read.DefaultScale, read.Flags });

            // With invalid JSON, GetConfiguration is expected to show a message dialog and return
            // null; the answer reads the dialog's first label and clicks OK so that the call
            // returns.
            File.WriteAllText(Utils.activeConfig, "{ broken");
            string shown = null;
            Assert.Null(Modal.Answer(Utils.GetConfiguration, d => { shown = d.Controls.OfType<Label>().First().Text; Modal.Click(d, "OK"); }));
            Assert.StartsWith("Exception during GetConfiguration", shown);
        }

        static MainForm Open(Utils.Flags flags)
        {
            // DoEvents lets the Shown event run before the caller checks Visible.
            Utils.cfg = new Configuration { Flags = (int)flags };
            var form = new MainForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void AutoHideOnOpenHidesTheWindowAsItOpens()
        {
            using (var form = Open(Utils.Flags.AutoHideOnOpen))
                Assert.False(form.Visible);
            using (var form = Open(0))
                Assert.True(form.Visible);
        }

        [Fact]
        public void MinimizeToTrayHidesTheMinimizedWindow()
        {
            using (var windowManager = X11.Start("openbox", ""))   // minimizing on X takes a window manager
            {
                try
                {
                    Assert.True(X11.WaitFor(() => X11.Windows().Any(w => w.Name == "Openbox")), "no window manager");
                    foreach (var flags in new[] { Utils.Flags.MinimizeToTray, (Utils.Flags)0 })
                    {
                        using (var form = Open(flags))
                        {
                            form.WindowState = FormWindowState.Minimized;
                            // Minimizing goes through the window manager, so the test pumps
                            // messages until the state reads Minimized, which also lets Resize
                            // run.
                            Assert.True(X11.WaitFor(() => { Application.DoEvents(); return form.WindowState == FormWindowState.Minimized; }));
                            // With MinimizeToTray the form is expected to be hidden (Visible
                            // false); with 0 it stays visible.
                            Assert.Equal(flags == 0, form.Visible);
                        }
                    }
                }
                finally
                {
                    windowManager.Kill();
                }
            }
        }

        [Fact]
        public void CloseToTrayHidesOnCloseAndExitStillEnds()
        {
            // Close from code counts as a user close here, so CloseToTray cancels it and the form
            // is only hidden, not disposed.
            var form = Open(Utils.Flags.CloseToTray);
            form.Close();
            Assert.False(form.IsDisposed);
            Assert.False(form.Visible);
            // Exit goes through Application.Exit, whose close reason isn't UserClosing, so the
            // form really closes and is disposed.
            form.ContextMenuStrip.Items["exitToolStripMenuItem"].PerformClick();
            Assert.True(form.IsDisposed);

            form = Open(0);
            // Without the flag, closing a shown modeless form disposes it.
            form.Close();
            Assert.True(form.IsDisposed);
        }
    }
}
