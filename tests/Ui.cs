using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Drives windows the way a user would: finds controls by name, clicks them, and answers the
    /// modal windows (message boxes, dialogs) that a click opens, from inside their modal loop.
    /// </summary>
    static class Ui
    {
        public static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            } while (DateTime.Now < end);
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            Control[] found = root.Controls.Find(name, true);
            Assert(found.Length == 1, "no control " + name);
            return (T)found[0];
        }

        // clicks a button as a user would: its tab page shown first
        public static void Click(Control root, string name)
        {
            Button button = Find<Button>(root, name);
            for (Control c = button.Parent; c != null; c = c.Parent)
            {
                TabPage page = c as TabPage;
                if (page != null)
                    ((TabControl)page.Parent).SelectedTab = page;
            }
            Pump(20);
            button.PerformClick();
        }

        static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }

        static int depth;

        /// <summary>
        /// Forms opened (and message boxes shown) while action runs; each is handed to answer,
        /// from its own modal loop, and then closed unless answer closed it. Only the innermost
        /// call answers; a failure in answer is thrown here.
        /// </summary>
        public static List<string> Answer(Action action, Action<Form> answer = null)
        {
            List<string> texts = new List<string>();
            HashSet<Form> before = new HashSet<Form>(OpenForms());
            Exception failure = null;
            int level = ++depth;

            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                if (level != depth)
                    return;
                foreach (Form f in new List<Form>(OpenForms()))
                {
                    if (before.Contains(f) || !f.Visible)
                        continue;
                    before.Add(f);
                    texts.Add(f.Text + ": " + AllText(f));
                    try
                    {
                        if (answer != null && failure == null)
                            answer(f);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    if (!f.IsDisposed && f.Visible)
                        f.Close();
                }
            };
            timer.Start();
            try
            {
                action();
                Pump(100);
            }
            finally
            {
                depth--;
                timer.Stop();
                timer.Dispose();
            }
            if (failure != null)
                throw new Exception("answering a window failed", failure);
            return texts;
        }

        static IEnumerable<Form> OpenForms()
        {
            foreach (Form f in Application.OpenForms)
                yield return f;
        }

        static string AllText(Control c)
        {
            // Mono's message box draws its text, kept in a field
            System.Reflection.FieldInfo message = c.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (message != null)
                return (string)message.GetValue(c);

            string s = "";
            foreach (Control child in c.Controls)
                s += " " + child.Text + AllText(child);
            return s.Trim();
        }
    }
}
