/*
 * Tests of the Utils helpers, pinned by their expected results: dialog answers, flags, parsers
 * that fall back to a default, encryption, images, time text, the log, control properties,
 * monitors and directory renames. Every dialog a call opens is answered through Modal so that
 * nothing blocks. Files are written beside the program via Application.StartupPath, and the flag
 * test replaces the shared static Utils.cfg.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SST.Data_Objects;
using Xunit;

namespace SST.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void DialogReturnsTheButtonPressed()
        {
            // A clicked button is expected to come back as its text after two asterisks; a message
            // alone gets an OK button.
            Assert.Equal("**OK", Modal.Answer(() => Utils.Dialog("Saved"), d => Modal.Click(d, "OK")));
            Assert.Equal("**No", Modal.Answer(() => Utils.Dialog("Keep?", Utils.Flags.Dialog_YesNo), d => Modal.Click(d, "No")));
            // Escape closes only a dialog with a Cancel button
            Assert.Equal("", Modal.Answer(() => Utils.Dialog("Keep?", Utils.Flags.Dialog_YesNoCancel), d => Modal.Press(d, Keys.Escape)));
            // On a Yes/No dialog, Escape is expected to do nothing, so the dialog stays open until
            // Yes is clicked.
            Assert.Equal("**Yes", Modal.Answer(() => Utils.Dialog("Keep?", Utils.Flags.Dialog_YesNo), d => { Modal.Press(d, Keys.Escape); Modal.Click(d, "Yes"); }));
            // CloseToTray names no buttons, and the call is expected to return "" at once without
            // a dialog, since nothing is set to answer one.
            Assert.Equal("", Utils.Dialog("Keep?", Utils.Flags.CloseToTray));
        }

        [Fact]
        public void DialogInputReturnsTheTypedText()
        {
            string shown = null;
            // The "input" option adds a text box named input and "default" fills it; typed text is
            // returned as typed, spaces kept, with no asterisks.
            Assert.Equal(" typed ", Modal.Answer(() => Utils.Dialog("Name?", "OK,Cancel", new Dictionary<string, string> { { "input", "" }, { "default", "abc" } }), d =>
            {
                shown = d.Controls["input"].Text;
                d.Controls["input"].Text = " typed ";
                Modal.Click(d, "OK");
            }));
            Assert.Equal("abc", shown);

            bool refused = false;
            Assert.Equal("x", Modal.Answer(() => Utils.Dialog("Name?", "OK", new Dictionary<string, string> { { "input", "" } }), d =>
            {
                // Return in an empty box is expected to be refused and leave the dialog showing;
                // after "  x " is typed, Return closes it and the text comes back trimmed as "x".
                Modal.Press(d.Controls["input"], Keys.Return);
                refused = d.Visible;
                d.Controls["input"].Text = "  x ";
                Modal.Press(d.Controls["input"], Keys.Return);
            }));
            Assert.True(refused, "Return closed the dialog with an empty box");
            // The "empty" option lets Return close the dialog with an empty box, giving "".
            Assert.Equal("", Modal.Answer(() => Utils.Dialog("Name?", "OK", new Dictionary<string, string> { { "input", "" }, { "empty", "" } }), d => Modal.Press(d.Controls["input"], Keys.Return)));

            TextBox pin = null;
            Assert.Equal("**Cancel", Modal.Answer(() => Utils.Dialog("PIN?", "OK,Cancel", new Dictionary<string, string> { { "password", "" }, { "maxlen", "4" } }), d =>
            {
                pin = (TextBox)d.Controls["input"];
                Modal.Click(d, "Cancel");
            }));
            // The password option is expected to give PasswordChar ■, and maxlen "4" to give
            // MaxLength 4.
            Assert.Equal(new object[] { '■', 4 }, new object[] { pin.PasswordChar, pin.MaxLength });
        }

        [Fact]
        public void SetFlagAndHasFlagByValueAndByName()
        {
            // A fresh Configuration starts with Flags 0.
            Utils.cfg = new Configuration();
            Utils.SetFlag(Utils.Flags.CloseToTray, true);
            // Setting a flag twice is expected to count it once: CloseToTray 16 plus
            // MinimizeToTray 8 gives 24, and an unknown name changes nothing.
            Utils.SetFlag(Utils.Flags.CloseToTray, true);
            Utils.SetFlag("MinimizeToTray", true);
            Utils.SetFlag("NoSuchFlag", true);
            Assert.Equal(24, Utils.cfg.Flags);
            Assert.True(Utils.HasFlag("CloseToTray"));
            Assert.False(Utils.HasFlag("NoSuchFlag"));

            Utils.SetFlag(Utils.Flags.CloseToTray, false);
            // Clearing twice likewise leaves 8, so flags are expected to be set and cleared as
            // bits, not added and subtracted.
            Utils.SetFlag(Utils.Flags.CloseToTray, false);
            Assert.Equal(8, Utils.cfg.Flags);
            Assert.False(Utils.HasFlag(Utils.Flags.CloseToTray));
        }

        [Fact]
        public void NumbersAndDatesOrTheirDefaults()
        {
            Assert.Equal(42, Utils.GetInt("42"));
            // A string that doesn't parse gives the default passed in, or the type's MinValue when
            // none is passed.
            Assert.Equal(-1, Utils.GetInt("4x", -1));
            // The string is made with the current culture, so this holds only if GetDecimal parses
            // with the same culture.
            Assert.Equal(2.5m, Utils.GetDecimal(2.5m.ToString()));
            Assert.Equal(decimal.MinValue, Utils.GetDecimal("x"));
            Assert.Equal(9000000000L, Utils.GetLong("9000000000"));
            Assert.Equal(long.MinValue, Utils.GetLong(""));
            var when = new DateTime(2024, 2, 29, 13, 5, 9);
            // Dates are read and written in the form yyyy-MM-dd HH:mm:ss; a bad string gives
            // DateTime.MinValue, which is written as 0001-01-01 00:00:00.
            Assert.Equal(when, Utils.GetDateTime("2024-02-29 13:05:09"));
            Assert.Equal(DateTime.MinValue, Utils.GetDateTime("not a date"));
            Assert.Equal("2024-02-29 13:05:09", Utils.GetDateTimeSQL(when));
            Assert.Equal("0001-01-01 00:00:00", Utils.GetDateTimeSQL("not a date"));
        }

        [Fact]
        public void NamesAndCoordinatesParseOrFallBack()
        {
            // Names are matched without regard to case; an unknown name gives each helper's
            // default: CenterScreen, Regular, TopLeft, None, Transparent.
            Assert.Equal(FormStartPosition.Manual, Utils.GetFormStartPosition("manual"));
            Assert.Equal(FormStartPosition.CenterScreen, Utils.GetFormStartPosition("nowhere"));
            Assert.Equal(FontStyle.Bold, Utils.GetFontStyle("BOLD"));
            Assert.Equal(FontStyle.Regular, Utils.GetFontStyle("wavy"));
            Assert.Equal(ContentAlignment.BottomRight, Utils.GetContentAlignment("bottomright"));
            Assert.Equal(ContentAlignment.TopLeft, Utils.GetContentAlignment("middle"));
            Assert.Equal(ImageLayout.Zoom, Utils.GetImageLayout("zoom"));
            Assert.Equal(ImageLayout.None, Utils.GetImageLayout("tiled"));
            // Colors are compared by ToArgb, as a named Color isn't Equal to the same ARGB value;
            // Color's ToString form "Color [Blue]" is also accepted.
            Assert.Equal(Color.Red.ToArgb(), Utils.GetColor("red").ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), Utils.GetColor("Color [Blue]").ToArgb());
            Assert.Equal(Color.Transparent, Utils.GetColor("reddish"));
            // A missing second part defaults to 0, so "7" gives the point (7, 0).
            Assert.Equal(new Size(3, 4), Utils.GetSize("3,4"));
            Assert.Equal(new Point(7, 0), Utils.GetPoint("7"));
            Assert.NotEmpty(Utils.GetFontFamilies());
        }

        [Fact]
        public void EncryptStringRoundTripsWithItsPassphraseOnly()
        {
            // The encrypted text must differ from the input and be recognized with its passphrase;
            // a different passphrase must not give the text back.
            var secret = Utils.EncryptString("dial 555-0100", "key");
            Assert.NotEqual("dial 555-0100", secret);
            Assert.True(Utils.IsStringEncrypted(secret, "key"));
            Assert.Equal("dial 555-0100", Utils.DecryptString(secret, "key"));
            Assert.NotEqual("dial 555-0100", Utils.DecryptString(secret, "other"));
            // Plain text is not taken as encrypted, and DecryptString with no passphrase returns
            // it unchanged.
            Assert.False(Utils.IsStringEncrypted("plain text"));
            Assert.Equal("plain text", Utils.DecryptString("plain text"));
        }

        [Fact]
        public void GetImageFromTheImagesFolderBesideTheProgram()
        {
            // GetImage looks in an images folder under Application.StartupPath; the test writes a
            // 4x2 PNG there and deletes it afterwards.
            var folder = Path.Combine(Application.StartupPath, "images");
            var file   = Path.Combine(folder, "sst-test.png");
            Directory.CreateDirectory(folder);
            try
            {
                using (var bitmap = new Bitmap(4, 2))
                    bitmap.Save(file, ImageFormat.Png);
                // A name without an extension is expected to find the .png, the second argument to
                // serve when the first name isn't found, and no match to give null.
                Assert.Equal(4, Utils.GetImage("sst-test").Width);
                Assert.Equal(4, Utils.GetImage("missing", "sst-test.png").Width);
                Assert.Null(Utils.GetImage("missing"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ResizeImageInItsFourModes()
        {
            using (var image = new Bitmap(200, 100))   // blue left half, lime right half
            {
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.Blue);
                    g.FillRectangle(Brushes.Lime, 100, 0, 100, 100);
                }
                // Normal keeps the aspect: 200x100 fitted into 100x100 scales by 0.5 to 100x50.
                Assert.Equal(new Size(100, 50), Utils.ResizeImage(image, 100, 100, Utils.ResizeMode.Normal).Size);
                // Stretch ignores the aspect: pixel (45, 75) maps back to about image (180, 94),
                // which is in the lime half.
                var stretch = (Bitmap)Utils.ResizeImage(image, 50, 80, Utils.ResizeMode.Stretch);
                Assert.Equal(new Size(50, 80), stretch.Size);
                Assert.Equal(Color.Lime.ToArgb(), stretch.GetPixel(45, 75).ToArgb());

                // Crop fills 100x100 at full height, so the scale is 1: x 10 is image x 60 (blue)
                // and x 90 is image x 140 (lime).
                var crop = (Bitmap)Utils.ResizeImage(image, 100, 100, Utils.ResizeMode.Crop);   // centred: the image's x 50 to 150
                Assert.Equal(new Size(100, 100), crop.Size);
                Assert.Equal(new[] { Color.Blue.ToArgb(), Color.Lime.ToArgb() }, new[] { crop.GetPixel(10, 50).ToArgb(), crop.GetPixel(90, 50).ToArgb() });
                // With offsetx 0 the left edge is kept, so x 90 is image x 90, still blue.
                var cropLeft = (Bitmap)Utils.ResizeImage(image, 100, 100, Utils.ResizeMode.Crop, new Dictionary<string, object> { { "offsetx", 0 } });
                Assert.Equal(Color.Blue.ToArgb(), cropLeft.GetPixel(90, 50).ToArgb());

                // Fill scales by 0.5 to 100x50 and pads with fillcolor: (50, 5) is red padding,
                // and (90, 50) is image x 180, lime.
                var fill = (Bitmap)Utils.ResizeImage(image, 100, 100, Utils.ResizeMode.Fill, new Dictionary<string, object> { { "fillcolor", Color.Red } });   // image in rows 25 to 75
                Assert.Equal(new[] { Color.Red.ToArgb(), Color.Lime.ToArgb() }, new[] { fill.GetPixel(50, 5).ToArgb(), fill.GetPixel(90, 50).ToArgb() });
                // A null image gives null; the mode argument has a default.
                Assert.Null(Utils.ResizeImage(null, 10, 10));
            }
        }

        [Fact]
        public void TimeDisplayAndPluralize()
        {
            // 3725 s is 1 h, 2 min and 5 s; 172860 s is 2 days plus 60 s, where parts that are
            // zero are left out, and 0 gives "".
            Assert.Equal("1 hour, 2 minutes, 5 seconds", Utils.TimeDisplay(3725));
            Assert.Equal("2 days, 1 minute", Utils.TimeDisplay(172860));
            Assert.Equal("", Utils.TimeDisplay(0));
            // "!# cact!us" is expected to give "3 cacti" for 3 and "1 cactus" for 1: !# takes the
            // count, and the ending marked by the second ! follows it.
            Assert.Equal("3 cacti", Utils.Pluralize("!# cact!us", 3));
            Assert.Equal("1 cactus", Utils.Pluralize("!# cact!us", 1));
        }

        [Fact]
        public void LogAppendsALineWithTheLevelBesideTheProgram()
        {
            // The Guid makes the message unique, so the last line of SST.log beside the program
            // must be this call's, with the level in brackets before the message.
            var message = "started " + Guid.NewGuid();
            Utils.Log(message, Utils.LogLevel.Warning);
            Assert.EndsWith(" [Warning]: " + message, File.ReadAllLines(Path.Combine(Application.StartupPath, "SST.log")).Last());
        }

        [Fact]
        public void SetAndGetPropertyOfAControl()
        {
            using (var label = new Label())
            {
                // Values are passed as text and converted to the property's type ("120" to Width
                // 120, "Red" to a Color); an unknown property is ignored on set and read back as
                // "".
                Utils.SetProperty(label, "Text", "Port");
                Utils.SetProperty(label, "Width", "120");
                Utils.SetProperty(label, "BackColor", "Red");
                Utils.SetProperty(label, "NoSuchProperty", "1");
                Assert.Equal("Port", Utils.GetProperty(label, "Text"));
                Assert.Equal(120, Utils.GetProperty(label, "Width"));
                Assert.Equal(Color.Red.ToArgb(), ((Color)Utils.GetProperty(label, "BackColor")).ToArgb());
                Assert.Equal("", Utils.GetProperty(label, "NoSuchProperty"));
            }
        }

        [Fact]
        public void MonitorsByIndexAndByName()
        {
            // Names are expected to follow Screen.AllScreens in order; an index one past the end
            // gives "", a name is matched ignoring case, and an unknown name gives -1.
            var names = Screen.AllScreens.Select(s => s.DeviceName).ToList();
            Assert.Equal(names, Utils.GetLCDName());
            Assert.Equal(names[0], Utils.GetLCDName(0));
            Assert.Equal("", Utils.GetLCDName(names.Count));
            Assert.Equal(0, Utils.GetLCDID(names[0].ToUpper()));
            Assert.Equal(-1, Utils.GetLCDID("no such monitor"));
        }

        [Fact]
        public void IdentifyLCDsShowsAWindowPerScreenThatClosesItself()
        {
            Func<int> open = () => Application.OpenForms.Cast<Form>().Count(f => f.Text == "Monitor Identification");
            // One "Monitor Identification" form is expected at once for each screen, and all of
            // them are expected to close by themselves within WaitFor's 15 s while DoEvents pumps
            // messages.
            Utils.IdentifyLCDs(-1, true);
            Assert.Equal(Screen.AllScreens.Length, open());
            Assert.True(X11.WaitFor(() => { Application.DoEvents(); return open() == 0; }));
        }

        [Fact]
        public void RenameDirectoryOnlyWhenItCanAndGetExtension()
        {
            // A unique temp root keeps the directory tests apart from each other and from other
            // files.
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sst-" + Guid.NewGuid())).FullName;
            try
            {
                string a = Path.Combine(root, "a"), b = Path.Combine(root, "b"), c = Path.Combine(root, "c");
                Directory.CreateDirectory(a);
                Directory.CreateDirectory(c);
                Utils.RenameDirectory(a, b);
                Assert.Equal(new[] { false, true }, new[] { Directory.Exists(a), Directory.Exists(b) });
                Utils.RenameDirectory(b, c);                          // the target exists
                Utils.RenameDirectory(a, Path.Combine(root, "d"));    // the source is missing
                // Neither failed rename is expected to change anything or to show a dialog, as
                // nothing is set to answer one.
                Assert.Equal(new[] { true, false }, new[] { Directory.Exists(b), Directory.Exists(Path.Combine(root, "d")) });

                bool told = false;
                // A target under a missing folder is expected to show a message dialog, clicked OK
                // here, and to leave b in place.
                Modal.Answer(() => { Utils.RenameDirectory(b, Path.Combine(root, "no", "such")); return 0; }, d => { told = true; Modal.Click(d, "OK"); });
                Assert.True(told && Directory.Exists(b));
            }
            finally
            {
                Directory.Delete(root, true);
            }
            // The extension is expected in lower case without the dot; a name with no dot gives
            // "".
            Assert.Equal("png", Utils.GetExtension("A.PNG"));
            Assert.Equal("", Utils.GetExtension("README"));
        }
    }
}
