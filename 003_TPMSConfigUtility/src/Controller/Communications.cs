/*
 * Talks to a tyre-pressure interrogator box over a serial link by sending one-byte command codes
 * with small byte payloads, and turns the 16-bit status and reply bytes into typed values. Each
 * Get/Set method builds a fixed-layout payload and calls the base SendMessage, and it reads reply
 * bytes only when the status equals OK. The Measurement setter starts a mode and seeds the
 * matching store from the start reply. Unsolicited messages then keep updating that store until
 * GetMeasurement takes an entry. OnSimulateReceive builds canned or random replies for the
 * simulated path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValviDor.Framework;
using ValviDor.Framework.IO;
using ValviDor.Framework.IO.Serial;
using System.Diagnostics;
using ValviDor.Windows.Forms;

namespace TPMSConfigUtility.Controller
{
    /// <summary>
    /// Adds the device command set on top of the generic serial base typed to M5eMessage. Each
    /// public call returns the device status, and most ref outputs are only overwritten when that
    /// status is OK.
    /// </summary>
    public class Communications
        : ValviDor.Framework.IO.Serial.Communications<M5eMessage>
    {
        /// <summary>
        /// Copied into the base rxTimeout by the constructor.
        /// </summary>
        private const int RX_TIMEOUT = 5000;

        /// <summary>
        /// Status value that every reply check compares against; any other code is passed back to
        /// the caller unchanged.
        /// </summary>
        private const ushort OK = 0x0000;

        /// <summary>
        /// Command bytes sent as the message command. For the paired settings the Set code is even
        /// and the matching Get code is one higher, and OnSimulateReceive and OnOOBMessageReceived
        /// switch on these same values.
        /// </summary>
        private const byte CMD_GET_INFO = 0x10;
        private const byte CMD_GET_BOX_ID = 0x11;
        private const byte CMD_SET_CAN_ID = 0x20;
        private const byte CMD_GET_CAN_ID = 0x21;
        private const byte CMD_SET_CUST_SET_ID = 0x22;
        private const byte CMD_GET_CUST_SET_ID = 0x23;
        private const byte CMD_SET_ATM_PRESSURE = 0x30;
        private const byte CMD_GET_ATM_PRESSURE = 0x31;
        private const byte CMD_SET_MOVE_HOLD_THRES = 0x32;
        private const byte CMD_GET_MOVE_HOLD_THRES = 0x33;
        private const byte CMD_SET_HOLD_VALUE = 0x34;
        private const byte CMD_GET_HOLD_VALUE = 0x35;
        private const byte CMD_SET_BAUD = 0x36;
        private const byte CMD_GET_BAUD = 0x37;
        private const byte CMD_SET_STR_ID = 0x38;
        private const byte CMD_GET_STR_ID = 0x39;
        private const byte CMD_MOD_RESET = 0x40;
        /// <summary>
        /// The two start-mode codes also tag the unsolicited measurement messages that
        /// OnOOBMessageReceived routes into the stores.
        /// </summary>
        private const byte CMD_START_SIMPLE_MODE = 0x50;
        private const byte CMD_START_ADV_MODE = 0x51;
        private const byte CMD_SELECT_CORNER = 0x53;
        private const byte CMD_SET_CAL_DATA = 0x60;
        private const byte CMD_GET_CAL_DATA = 0x61;
        private const byte CMD_GET_SNSR_COUNT = 0x62;
        private const byte CMD_DELETE_SNSR = 0x63;
        private const byte CMD_CONFIG_MODE_ENT = 0x70;
        private const byte CMD_CONFIG_MODE_EXIT = 0x71;
        private const byte CMD_SET_TX_POWER = 0x80;
        private const byte CMD_GET_TX_POWER = 0x81;

        /// <summary>
        /// Latest per-corner readings for each mode, filled from the start reply and from
        /// unsolicited messages and read by GetMeasurement. Both are created in the constructor, so
        /// they are never null.
        /// </summary>
        private SimpleMeasurementStore simpleMeasurement;
        private AdvancedMeasurementStore advMeasurement;
        /// <summary>
        /// Mode currently running; None means the Measurement setter has no receive monitor
        /// running.
        /// </summary>
        private MeasurementType measurementType;
        /// <summary>
        /// System code from the last successful GetBoxInfo; until then it keeps its default, and
        /// that default is what SimpleMeasurement receives.
        /// </summary>
        private SystemCode _system;

        public Communications()
        {
            this.rxTimeout = RX_TIMEOUT;

            // Installs the M5ePacketizer that the base class uses for this device's messages.
            this.Packetizer = new M5ePacketizer();

            // no measurements
            measurementType = MeasurementType.None;
            simpleMeasurement = new SimpleMeasurementStore();
            advMeasurement = new AdvancedMeasurementStore();

            // Routes the base class's TX, RX and error traces through OnDebugComms.
            base.DebugCommsEvent += new DebugCommsEventHandler(OnDebugComms);
        }

        /// <summary>
        /// Wraps one corner's stored reading and then clears the entry's Valid flag, so a second
        /// call before new data arrives sees Valid false. The corner is only range-checked against
        /// the store of the requested type. For MeasurementType.None or any other value no case
        /// matches, and null is returned.
        /// </summary>
        public IMonitorObject GetMeasurement(int corner, MeasurementType type)
        {
            if (corner < 0)
                throw new ArgumentOutOfRangeException("corner");

            IMonitorObject monObj = null;

            switch (type)
            {
                case MeasurementType.Simple:
                    if (corner >= simpleMeasurement.Count)
                        throw new ArgumentOutOfRangeException("corner");
                    // Passes the system code from the last successful GetBoxInfo along with the
                    // reading.
                    monObj = new SimpleMeasurement(simpleMeasurement[corner], _system);
                    // Marks the store entry as already handed out.
                    simpleMeasurement[corner].Valid = false;
                    break;
                case MeasurementType.Advanced:
                    if (corner >= advMeasurement.Count)
                        throw new ArgumentOutOfRangeException("corner");
                    monObj = new AdvancedMeasurement(advMeasurement[corner]);
                    advMeasurement[corner].Valid = false;
                    break;
            }

            return monObj;
        }

        /// <summary>
        /// Prefixes the base's debug text with its direction; an unrecognised type leaves the
        /// prefix empty and the text is traced as is.
        /// </summary>
        private void OnDebugComms(object sender, DebugCommsEventArgs e)
        {
            string type = "";

            switch (e.Type)
            {
                case DebugCommsType.TX:
                    type = "TX ";
                    break;
                case DebugCommsType.RX:
                    type = "RX ";
                    break;
                case DebugCommsType.Error:
                    type = "Error ";
                    break;
            }

            Trace.TraceInformation(type + e.Data);
        }

        /// <summary>
        /// Reads the box's version numbers and system type. On success it also caches the system
        /// code for later simple measurements; on failure boxInfo stays null.
        /// </summary>
        public ushort GetBoxInfo(out BoxInfo boxInfo)
        {
            byte[] data = null;
            boxInfo = null;

            ushort returnCode = base.SendMessage(CMD_GET_INFO, ref data, false);

            if (returnCode == OK)
            {
                // get version numbers
                boxInfo = new BoxInfo(new VersionNumber( data[1],  data[2]),
                        new VersionNumber( data[3],  data[4]),
                        new VersionNumber( data[5],  data[6]),
                        new VersionNumber( data[7],  data[8]),
                        new SystemType(ByteSwap.ToUInt16(data, 9))
                        );
                _system = boxInfo.SystemType.Code;
            }

            return returnCode;
        }

        /// <summary>
        /// Packs the CAN settings into 13 bytes: one flags byte, then six 16-bit IDs at offsets 1,
        /// 3, 5, 7, 9 and 11, in the order FrontLeft, FrontRight, RearLeft, RearRight, SendID,
        /// RecvID.
        /// </summary>
        public ushort SetCANIds(CANIds canIds)
        {
            byte[] data = new byte[13];
            int element_sz = 2;
            int i = 0;

            // Set CAN ID setting
            data[0] = 0;

            // Flags are bit 0 for gaugePresent, bit 1 for sendDiagMessages and bit 2 for
            // recvMessages. For example, gauge present and receive set with diagnostics off gives
            // 0x01 | 0x04 = 0x05.
            if (canIds.gaugePresent)
                data[0] |= 0x01;
            if (canIds.sendDiagMessages)
                data[0] |= 0x02;
            if (canIds.recvMessages)
                data[0] |= 0x04;

            // Next 12 bytes follow
            i = 1;
            Array.Copy(ByteSwap.GetBytes(canIds.FrontLeft), 0, data, i, element_sz);
            // The i += element_sz runs before the copy, so the offsets go 3, 5, 7, 9, 11, and the
            // last ID ends at byte 12, the last of the 13.
            Array.Copy(ByteSwap.GetBytes(canIds.FrontRight), 0, data, i += element_sz, element_sz);
            Array.Copy(ByteSwap.GetBytes(canIds.RearLeft), 0, data, i += element_sz, element_sz);
            Array.Copy(ByteSwap.GetBytes(canIds.RearRight), 0, data, i += element_sz, element_sz);
            Array.Copy(ByteSwap.GetBytes(canIds.SendID), 0, data, i += element_sz, element_sz);
            Array.Copy(ByteSwap.GetBytes(canIds.RecvID), 0, data, i += element_sz, element_sz);
            return base.SendMessage(CMD_SET_CAN_ID, ref data, false);
        }

        /// <summary>
        /// Decodes the same 13-byte layout that SetCANIds writes. canIds is only replaced on OK, so
        /// on failure the caller's value is left as passed.
        /// </summary>
        public ushort GetCANIds(ref CANIds canIds)
        {
            byte[] data = null;
            ushort returnCode = base.SendMessage(CMD_GET_CAN_ID, ref data, false);

            if (returnCode == OK)
            {
                // create CANIds structure from the data
                canIds = new CANIds(ByteSwap.ToUInt16(data, 1), ByteSwap.ToUInt16(data, 3),
                                    ByteSwap.ToUInt16(data, 5), ByteSwap.ToUInt16(data, 7),
                                    ByteSwap.ToUInt16(data, 9), ByteSwap.ToUInt16(data, 11),
                                    ((data[0] & 0x01) == 0x01),
                                    ((data[0] & 0x02) == 0x02),
                                    ((data[0] & 0x04) == 0x04));
            }

            return returnCode;
        }

        /// <summary>
        /// Builds a 9-byte payload: a UseValues flag byte, then four 16-bit IDs at offsets 1, 3, 5
        /// and 7 for FrontLeft, FrontRight, RearLeft and RearRight, sent as CMD_SET_CUST_SET_ID.
        /// </summary>
        public ushort SetSensorIds(SensorIds sensorIds)
        {
            byte[] data = new byte[9];
            int element_sz = 2;
            int index = 0;

            // Use value or sensor
            data[index++] = (byte)(sensorIds.UseValues ? 1 : 0);

            // Next 8 bytes follow
            Array.Copy(ByteSwap.GetBytes(sensorIds.FrontLeft), 0, data, index, element_sz);
            Array.Copy(ByteSwap.GetBytes(sensorIds.FrontRight), 0, data, index += element_sz, element_sz);
            Array.Copy(ByteSwap.GetBytes(sensorIds.RearLeft), 0, data, index += element_sz, element_sz);
            Array.Copy(ByteSwap.GetBytes(sensorIds.RearRight), 0, data, index += element_sz, element_sz);

            return base.SendMessage(CMD_SET_CUST_SET_ID, ref data, false);
        }

        /// <summary>
        /// Mirrors the SetSensorIds layout. Only a flag byte of exactly 0x01 reads as true, and a
        /// reply shorter than 9 bytes makes the 16-bit reads throw.
        /// </summary>
        public ushort GetSensorIds(ref SensorIds sensorIds)
        {
            byte[] data = null;
            ushort returnCode = base.SendMessage(CMD_GET_CUST_SET_ID, ref data, false);

            if (returnCode == OK)
            {
                // create the structure from the data
                sensorIds = new SensorIds(ByteSwap.ToUInt16(data, 1), ByteSwap.ToUInt16(data, 3),
                            ByteSwap.ToUInt16(data, 5), ByteSwap.ToUInt16(data, 7), data[0] == 0x01);
            }

            return returnCode;
        }

        /// <summary>
        /// Sends the hold flag followed by the default pressure at offset 1 and the temperature at
        /// offset 3 as signed 16-bit values, 5 bytes in all.
        /// </summary>
        public ushort SetDefaultValues(bool hold, short press, short temp)
        {
            byte[] data = new byte[5];
            int element_sz = 2;
            int index = 0;

            // Value hold setting
            data[index++] = (byte)(hold ? 1 : 0);

            // Default pressure value
            Array.Copy(ByteSwap.GetBytes(press), 0, data, index, element_sz);

            // Default temperature value
            Array.Copy(ByteSwap.GetBytes(temp), 0, data, index += element_sz, element_sz);

            return base.SendMessage(CMD_SET_HOLD_VALUE, ref data, false);
        }

        /// <summary>
        /// Outputs are only overwritten on OK; hold is true only for a first byte of exactly 0x01.
        /// </summary>
        public ushort GetDefaultValues(ref bool hold, ref short press, ref short temp)
        {
            byte[] data = null;
            ushort returnCode = base.SendMessage(CMD_GET_HOLD_VALUE, ref data, false);

            if (returnCode == OK)
            {
                hold = (data[0] == 0x01);
                press = ByteSwap.ToInt16(data, 1);
                temp = ByteSwap.ToInt16(data, 3);
            }

            return returnCode;
        }

        /// <summary>
        /// Sends the corner number as the only payload byte; no range check is done here.
        /// </summary>
        public ushort SelectMeasurementCorner(byte corner)
        {
            byte[] data = { corner };

            return base.SendMessage(CMD_SELECT_CORNER, ref data, false);
        }

        /// <summary>
        /// Three bytes: a zero reserved byte, then the 16-bit value at offset 1.
        /// </summary>
        public ushort SetAtmosphericPressure(ushort value)
        {
            byte[] data = new byte[3];

            data[0] = 0;    // reserved
            Array.Copy(ByteSwap.GetBytes(value), 0, data, 1, 2);

            return base.SendMessage(CMD_SET_ATM_PRESSURE, ref data, false);
        }

        /// <summary>
        /// Needs an OK status and a reply of exactly three bytes to update value. An OK reply of
        /// another length still returns OK, while value keeps what the caller passed in.
        /// </summary>
        public ushort GetAtmosphericPressure(ref ushort value)
        {
            byte[] data = null;
            ushort returnCode = base.SendMessage(CMD_GET_ATM_PRESSURE, ref data, false);

            if (returnCode == OK)
            {
                if (data.Length == 3)
                {
                    value = ByteSwap.ToUInt16(data, 1);
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Same three-byte layout as SetAtmosphericPressure, sent with the moving-threshold
        /// command.
        /// </summary>
        public ushort SetWheelMovingThreshold(ushort value)
        {
            byte[] data = new byte[3];

            data[0] = 0;    // reserved
            Array.Copy(ByteSwap.GetBytes(value), 0, data, 1, 2);

            return base.SendMessage(CMD_SET_MOVE_HOLD_THRES, ref data, false);
        }

        /// <summary>
        /// As in GetAtmosphericPressure, value changes only for an OK reply of exactly three bytes.
        /// </summary>
        public ushort GetWheelMovingThreshold(ref ushort value)
        {
            byte[] data = null;
            ushort returnCode = base.SendMessage(CMD_GET_MOVE_HOLD_THRES, ref data, false);

            if (returnCode == OK)
            {
                if (data.Length == 3)
                {
                    value = ByteSwap.ToUInt16(data, 1);
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Always sends 73 bytes: mode, set, corner, then the cipher's ASCII bytes from offset 3,
        /// which leaves room for 70. A shorter cipher leaves the tail zero; a longer one makes
        /// Array.Copy throw before anything is sent.
        /// </summary>
        public ushort SetSensorCalibration(byte set, byte corner, byte mode, string cipher)
        {
            byte[] data = new byte[73];

            data[0] = mode;     // mode
            data[1] = set;      // sensor set
            data[2] = corner;   // sensor corner
            ASCIIEncoding ascii = new ASCIIEncoding();
            // ASCIIEncoding replaces characters outside ASCII with '?', so the byte count equals
            // the string length.
            Array.Copy(ascii.GetBytes(cipher), 0, data, 3, ascii.GetByteCount(cipher));

            return base.SendMessage(CMD_SET_CAL_DATA, ref data, false);
        }

        /// <summary>
        /// Sends the 2-byte index with CMD_GET_CAL_DATA. The 9-byte reply skips byte 0 and carries
        /// mode, set and corner in bytes 1–3, the system type in byte 4 and the 32-bit sensor ID in
        /// bytes 5–8. Any other length leaves every output untouched, even on OK.
        /// </summary>
        public ushort GetSensorID(ushort index, ref byte sysType, ref SensorInfo info)
        {
            byte[] data = new byte[2];

            // index
            Array.Copy(ByteSwap.GetBytes(index), 0, data, 0, 2);

            ushort returnCode = base.SendMessage(CMD_GET_CAL_DATA, ref data, false);

            if (returnCode == OK)
            {
                if (data.Length == 9)
                {
                    info.Mode = (CornerMode)data[1];   // mode
                    info.Set = data[2];         // set
                    info.Corner = data[3];          // corner
                    sysType = data[4];          // system type
                    info.SensorID = ByteSwap.ToUInt32(data, 5);    // sensor ID
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Sends a single reserved zero byte; count is read from offset 1 of a three-byte reply and
        /// is left untouched otherwise.
        /// </summary>
        public ushort GetSensorCount(ref ushort count)
        {
            byte[] data = new byte[1];

            data[0] = 0;    // reserved

            ushort returnCode = base.SendMessage(CMD_GET_SNSR_COUNT, ref data, false);

            if (returnCode == OK)
            {
                if (data.Length == 3)
                    count = ByteSwap.ToUInt16(data, 1);
            }

            return returnCode;
        }

        /// <summary>
        /// Both overloads use CMD_DELETE_SNSR with a 5-byte payload whose first byte selects the
        /// form. This overload sends 0, or 1 when deleteAll is set, followed by the 32-bit sensor
        /// ID at offsets 1–4.
        /// </summary>
        public ushort DeleteSensor(UInt32 sensorID, bool deleteAll)
        {
            byte[] data = new byte[5];

            data[0] = (byte)(deleteAll ? 1 : 0);
            Array.Copy(ByteSwap.GetBytes(sensorID), 0, data, 1, 4);

            return base.SendMessage(CMD_DELETE_SNSR, ref data, false);
        }

        public ushort DeleteSensor(byte set, byte corner)
        {
            byte[] data = new byte[5];
            // Here byte 0 is 0x02, set and corner follow, and bytes 3–4 stay zero to keep the
            // 5-byte length.
            data[0] = 0x02;     // cust set
            data[1] = set;
            data[2] = corner;

            return base.SendMessage(CMD_DELETE_SNSR, ref data, false);
        }

        /// <summary>
        /// Enters configuration mode with an empty payload; ConfigurationComplete sends the
        /// matching exit command.
        /// </summary>
        public ushort StartConfiguration()
        {
            byte[] data = null;

            return base.SendMessage(CMD_CONFIG_MODE_ENT, ref data, false);
        }

        public ushort ConfigurationComplete()
        {
            byte[] data = null;

            return base.SendMessage(CMD_CONFIG_MODE_EXIT, ref data, false);
        }

        /// <summary>
        /// A reserved zero byte first, then the CAN and serial bitrate codes exactly as given.
        /// </summary>
        public ushort SetBitrates(byte CANbitrate, byte SerialBitrate)
        {
            byte[] data = new byte[3];

            data[0] = 0;    // reserved
            data[1] = CANbitrate;
            data[2] = SerialBitrate;

            return base.SendMessage(CMD_SET_BAUD, ref data, false);
        }

        /// <summary>
        /// Both outputs change only together, and only on OK with a three-byte reply.
        /// </summary>
        public ushort GetBitrates(ref byte CANbitrate, ref byte SerialBitrate)
        {
            byte[] data = null;
            ushort returnCode = base.SendMessage(CMD_GET_BAUD, ref data, false);
            if (returnCode == OK && data.Length == 3)
            {
                CANbitrate = data[1];
                SerialBitrate = data[2];
            }

            return returnCode;
        }

        /// <summary>
        /// The set number goes in byte 0, and bytes 1–2 are left zero.
        /// </summary>
        public ushort SetWheelSetNumber(byte SetNo)
        {
            byte[] data = new byte[3];
            data[0] = SetNo;

            return base.SendMessage(CMD_SET_STR_ID, ref data, false);
        }

        /// <summary>
        /// Reads the set number from byte 0 of a three-byte reply, the same position
        /// SetWheelSetNumber writes.
        /// </summary>
        public ushort GetWheelSetNumber(ref byte SetNo)
        {
            byte[] data = null;
            ushort returnCode = base.SendMessage(CMD_GET_STR_ID, ref data, false);
            if (returnCode == OK && data.Length == 3)
            {
                SetNo = data[0];
            }

            return returnCode;
        }

        /// <summary>
        /// The box ID is the 16-bit value at offset 1 of a three-byte reply; other lengths leave
        /// BoxID unchanged.
        /// </summary>
        public ushort GetBoxID(ref ushort BoxID)
        {
            byte[] data = null;
            ushort returnCode = base.SendMessage(CMD_GET_BOX_ID, ref data, false);
            if (returnCode == OK && data.Length == 3)
            {
                BoxID = ByteSwap.ToUInt16(data, 1);
            }

            return (ushort)returnCode;
        }

        /// <summary>
        /// Sends the reset command with no payload.
        /// </summary>
        public ushort ResetInterogator()
        {
            byte[] data = null;
            return base.SendMessage(CMD_MOD_RESET, ref data, false);
        }

        /// <summary>
        /// A one-byte payload carrying the power value unchanged.
        /// </summary>
        public ushort SetTxPower(byte value)
        {
            byte[] data = new byte[1];
            data[0] = value;

            return base.SendMessage(CMD_SET_TX_POWER, ref data, false);
        }

        /// <summary>
        /// This getter expects a reply of exactly one byte, not three.
        /// </summary>
        public ushort GetTxPower(ref byte value)
        {
            byte[] data = null;
            ushort returnCode = base.SendMessage(CMD_GET_TX_POWER, ref data, false);

            if (returnCode == OK)
            {
                if (data.Length == 1)
                {
                    value = data[0];
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Simple or advanced measurement
        /// </summary>
        public MeasurementType Measurement
        {
            get
            {
                return measurementType;
            }

            // Stops any running mode first. On a successful start command, the reply seeds the
            // store before StartReceiveMonitor runs. Setting None only stops, because no case
            // matches it.
            set
            {
                // Repeating the current mode sends nothing, so setting the same mode again does
                // not restart the device stream.
                if (measurementType == value)
                {
                    // no change
                    return;
                }

                byte[] data = null;
                // A running mode is torn down even if the new start later fails, so a failed
                // switch from Simple to Advanced ends with no mode running.
                if (measurementType != MeasurementType.None)
                {
                    this.StopReceiveMonitor();

                    // The simulator is only started when simulating, so it is only stopped then.
                    if (base.Simulate)
                        this.StopOutOfBoundsSimulator();
                }

                // setup receive monitor
                switch (value)
                {
                    case MeasurementType.Simple:
                        // data is null here; SendMessage hands back the start reply in it, and
                        // SetData stores it.
                        if (base.SendMessage(CMD_START_SIMPLE_MODE, ref data, false) == OK)
                        {
                            simpleMeasurement.SetData(data);

                            this.StartReceiveMonitor();

                            if (base.Simulate)
                            {
                                // Start the simulator to send out of band messages every 300ms
                                this.StartOutOfBoundsSimulator(CMD_START_SIMPLE_MODE, 300);
                            }
                        }
                        else
                            value = MeasurementType.None;
                        break;
                    case MeasurementType.Advanced:
                        if (base.SendMessage(CMD_START_ADV_MODE, ref data, false) == OK)
                        {
                            advMeasurement.SetData(data);

                            this.StartReceiveMonitor();

                            if (base.Simulate)
                            {
                                // Start the simulator to send out of band messages every 300ms
                                this.StartOutOfBoundsSimulator(CMD_START_ADV_MODE, 300);
                            }
                        }
                        else
                            value = MeasurementType.None;
                        break;
                }

                // A start command that fails leaves no mode set, so the same mode can be tried
                // again.
                measurementType = value;
            }
        }

        /// <summary>
        /// Unsolicited messages carrying a start-mode command update the matching store; messages
        /// with any other command are ignored.
        /// </summary>
        protected override void OnOOBMessageReceived(M5eMessage msg)
        {
            switch (msg.Command)
            {
                case CMD_START_SIMPLE_MODE:
                    simpleMeasurement.SetData(msg.Data);
                    break;
                case CMD_START_ADV_MODE:
                    advMeasurement.SetData(msg.Data);
                    break;
            }
        }

        /// <summary>
        /// Builds the reply for a simulated command. Status is always OK, and any command without a
        /// case below gets a null payload.
        /// </summary>
        protected override void OnSimulateReceive(ref M5eMessage msg, byte[] data)
        {
            // most responses will be just good (0x0000)
            msg.Status = OK;
            msg.Data = null;

            DateTime tmNow = System.DateTime.Now;
            // Seeding with the current millisecond (0–999) means two replies whose timestamps
            // share that millisecond value get identical random bytes.
            Random rng = new Random(tmNow.Millisecond);
            switch (msg.Command)
            {
                case CMD_GET_INFO:
                    // Eleven bytes, matching the indices 1–10 that GetBoxInfo reads.
                    msg.Data = new byte[] { 
                        0x00, 0x07, 0x09, 0x04,
                        0x00, 0x02, 0x08, 0x00,
                        0x03, 0x00, 0x02 };
                    break;
                case CMD_GET_CAN_ID:
                    // Thirteen bytes in the layout GetCANIds decodes.
                    msg.Data = new byte[] {
                        0x01,   // flags
                        0x01, 0x02, // id 0
                        0x03, 0x04, // id 1
                        0x05, 0x06, // id 2
                        0x07, 0x08, // id 3
                        0x00, 0x00, // send
                        0x00, 0x00 }; // receive
                    break;
                case CMD_SET_CAN_ID:
                    msg.Data = null;
                    break;
                case CMD_GET_CUST_SET_ID:
                    msg.Data = new byte[] { 
                        0x01,   // flags
                        0x01, 0x00,
                        0x02, 0x00,
                        0x03, 0x00,
                        0x04, 0x00, };
                    break;
                case CMD_SET_CUST_SET_ID:
                    msg.Data = null;
                    break;
                case CMD_GET_HOLD_VALUE:
                    msg.Data = new byte[] { 
                            0x00,   // value hold flag
                            0x00, 0x06,     // pressure
                            0x00, 0x90      // temp
                        };
                    break;
                case CMD_SET_HOLD_VALUE:
                    msg.Data = null;
                    break;
                case CMD_GET_ATM_PRESSURE:
                    msg.Data = new byte[] { 
                            0x00,
                            0x03, 0xE8
                        };
                    break;
                case CMD_SET_ATM_PRESSURE:
                    msg.Data = null;
                    break;
                case CMD_GET_MOVE_HOLD_THRES:
                    msg.Data = new byte[] { 
                            0x00,
                            0x00, 0x06
                        };
                    break;
                case CMD_SET_MOVE_HOLD_THRES:
                    msg.Data = null;
                    break;
                case CMD_START_SIMPLE_MODE:
                    // Fifteen random bytes. Byte 0 and the 16-bit fields at offsets 7, 9 and 13
                    // are then narrowed, so the simulated values stay in small ranges.
                    msg.Data = new byte[15];
                    rng.NextBytes(msg.Data);

                    // force a corner value between 0 and 3
                    msg.Data[0] = (byte)(msg.Data[0] % 4);

                    // Each field is read, reduced modulo 100 and written back with ByteSwap,
                    // giving 0–99; for example, 0x1234 = 4660 becomes 60.
                    UInt16 value = ByteSwap.ToUInt16(msg.Data, 9);
                    value = (UInt16)(value % 100);
                    ByteSwap.GetBytes(value).CopyTo(msg.Data, 9);
                    
                    value = ByteSwap.ToUInt16(msg.Data, 7);
                    value = (UInt16)(value % 100);
                    ByteSwap.GetBytes(value).CopyTo(msg.Data, 7);

                    value = ByteSwap.ToUInt16(msg.Data, 13);
                    value = (UInt16)(value % 100);
                    ByteSwap.GetBytes(value).CopyTo(msg.Data, 13);

                    break;
                case CMD_START_ADV_MODE:
                    // Sixty-two random bytes. Byte 0 becomes a corner 0–3, and the 16-bit field at
                    // offset 3 is reduced modulo 80 to 0–79.
                    msg.Data = new byte[62];
                    rng.NextBytes(msg.Data);

                    // force a corner value between 0 and 3
                    msg.Data[0] = (byte)(msg.Data[0] % 4);

                    UInt16 v = ByteSwap.ToUInt16(msg.Data, 3);
                    v = (UInt16)(v % 80);
                    ByteSwap.GetBytes(v).CopyTo(msg.Data, 3);

                    break;
                case CMD_SELECT_CORNER:
                    msg.Data = null;
                    break;
                case CMD_GET_SNSR_COUNT:
                    // Three bytes with a fixed count of 4 at offset 1, the layout GetSensorCount
                    // expects.
                    msg.Data = new byte[3];
                    ushort count = 4;
                    Array.Copy(ByteSwap.GetBytes(count), 0, msg.Data, 1, 2);
                    break;
                case CMD_GET_CAL_DATA:
                    // Nine bytes for GetSensorID. Random.Next's upper bound is exclusive, so set
                    // is 1 or 2, corner 1–3, type always 1 and the sensor ID 103–106, while byte 0
                    // stays zero.
                    msg.Data = new byte[9];
                    msg.Data[1] = 2;    // mode
                    msg.Data[2] = (byte)rng.Next(1, 3);    // set
                    msg.Data[3] = (byte)rng.Next(1, 4);     // corner
                    msg.Data[4] = (byte)rng.Next(1, 2);     // type
                    UInt32 sID = (UInt32)rng.Next(103, 107);      // sensor ID
                    Array.Copy(ByteSwap.GetBytes(sID), 0, msg.Data, 5, 4);
                    break;
                case CMD_DELETE_SNSR:
                    msg.Data = null;
                    break;
                case CMD_GET_BAUD:
                    msg.Data = new byte[] { 
                        0x00,   // reserved
                        0x3,    // CAN
                        0x4     // Serial
                    };
                    break;
                case CMD_SET_BAUD:
                    msg.Data = null;
                    break;
                case CMD_GET_STR_ID:
                    // Three bytes, so GetWheelSetNumber's length check passes.
                    msg.Data = new byte[]
                        {
                            0x01, 0x00, 0x00
                        };
                    break;
                case CMD_SET_STR_ID:
                    msg.Data = null;
                    break;
                case CMD_GET_TX_POWER:
                    // One byte, so GetTxPower's length check passes.
                    msg.Data = new byte[]
                        {
                            0x05
                        };
                    break;
                case 0xA2:
                    msg.Data = null;
                    break;
                case 0xA3:
                    msg.Data = new byte[]
                        {
                            0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00
                        };
                    break;
            }
        }

    } // class Communications
} // namespace
