/*
 * Defines the data shapes the utility exchanges with a tire-pressure control unit: configuration
 * records, version and system-type values, CAN and sensor ID sets, and per-corner measurements.
 * Raw measurement packets enter through a store's SetData, which decodes fixed byte offsets into a
 * new SimpleMeasurement or AdvancedMeasurement and places it in one of four pre-filled slots
 * chosen by the packet's first byte. The display side calls each measurement's
 * IMonitorObject.FormatString once per field name, and the method replaces the raw value with
 * text, a Color, a ColorText or a ProgressBar. The UnitConversion flags in FmtFlags pick pressure
 * and temperature units. IsHidden lets the display drop a field.
 */
using System;
using System.Collections.Generic;
using ValviDor.Windows.Forms;
using ValviDor.Framework;
using System.Drawing;
using System.Windows.Forms;

namespace TPMSConfigUtility.Controller
{
    #region Config Structs
    /// <summary>
    /// One sensor's ID with the set, corner and mode it is assigned to; the one-argument
    /// constructor leaves set and corner at 0 and mode at CornerMode.None.
    /// </summary>
    public struct SensorInfo
    {
        public byte Set;
        public byte Corner;
        public UInt32 SensorID;
        public CornerMode Mode;

        public SensorInfo(UInt32 id)
        {
            Set = 0;
            Corner = 0;
            SensorID = id;
            Mode = CornerMode.None;
        }

        public SensorInfo(UInt32 id, byte set, byte corner, byte mode)
        {
            Set = set;
            Corner = corner;
            SensorID = id;
            // The mode byte is cast to CornerMode without a range check, so a byte outside the
            // enum's declared values is stored unchanged.
            Mode = (CornerMode)mode;
        }
    }

    public struct SystemType
    {
        public SystemCode Code;

        public SystemType(ushort system)
        {
            // The ushort is cast directly, so a code the enum does not declare is kept and later
            // prints as "Unknown".
            Code = (SystemCode)system;
        }

        public override string ToString()
        {
            // Only Pro and Lite have names; every other code falls through to this default.
            string text = "Unknown";

            switch (Code)
            {
                case SystemCode.Pro:
                    text = "Pro";
                    break;
                case SystemCode.Lite:
                    text = "Lite";
                    break;
            }

            return text;
        }
    }

    public struct VersionNumber
    {
        public byte Major;
        public byte Minor;

        public VersionNumber(byte major, byte minor)
        {
            Major = major;
            Minor = minor;
        }

        #region Comparison Operators
        /// <summary>
        /// Greater than operator for version numbers.
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static bool operator >(VersionNumber v1, VersionNumber v2)
        {
            // Major decides first and Minor only breaks a tie, e.g. 2.00 > 1.FF is true. Equal
            // versions give false for both > and <, and no ==, >= or <= is defined here.
            return ((v1.Major > v2.Major) || (v1.Major == v2.Major && v1.Minor > v2.Minor));
        }
        /// <summary>
        /// Less than operator for version numbers.
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static bool operator <(VersionNumber v1, VersionNumber v2)
        {
            return ((v1.Major < v2.Major) || (v1.Major == v2.Major && v1.Minor < v2.Minor));
        }
        #endregion // Comparison Operators

        public override string ToString()
        {
            // Both parts print in hex, with Minor padded to two digits: Major 1 and Minor 10 give
            // "1.0A".
            return String.Format("{0:X}.{1:X2}", Major, Minor);
        }
    }

    /// <summary>
    /// Hardware and software versions of the control unit and the RFID part, plus the system type,
    /// kept together as one reference object.
    /// </summary>
    public class BoxInfo
    {
        public VersionNumber ControlUnitHWVersion;
        public VersionNumber ControlUnitSWVersion;
        public VersionNumber RFIDHWVersion;
        public VersionNumber RFIDSWVersion;
        public SystemType SystemType;

        public BoxInfo(VersionNumber unitHW, VersionNumber unitSW, VersionNumber rfidHW, VersionNumber rfidSW, SystemType system)
        {
            ControlUnitHWVersion = unitHW;
            ControlUnitSWVersion = unitSW;
            RFIDHWVersion = rfidHW;
            RFIDSWVersion = rfidSW;
            SystemType = system;
        }
    }

