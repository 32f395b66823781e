/*
 * Drives a box over a serial port, or the simulator when Program.Simulate is set, through one
 * shared Communications instance. Connect opens the port, reads the box information and ID, and
 * only then enables the box-dependent controls through SetConnected. Each box call returns a
 * ushort status that Check turns into an error dialog, so the handlers can stop at the first
 * failing command. The system type read on connect decides which stored pincodes are listed and
 * which one is used to program a sensor. Log lines raised by the comms event are posted to the
 * window's thread before they reach uxLog.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using ValviDor.Framework.IO;
using TPMSConfigUtility.Controller;

namespace TPMSConfigUtility
{
    /// <summary>
    /// The main window: connects to the box (or the built-in simulator under /s), shows its
    /// information, opens the live monitors, reads and writes the configuration, manages the
    /// sensors stored in the box and the sensor pincodes, and shows the comms log.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// The status every box call returns on success; any other value is a failure that Check
        /// reports.
        /// </summary>
        private const ushort OK = 0x0000;

        /// <summary>
        /// Public and static, so it can be reached without a Form1 reference; each Form1
        /// constructor replaces it with a new instance.
        /// </summary>
        public static Communications Comms;

        /// <summary>
        /// Holds system type 0 until a connect reads the box's real type; LoadPincodeSensors and
        /// uxProgram_Click both read it.
        /// </summary>
        private SystemType _system = new SystemType(0);

        public Form1()
        {
            InitializeComponent();

            Comms = new Communications();
            // Simulate is set before any Open or box call is made on the new instance.
            Comms.Simulate = Program.Simulate;
            Comms.DebugCommsEvent += new DebugCommsEventHandler(Comms_DebugCommsEvent);

            if (Program.Simulate)
            {
                Text += " - Simulator";
                // With the simulator there is no port to choose; uxConnect_Click skips opening
                // one.
                uxPort.Enabled = false;
            }
            // Starts disconnected, so the monitor, reset, configuration and sensor controls stay
            // disabled until a connect succeeds.
            SetConnected(false);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            uxPort.Items.AddRange(SerialPort.GetPortNames());
            // Restores the last port name, which uxConnect_Click saves only after that port
            // opened.
            uxPort.Text = Properties.Settings.Default.PortName;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Measurement goes back to None before Close, the same order OpenMonitor keeps when a
            // monitor closes.
            Comms.Measurement = MeasurementType.None;
            Comms.Close();
            // Persists PortName; the Settings override rewrites every value before the base save.
            Properties.Settings.Default.Save();
        }

        private void SetConnected(bool connected)
        {
            // The button text doubles as the connection state that uxConnect_Click tests.
            uxConnect.Text = connected ? "Disconnect" : "Connect";
            uxSimpleMonitor.Enabled = connected;
            uxAdvancedMonitor.Enabled = connected;
            uxReset.Enabled = connected;
            tabConfig.Enabled = connected;
            tabSensors.Enabled = connected;
        }

        /// <summary>
        /// Shows a non-OK status of a box command; returns true for OK.
        /// </summary>
        private bool Check(ushort status, string command)
        {
            if (status == OK)
                return true;

            // For example, status 0x1A for "Get CAN IDs" shows "Get CAN IDs failed: status
            // 0x001A", because X4 pads to four hex digits.
            MessageBox.Show(this, String.Format("{0} failed: status 0x{1:X4}", command, status), "Box Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        private void Comms_DebugCommsEvent(object sender, DebugCommsEventArgs e)
        {
            string line = String.Format("{0:HH:mm:ss.fff} {1} {2}", DateTime.Now, e.Type, e.Data);
            // BeginInvoke posts the append to the window's thread without waiting, and it cannot
            // be used before the handle exists, so lines raised before then are dropped.
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(delegate { uxLog.AppendText(line + Environment.NewLine); }));
        }

        #region Box
        private void uxConnect_Click(object sender, EventArgs e)
        {
            // A second click on the same button disconnects, using the text as the state.
            if (uxConnect.Text == "Disconnect")
            {
                Comms.Close();
                SetConnected(false);
                return;
            }

            if (!Program.Simulate)
            {
                string port = uxPort.Text.Trim();
                if (String.IsNullOrEmpty(port))
                {
                    MessageBox.Show(this, "Please enter the serial port of the box.", "No Port", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                try
                {
                    // Only the listed exception types are reported and abort the connect; any
                    // other exception propagates.
                    Comms.Open(port);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is InvalidOperationException)
                {
                    MessageBox.Show(this, String.Format("Cannot open {0}: {1}", port, ex.Message), "Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Saved only after Open succeeded, so a port that failed to open is never
                // remembered.
                Properties.Settings.Default.PortName = port;
            }

            BoxInfo info;
            // A failed information read closes the port again and leaves every box-dependent
            // control disabled.
            if (!Check(Comms.GetBoxInfo(out info), "Get box information"))
            {
                Comms.Close();
                return;
            }

            infoLabels[0].Text = info.ControlUnitHWVersion.ToString();
            infoLabels[1].Text = info.ControlUnitSWVersion.ToString();
            infoLabels[2].Text = info.RFIDHWVersion.ToString();
            infoLabels[3].Text = info.RFIDSWVersion.ToString();
            infoLabels[4].Text = info.SystemType.ToString();
            _system = info.SystemType;

            // Unlike the information read, a failed ID read only shows an error: the connect still
            // completes and label 5 keeps its previous text.
            ushort boxId = 0;
            if (Check(Comms.GetBoxID(ref boxId), "Get box ID"))
                infoLabels[5].Text = boxId.ToString("X4");

            SetConnected(true);
            // Must follow the assignment of _system, because the pincode list is filtered by its
            // code.
            LoadPincodeSensors();
        }

        private void uxReset_Click(object sender, EventArgs e)
        {
            if (Check(Comms.ResetInterogator(), "Reset interrogator"))
                MessageBox.Show(this, "The interrogator was reset.", "Reset");
        }

        private void uxSimpleMonitor_Click(object sender, EventArgs e)
        {
            OpenMonitor(MeasurementType.Simple);
        }

        private void uxAdvancedMonitor_Click(object sender, EventArgs e)
        {
            OpenMonitor(MeasurementType.Advanced);
        }

        /// <summary>
        /// The box streams measurements of the type while the monitor is open.
        /// </summary>
        private void OpenMonitor(MeasurementType type)
        {
            // Set before the dialog opens so measurements of this type stream while it is shown;
            // ShowDialog blocks until the monitor closes, and then streaming is set back to None.
            Comms.Measurement = type;
            using (MonitorForm monitor = new MonitorForm())
            {
                monitor.measType = type;
                monitor.CornerSelect += new EventHandler<CornerSelectEventArgs>(monitor_CornerSelect);
                monitor.ShowDialog(this);
            }
            Comms.Measurement = MeasurementType.None;
        }

        /// <summary>
        /// Forwards each corner the open monitor selects to the box; a failure shows an error but
        /// leaves the monitor open.
        /// </summary>
        private void monitor_CornerSelect(object sender, CornerSelectEventArgs e)
        {
            // -1, all corners, goes out as 0xFF
            Check(Comms.SelectMeasurementCorner((byte)e.Corner), "Select corner");
        }
        #endregion

        #region Configuration
        private void uxReadConfig_Click(object sender, EventArgs e)
        {
            // Every value is initialised because the reads take it by ref.
            CANIds canIds = new CANIds();
            SensorIds sensorIds = new SensorIds();
            bool hold = false;
            short press = 0, temp = 0;
            ushort atm = 0, threshold = 0;
            byte canBitrate = 0, serialBitrate = 0, setNo = 0, power = 0;

            // The || chain stops at the first failing read and returns before any control is
            // updated, so the form never shows values from a partly failed read.
            if (!Check(Comms.GetCANIds(ref canIds), "Get CAN IDs")
                || !Check(Comms.GetSensorIds(ref sensorIds), "Get sensor IDs")
                || !Check(Comms.GetDefaultValues(ref hold, ref press, ref temp), "Get default values")
                || !Check(Comms.GetAtmosphericPressure(ref atm), "Get atmospheric pressure")
                || !Check(Comms.GetWheelMovingThreshold(ref threshold), "Get wheel moving threshold")
                || !Check(Comms.GetBitrates(ref canBitrate, ref serialBitrate), "Get bitrates")
                || !Check(Comms.GetWheelSetNumber(ref setNo), "Get wheel set number")
                || !Check(Comms.GetTxPower(ref power), "Get TX power"))
                return;

            uxCanFL.Value = canIds.FrontLeft;
            uxCanFR.Value = canIds.FrontRight;
            uxCanRL.Value = canIds.RearLeft;
            uxCanRR.Value = canIds.RearRight;
            uxCanSend.Value = canIds.SendID;
            uxCanRecv.Value = canIds.RecvID;
            uxGauge.Checked = canIds.gaugePresent;
            uxDiagMsgs.Checked = canIds.sendDiagMessages;
            uxRecvMsgs.Checked = canIds.recvMessages;
            uxSensorFL.Value = sensorIds.FrontLeft;
            uxSensorFR.Value = sensorIds.FrontRight;
            uxSensorRL.Value = sensorIds.RearLeft;
            uxSensorRR.Value = sensorIds.RearRight;
            uxUseValues.Checked = sensorIds.UseValues;
            uxHold.Checked = hold;
            uxDefaultPressure.Value = press;
            uxDefaultTemp.Value = temp;
            uxAtmPressure.Value = atm;
            uxMoveThreshold.Value = threshold;
            uxCanBitrate.Value = canBitrate;
            uxSerialBitrate.Value = serialBitrate;
            uxWheelSet.Value = setNo;
            uxTxPower.Value = power;
        }

        private void uxWriteConfig_Click(object sender, EventArgs e)
        {
            // Nothing is written, and ConfigurationComplete is not sent, unless the start command
            // succeeds.
            if (!Check(Comms.StartConfiguration(), "Start configuration"))
                return;

            // The decimal values of the controls are narrowed to the field types the box expects.
            CANIds canIds = new CANIds((ushort)uxCanFL.Value, (ushort)uxCanFR.Value, (ushort)uxCanRL.Value, (ushort)uxCanRR.Value,
                (ushort)uxCanSend.Value, (ushort)uxCanRecv.Value, uxGauge.Checked, uxDiagMsgs.Checked, uxRecvMsgs.Checked);
            SensorIds sensorIds = new SensorIds((ushort)uxSensorFL.Value, (ushort)uxSensorFR.Value, (ushort)uxSensorRL.Value,
                (ushort)uxSensorRR.Value, uxUseValues.Checked);

            // the first failure stops the writes; the configuration is completed either way
            bool written = Check(Comms.SetCANIds(canIds), "Set CAN IDs")
                && Check(Comms.SetSensorIds(sensorIds), "Set sensor IDs")
                && Check(Comms.SetDefaultValues(uxHold.Checked, (short)uxDefaultPressure.Value, (short)uxDefaultTemp.Value), "Set default values")
                && Check(Comms.SetAtmosphericPressure((ushort)uxAtmPressure.Value), "Set atmospheric pressure")
                && Check(Comms.SetWheelMovingThreshold((ushort)uxMoveThreshold.Value), "Set wheel moving threshold")
                && Check(Comms.SetBitrates((byte)uxCanBitrate.Value, (byte)uxSerialBitrate.Value), "Set bitrates")
                && Check(Comms.SetWheelSetNumber((byte)uxWheelSet.Value), "Set wheel set number")
                && Check(Comms.SetTxPower((byte)uxTxPower.Value), "Set TX power");

            // ConfigurationComplete is sent even after a failed write, closing the configuration
            // that was started; the message appears only when both it and every write succeeded.
            if (Check(Comms.ConfigurationComplete(), "Configuration complete") && written)
                MessageBox.Show(this, "The configuration was written.", "Configuration");
        }
        #endregion

        #region Sensors
        private void uxListSensors_Click(object sender, EventArgs e)
        {
            // Cleared first, so a failing count leaves the list empty rather than stale.
            uxSensors.Items.Clear();

            ushort count = 0;
            if (!Check(Comms.GetSensorCount(ref count), "Get sensor count"))
                return;

            // Reads indexes 0 to count minus 1, so a count of 0 leaves the list empty; a failing
            // read stops the loop and keeps the entries already added.
            for (ushort i = 0; i < count; i++)
            {
                byte sysType = 0;
                SensorInfo info = new SensorInfo();
                if (!Check(Comms.GetSensorID(i, ref sysType, ref info), "Get sensor"))
                    return;

                ListViewItem item = new ListViewItem(info.SensorID.ToString());
                item.SubItems.Add(info.Set.ToString());
                item.SubItems.Add(info.Corner.ToString());
                item.SubItems.Add(info.Mode.ToString());
                item.SubItems.Add(new SystemType(sysType).ToString());
                // The delete handler unboxes Tag as uint, which works only if this value is stored
                // as a uint.
                item.Tag = info.SensorID;
                uxSensors.Items.Add(item);
            }
        }

        private void uxDeleteSensor_Click(object sender, EventArgs e)
        {
            if (uxSensors.SelectedItems.Count == 0)
            {
                MessageBox.Show(this, "Please select a sensor.", "Delete Sensor");
                return;
            }

            foreach (ListViewItem item in uxSensors.SelectedItems)
            {
                // The false flag deletes only the given ID; the first failure stops the remaining
                // deletions, and the list is refreshed either way.
                if (!Check(Comms.DeleteSensor((uint)item.Tag, false), "Delete sensor"))
                    break;
            }
            // Re-reads the whole list from the box, so it shows what the box actually kept.
            uxListSensors_Click(sender, e);
        }

        private void uxDeleteAll_Click(object sender, EventArgs e)
        {
            // ID 0 with the true flag is the delete-all form of the same command.
            Check(Comms.DeleteSensor(0, true), "Delete all sensors");
            uxListSensors_Click(sender, e);
        }

        private void uxDeleteAt_Click(object sender, EventArgs e)
        {
            // Deletes by set and corner, taken from the same two controls that uxProgram_Click
            // uses.
            Check(Comms.DeleteSensor((byte)uxSet.Value, (byte)uxCorner.Value), "Delete sensor");
            uxListSensors_Click(sender, e);
        }

        // the sensors whose pincodes are stored for the box's system type
        private void LoadPincodeSensors()
        {
            uxPincodeSensor.Items.Clear();
            // Lists the IDs returned for the current system code, so the list changes after each
            // connect and after each import.
            foreach (uint sensorId in tpmsSensorId.GetSensorArray(null, _system.Code))
                uxPincodeSensor.Items.Add(sensorId);
        }

        private void uxProgram_Click(object sender, EventArgs e)
        {
            string pincode = null;
            // A missing selection and a sensor with no pincode for the current system are treated
            // the same way: a warning, and nothing is sent.
            if (uxPincodeSensor.SelectedItem == null || !tpmsSensorId.GetSensorPincode(_system, (uint)uxPincodeSensor.SelectedItem, ref pincode))
            {
                MessageBox.Show(this, "No authorised pincode is selected.", "Program Sensor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Programs the sensor at the chosen set and corner in customer-set mode with the
            // looked-up pincode, then refreshes the list on success.
            if (Check(Comms.SetSensorCalibration((byte)uxSet.Value, (byte)uxCorner.Value, (byte)CornerMode.CustomerSet, pincode), "Program sensor"))
                uxListSensors_Click(sender, e);
        }
        #endregion

        #region Pincodes
        private void uxImport_Click(object sender, EventArgs e)
        {
            // The list is reloaded only when the import reports success.
            if (tpmsSensorId.Import(this))
                LoadPincodeSensors();
        }

        private void uxExport_Click(object sender, EventArgs e)
        {
            tpmsSensorId.Export(this);
        }

        private void uxAuthorise_Click(object sender, EventArgs e)
        {
            string pincode = uxPincode.Text.Trim();
            // Only the length of the trimmed text is checked here, before it is handed to
            // ImportPincode.
            if (pincode.Length != tpmsSensorId.PINCODE_LENGTH)
            {
                MessageBox.Show(this, "Invalid Pincode!", "Invalid Pincode", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (tpmsSensorId.ImportPincode(this, pincode))
                LoadPincodeSensors();
        }
        #endregion
    }
}
