using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Obmevo.Tests
{
    /// <summary>Plays the user's part on the dialogs the code under test shows.</summary>
    internal static class UI
    {
        /// <summary>Runs the action on the first form of that type to show, from its dialog loop.</summary>
        public static void WhenShown<TForm>(Action<TForm> action) where TForm : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                TForm form = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                action(form);
            };
            timer.Start();
        }

        /// <summary>Runs the action once, after the given time, from the dialog loop then running.</summary>
        public static void After(int ms, Action action)
        {
            var timer = new Timer { Interval = ms };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                timer.Dispose();
                action();
            };
            timer.Start();
        }

        /// <summary>Clicks the control as a touch on it does.</summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (Control descendant in All(child)) yield return descendant;
            }
        }
    }
}