    /// <summary>
    /// CAN identifiers for the four corners, the unit's transmit and receive IDs, and three on/off
    /// options.
    /// </summary>
    public struct CANIds
    {
        public ushort FrontLeft;
        public ushort FrontRight;
        public ushort RearLeft;
        public ushort RearRight;
        public ushort SendID; // who the unit transmits to
        public ushort RecvID; // who the unit receives from

        /// <summary>
        /// These masks pair by name with the three bool flags below; the struct stores the flags as
        /// bools and does no packing itself.
        /// </summary>
        public const byte BITMASK_GAUGE = 0x01;
        public const byte BITMASK_TXDIAGMSG = 0x02;
        public const byte BITMASK_RXMSG = 0x04;

        public bool gaugePresent;
        public bool sendDiagMessages;
        public bool recvMessages;

        public CANIds(ushort fl, ushort fr, ushort rl, ushort rr, ushort txID, ushort rxID,
            bool gauge, bool txdiagmsgs, bool rxmsgs)
        {
            FrontLeft = fl;
            FrontRight = fr;
            RearLeft = rl;
            RearRight = rr;
            SendID = txID;
            RecvID = rxID;
            gaugePresent = gauge;
            sendDiagMessages = txdiagmsgs;
            recvMessages = rxmsgs;
        }
    }

    public struct SensorIds
    {
        public ushort FrontLeft;
        public ushort FrontRight;
        public ushort RearLeft;
        public ushort RearRight;
        public bool UseValues;

        public SensorIds(ushort fl, ushort fr, ushort rl, ushort rr, bool useValues)
        {
            FrontLeft = fl;
            FrontRight = fr;
            RearLeft = rl;
            RearRight = rr;
            UseValues = useValues;
        }
    }

    /// <summary>
    /// One address/value pair, with a 16-bit address and a 32-bit value.
    /// </summary>
    public struct SystemMemory
    {
        public ushort Address;
        public UInt32 Value;
        public SystemMemory(ushort addr, uint value)
        {
            Address = addr;
            Value = value;
        }
    }
    #endregion // Config Structs

    #region Unit Conversion

    /// <summary>
    /// In/out constants for UnitConversion class.
    /// </summary>
	public static class UnitConversion
    {
        /// <summary>
        /// Bit flags tested against FmtFlags in FormatString. Fahrenheit selects °F over °C, and
        /// Bar selects millibar output over psi, so 0x03 asks for both.
        /// </summary>
        public const uint Fahrenheit = 0x01; // only temperature has a unit
        public const uint Bar = 0x02;

        /// <summary>
        /// Calculate bar from psi.
        /// </summary>
        /// <param name="value">pounds per square inch</param>
        /// <returns>bars</returns>
        public static double PressurePsiToBar(double value)
        {
            // Multiplies by bar per psi: 30 psi gives about 2.068 bar.
            return value * 0.0689475728;
        }
        
        /// <summary>
        /// Calculate psi from millibar.
        /// </summary>
        /// <param name="value">millibars</param>
        /// <returns>pounds per square inch</returns>
        public static double PressureMillibarToPsi(double value)
        {
            // Divides by millibar per psi: 1013.25 mbar gives about 14.70 psi.
            return value / 68.9475728;
        }

        public static double TemperatureCelsiusToFahrenheit(double value)
        {
            // 23.5 °C gives 23.5 × 1.8 + 32 = 74.3 °F.
            return value * 1.80 + 32.0;
        }
    }
	#endregion // Unit Conversion

    #region Monitoring Mode Output
    /// <summary>
    /// Output class for basic measurements.
    /// </summary>
    public class SimpleMeasurement : IMonitorObject
    {
        // raw output
        public double Pressure;
        /// <summary>
        /// Pressure holds the raw signed value that SetData reads, and FormatString treats it as
        /// millibar. Temperature is degrees Celsius after SetData scales it by 0.01.
        /// </summary>
        public double Temperature;
        public UInt16 System_Status;
        public UInt16 SensorID;
        public UInt16 SAW_Strength;
        public UInt16 RFID_Strength;
        public UInt16 Interference;

        #region Display
        /// <summary>
        /// One ProgressBar per measurement, reused and updated each time SAW_Strength is formatted,
        /// rather than built on every call.
        /// </summary>
        private ProgressBar bar = null;
        #endregion // Display

        private bool _valid;
        /// <summary>
        /// Set only by the copy constructor; the default constructor leaves the enum's zero value
        /// here. IsHidden reads it.
        /// </summary>
        private SystemCode _system;

        public SimpleMeasurement()
        {
            _valid = false;
            InitProgressBar();
        }

