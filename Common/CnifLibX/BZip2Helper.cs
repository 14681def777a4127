/*
 * Turns text into UTF-8 bytes, compresses them with SharpZipLib's BZip2 and encodes the result as
 * Base64; Decompress undoes those three steps in reverse, so the two methods only round-trip with
 * each other.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;

namespace CnifLibX.Tools
{
    /// <summary>
    /// Packs text as BZip2 in Base64, so that it can be written as a text file.
    /// </summary>
    public static class BZip2Helper
    {
        public static string Compress(string text)
        {
            using (MemoryStream packed = new MemoryStream())
            {
                using (MemoryStream plain = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                {
                    // The false leaves both streams to their own using blocks, and 9 picks the
                    // largest BZip2 block size.
                    BZip2.Compress(plain, packed, false, 9);
                }
                return Convert.ToBase64String(packed.ToArray());
            }
        }

        public static string Decompress(string packedText)
        {
            using (MemoryStream packed = new MemoryStream(Convert.FromBase64String(packedText)))
            using (MemoryStream plain = new MemoryStream())
            {
                // Input must be Base64 of BZip2 data; other text makes FromBase64String or the
                // BZip2 reader throw.
                BZip2.Decompress(packed, plain, false);
                return Encoding.UTF8.GetString(plain.ToArray());
            }
        }
    }
}
