using System;

namespace ValviDor.Framework
{
    /// <summary>
    /// Big-endian (network order) conversions: { 0x03, 0xE8 } is 1000.
    /// </summary>
    public static class ByteSwap
    {
        public static ushort ToUInt16(byte[] data, int index)
        {
            return (ushort)((data[index] << 8) | data[index + 1]);
        }

        public static short ToInt16(byte[] data, int index)
        {
            return (short)ToUInt16(data, index);
        }

        public static uint ToUInt32(byte[] data, int index)
        {
            return ((uint)ToUInt16(data, index) << 16) | ToUInt16(data, index + 2);
        }

        public static byte[] GetBytes(ushort value)
        {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static byte[] GetBytes(short value)
        {
            return GetBytes((ushort)value);
        }

        public static byte[] GetBytes(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