        /// <summary>
        /// Initialize the progressbar if it doesn't exist.
        /// </summary>
        private void InitProgressBar()
        {
            if (bar == null)
            {
                bar = new ProgressBar();
                bar.Maximum = 100;
                bar.Minimum = 0;
                bar.Style = ProgressBarStyle.Continuous;
                bar.ForeColor = Color.FromArgb(0, 0xFF, 0);
            }
        }

        // Copy constructor
        public SimpleMeasurement(SimpleMeasurement src, SystemCode system)
        {
            // Copies every data field and the valid flag from src. The system code comes from the
            // argument, not from src, and this object gets its own progress bar.
            this.SensorID = src.SensorID;
            this.Pressure = src.Pressure;
            this.Temperature = src.Temperature;
            this.SAW_Strength = src.SAW_Strength;
            this.System_Status = src.System_Status;
            this.Interference = src.Interference;
            this.RFID_Strength = src.RFID_Strength;
            this._valid = src.Valid;
            this._system = system;

            InitProgressBar();
        }

        /// <summary>
        /// Copy the contents of this object to another object.
        /// </summary>
        /// <param name="target"></param>
        public void CopyTo(ref SimpleMeasurement target)
        {
            // Copies only the data fields and Valid; target keeps its own system code and progress
            // bar. Target must already be an instance, because the fields are written into it.
            target.SensorID = this.SensorID;
            target.Pressure = this.Pressure;
            target.Temperature = this.Temperature;
            target.SAW_Strength = this.SAW_Strength;
            target.System_Status = this.System_Status;
            target.Interference = this.Interference;
            target.RFID_Strength = this.RFID_Strength;
            target.Valid = this.Valid;
        }

        #region Properties
        /// <summary>
        /// Get whether or not this is a valid measurement. Invalid measurements occur
        /// when the system malfunctions or communicates incorrect information.
        /// </summary>
        public bool Valid
        {
            get
            {
                return _valid;
            }

            set
            {
                _valid = value;
            }
        }
        #endregion // Properties

        #region IMonitorObject Members

        /// <summary>
        /// Replaces value in place according to the exact field name (ordinal, case-sensitive). The
        /// caller passes the boxed raw field value and receives what to display.
        /// </summary>
        void IMonitorObject.FormatString(string Name, uint FmtFlags, ref object value)
        {
            if (Name.Equals("Pressure"))
            {
                if ((FmtFlags & UnitConversion.Bar) == UnitConversion.Bar)
                {
                    // With the Bar flag the stored number prints unchanged with an "mbar" suffix,
                    // for example 2400 prints as "2400.00mbar".
                    value = String.Format("{0:F2}mbar", value);
                }
                else
                {
                    // The (double) unbox needs a boxed double, which the Pressure field supplies:
                    // 2400 becomes "34.81psi".
                    value = String.Format("{0:F2}psi", UnitConversion.PressureMillibarToPsi((double)value));
                }
            }
            else if (Name.Equals("Temperature"))
            {
                if ((FmtFlags & UnitConversion.Fahrenheit) == UnitConversion.Fahrenheit)
                {
                    // 23.5 with the Fahrenheit flag prints "74.3°F"; without the flag it prints
                    // "23.5°C".
                    value = String.Format("{0:F1}" + '\u00b0' + "F", UnitConversion.TemperatureCelsiusToFahrenheit((double)value));
                }
                else
                {
                    value = String.Format("{0:F1}" + '\u00b0' + "C", value);
                }
            }
            else if (Name.Equals("SAW_Strength")) // use a progress bar!
            {
                // Clamped to the bar's Maximum of 100, so a raw 150 shows a full bar. The control
                // itself becomes the displayed value.
                bar.Value = Math.Min(Convert.ToInt32(value), bar.Maximum);
                bar.Refresh();
                value = bar;
            }
            else if (Name.Equals("System_Status"))
            {
                ushort status = Convert.ToUInt16(value);

                // Only the low two bits count: 0 is green, 1 or 2 is amber, and 3 is red. Higher
                // bits are ignored, so 0x0104 is green.
                if ((status & 0x03) == 0)
                {
                    value = Color.FromArgb(0, 0xFF, 0); // green
                }
                else if ((status & 0x03) == 1 || (status & 0x03) == 2)
                {
                    value = Color.FromArgb(0xFF, 0x7E, 0); // amber
                }
                else // all other cases are errors
                {
                    value = Color.FromArgb(0xFF, 0, 0); // red
                }
            }
            else if (Name.Equals("RFID_Strength")) // display in red when Zero
            {
                ushort rssi = Convert.ToUInt16(value);
                Color value_color = Color.FromArgb(0, 0xFF, 0); // green

                if (rssi == 0) // set to red when zero
                {
                    value_color = Color.Red;
                }

                // Returns text with a color, e.g. 57 gives "57%" in green, and 0 gives "0%" in
                // red.
                value = new ColorText(String.Format("{0}%", rssi), value_color);
            }
            else
            {
                // Fields with no rule, such as SensorID and Interference, become their plain
                // string form.
                value = String.Format("{0}", value);
            }
        }

