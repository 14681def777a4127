using System.Linq;

namespace NorverioTools
{
    /// <summary>
    /// Byte helpers of the scan dialog that BoxPconn.Tools does not already have.
    /// </summary>
    public static class BytesToolsHelper
    {
        public static byte[] MyByteTakeSpecial(this byte[] bytes, int start, int count)
        {
            return bytes.Skip(start).Take(count).ToArray();
        }

        public static bool ByteEquals(this byte[] a, byte[] b)
        {
            return a.SequenceEqual(b);
        }

        /// <summary>
        /// The bytes as decimal numbers joined with "."; { 192, 168, 1, 10 } gives "192.168.1.10".
        /// </summary>
        public static string MyVerToString(this byte[] bytes)
        {
            return string.Join(".", bytes);
        }

        /// <summary>
        /// The inverse of MyVerToString; throws when a part is not a number from 0 to 255.
        /// </summary>
        public static byte[] MyStringToVersion(this string text)
        {
            return text.Split('.').Select(byte.Parse).ToArray();
        }

        /// <summary>
        /// Two hex digits per byte joined with ":", e.g. "00:1A:2B:3C:4D:5E".
        /// </summary>
        public static string MyMACToString(this byte[] mac)
        {
            return string.Join(":", mac.Select(b => b.ToString("X2")));
        }
    }
}
