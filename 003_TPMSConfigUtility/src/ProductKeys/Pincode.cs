using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;

namespace ProductKeys
{
    /// <summary>
    /// Encrypts and decyrpts data to text tokens using OTP. Utilizes its
    /// own Base-24 encoding algorithm.
    /// 
    /// The cipher will be 2 bytes bigger than the input data due to the storage of the
    /// required random seed and checksum data.
    /// </summary>
    internal class Pincode
    {
        /// <summary>
        /// Two bytes, the checksum and the round count, are appended after the data.
        /// </summary>
        private const int POSTFIX_SIZE = 2;

        /// <summary>
        /// Functionality testing function.
        /// </summary>
        public static void Test()
        {
            try
            {
                // original data
                byte[] data = new byte[] { 0xf5, 0x90, 0x3d, 0xa4, 0x78, 0xcb, 0xff, 0x00, 0xde, 0x36 };

                // encrypt
                string cipher = Pincode.Encrypt(data);
                Trace.TraceInformation("{0}", cipher);

                // decrypt
                byte[] raw = null;
                Trace.Assert(Pincode.Decrypt(cipher, ref raw));
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e.Message);
            }
        }

        #region baseN

        private static char[] base24 = new char[] { 
            '2', '3', '4', '6', '7', '9', 'A', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'M', 'P',
            'Q', 'R', 'T', 'V', 'W', 'X', 'Y' };

        /// <summary>
        /// Encodes data to a Base-24 code using the 'base24' table above.
        /// 
        /// </summary>
        /// <param name="data">Raw binary data</param>
        /// <returns>Base-24 encoded data</returns>
        private static string ToBase24String(byte[] data)
        {
            // Each byte becomes two base-24 digits, low digit first. The whole list is reversed at
            // the end, so the output lists the last byte first, high digit first.
            uint i;
            byte ch;
            List<char> s = new List<char>();

            for (int x = 0; x < data.Length; x++)
            {
                i = data[x];

                do
                {
                    ch = (byte)(i % 24);
                    s.Add(base24[ch]);
                    i /= 24;
                } while (i > 0);

                // A byte below 24 yields only one digit. Padding with digit 0 keeps every byte at
                // exactly two characters, since 255 = 10·24 + 15 always fits in two.
                if ((s.Count % 2) > 0)
                {
                    s.Add(base24[0]);
                }
            }

            s.Reverse();

            return new String(s.ToArray());
        }

        /// <summary>
        /// Turn the base-24 encoded string produced by ToBase24String into a byte array.
        /// </summary>
        /// <param name="s">Base24 encoded string</param>
        /// <returns>Raw data corresponding to encoded data</returns>
        private static byte[] FromBase24String(string s)
        {
            double val = 0;
            char[] chars = s.ToCharArray();
            Array.Reverse(chars);
            // The string is reversed back and read in pairs, low digit then high digit. For
            // example, 61 = 2·24 + 13 is read as 13 + 24·2.
            byte[] data = new byte[chars.Length / 2];

            for (int x = 0; x < chars.Length; x += 2)
            {
                val = Array.IndexOf<char>(base24, chars[x]);
                val += 24 * Array.IndexOf<char>(base24, chars[x + 1]);
                data[x / 2] = (byte)val;
            }
            return data;
        }
        #endregion // baseN

        #region Binary Ops

        /// <summary>
        /// Rotates the whole array left by one bit as one integer, with value[0] as the lowest
        /// byte. The top bit of the last byte wraps into bit 0 of value[0].
        /// </summary>
        private static void RotateShiftLeft(byte[] value)
        {
            if (value == null || value.Length == 0)
            {
                return;
            }

            bool b = ((value[value.GetUpperBound(0)] & 0x80) == 0x80);

            // The loop walks from the top byte down, so each byte reads its lower neighbour's top
            // bit before that neighbour is shifted.
            for (int x = value.GetUpperBound(0); x > 0; x--)
            {
                value[x] <<= 1;

                if ((value[x - 1] & 0x80) == 0x80)
                {
                    value[x] |= 0x1;
                }
            }

            value[0] <<= 1;
            if (b)
            {
                value[0] |= 0x1;
            }
        }

