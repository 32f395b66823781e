using System;

namespace ValviDor.Framework.IO
{
    public enum DebugCommsType { TX, RX, Error }

    public delegate void DebugCommsEventHandler(object sender, DebugCommsEventArgs e);

    public class DebugCommsEventArgs : EventArgs
    {
        public DebugCommsEventArgs(DebugCommsType type, string data)
        {
            Type = type;
            Data = data;
        }

        public DebugCommsType Type { get; private set; }
        public string Data { get; private set; }
    }
}