        public bool IsHidden(string Name)
        {
            // RFID_Strength is hidden only for Lite systems; every other field and system is
            // shown.
            if (Name == "RFID_Strength" && _system == SystemCode.Lite)
            {
                return true;
            }

            return false;
        }

        #endregion
    }

    /// <summary>
    /// Output class for detailed measurements.
    /// </summary>
    public class AdvancedMeasurement : IMonitorObject
    {
        /// <summary>
        /// Holds the full per-sensor record: three SAW channels with magnitudes, indexes, spreads
        /// and frequencies, RFID frequency and signal, and derived pressure, temperature, quality
        /// and status.
        /// </summary>
        private bool _valid;

        // raw output
        public UInt16 SensorID;
        public double SawMag1;
        public double SawMag2;
        public double SawMag3;
        public double AvMagMin;
        public double AvMagMax;
        public double AvMagSnap;
        public UInt16 Index1;
        public UInt16 Index2;
        public UInt16 Index3;
        public UInt16 SawStd1;
        public UInt16 SawStd2;
        public UInt16 SawStd3;
        public UInt32 Fp;
        public UInt32 Ft;
        public double SawFreq1;
        public double SawFreq2;
        public double SawFreq3;
        public UInt32 RFIDFreq;
        public UInt16 RFID_RSSI;
        public double Pressure;
        public double Temperature;
        public UInt16 Quality;
        public UInt16 Status;

        public AdvancedMeasurement() 
        {
            _valid = false;
        }

        // Copy constructor
        public AdvancedMeasurement(AdvancedMeasurement src)
        {
            // Copies every field, with validity set through the property.
            this.SensorID = src.SensorID;
            this.SawMag1 = src.SawMag1;
            this.SawMag2 = src.SawMag2;
            this.SawMag3 = src.SawMag3;
            this.AvMagMin = src.AvMagMin;
            this.AvMagMax = src.AvMagMax;
            this.AvMagSnap = src.AvMagSnap;
            this.Index1 = src.Index1;
            this.Index2 = src.Index2;
            this.Index3 = src.Index3;
            this.SawStd1 = src.SawStd1;
            this.SawStd2 = src.SawStd2;
            this.SawStd3 = src.SawStd3;
            this.Fp = src.Fp;
            this.Ft = src.Ft;
            this.SawFreq1 = src.SawFreq1;
            this.SawFreq2 = src.SawFreq2;
            this.SawFreq3 = src.SawFreq3;
            this.RFIDFreq = src.RFIDFreq;
            this.RFID_RSSI = src.RFID_RSSI;
            this.Pressure = src.Pressure;
            this.Temperature = src.Temperature;
            this.Quality = src.Quality;
            this.Status = src.Status;
            this.Valid = src.Valid;
        }

        #region Properties
        /// <summary>
        /// Get whether or not this is a valid measurement. Invalid measurements occur
        /// when the system malfunctions or communicates incorrect information.
        /// </summary>
        public bool Valid
        {
            get
            {
                return _valid;
            }

            set
            {
                _valid = value;
            }
        }
        #endregion

        #region IMonitorObject Members

