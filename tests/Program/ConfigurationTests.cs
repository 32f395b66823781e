/*
 * Drives the main form through the App wrapper, either with Simulate on or connected to the boxsim
 * process. The tests click named controls and check field values, the texts of message boxes a
 * click opened, and TX lines in the debug log. An empty list from Click means no message box
 * appeared. Written fields are zeroed and read back so the values can only come from the box, and
 * a frozen box shows a failed start ending the write.
 */
using System.Diagnostics;
using System.Windows.Forms;
using Xunit;

namespace Tests.Program
{
    public class ConfigurationTests
    {
        static decimal Number(App app, string name)
        {
            return app.Find<NumericUpDown>(name).Value;
        }

        [Fact]
        public void ReadFillsEveryFieldFromTheBox()
        {
            using (App app = new App(true))
            {
                // In simulate mode Connect opens no port, and the values read below come from
                // Communications' own replies.
                app.Click("uxConnect");
                Assert.Empty(app.Click("uxReadConfig"));
                Assert.Equal(0x0102, Number(app, "uxCanFL"));
                Assert.Equal(0x0708, Number(app, "uxCanRR"));
                Assert.True(app.Find<CheckBox>("uxGauge").Checked);
                Assert.False(app.Find<CheckBox>("uxDiagMsgs").Checked);
                Assert.Equal(0x0400, Number(app, "uxSensorRR"));
                Assert.True(app.Find<CheckBox>("uxUseValues").Checked);
                Assert.Equal(6, Number(app, "uxDefaultPressure"));
                Assert.Equal(0x90, Number(app, "uxDefaultTemp"));
                Assert.Equal(1000, Number(app, "uxAtmPressure"));
                Assert.Equal(6, Number(app, "uxMoveThreshold"));
                Assert.Equal(3, Number(app, "uxCanBitrate"));
                Assert.Equal(4, Number(app, "uxSerialBitrate"));
                Assert.Equal(1, Number(app, "uxWheelSet"));
                Assert.Equal(5, Number(app, "uxTxPower"));
            }
        }

        [Fact]
        public void WrittenFieldsReadBackFromTheStandInBox()
        {
            using (Box box = new Box())
            using (App app = new App(box))
            {
                // Reading first fills every field from the box; only the fields set below change
                // before the write.
                app.Click("uxReadConfig");
                app.Find<NumericUpDown>("uxCanRecv").Value = 0x7FF;
                app.Find<CheckBox>("uxDiagMsgs").Checked = false;
                app.Find<NumericUpDown>("uxSensorRL").Value = 4321;
                app.Find<NumericUpDown>("uxDefaultTemp").Value = -40;
                app.Find<NumericUpDown>("uxAtmPressure").Value = 990;
                app.Find<NumericUpDown>("uxSerialBitrate").Value = 7;
                app.Find<NumericUpDown>("uxWheelSet").Value = 2;
                app.Find<NumericUpDown>("uxTxPower").Value = 12;
                // A successful write opens exactly one message box, with this text.
                Assert.Equal(new[] { "Configuration: The configuration was written." }, app.Click("uxWriteConfig").ToArray());
                // cmd 70 must come no later than the first cmd 20, and cmd 71 must be the last
                // command sent.
                Assert.InRange(app.Log.IndexOf("TX cmd 70"), 0, app.Log.FindIndex(l => l.StartsWith("TX cmd 20")));
                Assert.Equal("TX cmd 71", app.Log.FindLast(l => l.StartsWith("TX")));

                // Every number field written is cleared, so what the next read shows can only come
                // from the box.
                foreach (string name in new[] { "uxCanRecv", "uxSensorRL", "uxDefaultTemp", "uxAtmPressure", "uxSerialBitrate", "uxWheelSet", "uxTxPower" })
                    app.Find<NumericUpDown>(name).Value = 0;
                app.Click("uxReadConfig");
                Assert.Equal(0x7FF, Number(app, "uxCanRecv"));
                Assert.False(app.Find<CheckBox>("uxDiagMsgs").Checked);
                Assert.Equal(4321, Number(app, "uxSensorRL"));
                Assert.Equal(-40, Number(app, "uxDefaultTemp"));
                Assert.Equal(990, Number(app, "uxAtmPressure"));
                Assert.Equal(7, Number(app, "uxSerialBitrate"));
                Assert.Equal(2, Number(app, "uxWheelSet"));
                Assert.Equal(12, Number(app, "uxTxPower"));
            }
        }

