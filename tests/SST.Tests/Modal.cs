/*
 * Answer starts a 100 ms WinForms timer and then makes a blocking call. The modal dialog's message
 * loop runs the timer's Tick, which hands the newest modal form to the answer action. Click and
 * Press then act on that form.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SST.Tests
{
    // Answers the modal dialog that a call opens, so that no test hangs on it
    static class Modal
    {
        public static T Answer<T>(Func<T> call, Action<Form> answer)
        {
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                    if (dialog == null) return;
                    // Stopped before answering, so the answer runs once even if the dialog stays
                    // open.
                    timer.Stop();
                    answer(dialog);
                };
                timer.Start();
                return call();
            }
        }

        public static void Click(Form dialog, string button)
        {
            dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        public static void Press(Control control, Keys key)
        {
            // OnKeyDown is protected, so it is reached by reflection; this raises the control's
            // key handling without a real keystroke.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new KeyEventArgs(key) });
        }
    }
}