        void IMonitorObject.FormatString(string Name, uint FmtFlags, ref object value)
        {
            if (Name.Equals("Pressure"))
            {
                if ((FmtFlags & UnitConversion.Bar) == UnitConversion.Bar)
                {
                    // Same pressure rule as SimpleMeasurement: with Bar the value is printed as
                    // stored plus "mbar", otherwise it is converted to psi.
                    value = String.Format("{0:F2}mbar", value);
                }
                else
                {
                    value = String.Format("{0:F2}psi", UnitConversion.PressureMillibarToPsi((double)value));
                }
            }
            else if (Name.Equals("Temperature"))
            {
                if ((FmtFlags & UnitConversion.Fahrenheit) == UnitConversion.Fahrenheit)
                {
                    value = String.Format("{0:F1}" + '\u00b0' + "F", UnitConversion.TemperatureCelsiusToFahrenheit((double)value));
                }
                else
                {
                    value = String.Format("{0:F1}" + '\u00b0' + "C", value);
                }
            }
            else if (Name.Equals("SawMag1") || Name.Equals("SawMag2") || Name.Equals("SawMag3") ||
                Name.Equals("AvMagMin") || Name.Equals("AvMagMax") || Name.Equals("AvMagSnap"))
            {
                // These already hold decibels from SetData and print with one decimal. A raw zero
                // becomes -Infinity there and prints as the framework's infinity text.
                value = String.Format("{0:F1}dB", value);
            }
            else if (Name.Equals("SawStd1") || Name.Equals("SawStd2") || Name.Equals("SawStd3") 
                || Name.Equals("RFIDFreq"))
            {
                // The unit is picked by size with two decimals: 850 prints "850Hz", 12500 prints
                // "12.50kHz" and 433920000 prints "433.92MHz". SawStd is 16-bit, so it never goes
                // past kHz.
                double freq = Convert.ToDouble(value);

                if (freq < 1000)
                {
                    value = String.Format("{0}Hz", value);
                }
                else if (freq < 1000000)
                {
                    value = String.Format("{0:F2}kHz", freq / 1000);
                }
                else if (freq < 1000000000)
                {
                    value = String.Format("{0:F2}MHz", freq / 1000000);
                }
                else if (freq < 1000000000000)
                {
                    value = String.Format("{0:F2}GHz", freq / 1000000000);
                }
            }
            else if (Name.Equals("Fp") || Name.Equals("Ft"))
            {
                // Fp and Ft always print in plain Hz with no scaling.
                value = String.Format("{0}Hz", value);
            }
            else if (Name.Equals("SawFreq1") || Name.Equals("SawFreq2") || Name.Equals("SawFreq3"))
            {
                double freq = Convert.ToDouble(value);

                if (freq < 1000)
                {
                    value = String.Format("{0}Hz", value);
                }
                else if (freq < 1000000)
                {
                    // Same thresholds as above but with three decimals: 401250000 prints
                    // "401.250MHz".
                    value = String.Format("{0:F3}kHz", freq / 1000);
                }
                else if (freq < 1000000000)
                {
                    value = String.Format("{0:F3}MHz", freq / 1000000);
                }
                else if (freq < 1000000000000)
                {
                    value = String.Format("{0:F3}GHz", freq / 1000000000);
                }
            }
            else if (Name.Equals("Status"))
            {
                ushort status = Convert.ToUInt16(value);

                // Same low-two-bit rule as System_Status: 0 is green, 1 or 2 is amber, and 3 is
                // red.
                if ((status & 0x03) == 0) // good - green
                {
                    value = Color.FromArgb(0, 0xFF, 0);
                }
                else if ((status & 0x03) == 1 || (status & 0x03) == 2) // attention - amber - non-critical
                {
                    value = Color.FromArgb(0xFF, 0x7E, 0);
                }
                else // fail - red
                {
                    value = Color.Red;
                }
            }
            else if (Name.Equals("Quality"))
            {
                value = String.Format("{0}%", value);
            }
            else if (Name.Equals("RFID_RSSI")) // display in red when Zero
            {
                ushort rssi = Convert.ToUInt16(value);
                Color value_color = Color.FromArgb(0, 0xFF, 0); // green

                if (rssi == 0) // set to red when zero
                {
                    value_color = Color.Red;
                }

                value = new ColorText(String.Format("{0}%", rssi), value_color);
            }
            else
            {
                value = String.Format("{0}", value);
            }
        }

        public bool IsHidden(string Name)
        {
            // No field is ever hidden for detailed measurements, whatever the system type.
            return false;
        }

        #endregion
    }
    #endregion // Monitoring Mode Output

    #region Storage
    /// <summary>
    /// Base class storing one measurement for each of the four corners.
    /// </summary>
    public abstract class MeasurementStorage<T> : List<T>
        where T : new()
    {
        /// <summary>
        /// A fixed slot count; SetData's index byte must stay below it.
        /// </summary>
        private const int MAX_CORNERS = 4;

        public MeasurementStorage() 
            : base(MeasurementStorage<T>.MAX_CORNERS)
        {
            // Pre-fills every slot with a default, invalid T, so indexes 0 to 3 exist before any
            // packet arrives and SetData can assign by index.
            for(int x = 0; x < MeasurementStorage<T>.MAX_CORNERS; x++)
            {
                base.Add(new T());
            }
        }

        /// <summary>
        /// The base version ignores the packet; only the derived stores decode one.
        /// </summary>
        public virtual void SetData(byte[] data) { }
    }