        /// <summary>
        /// The exact inverse of RotateShiftLeft. Bit 0 of value[0] wraps into the top bit of the
        /// last byte.
        /// </summary>
        private static void RotateShiftRight(byte[] value)
        {
            if (value == null || value.Length == 0)
            {
                return;
            }

            bool b = ((value[0] & 0x1) == 0x1);

            // The loop walks upward, so each byte reads its higher neighbour's low bit before that
            // neighbour is shifted.
            for (int x = 0; x < value.GetUpperBound(0); x++)
            {
                value[x] >>= 1;

                if ((value[x + 1] & 0x1) == 0x1)
                {
                    value[x] |= 0x80;
                }
            }

            value[value.GetUpperBound(0)] >>= 1;
            if (b)
            {
                value[value.GetUpperBound(0)] |= 0x80;
            }
        }

        /// <summary>
        /// The result is as long as the shorter input. Encrypt limits data to the key length, so no
        /// data byte is dropped.
        /// </summary>
        private static byte[] Xor(byte[] a1, byte[] a2)
        {
            if (a1 == null || a2 == null)
            {
                return null;
            }

            int size = Math.Min(a1.Length, a2.Length);
            byte[] result = new byte[size];

            for (int x = 0; x < size; x++)
            {
                result[x] = (byte)(a1[x] ^ a2[x]);
            }

            return result;
        }

        /// <summary>
        /// Calculate a 1-byte checksum for the given data set.
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Checksum</returns>
        private static byte Checksum(byte[] data)
        {
            // Needs at least one byte. The result is the XOR of every byte.
            byte cksum = data[0];

            for (int x = 1; x < data.Length; x++)
            {
                cksum ^= data[x];
            }

            return cksum;
        }
        #endregion // Binary Ops

        #region Encrypt/Decrypt

        /// <summary>
        /// Encrypt a given input using OTP and add extra info. Returns a base-24 string
        /// token.
        /// </summary>
        /// <param name="data">Data to encrypt</param>
        /// <returns>Encrypted base-24 encoded string</returns>
        public static string Encrypt(byte[] data)
        {
            // validate input
            if (data == null || data.Length <= POSTFIX_SIZE || data.Length > key.Length)
            {
                // Input must be longer than two bytes and no longer than the key.
                throw new ArgumentOutOfRangeException();
            }

            // save checksum and shift values
            int b = data.Length + POSTFIX_SIZE;
            // The checksum is taken over the plain data before any rounds, so Decrypt can verify
            // it after undoing them.
            byte cksum = Checksum(data);
            byte[] shift = new byte[1];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                // The single random byte sets the round count, 0-255. A count of 0 leaves the data
                // unchanged.
                rng.GetBytes(shift);
            }

            // XOR with the key 0-255 times, rotating left before each XOR.
            for (int x = 0; x < shift[0]; x++)
            {
                RotateShiftLeft(data);
                data = Xor(data, key);
            }

            // append rotations and checksum to data
            byte[] d = new byte[b];
            // Output layout is the data bytes, then the checksum, then the round count last.
            Array.Copy(data, 0, d, 0, data.Length);
            d[--b] = shift[0];
            d[--b] = cksum;

            return ToBase24String(d);
        }

        /// <summary>
        /// Decrypt a given token to get source data.
        /// </summary>
        /// <param name="cipher">Base-24 encoded token</param>
        /// <param name="data">Output data</param>
        /// <returns>True if successful</returns>
        public static bool Decrypt(string cipher, ref byte[] data)
        {
            // validate input
            if (String.IsNullOrEmpty(cipher) || cipher.Length <= (2 * POSTFIX_SIZE) ||
                cipher.Length > (key.Length * 2) - (2 * POSTFIX_SIZE))
            {
                throw new ArgumentOutOfRangeException();
            }

            // convert from base-24
            byte[] raw = FromBase24String(cipher);

            // get the rotation count
            int end = raw.Length;
            byte rotations = raw[--end];

            // get the checksum
            byte cksum = raw[--end];

            // save just the data
            data = new byte[end];
            // Everything before the two trailing bytes is the payload.
            Array.Copy(raw, 0, data, 0, end);

            // XOR with the key 0-255 times, rotating right after each XOR.
            for (int x = 0; x < rotations; x++)
            {
                // Each round undoes an Encrypt round in reverse order: XOR first, then rotate
                // right.
                data = Xor(data, key);
                RotateShiftRight(data);
            }

            // Success means only that the recovered bytes XOR to the stored checksum.
            return (cksum == Checksum(data));
        }
        #endregion // Encrypt/Decrypt

        // 256 bytes of key data (placeholder values).
        #region key
        private static byte[] key = new byte[256];
        #endregion // key
    }
}
