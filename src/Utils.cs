/*
 * Provides shared static helpers for a Windows Forms program. A JSON configuration is loaded into
 * the static cfg field by Init and written back by SetConfiguration. Two WMI process-trace
 * watchers hand control back and forth: when a process matching cfg.ProcessName starts, its window
 * is resized and moved, and then the program waits for it to exit. The rest are independent
 * helpers: a dialog built from an option dictionary, lenient string-to-value parsers, TripleDES
 * string encryption, image resizing, duration text with pluralization, bit flags kept in
 * cfg.Flags, and monitor identification. Call Init before any helper that reads cfg, and call
 * WatcherControl(Watcher.Initialize) once before starting either watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Management;
using SST.Data_Objects;
using System.Drawing.Text;
using System.Security.Cryptography;

namespace SST
{
    public class Utils
    {
        /// <summary>
        /// A relative file name, so File.Exists, ReadAllText and WriteAllText resolve it against
        /// the process's current working directory, not against the executable's folder.
        /// </summary>
        public static String              activeConfig      = "SST.cfg";       // user-defined configuration file
        /// <summary>
        /// Stays null until Init succeeds; IsSyncTermOpen, SetPosition, SetScale, StorePosition,
        /// the watcher handlers and the flag methods all dereference it.
        /// </summary>
        public static Configuration       cfg               = null;            // active configuration information
        /// <summary>
        /// Created when the type initializes but not started; WatcherControl and the two
        /// EventArrived handlers start and stop it so that at most one of the two watchers runs in
        /// the MonitorStartup and MonitorShutdown modes.
        /// </summary>
        private static ManagementEventWatcher procStartWatch = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_ProcessStartTrace"));
        /// <summary>
        /// Counterpart of procStartWatch: it raises an event for each process exit, and
        /// procStopWatch_EventArrived filters those events by name.
        /// </summary>
        private static ManagementEventWatcher procStopWatch  = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_ProcessStopTrace"));
        /// <summary>
        /// The values are distinct powers of two, so several can be packed into the integer
        /// cfg.Flags; the two Dialog_ values are also used as selectors by Dialog(prompt, Flags).
        /// </summary>
        public enum                Flags {
            Dialog_YesNo          = 1,
            Dialog_YesNoCancel    = 2,
            AutoHideOnOpen        = 4,
            MinimizeToTray        = 8,
            CloseToTray           = 16
        }
        public enum                LogLevel {
            Info,
            Warning,
            Critical
        }
        /// <summary>
        /// Chooses the branch in the full ResizeImage overload; the PictureBox and width/height
        /// overloads default to Fill.
        /// </summary>
        public enum                ResizeMode {
            Normal = 1,
            Stretch = 2,
            Crop    = 3,
            Fill    = 4
        }
        /// <summary>
        /// Commands accepted by WatcherControl.
        /// </summary>
        public enum Watcher
        {
            Initialize = 0,
            MonitorStartup = 1,
            MonitorShutdown = 2
        }
        /// <summary>
        /// Sequential layout matches the order of the four Win32 ints; SetScale only reads left and
        /// top from a zeroed instance.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left, top, right, bottom;
        }
        /// <summary>
        /// Sets position and size together; SetScale passes the zeroed RECT origin, so each window
        /// is placed at screen coordinate (0,0).
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int Width, int Height, bool Repaint);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// Used by SetPosition with SWP_NOSIZE | SWP_NOZORDER, so cx, cy and hWndInsertAfter are
        /// ignored and only X and Y take effect.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOZORDER = 0x0004;
        /// <summary>
        /// The out parameter is a Rectangle, whose four sequential ints receive the Win32 left,
        /// top, right, bottom; StorePosition reads only X and Y, which hold left and top.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowRect(IntPtr hwnd, out Rectangle rect);

        /// <summary>
        /// Exits with code 0 when GetConfiguration returns null; that happens after an exception
        /// while reading, once the error dialog has been dismissed.
        /// </summary>
        public static void Init()
        {
            cfg = GetConfiguration();
            if (cfg == null)
                Environment.Exit(0);
        }
        /// <summary>
        /// A missing file gives a default Configuration. Otherwise the file text is re-encoded as
        /// UTF-8 bytes and deserialized with DataContractJsonSerializer. Any exception shows a
        /// dialog and returns null, which makes Init terminate the process.
        /// </summary>
        public static Configuration GetConfiguration()
        {
            try
            {
                if (!File.Exists(activeConfig))
                    return new Configuration();

                string json = File.ReadAllText(activeConfig);
                Configuration config = new Configuration();
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
                DataContractJsonSerializer ser = new DataContractJsonSerializer(config.GetType());
                // With the `as` cast, a result that is not a Configuration comes back as null, and
                // Init treats that the same as a failure.
                config = ser.ReadObject(stream) as Configuration;
                stream.Close();
                return config;
            }
            catch(Exception e)
            {
                Dialog("Exception during GetConfiguration: " + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Saves the shared cfg instance; StorePosition uses this after changing the position
        /// fields.
        /// </summary>
        public static void SetConfiguration() { SetConfiguration(cfg); }
        /// <summary>
        /// Deletes the existing file and then writes the new JSON. All exceptions are swallowed, so
        /// a failure after the delete leaves no file, and the next GetConfiguration falls back to a
        /// default Configuration.
        /// </summary>
        public static void SetConfiguration(Configuration config)
        {
            try
            {
                if (File.Exists(activeConfig))
                    File.Delete(activeConfig);

                MemoryStream stream = new MemoryStream();
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(Configuration));
                ser.WriteObject(stream, config);
                // WriteObject leaves the stream positioned at its end; without rewinding,
                // ReadToEnd would return an empty string and an empty file would be written.
                stream.Position = 0;
                StreamReader sr = new StreamReader(stream);
                File.WriteAllText(activeConfig, sr.ReadToEnd());
            }
            catch { }
        }
        /// <summary>
        /// Initialize only attaches the handlers, so calling it twice attaches them twice and each
        /// event is handled twice. MonitorStartup runs only the start watcher, and MonitorShutdown
        /// runs only the stop watcher. After that, the handlers switch between the two by
        /// themselves.
        /// </summary>
        public static void WatcherControl(Watcher ctrl)
        {
            switch(ctrl)
            {
                case Watcher.Initialize:
                    procStartWatch.EventArrived += new EventArrivedEventHandler(procStartWatch_EventArrived);
                    procStopWatch.EventArrived  += new EventArrivedEventHandler(procStopWatch_EventArrived);
                    break;
                case Watcher.MonitorStartup:
                    procStartWatch.Start();
                    procStopWatch.Stop();
                    break;
                case Watcher.MonitorShutdown:
                    procStopWatch.Start();
                    procStartWatch.Stop();
                    break;
            }
        }
        /// <summary>
        /// GetProcessesByName matches the process name without its ".exe" extension, so
        /// cfg.ProcessName must be given in that form to find anything.
        /// </summary>
        public static bool IsSyncTermOpen()
        {
            Process[] processes = Process.GetProcessesByName(cfg.ProcessName);
            return processes.Length != 0;
        }
        /// <summary>
        /// FindWindow is given cfg.ProcessName as the window class name with a null title, so any
        /// window of that class matches; if none is found, nothing is moved.
        /// </summary>
        public static void SetPosition()
        {
            var ptr = FindWindow(cfg.ProcessName, null);
            if (ptr == IntPtr.Zero) return;
            SetWindowPos(ptr, IntPtr.Zero, cfg.PositionX, cfg.PositionY, 0, 0, SWP_NOZORDER | SWP_NOSIZE);
        }
        /// <summary>
        /// scale is a percentage applied to a 642 by 432 size with integer arithmetic. For example,
        /// 150 gives 642*150/100 = 963 by 432*150/100 = 648, and 33 gives 211 by 142 after
        /// truncation. Every process with the configured name is resized.
        /// </summary>
        public static void SetScale(int scale)
        {
            Process[] processes = Process.GetProcessesByName(cfg.ProcessName);
            if (processes.Length == 0) return;
            RECT rct = new RECT();
            foreach (Process process in processes)
            {
                // MainWindowHandle is IntPtr.Zero for a process without a main window; the
                // MoveWindow result is not checked, so such a process is simply left unchanged.
                IntPtr processWindow = process.MainWindowHandle;
                int nWidth = 642 * scale / 100;
                int nHeight = 432 * scale / 100;
                MoveWindow(processWindow, rct.left, rct.top, nWidth, nHeight, true);
            }
        }
        /// <summary>
        /// Event handler signature for a menu item; it only forwards to StorePosition.
        /// </summary>
        public static void storeCurrentPositionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StorePosition();
        }
        /// <summary>
        /// For each matching process, copies its window's top-left corner into cfg and saves the
        /// file. With several matching processes, the file is rewritten once per process and the
        /// last one's position is kept.
        /// </summary>
        public static void StorePosition()
        {
            Process[] processes = Process.GetProcessesByName(cfg.ProcessName);
            if (processes.Length == 0) return;
            foreach (Process process in processes)
            {
                IntPtr processWindow = process.MainWindowHandle;            
                Rectangle rct;
                GetWindowRect(processWindow, out rct);
                cfg.PositionX = rct.X;
                cfg.PositionY = rct.Y;
                SetConfiguration();
            }
        }
        /// <summary>
        /// Handles process-start events from WMI. The name check is a case-insensitive substring
        /// test, so a configured name "abc" also matches "abc.exe" and "xabcd.exe". After a match,
        /// the start watcher is stopped and the stop watcher is started, so later starts go unseen
        /// until the matching process exits. Scale and position are applied between those two
        /// steps.
        /// </summary>
        public static void procStartWatch_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // Check that it's the process we're looking for
            if (e.NewEvent.Properties["ProcessName"].Value.ToString().ToLower().IndexOf(cfg.ProcessName.ToLower()) == -1) return;

            procStartWatch.Stop();
            SetScale(cfg.DefaultScale);
            SetPosition();
            procStopWatch.Start();
        }

        /// <summary>
        /// Handles process-exit events. On a matching exit it reverses the switch made at start:
        /// the stop watcher is stopped and the start watcher resumes, so the next launch is sized
        /// and placed again.
        /// </summary>
        public static void procStopWatch_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // Check that it's the process we're looking for
            if (e.NewEvent.Properties["ProcessName"].Value.ToString().ToLower().IndexOf(cfg.ProcessName.ToLower()) == -1) return;
            procStopWatch.Stop();
            procStartWatch.Start();
        }
        /// <summary>
        /// Shows a single OK button with no input box; clicking it returns "**OK", and closing the
        /// window returns "".
        /// </summary>
        public static string Dialog(string prompt)
        {
            return Dialog(prompt, "", "OK");
        }
        /// <summary>
        /// Only the two Dialog_ flags show anything; any other flag returns "" without a dialog.
        /// The result is "**Yes", "**No", "**Cancel" or "".
        /// </summary>
        public static string Dialog(string prompt, Flags flag)
        {
            switch (flag)
            {
                case Flags.Dialog_YesNo: return Dialog(prompt, "", "Yes,No");
                case Flags.Dialog_YesNoCancel: return Dialog(prompt, "", "Yes,No,Cancel");
                default: break;
            }
            return "";
        }
        /// <summary>
        /// Wraps the title into the option dictionary that the full overload reads.
        /// </summary>
        public static string Dialog(string prompt, string title, string buttons)
        {
            return Dialog(prompt, buttons, new Dictionary<string, string>()
            {
                {"title", title },
            });
        }
        /// <summary>
        /// Builds and shows a modal form whose look is controlled by optional string keys. With an
        /// input box, the result is the trimmed text on Enter or the raw text on an OK click. Any
        /// other button gives "**" plus the button's text. Closing with Esc or the window frame
        /// leaves the result at "". Numeric options go through Convert.ToInt32, so a value such as
        /// "10.5" throws out of this method.
        /// </summary>
        public static string Dialog( string prompt, string buttons, Dictionary<String, String> opts )
        {
            string retval            = "";
            var dialogbox            = new Form();
            int defWidth             = 200;

            // Writes into the caller's dictionary, so after the call that dictionary also contains
            // "iwidth".
            if(opts.ContainsKey("input") && !opts.ContainsKey("iwidth"))
                opts.Add("iwidth", "300");

            // Any one of these four keys turns on the text box; "password" and "empty" only change
            // its behavior and do not create it on their own.
            bool hasInput = (opts.ContainsKey("maxlen") || opts.ContainsKey("default") || opts.ContainsKey("iwidth") || opts.ContainsKey("input"));

            dialogbox.Text            = opts.ContainsKey("title")     ? opts["title"]               : "";
            dialogbox.StartPosition   = opts.ContainsKey("startpos")  ? GetFormStartPosition(opts["startpos"]) : FormStartPosition.CenterScreen;
            // KeyPreview lets the form's KeyDown handler see Esc even while the text box or a
            // button has focus. Esc closes the form only when a button named "cancel" (in any
            // case) set the Tag, and the result then stays "".
            dialogbox.KeyPreview      = true;

            // Detect ESC key press
            dialogbox.KeyDown += ((sender, e) =>
            {
                // KeyDown handler
                if (e.KeyCode == Keys.Escape && dialogbox.Tag != null && dialogbox.Tag.ToString() == "cancellable")
                    dialogbox.Close();
            });

            // The Left given here is replaced once the form width is known, when the label is
            // centered. The font size is parsed as a whole number before the cast to float.
            Label textLabel           = new Label()
            {
                AutoSize              = false,
                TextAlign             = opts.ContainsKey("lalign")    ? GetContentAlignment(opts["lalign"]) : ContentAlignment.MiddleCenter,
                Dock                  = DockStyle.None,
                Left                  = opts.ContainsKey("lleft")     ? Convert.ToInt32(opts["lleft"])       : defWidth / 2,
                Top                   = opts.ContainsKey("ltop")      ? Convert.ToInt32(opts["ltop"])        : 20,
                Font                  = new Font(opts.ContainsKey("lfont")     ? opts["lfont"]                      : "Microsoft Sans Serif",opts.ContainsKey("lfontsize")   ? (float) Convert.ToInt32(opts["lfontsize"])   : 12),
                Text                  = prompt,
                BackColor             = opts.ContainsKey("lbc")       ? GetColor(opts["lbc"])                : Color.Transparent,
                ForeColor             = opts.ContainsKey("lfc")       ? GetColor(opts["lfc"])                : Color.Black,
            };
            // "lblsize" takes "width,height"; fewer than two comma parts throw
            // IndexOutOfRangeException.
            if (opts.ContainsKey("lblsize"))
            {
                string[] xy           = opts["lblsize"].Split(new char[]{','});
                textLabel.AutoSize    = false;
                textLabel.Size        = new System.Drawing.Size(Convert.ToInt32(xy[0]), Convert.ToInt32(xy[1]));
            }
            else
            {
                // The size is measured with 12-point Microsoft Sans Serif, not with the lfont and
                // lfontsize options, so those options do not change the label's box.
                textLabel.Size        = TextRenderer.MeasureText(prompt, new Font("Microsoft Sans Serif",12));
            }
            // The text box is found again by its Name "input" in the OK click handler.
            if(hasInput)
            {
                var inputBox          = new TextBox();
                inputBox.Name         = "input";
                inputBox.Width        = opts.ContainsKey("iwidth")     ? Convert.ToInt32(opts["iwidth"])     : 100;
                inputBox.BackColor    = opts.ContainsKey("ibc")        ? GetColor(opts["ibc"])               : Color.Ivory;
                inputBox.ForeColor    = opts.ContainsKey("ifc")        ? GetColor(opts["ifc"])               : Color.Black;
                inputBox.Font         = new Font(opts.ContainsKey("ifont") ? opts["ifont"] : "Microsoft Sans Serif", opts.ContainsKey("ifontsize") ? (float) Convert.ToInt32(opts["ifontsize"]) : 12);
                // By default it sits 40 pixels below the label's bottom edge as measured from the
                // form top, e.g. a 20-pixel-high label puts it at 60.
                inputBox.Top          = opts.ContainsKey("itop")       ? Convert.ToInt32(opts["itop"])       : 40 + textLabel.Height;
                // This uses the form's width before it is set further down; the Location
                // assignment after the width recenters the box, which replaces any "ileft" value.
                inputBox.Left         = opts.ContainsKey("ileft")      ? Convert.ToInt32(opts["ileft"])      : (dialogbox.Width - inputBox.Width) / 2;
                if (opts.ContainsKey("maxlen"))
                    inputBox.MaxLength= Convert.ToInt32(opts["maxlen"]);
                if(opts.ContainsKey("default"))
                {
                    inputBox.Text     = opts["default"];
                    // This selection is replaced a few lines later, when the caret is moved to the
                    // end of the text.
                    inputBox.Select(0, 0);
                }
                // Any value under "password" masks the input; the value itself is not read.
                if (opts.ContainsKey("password"))
                    inputBox.PasswordChar = '■';
                // Enter accepts the trimmed text only when it is non-blank or when the "empty" key
                // is present; otherwise Enter does nothing and the dialog stays open.
                inputBox.KeyDown     += ((sender, e) => {
                    if (e.KeyCode == Keys.Return)
                    {
                        if (((TextBox)sender).Text.Trim() != "" || opts.ContainsKey("empty"))
                        {
                            retval            = ((TextBox)sender).Text.Trim();
                            dialogbox.Close();
                        }
                    }
                });
                inputBox.Select(inputBox.Text.Length, 0);
                dialogbox.Controls.Add(inputBox);
                // The form is 200 pixels wider than the wider of label and input. For example, a
                // 150-wide label and 300-wide input give 500, and the input is then placed at
                // (500-300)/2 = 100.
                var largest           = inputBox.Width > textLabel.Width ? inputBox.Width : textLabel.Width;
                int maxWidth          = largest + defWidth;                              // User specific
                dialogbox.Width       = opts.ContainsKey("width")      ? Convert.ToInt32(opts["width"])      : maxWidth;
                inputBox.Location     = new Point((dialogbox.Width - inputBox.Width) / 2, inputBox.Location.Y);
            }
            else
            {
                // Without input the form is the label width plus 200, e.g. 150 gives 350, unless
                // "width" overrides it.
                dialogbox.Width       = opts.ContainsKey("width") ? Convert.ToInt32(opts["width"]) : (textLabel.Width + defWidth); // Use the computed defwidth
            }
            // Recenter the label
            textLabel.Location    = new Point((dialogbox.Width - textLabel.Width) / 2, textLabel.Location.Y);

            // The label has just been centered on the final width, e.g. (500-150)/2 = 175 for the
            // example above.
            dialogbox.Controls.Add(textLabel);

            var buttonList          = new List<Button>();
            // Items are not trimmed, so "Yes, No" gives a button labeled " No" whose result is "**
            // No".
            var btnList             = buttons.Split(new char[] { ',' });       // comma delimited list of buttons
            for (int x = 0; x < btnList.Length; x++ )
            {
                // Declared inside the loop, so each click lambda captures its own button text
                // instead of the last one.
                var btn             = btnList[x];

                Button button       = new Button()
                {
                    Text            = btn,
                    Width           = opts.ContainsKey("bwidth")   ? Convert.ToInt32(opts["bwidth"])   : 100,
                    Height          = opts.ContainsKey("bheight")  ? Convert.ToInt32(opts["bheight"])  : 35,
                    Font            = new Font(opts.ContainsKey("bfont") ? opts["bfont"] : "Microsoft Sans Serif", opts.ContainsKey("bfontsize") ? (float) Convert.ToInt32(opts["bfontsize"]) : 12),
                    BackColor       = opts.ContainsKey("bbc")      ? GetColor(opts["bbc"])             : Color.FromKnownColor(KnownColor.Control),
                    ForeColor       = opts.ContainsKey("bfc")      ? GetColor(opts["bfc"])             : Color.Black
                };
                // OK with an input box returns the text untrimmed and accepts empty text, unlike
                // Enter; every other button, and OK without input, returns "**" followed by its
                // label.
                button.Click        += (sender, e) =>
                {
                    if (btn.ToLower() == "ok" & hasInput)
                    {
                        var tb       = (TextBox) dialogbox.Controls.Find("input", true).FirstOrDefault();
                        retval       = (tb == null) ? "" : tb.Text;
                        dialogbox.Close();
                    }
                    else
                    {
                        retval       = "**"+btn;
                        dialogbox.Close();
                    }
                };
                buttonList.Add(button);
                // Marks the form so that the Esc handler may close it.
                if (btn.ToLower() == "cancel")
                    dialogbox.Tag = "cancellable";
            }
            // Centering assumes 100-pixel buttons with 10-pixel gaps regardless of "bwidth". For
            // example, two buttons on a 500-wide form span 210, so the first starts at 145 and the
            // next at 145 + its width + 10.
            int left                = ((dialogbox.Width - ((buttonList.Count * 100) + ((buttonList.Count - 1) * 10))) / 2);  // User specific (the numbers)
            foreach(var button in buttonList)
            {
                button.Left         = left;
                // Buttons sit 40 pixels below the label's height, plus 40 more when there is an
                // input box.
                button.Top          = textLabel.Height + 40 + (hasInput ? 40 : 0);                      // User specific
                left               += button.Width + 10;
                dialogbox.Controls.Add(button);
            }
            // The default height leaves 140 pixels beyond the label, or 180 with an input box;
            // "height" overrides it.
            dialogbox.Height        = opts.ContainsKey("height")  ? Convert.ToInt32(opts["height"])    :
                textLabel.Height + 140 + (hasInput ? 40 : 0);                                           // User specific
            // Blocks until a handler or the user closes the form; retval is filled in by the
            // closures before this returns.
            dialogbox.ShowDialog();
            // Each control received its own new Font above, so each is disposed here before the
            // form itself.
            foreach (Control control in dialogbox.Controls)
                control.Font.Dispose();
            dialogbox.Dispose();
            return retval;
        }
        /// <summary>
        /// Convert.ToInt32 returns 0 for null, and a non-numeric or overflowing string returns
        /// defvalue, which defaults to Int32.MinValue as a "not parsed" marker.
        /// </summary>
        public static int GetInt(string stringval, int defvalue = Int32.MinValue)
        {
            try
            {
                return Convert.ToInt32(stringval);
            }
            catch
            {
                return defvalue;
            }
        }
        /// <summary>
        /// Same pattern as GetInt: unparsable input gives defvalue, by default Decimal.MinValue;
        /// parsing uses the current culture's number format.
        /// </summary>
        public static decimal GetDecimal(string stringval, decimal defvalue = Decimal.MinValue)
        {
            try
            {
                return Convert.ToDecimal(stringval);
            }
            catch
            {
                return defvalue;
            }
        }
        /// <summary>
        /// Same pattern for 64-bit values, with Int64.MinValue as the default marker.
        /// </summary>
        public static long GetLong(string stringval, long defvalue = Int64.MinValue)
        {
            try
            {
                return Convert.ToInt64(stringval);
            }
            catch
            {
                return defvalue;
            }
        }
        /// <summary>
        /// Compares names case-insensitively, so "manual" matches FormStartPosition.Manual; unknown
        /// text falls back to CenterScreen.
        /// </summary>
        public static FormStartPosition GetFormStartPosition(string pos)
        {
            foreach (FormStartPosition p in System.Enum.GetValues(typeof(FormStartPosition)))
            {
                if (p.ToString().ToLower() != pos.ToLower())
                    continue;
                return p;
            }
            return FormStartPosition.CenterScreen;
        }
        /// <summary>
        /// Only single defined names such as "bold" match; combined text like "Bold, Italic" is not
        /// among the enum's values and gives Regular.
        /// </summary>
        public static FontStyle GetFontStyle(string style)
        {
            foreach (FontStyle fs in System.Enum.GetValues(typeof(FontStyle)))
            {
                if (fs.ToString().ToLower() != style.ToLower())
                    continue;
                return fs;
            }
            return FontStyle.Regular;
        }
        /// <summary>
        /// Unknown names give TopLeft, while the Dialog label's own default when no "lalign" key is
        /// given is MiddleCenter.
        /// </summary>
        public static ContentAlignment GetContentAlignment(string val)
        {
            foreach (ContentAlignment ca in System.Enum.GetValues(typeof(ContentAlignment)))
            {
                if (ca.ToString().ToLower() != val.ToLower())
                    continue;
                return ca;
            }
            return ContentAlignment.TopLeft;
        }
        /// <summary>
        /// Parses "width,height"; unparsable parts stay 0, so "640" gives (640,0) and "a,b" gives
        /// (0,0).
        /// </summary>
        public static System.Drawing.Size GetSize(string size)
        {
            var parts             = size.Split(new char[]{','});
            int w                 = 0;
            int h                 = 0;
            int.TryParse(parts[0], out w);
            if(parts.Length > 1)
                int.TryParse(parts[1], out h);
            return new System.Drawing.Size(w,h);
        }
        /// <summary>
        /// Same parsing as GetSize, producing a Point; "10" gives (10,0).
        /// </summary>
        public static System.Drawing.Point GetPoint(string coords)
        {
            var parts             = coords.Split(new char[]{','});
            int x                 = 0;
            int y                 = 0;
            int.TryParse(parts[0], out x);
            if (parts.Length > 1)
                int.TryParse(parts[1], out y);
            return new System.Drawing.Point(x, y);
        }
        /// <summary>
        /// Family names come in the order the installed collection reports them; the collection is
        /// disposed once the names are copied.
        /// </summary>
        public static List<String> GetFontFamilies()
        {
            var fonts             = new List<String>();
            using (InstalledFontCollection installedFontCollection = new InstalledFontCollection())
            {
                // Get the array of FontFamily objects.
                FontFamily[] fontFamilies = installedFontCollection.Families;

                // Collect the names of all font families.
                foreach (FontFamily fontFamily in fontFamilies)
                    fonts.Add(fontFamily.Name);
            }
            return fonts;
        }
        /// <summary>
        /// Case-insensitive name match; unknown text gives ImageLayout.None.
        /// </summary>
        public static System.Windows.Forms.ImageLayout GetImageLayout(string val)
        {
            foreach (System.Windows.Forms.ImageLayout il in System.Enum.GetValues(typeof(System.Windows.Forms.ImageLayout)))
            {
                if (il.ToString().ToLower() != val.ToLower())
                    continue;
                return il;
            }
            return ImageLayout.None;
        }
        /// <summary>
        /// Strips the "Color [" wrapper so that a Color's ToString text, e.g. "Color [Red]", parses
        /// back to Red. Only KnownColor names match, so ARGB text such as "Color [A=255, R=1, G=2,
        /// B=3]" returns Transparent.
        /// </summary>
        public static System.Drawing.Color GetColor(string val)
        {
            val                   = val.Replace("Color [","").Replace("]","");
            foreach (var color in System.Enum.GetNames(typeof(KnownColor)))
            {
                if (color.ToLower() != val.ToLower())
                    continue;
                return Color.FromName(color);
            }
            return Color.Transparent;
        }
        /// <summary>
        /// Returns true when the text decodes as Base64 and decrypts with valid PKCS7 padding under
        /// the passphrase key. Any exception, including bad Base64, gives false. A true result only
        /// means decryption did not throw.
        /// </summary>
        public static bool IsStringEncrypted(String Message, string Passphrase = "PASSPHRASE_PLACEHOLDER")
        {
            try
            {
                byte[] results;
                UTF8Encoding utf8 = new UTF8Encoding();

                // Step 1. We hash the passphrase using MD5
                // We use the MD5 hash generator as the result is a 128 bit byte array
                // which is a valid length for the TripleDES encoder we use below
                MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
                // Key derivation is the same in all three crypto methods, so EncryptString output
                // passes IsStringEncrypted and DecryptString with the same passphrase.
                byte[] passphraseHash = hashProvider.ComputeHash(utf8.GetBytes(Passphrase));

                // Step 2. Create a new TripleDESCryptoServiceProvider object
                TripleDESCryptoServiceProvider tDESalg = new TripleDESCryptoServiceProvider();

                // Step 3. Setup the decoder
                tDESalg.Key = passphraseHash;
                // ECB uses no IV, so the passphrase alone is enough to decrypt, and the same
                // message and passphrase always produce the same output.
                tDESalg.Mode = CipherMode.ECB;
                // PKCS7 rounds the ciphertext up to whole 8-byte blocks; wrong key or corrupt data
                // usually fails the padding check and throws into the catch.
                tDESalg.Padding = PaddingMode.PKCS7;

                // Step 4. Convert the input string to a byte[]
                byte[] DataToDecrypt = Convert.FromBase64String(Message);

                // Step 5. Attempt to decrypt the string
                try
                {
                    ICryptoTransform decryptor = tDESalg.CreateDecryptor();
                    results = decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
                }
                finally
                {
                    // Clear the TripleDes and Hashprovider services of any sensitive information
                    tDESalg.Clear();
                    hashProvider.Clear();
                }

                // Step 6. Decryption succeeded, so the string is encrypted
                return true;
            }
            catch
            {
                return false;
            } 
        }
        /// <summary>
        /// Unlike the other two methods, this has no catch, so a null Message or any crypto error
        /// propagates to the caller.
        /// </summary>
        public static string EncryptString(String Message, string Passphrase = "PASSPHRASE_PLACEHOLDER")
        {
            byte[] results;
            UTF8Encoding utf8 = new UTF8Encoding();

            // Step 1. We hash the passphrase using MD5
            // We use the MD5 hash generator as the result is a 128 bit byte array
            // which is a valid length for the TripleDES encoder we use below
            MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
            byte[] passphraseHash = hashProvider.ComputeHash(utf8.GetBytes(Passphrase));

            // Step 2. Create a new TripleDESCryptoServiceProvider object
            TripleDESCryptoServiceProvider tDESalg = new TripleDESCryptoServiceProvider();

            // Step 3. Setup the encoder
            tDESalg.Key = passphraseHash;
            tDESalg.Mode = CipherMode.ECB;
            // With 8-byte blocks, a 5-byte message gives 8 bytes of ciphertext (12 Base64
            // characters), a 13-byte message gives 16 bytes (24 characters), and an empty message
            // gives one 8-byte padding block.
            tDESalg.Padding = PaddingMode.PKCS7;

            // Step 4. Convert the input string to a byte[]
            byte[] DataToEncrypt = utf8.GetBytes(Message);

            // Step 5. Attempt to encrypt the string
            try
            {
                ICryptoTransform encryptor = tDESalg.CreateEncryptor();
                results = encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
            }
            finally
            {
                // Clear the TripleDes and Hashprovider services of any sensitive information
                tDESalg.Clear();
                hashProvider.Clear();
            }

            // Step 6. Return the encrypted string in Base64 format
            return Convert.ToBase64String(results);
        }
        /// <summary>
        /// On any failure the input comes back unchanged, so plain text passes through as itself.
        /// Callers that need to tell the two apart use IsStringEncrypted first.
        /// </summary>
        public static string DecryptString(String Message, string Passphrase = "PASSPHRASE_PLACEHOLDER")
        {
            try
            {
                byte[] results;
                UTF8Encoding utf8 = new UTF8Encoding();

                // Step 1. We hash the passphrase using MD5
                // We use the MD5 hash generator as the result is a 128 bit byte array
                // which is a valid length for the TripleDES encoder we use below
                MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
                byte[] passphraseHash = hashProvider.ComputeHash(utf8.GetBytes(Passphrase));

                // Step 2. Create a new TripleDESCryptoServiceProvider object
                TripleDESCryptoServiceProvider tDESalg = new TripleDESCryptoServiceProvider();

                // Step 3. Setup the decoder
                tDESalg.Key = passphraseHash;
                tDESalg.Mode = CipherMode.ECB;
                tDESalg.Padding = PaddingMode.PKCS7;

                // Step 4. Convert the input string to a byte[]
                byte[] DataToDecrypt = Convert.FromBase64String(Message);

                // Step 5. Attempt to decrypt the string
                try
                {
                    ICryptoTransform decryptor = tDESalg.CreateDecryptor();
                    results = decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
                }
                finally
                {
                    // Clear the TripleDes and Hashprovider services of any sensitive information
                    tDESalg.Clear();
                    hashProvider.Clear();
                }

                // Step 6. Return the decrypted string in UTF8 format
                return utf8.GetString(results);
            }
            catch
            {
                return Message; // Do not error out
            }

        }
        /// <summary>
        /// Looks in the "images" folder under the executable's folder. It tries the exact name
        /// first, then the name with .png, .jpg, .jpeg, .bmp and .gif in that order, and then
        /// defimage. Otherwise it returns null. For example, "logo" tries "logo", then "logo.png"
        /// and so on. Image.FromFile keeps the file open until the returned image is disposed.
        /// </summary>
        public static System.Drawing.Image GetImage(String filename, String defimage = "")
        {
            var imgPath           = Application.StartupPath + Path.DirectorySeparatorChar + "images" + Path.DirectorySeparatorChar;
            try
            {
                if (File.Exists(imgPath + filename))
                    return Image.FromFile(imgPath + filename);
                foreach (var ext in new string[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif" })
                {
                    if (!File.Exists(imgPath + filename + ext))
                        continue;
                    return Image.FromFile(imgPath + filename + ext);
                }
                return File.Exists(imgPath + defimage) ? Image.FromFile(imgPath + defimage) : null;
            }
            catch
            {
                // When loading throws, the default image is tried once more, unless defimage was
                // left at its default.
                if (defimage == "") return null;
                return File.Exists(imgPath + defimage) ? Image.FromFile(imgPath + defimage) : null;
            }
        }
        /// <summary>
        /// Parses with the current culture; unparsable or null input gives DateTime.MinValue
        /// instead of throwing.
        /// </summary>
        public static DateTime GetDateTime(string value)
        {
            try
            {
                return DateTime.Parse(value);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Renders in 24-hour form, e.g. "2-digit month, day, hour" fields padded, like "yyyy-MM-dd
        /// HH:mm:ss"; DateTime.MinValue prints as "0001-01-01 00:00:00".
        /// </summary>
        public static string GetDateTimeSQL(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// Unparsable strings go through GetDateTime's fallback and therefore produce "0001-01-01
        /// 00:00:00".
        /// </summary>
        public static string GetDateTimeSQL(string value)
        {
            return GetDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// Splits seconds into days, hours, minutes and seconds and lists only the non-zero parts.
        /// For example, 90061 gives "1 day, 1 hour, 1 minute, 1 second", and 3600 gives "1 hour, ",
        /// which is then trimmed to "1 hour". Zero or a negative count leaves the string empty; the
        /// Substring(-1) then throws and the catch returns "".
        /// </summary>
        public static string TimeDisplay(int seconds)
        {
            try
            {
                var days      = 0;
                var hours     = 0;
                var minutes   = 0;
                var retval    = "";

                // Each part is taken from what the larger units leave, e.g. 90061 - 86400 = 3661
                // gives 1 hour, and 3661 - 3600 = 61 gives 1 minute and 1 second.
                days          = seconds / 86400;
                hours         = (seconds - (days * 86400)) / 3600;
                minutes       = (seconds - ((days * 86400) + (hours * 3600))) / 60;
                seconds       = (seconds - ((days * 86400) + (hours * 3600) + (minutes * 60))) % 60;

                if (seconds == 60)
                {
                    minutes++;
                    seconds   = 0;
                }
                if (minutes == 60)
                {
                    hours++;
                    minutes   = 0;
                }
                if (hours == 24)
                {
                    days++;
                    hours     = 0;
                }
                if (days > 0)
                    retval   += days.ToString() + Pluralize(" day!s, ", days);
                if (hours > 0)
                    retval   += hours.ToString() + Pluralize(" hour!s, ", hours);
                if (minutes > 0)
                    retval   += minutes.ToString() + Pluralize(" minute!s, ", minutes);
                if (seconds > 0)
                    retval   += seconds.ToString() + Pluralize(" second!s", seconds);
                // The minute part ends in ", " when no seconds follow; trimming leaves a final
                // comma, which the next check removes.
                retval        = retval.Trim();
                if (retval.Substring(retval.Length - 1, 1) == ",")
                    return retval.Substring(0, retval.Length - 1);
                return retval;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Replaces markers of "!" plus a key with the singular or plural ending, and "!#" with the
        /// count. For example, "!# item!s" with 3 gives "3 items", and " day!s, " with 1 gives "
        /// day, ". Counts of 0 and above 1 use the plural table. Negative counts have no table and
        /// throw KeyNotFoundException.
        /// </summary>
        public static string Pluralize(string disp, int count)
        {
            var replacements = new Dictionary<int, Dictionary<string, string>>(){
                { 1, new Dictionary<string, string>(){
                    {"s", "" },
                    {"es", "" },
                    {"ies", "y" },
                    {"oo", "oo" },
                    {"an", "an" },
                    {"us", "us" },
                    {"is", "is" },
                    {"o", "o" },
                    {"on", "on" },
                    {"lf", "lf" },
                    {"ia", "is" },
                    {"ww", "was" }
                } },
                {2, new Dictionary<string, string>() {
                    {"s", "s" },
                    {"es", "es" },
                    {"ies", "ies" },
                    {"oo", "ee" },
                    {"an", "en" },
                    {"us", "i" },
                    {"is", "es" },
                    {"o", "oes" },
                    {"on", "a" },
                    {"lf", "lves" },
                    {"ia", "are" },
                    {"ww", "were" },
                } },
            };

            // Count 0 shares the plural dictionary instance, so "0 items" reads as a plural.
            replacements.Add(0, replacements[2]);    // Add default value of 0 to function like a 2 for plurals

            // 0 passes through as 0, and any count above 1 becomes 2; both select the plural
            // table.
            int num                 = count > 1 ? 2 : count; // If 1 use 1 else use 2 for plural.  1 == 1 all the time

            // The pattern and the keys below contain no regex metacharacters, so Regex.Replace
            // acts as a plain text replacement here.
            disp                    = Regex.Replace(disp, "!#", (count.ToString()));     // Replace !# with the value
            // Longer keys go first so that "!on" and "!oo" are not consumed by "!o". For example,
            // "criteri!on" with 2 gives "criteria", whereas running "!o" first would give
            // "criterioesn".
            foreach (var kvp in replacements[num].OrderByDescending(r => r.Key.Length))
            {
                disp                = Regex.Replace(disp, "!" + kvp.Key, kvp.Value);
            }
            return disp;
        }
        /// <summary>
        /// An empty format string prints the timestamp in the general date/time pattern. The line
        /// is appended to SST.log in the executable's folder, and the file is created if it does
        /// not exist.
        /// </summary>
        public static void Log(string msg, LogLevel level)
        {
            var outmsg            = DateTime.Now.ToString("")+" ["+level.ToString()+"]: "+msg+Environment.NewLine;
            File.AppendAllText(Application.StartupPath+Path.DirectorySeparatorChar+"SST.log", outmsg);
        }
        /// <summary>
        /// Fits the image to the PictureBox's current size using Fill with no offsets.
        /// </summary>
        public static Image ResizeImage(Image image, PictureBox pb)
        {
            return ResizeImage(image, pb.Width, pb.Height, ResizeMode.Fill, new Dictionary<string, Object>());
        }
        /// <summary>
        /// Passes the PictureBox size with the chosen mode and no options.
        /// </summary>
        public static Image ResizeImage(Image image, PictureBox pb, ResizeMode resizeMode)
        {
            return ResizeImage(image, pb.Width, pb.Height, resizeMode, new Dictionary<string, Object>());
        }
        /// <summary>
        /// Takes the target size from the PictureBox; the options are passed through unchanged.
        /// </summary>
        public static Image ResizeImage(Image image, PictureBox pb, ResizeMode resizeMode, Dictionary<String, Object> opts)
        {
            return ResizeImage(image, pb.Width, pb.Height, resizeMode, opts);
        }
        /// <summary>
        /// Fill with no offsets, so a letterboxed image is centered on a transparent background.
        /// </summary>
        public static Image ResizeImage(Image image, int targetWidth, int targetHeight)
        {
            return ResizeImage(image, targetWidth, targetHeight, ResizeMode.Fill, new Dictionary<string, Object>());
        }
        /// <summary>
        /// Uses the chosen mode with an empty option dictionary.
        /// </summary>
        public static Image ResizeImage(Image image, int targetWidth, int targetHeight, ResizeMode resizeMode)
        {
            return ResizeImage(image, targetWidth, targetHeight, resizeMode, new Dictionary<string, Object>());
        }
        /// <summary>
        /// ratio is the smaller axis scale, so the image fits inside the target; for 800x600 into
        /// 400x400, ratioX is 0.5 and ratioY is 0.667, so ratio is 0.5. Optional keys are "offsetx"
        /// and "offsety" (numbers) and "fillcolor" (a boxed Color); any exception, such as a zero
        /// target size, shows a dialog and returns null.
        /// </summary>
        public static Image ResizeImage(Image image, int targetWidth, int targetHeight, ResizeMode resizeMode, Dictionary<String, Object> opts)
        {
            if (image == null) return null;
            try
            {
                var origWidth      = image.Width;
                var origHeight     = image.Height;

                var ratio          = 0.0f;
                var ratioX         = (float)targetWidth / (float)origWidth;
                var ratioY         = (float)targetHeight / (float)origHeight;

                // Int32.MaxValue marks an offset as not supplied; in Fill mode Int32.MinValue
                // means align to the right or bottom edge.
                var offsetx        = opts.ContainsKey("offsetx")   ? Convert.ToInt32(opts["offsetx"])   : Int32.MaxValue;
                var offsety        = opts.ContainsKey("offsety")   ? Convert.ToInt32(opts["offsety"])   : Int32.MaxValue;
                var fillColor      = opts.ContainsKey("fillcolor") ? (Color)opts["fillcolor"]           : Color.Transparent;
                if (ratioY < ratioX)
                    ratio          = ratioY;
                else
                    ratio          = ratioX;

                Bitmap bmPhoto     = null;


                switch (resizeMode)
                {
                    case ResizeMode.Normal:
                        // Normal scales the entire image to fit, preserving the aspect ratio
                        int newWidth      = (int)(origWidth * ratio);
                        int newHeight     = (int)(origHeight * ratio);
                        // Normal returns a bitmap of the scaled size, not of the target size, e.g.
                        // 400x300 for the example above.
                        bmPhoto           = new Bitmap(newWidth, newHeight);
                        bmPhoto.SetResolution(72, 72);
                        using (var grPhoto = Graphics.FromImage(bmPhoto))
                        {
                            grPhoto.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            grPhoto.Clear(fillColor);
                            grPhoto.DrawImage(image, 0, 0, newWidth, newHeight);
                        }
                        break;
                    // Crop uses the larger scale so the target is fully covered. For the example:
                    // 0.667 gives 533x400, and originX = -(533-400)/2 = -66, so the overflow is
                    // split on both sides.
                    case ResizeMode.Crop:
                        // For crop so that the aspect ratio is preserved
                        if (ratioY > ratioX)
                            ratio         = ratioY;
                        else
                            ratio         = ratioX;
                        newWidth          = (int)(origWidth * ratio);
                        newHeight         = (int)(origHeight * ratio);
                        int originX       = 0;
                        int originY       = 0;
                        bmPhoto           = new Bitmap(targetWidth, targetHeight);
                        bmPhoto.SetResolution(72, 72);

                        // X
                        if (newWidth > targetWidth)
                            originX       = 0 - ((newWidth - targetWidth) / 2);
                        // Y
                        if (newHeight > targetHeight)
                            originY       = 0 - ((newHeight - targetHeight) / 2);
                        // Use the given offsets instead of centering when supplied
                        originX           = offsetx != Int32.MaxValue ? offsetx : originX;
                        originY           = offsety != Int32.MaxValue ? offsety : originY;
                        using (var grPhoto = Graphics.FromImage(bmPhoto))
                        {
                            grPhoto.InterpolationMode   = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            grPhoto.Clear(fillColor);
                            grPhoto.DrawImage(image, originX, originY, newWidth, newHeight);
                        }
                        break;
                    // Stretch draws into the exact target size and ignores the aspect ratio.
                    case ResizeMode.Stretch:
                        bmPhoto           = new Bitmap(targetWidth, targetHeight);
                        bmPhoto.SetResolution(72, 72);
                        using (var grPhoto = Graphics.FromImage(bmPhoto))
                        {
                            grPhoto.InterpolationMode   = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            grPhoto.Clear(fillColor);
                            grPhoto.DrawImage(image, 0, 0, targetWidth, targetHeight);
                        }
                        break;
                    // Fill keeps the aspect ratio inside a target-sized canvas. The example draws
                    // 400x300 at ypos (400-300)/2 = 50, and offsety Int32.MinValue would give 100,
                    // the bottom edge. Areas not covered keep fillColor.
                    case ResizeMode.Fill:
                        newWidth          = (int)(origWidth * ratio);
                        newHeight         = (int)(origHeight * ratio);
                        int xpos          = offsetx == Int32.MaxValue
                                            ? (newWidth < targetWidth? (targetWidth - newWidth) / 2 : 0)
                                            : (offsetx == Int32.MinValue ? (targetWidth - newWidth) : offsetx);
                        int ypos          = offsety == Int32.MaxValue
                                            ? (newHeight < targetHeight ? (targetHeight - newHeight) / 2 : 0)
                                            : (offsety == Int32.MinValue ? (targetHeight - newHeight) : offsety);
                        bmPhoto           = new Bitmap(targetWidth, targetHeight);
                        bmPhoto.SetResolution(72, 72);
                        using (var grPhoto = Graphics.FromImage(bmPhoto))
                        {
                            grPhoto.InterpolationMode   = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            grPhoto.Clear(fillColor);
                            grPhoto.DrawImage(image, xpos, ypos, newWidth, newHeight);
                        }
                        break;
                    default:break;
                }
                return bmPhoto;
            }
            catch(System.Exception ex)
            {
                Dialog("** Exception during ResizeImage: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Matches the property name case-sensitively and ignores unknown names. Strings are
        /// assigned directly, and ints are parsed with 0 on failure. Colors go through
        /// Color.FromName, and any other property type produces a message box instead of an
        /// assignment.
        /// </summary>
        public static void SetProperty( object obj, string key, string val)
        {
            var propinfo       = obj.GetType().GetProperty(key);
            if (propinfo == null)
                return;
            switch(propinfo.PropertyType.Name.ToLower())
            {
                case "string":
                    propinfo.SetValue(obj, val, null);
                    break;
                case "int32":
                    int ival = 0;
                    int.TryParse(val, out ival);
                    propinfo.SetValue(obj, ival, null);
                    break;
                case "color":
                    propinfo.SetValue(obj, Color.FromName(val), null);
                    break;
                default:
                    System.Windows.Forms.MessageBox.Show("SetProperty["+key+"] failed; unknown propertytype: " + propinfo.PropertyType.Name.ToLower());
                    break;
            }
        }
        /// <summary>
        /// A missing property gives "". Null strings become "" and null ints become 0. Colors are
        /// converted through GetColor, so only known colors survive and others come back as
        /// Transparent. Other types are returned as read.
        /// </summary>
        public static Object GetProperty( object obj, string key )
        {
            var propinfo       = obj.GetType().GetProperty(key);
            if (propinfo == null)
                return "";
            var value          = propinfo.GetValue(obj);
            switch (propinfo.PropertyType.Name.ToLower())
            {
                case "string": return value == null ? "" : value.ToString();
                case "int32":
                    if (value == null)
                        return 0;
                    int ival   = 0;
                    int.TryParse(value.ToString(), out ival);
                    return ival;
                case "color":
                    if (value == null)
                        return null;
                    try
                    {
                        return GetColor(value.ToString());
                    }
                    catch
                    {
                        return null;
                    }
                default:break;
            }
            return value;
        }
        /// <summary>
        /// Shows every screen when lcd is negative or displayAll is set, and otherwise only screen
        /// lcd. For example, with three screens and lcd 1, only screen 1 gets a form unless
        /// displayAll is true, in which case all three show and screen 1 is pink. Each form shows
        /// the screen's device name and is moved to its screen's top-left corner.
        /// </summary>
        public static void IdentifyLCDs(int lcd)
        {
            IdentifyLCDs(lcd, false);
        }
        public static void IdentifyLCDs(int lcd, bool displayAll)
        {
            List<Form> idForms       = new List<Form>();
            Screen[] screens         = Screen.AllScreens;
            for(int i = 0; i < screens.Length; i++)
            {
                if (lcd != i && lcd > -1 && !displayAll)
                    continue;
                Form idForm          = new Form();
                
                idForm.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                idForm.AutoScaleMode = AutoScaleMode.Font;
                idForm.BackColor     = (i == lcd ? Color.LightPink : Color.LightSteelBlue);
                idForm.AutoSize      = true;
                idForm.Name          = "idForm" + i.ToString();
                idForm.Text          = "Monitor Identification";
                idForm.ResumeLayout(false);


                Label  idNumber      = new Label();
                idNumber.Font        = new Font("Microsoft Sans Serif", 90F);
                idNumber.Location    = new Point(12, 9);
                idNumber.Name        = "idNumber";
                idNumber.AutoSize    = true;
                idNumber.Text        = screens[i].DeviceName;
                idNumber.TextAlign   = ContentAlignment.MiddleCenter;
                idForm.Controls.Add(idNumber);
                idForm.Show();
                idForm.Location      = new Point(screens[i].Bounds.X, screens[i].Bounds.Y);
                idForms.Add(idForm);
            }
            // Auto Close after 2.5 seconds
            System.Windows.Forms.Timer tmpTimer     = new System.Windows.Forms.Timer();
            // A Windows Forms timer ticks on the UI thread, so after 2.5 seconds the forms can be
            // closed directly from the tick handler.
            tmpTimer.Interval                       = 2500;
            tmpTimer.Tick                           += ((sender, e) =>
            {
                foreach (var frm in idForms)
                {
                    frm.Close();
                }
                // Stopping in the first tick keeps the close from repeating.
                tmpTimer.Stop();    // Only run once
            });
            tmpTimer.Start();

        }
        /// <summary>
        /// Out-of-range indexes give "" rather than an exception.
        /// </summary>
        public static string GetLCDName(int lcd)
        {
            Screen[] screens = Screen.AllScreens;
            if (lcd < 0 || lcd >= screens.Length)
                return "";
            return screens[lcd].DeviceName;
        }
        /// <summary>
        /// Compares device names case-insensitively and returns the index in Screen.AllScreens
        /// order, or -1; GetLCDName(int) reverses this lookup.
        /// </summary>
        public static int GetLCDID(string name)
        {
            Screen[] screens = Screen.AllScreens;
            for(int i = 0; i < screens.Length; i++)
            {
                if (name.ToLower() != screens[i].DeviceName.ToLower())
                    continue;
                return i;
            }
            return -1;
        }
        /// <summary>
        /// The list follows Screen.AllScreens order, so a list position is the index that GetLCDID
        /// returns.
        /// </summary>
        public static List<String> GetLCDName()
        {
            List<String> names = new List<String>();
            Screen[] screens = Screen.AllScreens;
            foreach (var lcd in screens)
                names.Add(lcd.DeviceName);
            return names;
        }
        /// <summary>
        /// Does nothing when the source is missing or the target already exists; any other failure
        /// of Directory.Move is reported in a dialog instead of being thrown.
        /// </summary>
        public static void RenameDirectory(string origpath, string newpath)
        {
            if (!Directory.Exists(origpath))
                return;                             // If the original path doesn't exist there is nothing to rename so we're done here
            if (Directory.Exists(newpath))
                return;                             // If the new path already exists then we're done here
            try
            {
                Directory.Move(origpath, newpath);
            }
            catch(Exception ex)
            {
                Dialog("I could not rename the folder "+ex.Message+"\n\n" + ex.Message);
            }
        }
        /// <summary>
        /// Enum.Parse matches member names case-sensitively; names that do not parse are silently
        /// ignored.
        /// </summary>
        public static void SetFlag(String flag, Boolean state)
        {
            try
            {
                SetFlag((Flags)System.Enum.Parse(typeof(Flags), flag), state);
            }
            catch
            {
                // Do nothing
            }
        }
        /// <summary>
        /// The HasFlag guards mean a bit is added only when absent and subtracted only when
        /// present, so arithmetic acts like setting or clearing a bit. For example, Flags 4 plus
        /// MinimizeToTray (8) gives 12, and clearing AutoHideOnOpen (4) then gives 8. Repeating a
        /// call changes nothing.
        /// </summary>
        public static void SetFlag(Flags flag, Boolean state)
        {
            if(HasFlag(flag) & state)
                return;
            if(!HasFlag(flag) && !state)
                return;
            if(state)
            {
                cfg.Flags        += (int)flag;
                return;
            }
            cfg.Flags            -= (int)flag;
        }
        /// <summary>
        /// Unknown names return false instead of throwing.
        /// </summary>
        public static Boolean HasFlag(String flag)
        {
            try
            {
                return HasFlag((Flags)System.Enum.Parse(typeof(Flags), flag));
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// True only when every bit of flag is set in cfg.Flags; cfg must already be loaded.
        /// </summary>
        public static Boolean HasFlag(Flags flag)
        {
            return ((int)flag & cfg.Flags) == (int)flag;
        }
        /// <summary>
        /// Lower-cases the name and drops the leading dot, so "Photo.JPG" gives "jpg"; a name with
        /// no extension gives "".
        /// </summary>
        public static String GetExtension(string file)
        {
            var tmp                   = Path.GetExtension(file.ToLower());
            if (tmp.Length > 1 && tmp.Substring(0, 1) == ".")
                tmp                   = tmp.Substring(1, tmp.Length - 1);
            return tmp;
        }
    }
}