    public class SimpleMeasurementStore : MeasurementStorage<SimpleMeasurement>
    {
        public override void SetData(byte[] data)
        {
            // The first byte selects the corner slot. A value of 4 or more makes the List indexer
            // throw ArgumentOutOfRangeException, and the packet needs at least 15 bytes for the
            // reads below.
            int index = data[0];
            SimpleMeasurement m = new SimpleMeasurement();

            m.SensorID = ByteSwap.ToUInt16(data, 1);
            // A signed 16-bit raw value kept unscaled; FormatString later reads it as millibar.
            m.Pressure = ByteSwap.ToInt16(data, 3);
            // Hundredths of a degree: a raw 2350 gives 23.5.
            m.Temperature = ByteSwap.ToInt16(data, 5) * 0.01;
            m.RFID_Strength = ByteSwap.ToUInt16(data, 7);
            m.SAW_Strength = ByteSwap.ToUInt16(data, 9);
            m.System_Status = ByteSwap.ToUInt16(data, 11);
            m.Interference = ByteSwap.ToUInt16(data, 13);
            // Only decoded packets are marked valid; the pre-filled defaults stay invalid.
            m.Valid = true;

            // Replaces the slot's object rather than updating it, so earlier references still see
            // the old measurement.
            base[index] = m;
        }
    }

    public class AdvancedMeasurementStore : MeasurementStorage<AdvancedMeasurement>
    {
        public override void SetData(byte[] data)
        {
            // The reads below reach offset 59, so the packet needs at least 61 bytes.
            int index = data[0];
            AdvancedMeasurement m = new AdvancedMeasurement();

            m.SensorID = ByteSwap.ToUInt16(data, 1);
            // Converts to decibels as 10·log10(raw): a raw 1000 gives 30 dB, and a raw 0 gives
            // -Infinity.
            m.SawMag1 = 10.0 * Math.Log10(ByteSwap.ToUInt16(data, 3));
            m.SawMag2 = 10.0 * Math.Log10(ByteSwap.ToUInt16(data, 5));
            m.SawMag3 = 10.0 * Math.Log10(ByteSwap.ToUInt16(data, 7));
            m.AvMagMin = 10.0 * Math.Log10(ByteSwap.ToUInt16(data, 9));
            m.AvMagMax = 10.0 * Math.Log10(ByteSwap.ToUInt16(data, 11));
            m.AvMagSnap = 10.0 * Math.Log10(ByteSwap.ToUInt16(data, 13));
            m.Index1 = ByteSwap.ToUInt16(data, 15);
            m.Index2 = ByteSwap.ToUInt16(data, 17);
            m.Index3 = ByteSwap.ToUInt16(data, 19);
            m.SawStd1 = ByteSwap.ToUInt16(data, 21);
            m.SawStd2 = ByteSwap.ToUInt16(data, 23);
            m.SawStd3 = ByteSwap.ToUInt16(data, 25);
            // Fp and Ft are 32-bit values at offsets 27 and 31, stored unchanged.
            m.Fp = ByteSwap.ToUInt32(data, 27);
            m.Ft = ByteSwap.ToUInt32(data, 31);
            // Each SAW frequency arrives as an offset from 400 MHz: a raw 1250000 gives 401250000
            // Hz.
            m.SawFreq1 = 400E6 + ByteSwap.ToUInt32(data, 35);
            m.SawFreq2 = 400E6 + ByteSwap.ToUInt32(data, 39);
            m.SawFreq3 = 400E6 + ByteSwap.ToUInt32(data, 43);
            m.RFIDFreq = ByteSwap.ToUInt32(data, 47);
            m.RFID_RSSI = ByteSwap.ToUInt16(data, 51);
            m.Pressure = ByteSwap.ToInt16(data, 53);
            m.Temperature = ByteSwap.ToInt16(data, 55) * 0.01;
            m.Quality = ByteSwap.ToUInt16(data, 57);
            m.Status = ByteSwap.ToUInt16(data, 59);
            m.Valid = true;

            base[index] = m;
        }
    }
    #endregion // Storage
}
