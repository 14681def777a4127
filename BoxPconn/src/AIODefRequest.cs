/*
 * Builds and parses the application-layer frame of a request: a command byte, three zero bytes, a
 * 4-byte payload length and the payload itself. Subclasses supply Cmd and usually PayloadDatas.
 * GetPacket writes the frame, and SetPacket checks the minimum size, the total size and the
 * command byte before it takes the payload.
 */
using System;
using System.Linq;
using LanguageSetting;

namespace BoxPconn
{
    public abstract class AIODefRequest : AIORequest
    {
        public abstract byte Cmd { get; }

        public virtual byte[] PayloadDatas { get; set; }

        public uint DataLength
        {
            get
            {
                if (PayloadDatas == null)
                {
                    return 0;
                }
                return (uint)PayloadDatas.Length;
            }
        }

        public override byte[] GetPacket()
        {
            byte[] pck = new byte[] { Cmd, 0, 0, 0 };

            // BitConverter writes the length in the host's byte order; with 8 payload bytes the
            // frame becomes 4 + 4 + 8 = 16 bytes.
            pck = pck.Concat(BitConverter.GetBytes(DataLength)).ToArray();

            if (DataLength != 0)
            {
                pck = pck.Concat(PayloadDatas).ToArray();
            }

            return pck;
        }

        public override void SetPacket(byte[] p)
        {
            if (p.Length < 8)
            {
                throw new Exception(this.PacketName + string.Format(AIOStringInfo.ApplicationLayerLengthLow, p.Count().ToString(), "8"));
            }

            uint length = BitConverter.ToUInt32(p, 4);

            if (p.Length != 8 + length)
            {
                throw new Exception(this.PacketName + string.Format(AIOStringInfo.ApplicationLayerLengthInconsistent, p.Count().ToString(), length.ToString()));
            }

            if (!ValidCommand(p[0]))
            {
                throw new Exception(this.PacketName + string.Format(AIOStringInfo.ApplicationLayerCMDInconsistent, p[0].ToString("X2"), Cmd.ToString("X2")));
            }

            // With a zero length, PayloadDatas keeps whatever value it had before.
            if (length > 0)
            {
                PayloadDatas = p.Skip(8).Take((int)length).ToArray();
            }
        }

        /// <summary>
        /// Subclasses may override this to accept more than one command byte.
        /// </summary>
        protected virtual bool ValidCommand(byte vCmd)
        {
            if (Cmd == vCmd)
            {
                return true;
            }
            return false;
        }
    }
}