        [Fact]
        public void AFailedWriteStopsAndCompletesNothing()
        {
            using (Box box = new Box())
            using (App app = new App(box))
            {
                // The frozen box makes the start step fail with status 0xFFFF, and one message box
                // reports it.
                box.Pause();
                Assert.Equal(new[] { "Box Error: Start configuration failed: status 0xFFFF" }, app.Click("uxWriteConfig").ToArray());
                // This cmd 20 is never sent, so the failed start stops the rest of the write.
                Assert.False(app.Sent("cmd 20 data 07-01-00-01-01-01-02-01-03-01-10-01-20"));
            }
        }

        [Fact]
        public void TheSensorListFillsAndEachDeleteIsSent()
        {
            using (App app = new App(true))
            {
                app.Click("uxConnect");
                ListView sensors = app.Find<ListView>("uxSensors");
                Assert.Empty(app.Click("uxListSensors"));
                Assert.Equal(4, sensors.Items.Count);
                Assert.Equal("CustomerSet", sensors.Items[0].SubItems[3].Text);

                // Each row's Tag holds the sensor ID as a uint, which is sent as the last data
                // byte formatted with X2.
                uint id = (uint)sensors.Items[1].Tag;
                sensors.Items[1].Selected = true;
                app.Click("uxDeleteSensor");
                Assert.True(app.Sent(string.Format("cmd 63 data 00-00-00-00-{0:X2}", id)));

                app.Click("uxDeleteAll");
                Assert.True(app.Sent("cmd 63 data 01-00-00-00-00"));

                // one key typed into each box, left with Tab, is the number sent
                foreach (string[] typed in new[] { new[] { "uxSet", "1" }, new[] { "uxCorner", "3" } })
                {
                    NumericUpDown box = app.Find<NumericUpDown>(typed[0]);
                    // The box is focused and events pumped before typing, since the keys go to
                    // whichever control has focus.
                    box.Focus();
                    Ui.Pump(100);
                    var p = box.PointToScreen(new System.Drawing.Point(10, 10));
                    // ctrl+a selects the old text so the digit replaces it, and Tab leaves the box
                    // before the next one is typed.
                    Process.Start("xdotool", string.Format("mousemove {0} {1} key ctrl+a {2} Tab", p.X, p.Y, typed[1])).WaitForExit();
                    Ui.Pump(200);
                }
                app.Click("uxDeleteAt");
                Assert.True(app.Sent("cmd 63 data 02-01-03-00-00"));
            }
        }

        [Fact]
        public void DeletedSensorsLeaveTheStandInBoxsListEmpty()
        {
            using (Box box = new Box())
            using (App app = new App(box))
            {
                ListView sensors = app.Find<ListView>("uxSensors");
                app.Click("uxListSensors");
                // The boxsim process starts with sensors 101 to 104.
                Assert.Equal(new[] { "101", "102", "103", "104" }, new[] { sensors.Items[0].Text, sensors.Items[1].Text, sensors.Items[2].Text, sensors.Items[3].Text });

                app.Find<NumericUpDown>("uxSet").Value = 1;
                app.Find<NumericUpDown>("uxCorner").Value = 2;
                app.Click("uxDeleteAt");
                // Deleting set 1, corner 2 takes one row out of the list.
                Assert.Equal(3, sensors.Items.Count);
                Assert.Empty(app.Click("uxDeleteAll"));
                Assert.Empty(sensors.Items);
            }
        }

        [Fact]
        public void ProgrammingASensorStopsBehindThePincodeCheckAndResetAnswers()
        {
            using (App app = new App(true))
            {
                app.Click("uxConnect");
                // No pincode entries exist after connecting, so Program stops at its check and cmd
                // 60 is never sent.
                Assert.Empty(app.Find<ComboBox>("uxPincodeSensor").Items);
                Assert.Equal(new[] { "Program Sensor: No authorised pincode is selected." }, app.Click("uxProgram").ToArray());
                Assert.False(app.Sent("cmd 60"));

                // Reset in simulate mode gets an answer, shows one message box and sends cmd 40.
                Assert.Equal(new[] { "Reset: The interrogator was reset." }, app.Click("uxReset").ToArray());
                Assert.True(app.Sent("cmd 40"));
            }
        }
    }
}
