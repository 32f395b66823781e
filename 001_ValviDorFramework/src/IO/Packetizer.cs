using System.Collections.Generic;

namespace ValviDor.Framework.IO
{
    /// <summary>
    /// Frames messages of type T to and from the bytes of a serial line.
    /// </summary>
    public abstract class Packetizer<T>
    {
        public abstract T Create(byte command, byte[] data);

        public abstract byte GetCommand(T msg);

        public abstract ushort GetStatus(T msg);

        public abstract byte[] GetData(T msg);

        // the bytes sent for a message
        public abstract byte[] Encode(T msg);

        /// <summary>
        /// Takes the first whole frame off the front of the received bytes. Returns false when no
        /// whole frame is there yet; throws InvalidDataException, with the bad frame taken off,
        /// when its check fails.
        /// </summary>
        public abstract bool Decode(List<byte> received, out T msg);
    }
}
