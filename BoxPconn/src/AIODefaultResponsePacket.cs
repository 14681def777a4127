/*
 * Parses the transport-layer reply in two steps that AIOConnection calls in order. InitHeader
 * takes the 8-byte header (length field, then error code) and fails on a nonzero error code.
 * InitBody splits the bytes that follow into payload and a 2-byte CRC and checks that CRC. The CRC
 * is compared against the header as rebuilt from Payload and ErrCode rather than against the
 * received header bytes, so both must be set before ValidCheck runs.
 */
using System;
using System.Linq;
using BoxPconn.Tools;
using LanguageSetting;
using GSDPro;

namespace BoxPconn
{
    public class AIODefaultResponsePacket : AIOResPacket
    {
        public uint DataLength { get; protected set; }

        public uint ErrCode { get; set; }

        public override byte[] Payload { get; set; } = new byte[0];

        public override byte[] Header
        {
            get
            {
                // When built, the length field counts the error code, the payload and the CRC;
                // for 6 payload bytes the length field is 12.
                return new byte[0]
                    .Concat(BitConverter.GetBytes(Payload.Length + 4 + TailLength))
                    .Concat(BitConverter.GetBytes(ErrCode))
                    .ToArray();
            }
            protected set
            {
                // The received length also counts the 4-byte error code, which is subtracted so
                // that DataLength is the number of bytes still to read: a field of 12 gives 8.
                DataLength = (UInt16)(BitConverter.ToUInt32(value, 0) - 4);
                ErrCode = BitConverter.ToUInt32(value, 4);
            }
        }

        public override int HeaderLength { get { return 8; } }

        public override int TailLength { get { return 2; } }

        /// <summary>
        /// The CRC received with the reply, which ValidCheck compares with the computed one.
        /// </summary>
        public override byte[] Tail { get; protected set; }

        /// <summary>
        /// Holds the last computed CRC so the mismatch message can show it.
        /// </summary>
        private byte[] CRCBytes = new byte[2];
        public override string PacketName { get; set; }

        public void InitHeader(byte[] header)
        {
            Header = header;
            if (ErrCode != 0)
            {
                string typeStr = "0x" + ErrCode.ToString("X8");
                throw new Exception(this.PacketName + AIOStringInfo.TransmissionLayerErrorCode + PubFile._iSo15745Profile.GetErrorTextByErrorTypeUInt(ErrCode, typeStr));
            }
        }

        public void InitBody(byte[] body)
        {
            if (body.Length < 2)
            {
                throw new Exception(this.PacketName + string.Format(AIOStringInfo.TransmissionLayerApplicationDataIs0, (body.Length - 2).ToString()));
            }

            // With a DataLength of 8, the payload is 6 bytes and the CRC is the next 2. At 2 or
            // less only the CRC is taken, and Payload stays as it was, which is empty for a new
            // packet.
            int payloadLength = (Int32)DataLength - TailLength;

            if (payloadLength > 0)
            {
                Payload = body.Take(payloadLength).ToArray();
                Tail = body.Skip(payloadLength).Take(TailLength).ToArray();
            }
            else
            {
                Tail = body.Take(TailLength).ToArray();
            }

            if (!ValidCheck())
            {
                throw new Exception(this.PacketName + string.Format(AIOStringInfo.TransmissionLayerCRCInconsistent,
                    CRCBytes.ByteArrayToHexString(),
                    Tail.ByteArrayToHexString()));
            }

        }

        protected override bool ValidCheck()
        {
            CRCBytes = Header.Concat(Payload).ToArray().CRC16();

            if (Tail[0] != CRCBytes[0] || Tail[1] != CRCBytes[1])
            {
                return false;
            }

            return true;

        }

    }

}
