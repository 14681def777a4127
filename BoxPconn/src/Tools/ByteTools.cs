/*
 * Byte and string helpers used for framing: resizing and padding byte arrays, hex conversion in
 * both directions, fixed-length character buffers, the CRC16 appended to transport packets, and
 * rounding an integer up to a multiple.
 */
using System;
using System.Text;
using System.Linq;


namespace BoxPconn.Tools
{
    public static class ByteToolsHelper
    {
        /// <summary>
        /// Copies into a new array of exactly len bytes, cutting longer input and filling shorter
        /// input with zeros.
        /// </summary>
        public static byte[] MyByteToSpecialLen(this byte[] source, int len)
        {
            byte[] destination = new byte[len];//创建len长度的新字节数组
            int min = Math.Min(source.Length, len);
            Array.Copy(source, destination, min);
            return destination;
        }

        /// <summary>
        /// Pads with zeros up to the next multiple: 5 bytes with Multiple 4 become 8, while 8 bytes
        /// are returned as the same array.
        /// </summary>
        public static byte[] MyByteFullToMultipleMin(this byte[] b, Int32 Multiple)
        {
            if (b.Count() % Multiple == 0)
            {
                return b;
            }
            return b.MyContat(new byte[Multiple - b.Count() % Multiple]);
        }

        public static byte[] MyContat(this byte[] bValues, byte[] bValue)
        {
            return bValues.Concat(bValue).ToArray();
        }

        public static string ByteArrayToHexString(this byte[] data)
        {
            return ByteArrayToHexString(data, "");
        }

        public static string ByteArrayToHexString(this byte[] data, string spit)
        {
            // Each byte becomes two uppercase hex digits followed by the separator, which is added
            // after the last byte as well: {0x0A, 0xFF} with " " gives "0A FF ".
            StringBuilder sb = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
            {
                sb.Append(Convert.ToString(b, 16).PadLeft(2, '0') + spit);
            }
            return sb.ToString().ToUpper();
        }

        public static byte[] StringToASCIIByte(this string s)
        {
            // Encodes as UTF-8, so characters outside ASCII take more than one byte.
            byte[] Asc = Encoding.UTF8.GetBytes(s);
            return Asc;
        }

        public static byte[] HexStringToByteArray(this string s)
        {
            // Spaces are dropped first, and what remains must be pairs of hex digits, since an odd
            // length makes the final Substring call throw.
            s = s.Replace(" ", "");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }

        public static char[] GetFixLengthChar(this string s, int length)
        {
            // Pads with NUL characters and then cuts to length, so the result always has exactly
            // that many characters.
            char[] charArray = s.PadRight(length, '\0').ToCharArray();
            char[] cc = new char[length];
            Array.Copy(charArray, cc, length);
            return cc;
        }

        public static string GetString(this char[] cc)
        {
            return GetString(cc, true);
        }


        public static string GetString(this char[] cc, bool isTrimEnd)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in cc)
            {
                sb.Append(c);
            }
            if (isTrimEnd)
            {
                return sb.ToString().TrimEnd('\0');
            }
            return sb.ToString();
        }

    }

    public static class CRC
    {
        public static byte[] CRC16(this byte[] data)
        {
            int len = data.Length;
            if (len > 0)
            {
                // Starts from 0xFFFF and shifts right with 0xA001, the Modbus CRC-16 parameters;
                // the result is returned high byte first.
                ushort crc = 0xFFFF;

                for (int i = 0; i < len; i++)
                {
                    crc = (ushort)(crc ^ (data[i]));
                    for (int j = 0; j < 8; j++)
                    {
                        crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                    }
                }
                byte hi = (byte)((crc & 0xFF00) >> 8);  //高位置
                byte lo = (byte)(crc & 0x00FF);         //低位置

                return new byte[] { hi, lo };
            }

            // Empty input yields two zero bytes.
            return new byte[2];
        }
    }

    public static class ValueToolHelper
    {
        public static uint MyUInt32ToMinMul(this uint source, uint Mul)
        {
            // Rounds up to a multiple: 10 with Mul 4 gives 12; a Mul of zero throws
            // DivideByZeroException.
            uint tmp = (source % Mul);
            if (tmp == 0)
            {
                return source;
            }
            else
            {
                return source + (Mul - tmp);
            }
        }
    }
}
