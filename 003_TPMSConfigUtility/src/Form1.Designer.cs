using System;
using System.Drawing;
using System.Windows.Forms;

namespace TPMSConfigUtility
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Mono's UpDownBase leaves ChangingText set after a text that did not change, and then
        // takes the user's next keystroke for the program's own; .NET clears it in Text's setter.
        private sealed class NumberBox : NumericUpDown
        {
            protected override void UpdateEditText()
            {
                base.UpdateEditText();
                ChangingText = false;
            }
        }

        // a label and a number box at (x, y) on the parent
        private static NumericUpDown AddField(Control parent, string name, string text, int x, int y, decimal min, decimal max, bool hex)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(x, y + 3);
            label.Text = text;
            NumericUpDown box = new NumberBox();
            box.Name = name;
            box.Location = new Point(x + 95, y);
            box.Size = new Size(75, 20);
            box.Minimum = min;
            box.Maximum = max;
            box.Hexadecimal = hex;
            parent.Controls.Add(label);
            parent.Controls.Add(box);
            return box;
        }

        private static T Add<T>(Control parent, string name, string text, int x, int y, int width, int height) where T : Control, new()
        {
            T control = new T();
            control.Name = name;
            control.Text = text;
            control.Location = new Point(x, y);
            control.Size = new Size(width, height);
            parent.Controls.Add(control);
            return control;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new TabControl();
            this.tabBox = new TabPage("Box");
            this.tabConfig = new TabPage("Configuration");
            this.tabSensors = new TabPage("Sensors");
            this.tabPincodes = new TabPage("Pincodes");
            this.tabLog = new TabPage("Log");
            this.SuspendLayout();
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.TabPages.AddRange(new TabPage[] { this.tabBox, this.tabConfig, this.tabSensors, this.tabPincodes, this.tabLog });
            this.tabBox.Name = "tabBox";
            this.tabConfig.Name = "tabConfig";
            this.tabSensors.Name = "tabSensors";
            this.tabPincodes.Name = "tabPincodes";
            this.tabLog.Name = "tabLog";

            // Box
            Add<Label>(this.tabBox, "labelPort", "Serial port:", 10, 15, 70, 20);
            this.uxPort = Add<ComboBox>(this.tabBox, "uxPort", "", 85, 12, 180, 21);
            this.uxConnect = Add<Button>(this.tabBox, "uxConnect", "Connect", 275, 10, 90, 24);
            this.uxConnect.Click += new EventHandler(this.uxConnect_Click);
            this.groupInfo = Add<GroupBox>(this.tabBox, "groupInfo", "Box Information", 10, 45, 355, 170);
            string[] infoNames = { "Control unit hardware:", "Control unit software:", "RFID hardware:", "RFID software:", "System type:", "Box ID:" };
            this.infoLabels = new Label[infoNames.Length];
            for (int i = 0; i < infoNames.Length; i++)
            {
                Add<Label>(this.groupInfo, "labelInfo" + i, infoNames[i], 10, 20 + i * 24, 140, 20);
                this.infoLabels[i] = Add<Label>(this.groupInfo, "uxInfo" + i, "-", 155, 20 + i * 24, 180, 20);
            }
            this.uxSimpleMonitor = Add<Button>(this.tabBox, "uxSimpleMonitor", "Simple Monitor...", 10, 225, 130, 26);
            this.uxSimpleMonitor.Click += new EventHandler(this.uxSimpleMonitor_Click);
            this.uxAdvancedMonitor = Add<Button>(this.tabBox, "uxAdvancedMonitor", "Advanced Monitor...", 150, 225, 130, 26);
            this.uxAdvancedMonitor.Click += new EventHandler(this.uxAdvancedMonitor_Click);
            this.uxReset = Add<Button>(this.tabBox, "uxReset", "Reset Interrogator", 10, 260, 130, 26);
            this.uxReset.Click += new EventHandler(this.uxReset_Click);

            // Configuration
            this.uxCanFL = AddField(this.tabConfig, "uxCanFL", "CAN ID FL (hex):", 10, 10, 0, ushort.MaxValue, true);
            this.uxCanFR = AddField(this.tabConfig, "uxCanFR", "CAN ID FR (hex):", 10, 35, 0, ushort.MaxValue, true);
            this.uxCanRL = AddField(this.tabConfig, "uxCanRL", "CAN ID RL (hex):", 10, 60, 0, ushort.MaxValue, true);
            this.uxCanRR = AddField(this.tabConfig, "uxCanRR", "CAN ID RR (hex):", 10, 85, 0, ushort.MaxValue, true);
            this.uxCanSend = AddField(this.tabConfig, "uxCanSend", "CAN send (hex):", 10, 110, 0, ushort.MaxValue, true);
            this.uxCanRecv = AddField(this.tabConfig, "uxCanRecv", "CAN receive (hex):", 10, 135, 0, ushort.MaxValue, true);
            this.uxGauge = Add<CheckBox>(this.tabConfig, "uxGauge", "Gauge present", 10, 160, 170, 20);
            this.uxDiagMsgs = Add<CheckBox>(this.tabConfig, "uxDiagMsgs", "Send diagnostic messages", 10, 180, 170, 20);
            this.uxRecvMsgs = Add<CheckBox>(this.tabConfig, "uxRecvMsgs", "Receive messages", 10, 200, 170, 20);
            this.uxSensorFL = AddField(this.tabConfig, "uxSensorFL", "Sensor ID FL:", 195, 10, 0, ushort.MaxValue, false);
            this.uxSensorFR = AddField(this.tabConfig, "uxSensorFR", "Sensor ID FR:", 195, 35, 0, ushort.MaxValue, false);
            this.uxSensorRL = AddField(this.tabConfig, "uxSensorRL", "Sensor ID RL:", 195, 60, 0, ushort.MaxValue, false);
            this.uxSensorRR = AddField(this.tabConfig, "uxSensorRR", "Sensor ID RR:", 195, 85, 0, ushort.MaxValue, false);
            this.uxUseValues = Add<CheckBox>(this.tabConfig, "uxUseValues", "Use values", 195, 110, 170, 20);
            this.uxHold = Add<CheckBox>(this.tabConfig, "uxHold", "Hold default values", 195, 135, 170, 20);
            this.uxDefaultPressure = AddField(this.tabConfig, "uxDefaultPressure", "Default pressure:", 195, 160, short.MinValue, short.MaxValue, false);
            this.uxDefaultTemp = AddField(this.tabConfig, "uxDefaultTemp", "Default temp.:", 195, 185, short.MinValue, short.MaxValue, false);
            this.uxAtmPressure = AddField(this.tabConfig, "uxAtmPressure", "Atm. pressure:", 380, 10, 0, ushort.MaxValue, false);
            this.uxMoveThreshold = AddField(this.tabConfig, "uxMoveThreshold", "Moving threshold:", 380, 35, 0, ushort.MaxValue, false);
            this.uxCanBitrate = AddField(this.tabConfig, "uxCanBitrate", "CAN bitrate code:", 380, 60, 0, byte.MaxValue, false);
            this.uxSerialBitrate = AddField(this.tabConfig, "uxSerialBitrate", "Serial bitrate code:", 380, 85, 0, byte.MaxValue, false);
            this.uxWheelSet = AddField(this.tabConfig, "uxWheelSet", "Wheel set number:", 380, 110, 0, byte.MaxValue, false);
            this.uxTxPower = AddField(this.tabConfig, "uxTxPower", "TX power:", 380, 135, 0, byte.MaxValue, false);
            this.uxReadConfig = Add<Button>(this.tabConfig, "uxReadConfig", "Read", 380, 200, 80, 26);
            this.uxReadConfig.Click += new EventHandler(this.uxReadConfig_Click);
            this.uxWriteConfig = Add<Button>(this.tabConfig, "uxWriteConfig", "Write", 465, 200, 80, 26);
            this.uxWriteConfig.Click += new EventHandler(this.uxWriteConfig_Click);

            // Sensors
            this.uxSensors = Add<ListView>(this.tabSensors, "uxSensors", "", 10, 10, 400, 250);
            this.uxSensors.View = View.Details;
            this.uxSensors.FullRowSelect = true;
            this.uxSensors.HideSelection = false;
            this.uxSensors.Columns.Add("Sensor ID", 90);
            this.uxSensors.Columns.Add("Set", 50);
            this.uxSensors.Columns.Add("Corner", 60);
            this.uxSensors.Columns.Add("Mode", 90);
            this.uxSensors.Columns.Add("System", 70);
            this.uxListSensors = Add<Button>(this.tabSensors, "uxListSensors", "List", 420, 10, 120, 24);
            this.uxListSensors.Click += new EventHandler(this.uxListSensors_Click);
            this.uxDeleteSensor = Add<Button>(this.tabSensors, "uxDeleteSensor", "Delete Selected", 420, 40, 120, 24);
            this.uxDeleteSensor.Click += new EventHandler(this.uxDeleteSensor_Click);
            this.uxDeleteAll = Add<Button>(this.tabSensors, "uxDeleteAll", "Delete All", 420, 70, 120, 24);
            this.uxDeleteAll.Click += new EventHandler(this.uxDeleteAll_Click);
            this.uxSet = AddField(this.tabSensors, "uxSet", "Set:", 10, 275, 0, byte.MaxValue, false);
            this.uxCorner = AddField(this.tabSensors, "uxCorner", "Corner:", 10, 300, 0, 3, false);
            this.uxDeleteAt = Add<Button>(this.tabSensors, "uxDeleteAt", "Delete at Set/Corner", 190, 273, 140, 24);
            this.uxDeleteAt.Click += new EventHandler(this.uxDeleteAt_Click);
            Add<Label>(this.tabSensors, "labelPincodeSensor", "Pincode sensor:", 10, 333, 90, 20);
            this.uxPincodeSensor = Add<ComboBox>(this.tabSensors, "uxPincodeSensor", "", 105, 330, 80, 21);
            this.uxPincodeSensor.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxProgram = Add<Button>(this.tabSensors, "uxProgram", "Program at Set/Corner", 190, 328, 140, 24);
            this.uxProgram.Click += new EventHandler(this.uxProgram_Click);

            // Pincodes
            this.uxImport = Add<Button>(this.tabPincodes, "uxImport", "Import...", 10, 10, 100, 26);
            this.uxImport.Click += new EventHandler(this.uxImport_Click);
            this.uxExport = Add<Button>(this.tabPincodes, "uxExport", "Export...", 120, 10, 100, 26);
            this.uxExport.Click += new EventHandler(this.uxExport_Click);
            Add<Label>(this.tabPincodes, "labelPincode", "Pincode:", 10, 53, 60, 20);
            this.uxPincode = Add<TextBox>(this.tabPincodes, "uxPincode", "", 75, 50, 380, 20);
            this.uxAuthorise = Add<Button>(this.tabPincodes, "uxAuthorise", "Authorise", 460, 48, 85, 24);
            this.uxAuthorise.Click += new EventHandler(this.uxAuthorise_Click);

            // Log
            this.uxLog = Add<TextBox>(this.tabLog, "uxLog", "", 0, 0, 100, 100);
            this.uxLog.Dock = DockStyle.Fill;
            this.uxLog.Multiline = true;
            this.uxLog.ReadOnly = true;
            this.uxLog.ScrollBars = ScrollBars.Vertical;
            this.uxLog.Font = new Font("Courier New", 8.25f);

            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(570, 400);
            this.Controls.Add(this.tabControl1);
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TPMS Configuration Utility";
            this.Load += new EventHandler(this.Form1_Load);
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
        }

        #endregion

        private TabControl tabControl1;
        private TabPage tabBox;
        private TabPage tabConfig;
        private TabPage tabSensors;
        private TabPage tabPincodes;
        private TabPage tabLog;
        private ComboBox uxPort;
        private Button uxConnect;
        private GroupBox groupInfo;
        private Label[] infoLabels;
        private Button uxSimpleMonitor;
        private Button uxAdvancedMonitor;
        private Button uxReset;
        private NumericUpDown uxCanFL;
        private NumericUpDown uxCanFR;
        private NumericUpDown uxCanRL;
        private NumericUpDown uxCanRR;
        private NumericUpDown uxCanSend;
        private NumericUpDown uxCanRecv;
        private CheckBox uxGauge;
        private CheckBox uxDiagMsgs;
        private CheckBox uxRecvMsgs;
        private NumericUpDown uxSensorFL;
        private NumericUpDown uxSensorFR;
        private NumericUpDown uxSensorRL;
        private NumericUpDown uxSensorRR;
        private CheckBox uxUseValues;
        private CheckBox uxHold;
        private NumericUpDown uxDefaultPressure;
        private NumericUpDown uxDefaultTemp;
        private NumericUpDown uxAtmPressure;
        private NumericUpDown uxMoveThreshold;
        private NumericUpDown uxCanBitrate;
        private NumericUpDown uxSerialBitrate;
        private NumericUpDown uxWheelSet;
        private NumericUpDown uxTxPower;
        private Button uxReadConfig;
        private Button uxWriteConfig;
        private ListView uxSensors;
        private Button uxListSensors;
        private Button uxDeleteSensor;
        private Button uxDeleteAll;
        private NumericUpDown uxSet;
        private NumericUpDown uxCorner;
        private Button uxDeleteAt;
        private ComboBox uxPincodeSensor;
        private Button uxProgram;
        private Button uxImport;
        private Button uxExport;
        private TextBox uxPincode;
        private Button uxAuthorise;
        private TextBox uxLog;
    }
}
