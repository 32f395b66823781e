/*
 * Checks the main window by starting the program's own entry point with command-line switches and
 * closing the window from a timer. It then drives the connect button through App and checks the
 * labels, button text, log and messages that follow, for a box that answers, one that is paused
 * and a port that does not exist.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TPMSConfigUtility;
using ValviDor.Framework;
using Xunit;

namespace Tests.Program
{
    public class Form1Tests
    {
        [Fact]
        public void TheProgramStartsItsMainWindowOnTheSimulator()
        {
            Form1 shown = null;
            // A Windows Forms timer ticks only while messages are pumped, so these ticks can only
            // come from a loop running inside the invoked Main. Closing the Form1 it finds is what
            // lets the Invoke below return with shown set.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // The ?? keeps the first Form1 found, so later open forms never replace it.
                foreach (Form f in Application.OpenForms)
                    shown = shown ?? f as Form1;
                if (shown != null)
                {
                    timer.Stop();
                    shown.Close();
                }
            };
            timer.Start();

            // Main is static and not public, so it is reached by reflection. The assertions that
            // follow tie "/s" to Simulate and "-E" to Engineering.
            typeof(Form1).Assembly.GetType("TPMSConfigUtility.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new[] { "/s", "-E", "x" } });

            Assert.NotNull(shown);
            Assert.True(TPMSConfigUtility.Program.Simulate);
            Assert.True(TPMSConfigUtility.Program.Engineering);
            Assert.True(File.Exists(ApplicationLog.Instance.FileName));
            // Engineering is static and outlives this test, so it is set back for the tests that
            // follow.
            TPMSConfigUtility.Program.Engineering = false;
        }

        [Fact]
        public void ConnectShowsTheBoxInfoAndTheCommsLog()
        {
            using (App app = new App(true))
            {
                // An empty list from Click means connecting opened no window that had to be
                // answered.
                Assert.Empty(app.Click("uxConnect"));
                Assert.Equal("7.09", app.Find<Label>("uxInfo0").Text);
                Assert.Equal("4.00", app.Find<Label>("uxInfo1").Text);
                Assert.Equal("Lite", app.Find<Label>("uxInfo4").Text);
                Assert.Equal("Disconnect", app.Find<Button>("uxConnect").Text);
                // The log is read only after pumping for 50 ms, because its text arrives through
                // the message loop rather than within the click.
                Ui.Pump(50);
                Assert.Contains("TX cmd 10", app.Find<TextBox>("uxLog").Text);
            }
        }

        [Fact]
        public void ConnectOverThePortOfTheStandInBox()
        {
            using (Box box = new Box())
            using (App app = new App(box))
            {
                Assert.Equal("Pro", app.Find<Label>("uxInfo4").Text);
                Assert.Equal("1234", app.Find<Label>("uxInfo5").Text);
                // After the connect, the box's port is the one kept in the saved settings.
                Assert.Equal(box.Port, TPMSConfigUtility.Properties.Settings.Default.PortName);
            }
        }

        [Fact]
        public void ABoxThatDoesNotAnswerGivesAMessage()
        {
            using (Box box = new Box())
            using (App app = new App(false))
            {
                // With the box paused, the connect gets the 0xFFFF status message and the button
                // keeps its "Connect" text.
                box.Pause();
                app.Find<ComboBox>("uxPort").Text = box.Port;
                var messages = app.Click("uxConnect");
                Assert.Equal(new[] { "Box Error: Get box information failed: status 0xFFFF" }, messages.ToArray());
                Assert.Equal("Connect", app.Find<Button>("uxConnect").Text);

                // A port path that cannot be opened gives a Port Error message instead of the box
                // error.
                app.Find<ComboBox>("uxPort").Text = "/nonexistent/port";
                Assert.Contains("Port Error", app.Click("uxConnect")[0]);
            }
        }
    }
}
