using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TPMSConfigUtility;

namespace Tests.Program
{
    /// <summary>
    /// The main window as Program.Main makes it: /s sets Simulate. Closing it saves the settings
    /// and closes the port.
    /// </summary>
    sealed class App : IDisposable
    {
        public readonly Form1 Form;
        public readonly List<string> Log = new List<string>();

        public App(bool simulate)
        {
            TPMSConfigUtility.Program.Simulate = simulate;
            Form = new Form1();
            Form1.Comms.DebugCommsEvent += (s, e) => { lock (Log) Log.Add(e.Type + " " + e.Data); };
            Form.Show();
            Ui.Pump(50);
        }

        // connects to the stand-in box on its port
        public App(Box box) : this(false)
        {
            Ui.Find<ComboBox>(Form, "uxPort").Text = box.Port;
            Click("uxConnect");
        }

        public T Find<T>(string name) where T : Control
        {
            return Ui.Find<T>(Form, name);
        }

        // clicks the button; returns the message boxes and dialogs it opened
        public List<string> Click(string name, Action<Form> answer = null)
        {
            return Ui.Answer(() => Ui.Click(Form, name), answer);
        }

        public bool Sent(string line)
        {
            lock (Log)
                return Log.Contains("TX " + line);
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }
}
