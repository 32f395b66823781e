/*
 * Tests the monitor windows opened from the main window. They cover the simple monitor's four
 * panels and the box commands its size buttons send, and the context menu's units and grid lines
 * and the settings written back. They also check that settings survive a close and that F10
 * appends a snapshot in engineering mode. Each monitor is checked from the callback that Click
 * hands the opened form. After that window closes, the measurement is expected to be back at None.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TPMSConfigUtility;
using TPMSConfigUtility.Controller;
using ValviDor.Windows.Forms;
using Xunit;

namespace Tests.Program
{
    public class MonitorTests
    {
        /// <summary>
        /// Reads a private instance field by name so a test can reach a form's table, menu or menu
        /// items. A wrong name makes GetField return null, and the GetValue call then throws.
        /// </summary>
        static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void TheSimpleMonitorShowsFourChangingPanelsAndFollowsTheSizeButtons()
        {
            using (Box box = new Box())
            using (App app = new App(box))
            {
                bool checkedMonitor = false;
                // The callback runs only if the monitor form opens. checkedMonitor makes the test
                // fail when it never ran, because otherwise none of the assertions inside it would
                // run.
                app.Click("uxSimpleMonitor", form =>
                {
                    Assert.Equal(MeasurementType.Simple, Form1.Comms.Measurement);
                    // 1500 ms gives the box time to fill all four panels before their Pressure
                    // values are read.
                    Ui.Pump(1500);
                    var first = new string[4];
                    for (int i = 0; i < 4; i++)
                    {
                        DataMonitor monitor = Ui.Find<DataMonitor>(form, "dataMonitor" + (i + 1));
                        Assert.NotNull(monitor.DataObject);
                        first[i] = (string)monitor.CopyFieldCache()["Pressure"];
                    }
                    // Another 700 ms must change the fourth panel's pressure, which shows that
                    // values keep streaming rather than being set once.
                    Ui.Pump(700);
                    Assert.NotEqual(first[3], Ui.Find<DataMonitor>(form, "dataMonitor4").CopyFieldCache()["Pressure"]);

                    // the size button of the front right panel gives it the whole window, and
                    // the box streams that corner alone
                    TableLayoutPanel table = Field<TableLayoutPanel>(form, "tableLayoutPanel1");
                    // The button is taken by position: the second control of the panel's first
                    // child.
                    Button size = (Button)Ui.Find<DataMonitor>(form, "dataMonitor2").Controls[0].Controls[1];
                    size.PerformClick();
                    // Maximizing the second panel gives column 0 a width of 0 and both column 1
                    // and row 0 a size of 100, and the sent traffic must include cmd 53 with data
                    // 01.
                    Assert.Equal(0f, table.ColumnStyles[0].Width);
                    Assert.Equal(100f, table.ColumnStyles[1].Width);
                    Assert.Equal(100f, table.RowStyles[0].Height);
                    Assert.True(app.Sent("cmd 53 data 01"));
                    // A second click sets the columns back to 50 and sends data FF.
                    size.PerformClick();
                    Assert.Equal(50f, table.ColumnStyles[0].Width);
                    Assert.True(app.Sent("cmd 53 data FF"));
                    checkedMonitor = true;
                });
                Assert.True(checkedMonitor);
                // Closing the monitor window is what returns the measurement to None.
                Assert.Equal(MeasurementType.None, Form1.Comms.Measurement);
            }
        }

        [Fact]
        public void TheMenuSetsUnitsAndGridLinesAndTheSettingsKeepThem()
        {
            // Settings.Default is shared by every test, so the values these assertions depend on
            // are set first to known values.
            var settings = TPMSConfigUtility.Properties.Settings.Default;
            settings.FL_Format = 0;
            settings.FL_GridLines = false;
            settings.FR_GridLines = false;
            using (App app = new App(true))
            {
                app.Click("uxConnect");
                app.Click("uxAdvancedMonitor", form =>
                {
                    Ui.Pump(800);
                    DataMonitor monitor = Ui.Find<DataMonitor>(form, "dataMonitor1");
                    ContextMenuStrip menu = Field<ContextMenuStrip>(form, "contextMenuStrip1");
                    menu.Show(monitor, new System.Drawing.Point(10, 10));
                    Ui.Pump(50);
                    // Picking index 1 of the pressure box stores 2 in FL_Format, and
                    // dataMonitor4's FormatFlags becomes 2 as well.
                    Field<ToolStripComboBox>(form, "menuPressure").SelectedIndex = 1;
                    Assert.Equal(2u, settings.FL_Format);
                    Assert.Equal(2u, Ui.Find<DataMonitor>(form, "dataMonitor4").FormatFlags);

                    menu.Show(monitor, new System.Drawing.Point(10, 10));
                    Ui.Pump(50);
                    Field<ToolStripMenuItem>(form, "menuGridLines").PerformClick();
                    Assert.True(settings.FR_GridLines);

                    // Colour and size changes are written into the settings at once. The location
                    // set last is checked when the monitor is opened a second time.
                    monitor.ForeColor = System.Drawing.Color.Yellow;
                    Assert.Equal(System.Drawing.Color.Yellow, settings.FL_ForeColor);
                    form.Size = new System.Drawing.Size(700, 500);
                    Assert.Equal(new System.Drawing.Size(700, 500), settings.MonitorFormSize);
                    form.Location = new System.Drawing.Point(60, 40);
                });
                // The second open must restore the location left by the first.
                app.Click("uxAdvancedMonitor", form => Assert.Equal(new System.Drawing.Point(60, 40), form.Location));
                Assert.Equal(MeasurementType.None, Form1.Comms.Measurement);
            }
        }

        [Fact]
        public void SettingsThatWereNotUsedSurviveAClose()
        {
            var settings = TPMSConfigUtility.Properties.Settings.Default;
            // Reset, then an open and close of the app, then Reload: the values read back must
            // include ones no test changed, such as a black RR back colour and a non-empty form
            // size.
            settings.Reset();
            new App(true).Dispose();
            settings.Reload();
            Assert.Equal(System.Drawing.Color.Black, settings.RR_BackColor);
            Assert.NotEqual(System.Drawing.Size.Empty, settings.MonitorFormSize);
        }

        [Fact]
        public void F10InEngineeringModeAppendsASnapshot()
        {
            // The earlier length lets the test see an appended row even when the file was already
            // there.
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "RR_snapshot.csv");
            bool existed = File.Exists(file);
            long before = existed ? new FileInfo(file).Length : 0;
            // Engineering is set here because F10 is only tested with it on; the finally block
            // turns it off again.
            TPMSConfigUtility.Program.Engineering = true;
            try
            {
                using (Box box = new Box())
                using (App app = new App(box))
                {
                    app.Click("uxSimpleMonitor", form =>
                    {
                        Ui.Pump(1500);
                        // a front left panel with no data writes no row and shifts no other
                        Ui.Find<DataMonitor>(form, "dataMonitor1").DataObject = null;
                        // ProcessCmdKey is protected, so it is invoked by reflection. Answer fills
                        // in the input window it opens with 42, picks RR and presses OK.
                        Message msg = new Message();
                        object[] args = { msg, Keys.F10 };
                        Ui.Answer(() => form.GetType().GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args), input =>
                        {
                            Ui.Find<TextBox>(input, "uxValue").Text = "42";
                            Ui.Find<RadioButton>(input, "uxRR").Checked = true;
                            Ui.Find<Button>(input, "uxOK").PerformClick();
                        });
                    });
                }
                // The last row must start with the typed 42 and hold five comma-separated fields.
                string[] lines = File.ReadAllLines(file);
                Assert.True(new FileInfo(file).Length > before);
                Assert.StartsWith("42,", lines[lines.Length - 1]);
                Assert.Equal(5, lines[lines.Length - 1].Split(',').Length);
            }
            finally
            {
                TPMSConfigUtility.Program.Engineering = false;
                // The file is deleted only when this test created it, so an existing snapshot file
                // is kept.
                if (!existed)
                    File.Delete(file);
            }
        }
    }
}
