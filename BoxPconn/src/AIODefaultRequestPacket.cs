/*
 * Wraps an application-layer request for transport as a 4-byte length field, the payload, and a
 * CRC16 computed over both.
 */
using System;
using BoxPconn.Tools;
using System.Linq;

namespace BoxPconn
{
    public class AIODefaultRequestPacket : AIOReqPacket<AIODefaultResponsePacket>
    {
        /// <summary>
        /// Counts the payload plus the CRC; a 16-byte payload gives 18.
        /// </summary>
        public uint DataLength { get { return (uint)(TailLength + Payload.Length); } }

        public override byte[] Header
        {
            get
            {
                return BitConverter.GetBytes(DataLength);
            }
            protected set { }
        }

        public override byte[] Tail
        {
            get
            {
                // Recomputed on every read, so the CRC always follows the current Payload.
                return Header.Concat(Payload).ToArray().CRC16();
            }
            protected set { }

        }

        public override int HeaderLength { get { return 8; } }

        public override int TailLength { get { return 2; } }

        public override byte[] Payload { get; set; }

        public override string PacketName { get; set; }
    }
}
