/*
 * Tests Communications three ways: against the boxsim process over its port, against a frozen box
 * to reach the timeout, and with Simulate set so no port is opened. The packetizer tests build
 * frames by hand: 0xFF, a data length, the command, a two-byte status on replies only, the data
 * and a big-endian CRC over every byte after 0xFF. Decode removes what it consumes from the list
 * it is given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TPMSConfigUtility.Controller;
using ValviDor.Framework;
using ValviDor.Framework.IO;
using ValviDor.Framework.IO.Serial;
using Xunit;

namespace Tests.Comms
{
    public class CommunicationsTests
    {
        static List<string> Lines(Communications comms)
        {
            List<string> lines = new List<string>();
            comms.DebugCommsEvent += (s, e) => { lock (lines) lines.Add(e.Type + " " + e.Data); };
            return lines;
        }

        [Fact]
        public void OverARealPortTheBoxAnswersAndStreams()
        {
            using (Box box = new Box())
            {
                Communications comms = new Communications();
                comms.Open(box.Port);
                try
                {
                    BoxInfo info;
                    // Each command returns 0 on success and fills its out or ref argument; on
                    // failure the argument is left as it was, as the timeout test checks.
                    Assert.Equal(0, comms.GetBoxInfo(out info));
                    Assert.Equal(SystemCode.Pro, info.SystemType.Code);
                    Assert.Equal("1.10", info.ControlUnitHWVersion.ToString());
                    ushort id = 0;
                    Assert.Equal(0, comms.GetBoxID(ref id));
                    Assert.Equal(0x1234, id);

                    comms.Measurement = MeasurementType.Simple;
                    Thread.Sleep(700);
                    // replies are matched to their command while measurements stream
                    ushort atm = 0;
                    Assert.Equal(0, comms.SetAtmosphericPressure(1020));
                    Assert.Equal(0, comms.GetAtmosphericPressure(ref atm));
                    Assert.Equal(1020, atm);

                    Thread.Sleep(400);
                    var measurement = (SimpleMeasurement)comms.GetMeasurement(2, MeasurementType.Simple);
                    Assert.True(measurement.Valid);
                    Assert.Equal(103, measurement.SensorID);
                    comms.Measurement = MeasurementType.None;
                }
                finally
                {
                    comms.Close();
                }
                Assert.Equal(Communications.STATUS_NOT_OPEN, comms.ResetInterogator());
                // a start that fails sets no mode, so it can be tried again
                comms.Measurement = MeasurementType.Simple;
                Assert.Equal(MeasurementType.None, comms.Measurement);
            }
        }

        [Fact]
        public void ABoxThatDoesNotAnswerTimesOut()
        {
            using (Box box = new Box())
            {
                Communications comms = new Communications();
                List<string> lines = Lines(comms);
                comms.Open(box.Port);
                // The process is frozen after Open has succeeded, so the request goes out but no
                // reply ever comes.
                box.Pause();
                Stopwatch watch = Stopwatch.StartNew();
                byte power = 7;
                Assert.Equal(Communications.STATUS_TIMEOUT, comms.GetTxPower(ref power));
                // The call waits out its 5000 ms timeout; the upper bound of 8000 allows for
                // scheduling delay.
                Assert.InRange(watch.ElapsedMilliseconds, 4900, 8000);
                Assert.Equal(7, power);
                Assert.Contains("Error cmd 81 timeout after 5000 ms", lines);
                comms.Close();
            }
        }

        [Fact]
        public void InSimulateModeEveryCommandIsAnsweredAndMeasurementsStream()
        {
            Communications comms = new Communications();
            comms.Simulate = true;
            ushort atm = 0;
            // With Simulate set no Open is needed, and the answers come from Communications
            // itself, here 1000 for atmospheric pressure.
            Assert.Equal(0, comms.GetAtmosphericPressure(ref atm));
            Assert.Equal(1000, atm);
            Assert.Equal(0, comms.SetTxPower(3));

            comms.Measurement = MeasurementType.Advanced;
            Thread.Sleep(1500);
            int valid = 0;
            for (int corner = 0; corner < 4; corner++)
                if (comms.GetMeasurement(corner, MeasurementType.Advanced).Valid)
                    valid++;
            comms.Measurement = MeasurementType.None;
            // Only one valid corner is required, since how many have arrived after 1.5 s can vary.
            Assert.InRange(valid, 1, 4);
            Assert.Null(comms.GetMeasurement(0, MeasurementType.None));
        }

        [Fact]
        public void TheLogFileKeepsTheCommsLines()
        {
            // The log singleton is created only if no earlier test has set it, so its file may
            // hold other lines too; Contains allows for that.
            ApplicationLog log = ApplicationLog.Instance ?? (ApplicationLog.Instance = new ApplicationLog("ValviDor", "Tests", "1.0"));
            Communications comms = new Communications();
            comms.Simulate = true;
            byte power = 0;
            comms.GetTxPower(ref power);

            using (StreamReader reader = new StreamReader(new FileStream(log.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string text = reader.ReadToEnd();
                Assert.Contains("TX cmd 81", text);
                Assert.Contains("RX cmd 81 status 0000 data 05", text);
            }
        }
    }

    public class M5ePacketizerTests
    {
        static readonly M5ePacketizer packetizer = new M5ePacketizer();

        [Fact]
        public void ACommandIsFramedWithItsCrc()
        {
            // CRC-16 CCITT (0x1021, start 0xFFFF): "123456789" checks as 0x29B1
            Assert.Equal(0x29B1, M5ePacketizer.Crc(System.Text.Encoding.ASCII.GetBytes("123456789"), 0, 9));

            // For one data byte the frame is 0xFF, length 1, command 0x53, the byte, then the CRC
            // of 01 53 02 with its high byte first.
            byte[] frame = packetizer.Encode(packetizer.Create(0x53, new byte[] { 2 }));
            ushort crc = M5ePacketizer.Crc(new byte[] { 0x01, 0x53, 0x02 }, 0, 3);
            Assert.Equal(new byte[] { 0xFF, 0x01, 0x53, 0x02, (byte)(crc >> 8), (byte)crc }, frame);
        }

        static List<byte> Reply(byte command, ushort status, params byte[] data)
        {
            List<byte> frame = new List<byte> { 0xFF, (byte)data.Length, command, (byte)(status >> 8), (byte)status };
            frame.AddRange(data);
            ushort crc = M5ePacketizer.Crc(frame.ToArray(), 1, frame.Count - 1);
            frame.Add((byte)(crc >> 8));
            frame.Add((byte)crc);
            return frame;
        }

        [Fact]
        public void AReplyIsTakenOffAfterNoiseAndAPartialOneWaits()
        {
            List<byte> received = new List<byte> { 0x00, 0x12 };
            received.AddRange(Reply(0x31, 0x0102, 0x00, 0x03, 0xE8));
            List<byte> next = Reply(0x81, 0, 5);
            // Two noise bytes, a full 0x31 reply, then only FF 01 81 00 of the next reply.
            received.AddRange(next.GetRange(0, 4));

            M5eMessage msg;
            // Decode skips the noise and returns the first complete frame, removing both from the
            // list.
            Assert.True(packetizer.Decode(received, out msg));
            Assert.Equal(0x31, msg.Command);
            Assert.Equal(0x0102, msg.Status);
            // Data is 00 03 E8; reading two bytes from offset 1 big-endian gives 0x03E8 = 1000.
            Assert.Equal(1000, ByteSwap.ToUInt16(msg.Data, 1));
            // The four partial bytes are not yet a frame, so Decode returns false and leaves them
            // for more input.
            Assert.False(packetizer.Decode(received, out msg));
            Assert.Equal(4, received.Count);
        }

        [Fact]
        public void ABadCrcDropsTheFrame()
        {
            List<byte> received = Reply(0x10, 0, 1, 2, 3);
            // Index 5 is the first data byte after FF, length, command and the two status bytes;
            // flipping it spoils the CRC.
            received[5] ^= 0xFF;
            received.AddRange(Reply(0x11, 0));
            M5eMessage msg;
            // The bad frame throws but is gone from the list afterwards, so the next call finds
            // the 0x11 reply.
            Assert.Throws<InvalidDataException>(() => packetizer.Decode(received, out msg));
            Assert.True(packetizer.Decode(received, out msg));
            Assert.Equal(0x11, msg.Command);
            Assert.Empty(msg.Data);
        }
    }
}
