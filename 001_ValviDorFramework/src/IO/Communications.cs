using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace ValviDor.Framework.IO.Serial
{
    /// <summary>
    /// Command and reply over a serial port, framed by a Packetizer. A reader thread of its own
    /// takes the frames off the port (Mono's SerialPort raises no DataReceived event): the reply
    /// awaited by SendMessage goes back to it, any other frame to OnOOBMessageReceived while the
    /// receive monitor is started. In Simulate mode no port is used and OnSimulateReceive answers.
    /// </summary>
    public class Communications<T>
    {
        public const ushort STATUS_TIMEOUT = 0xFFFF;
        public const ushort STATUS_BAD_FRAME = 0xFFFE;
        public const ushort STATUS_NOT_OPEN = 0xFFFD;

        protected int rxTimeout = 1000;

        private SerialPort _port;
        private Thread _reader;
        private volatile bool _monitor;
        private readonly object _sync = new object();
        private bool _awaiting;
        private byte _awaitedCommand;
        private bool _replied;
        private T _reply;
        private ushort _replyError;
        private Timer _simulator;

        public Packetizer<T> Packetizer { get; set; }

        public bool Simulate { get; set; }

        public event DebugCommsEventHandler DebugCommsEvent;

        public void Open(string portName)
        {
            Close();
            SerialPort port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
            port.ReadTimeout = 100;
            port.Open();
            _port = port;
            _reader = new Thread(ReadLoop);
            _reader.IsBackground = true;
            _reader.Start(port);
        }

        public void Close()
        {
            SerialPort port = _port;
            _port = null;
            if (port != null)
            {
                port.Close();
                if (_reader != null)
                    _reader.Join(1000);
            }
            _reader = null;
        }

        protected void OnDebugComms(DebugCommsType type, string data)
        {
            DebugCommsEventHandler handler = DebugCommsEvent;
            if (handler != null)
                handler(this, new DebugCommsEventArgs(type, data));
        }

        private static string Hex(byte command, ushort? status, byte[] data)
        {
            string s = String.Format("cmd {0:X2}", command);
            if (status.HasValue)
                s += String.Format(" status {0:X4}", status.Value);
            if (data != null && data.Length > 0)
                s += " data " + BitConverter.ToString(data);
            return s;
        }

        /// <summary>
        /// Sends data with the command and waits up to rxTimeout for the reply to that command.
        /// Returns the reply's status and hands its payload back in data; a timeout, a bad frame
        /// or a closed port gives a non-OK status.
        /// </summary>
        public ushort SendMessage(byte command, ref byte[] data, bool noReply)
        {
            T msg = Packetizer.Create(command, data);
            OnDebugComms(DebugCommsType.TX, Hex(command, null, data));

            if (Simulate)
            {
                OnSimulateReceive(ref msg, data);
                // as on the line, a reply without data hands back an empty payload
                data = Packetizer.GetData(msg) ?? new byte[0];
                OnDebugComms(DebugCommsType.RX, Hex(command, Packetizer.GetStatus(msg), data));
                return Packetizer.GetStatus(msg);
            }

            SerialPort port = _port;
            if (port == null || !port.IsOpen)
            {
                OnDebugComms(DebugCommsType.Error, "port not open");
                return STATUS_NOT_OPEN;
            }

            lock (_sync)
            {
                _awaiting = !noReply;
                _awaitedCommand = command;
                _replied = false;
                _replyError = 0;
            }

            byte[] frame = Packetizer.Encode(msg);
            port.Write(frame, 0, frame.Length);

            if (noReply)
                return 0;

            lock (_sync)
            {
                DateTime end = DateTime.Now.AddMilliseconds(rxTimeout);
                while (!_replied && _replyError == 0)
                {
                    int wait = (int)(end - DateTime.Now).TotalMilliseconds;
                    if (wait <= 0)
                        break;
                    Monitor.Wait(_sync, wait);
                }
                _awaiting = false;

                if (_replied)
                {
                    data = Packetizer.GetData(_reply);
                    return Packetizer.GetStatus(_reply);
                }
                if (_replyError != 0)
                    return _replyError;
            }

            OnDebugComms(DebugCommsType.Error, String.Format("cmd {0:X2} timeout after {1} ms", command, rxTimeout));
            return STATUS_TIMEOUT;
        }

        private void ReadLoop(object state)
        {
            SerialPort port = (SerialPort)state;
            List<byte> received = new List<byte>();
            byte[] buffer = new byte[256];

            while (ReferenceEquals(port, _port) && port.IsOpen)
            {
                int count;
                try
                {
                    count = port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    break;
                }

                for (int i = 0; i < count; i++)
                    received.Add(buffer[i]);

                while (true)
                {
                    T msg;
                    try
                    {
                        if (!Packetizer.Decode(received, out msg))
                            break;
                    }
                    catch (InvalidDataException e)
                    {
                        OnDebugComms(DebugCommsType.Error, e.Message);
                        lock (_sync)
                        {
                            if (_awaiting)
                            {
                                _replyError = STATUS_BAD_FRAME;
                                Monitor.PulseAll(_sync);
                            }
                        }
                        continue;
                    }
                    Received(msg);
                }
            }
        }

        private void Received(T msg)
        {
            OnDebugComms(DebugCommsType.RX, Hex(Packetizer.GetCommand(msg), Packetizer.GetStatus(msg), Packetizer.GetData(msg)));

            lock (_sync)
            {
                if (_awaiting && !_replied && Packetizer.GetCommand(msg) == _awaitedCommand)
                {
                    _reply = msg;
                    _replied = true;
                    Monitor.PulseAll(_sync);
                    return;
                }
            }

            if (_monitor)
                OnOOBMessageReceived(msg);
        }

        public void StartReceiveMonitor()
        {
            _monitor = true;
        }

        public void StopReceiveMonitor()
        {
            _monitor = false;
        }

        /// <summary>
        /// Every interval ms, a message of the command, filled by OnSimulateReceive, goes to
        /// OnOOBMessageReceived.
        /// </summary>
        public void StartOutOfBoundsSimulator(byte command, int interval)
        {
            StopOutOfBoundsSimulator();
            _simulator = new Timer(delegate
            {
                T msg = Packetizer.Create(command, null);
                OnSimulateReceive(ref msg, null);
                OnOOBMessageReceived(msg);
            }, null, interval, interval);
        }

        public void StopOutOfBoundsSimulator()
        {
            Timer simulator = _simulator;
            _simulator = null;
            if (simulator != null)
                simulator.Dispose();
        }

        protected virtual void OnOOBMessageReceived(T msg)
        {
        }

        protected virtual void OnSimulateReceive(ref T msg, byte[] data)
        {
        }
    }
}
