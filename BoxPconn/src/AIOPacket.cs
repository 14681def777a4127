/*
 * Defines the transport-layer packet shape shared by request and reply packets: a header, a
 * payload and a tail, each supplied by a subclass. GetPacket joins whichever of the three are not
 * null. SetPacket does the reverse using the fixed header and tail lengths, and then lets
 * ValidCheck reject the result.
 */
using System;
using System.Linq;
using LanguageSetting;

namespace BoxPconn
{
    public abstract class AIOPacket : IPacketable
    {
        public abstract int HeaderLength { get; }

        public abstract byte[] Header { get; protected set; }

        public abstract int TailLength { get; }

        public abstract byte[] Payload { get; set; }

        public abstract byte[] Tail { get; protected set; }

        public abstract string PacketName { get; set; }

        public virtual byte[] GetPacket()
        {
            byte[] pck = new byte[0];

            if (Header != null)
            {
                pck = pck.Concat(Header).ToArray();
            }

            byte[] payload = Payload;

            if (payload != null)
            {
                pck = pck.Concat(payload).ToArray();
            }

            if (Tail != null)
            {
                pck = pck.Concat(Tail).ToArray();
            }

            return pck.ToArray();
        }

        /// <summary>
        /// The base check accepts everything; subclasses override it with a real check.
        /// </summary>
        protected virtual bool ValidCheck() { return true; }

        public virtual void SetPacket(byte[] p)
        {
            // A 20-byte input with an 8-byte header and a 2-byte tail gives a 10-byte payload;
            // inputs shorter than header plus tail throw.
            int payloadLength = p.Length - HeaderLength - TailLength;

            if (payloadLength < 0) throw new Exception(this.PacketName + string.Format(AIOStringInfo.TransmissionLayerLengthLow,payloadLength.ToString(),"0"));

            Header = p.Take(HeaderLength).ToArray();

            Payload = p.Skip(HeaderLength).Take(payloadLength).ToArray();

            Tail = p.Skip(HeaderLength + payloadLength).Take(TailLength).ToArray();

            if (!ValidCheck()) throw new Exception(this.PacketName + AIOStringInfo.TransmissionLayerChechError);
        }
    }

    public abstract class AIOReqPacket<TAioResPacket> : AIOPacket
        where TAioResPacket : AIOResPacket
    {
    }

    public abstract class AIOResPacket : AIOPacket
    {
    }
}
