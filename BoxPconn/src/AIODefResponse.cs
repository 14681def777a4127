/*
 * Builds and parses the application-layer frame of a reply: a 4-byte error code, the command byte
 * with three zero bytes, a 4-byte payload length and the payload. SetPacket checks the size first.
 * It then turns a nonzero error code into an exception whose text is looked up from the device
 * profile, and only after that compares the command byte.
 */
using System;
using System.Linq;
using LanguageSetting;
using GSDPro;

namespace BoxPconn
{
    public abstract class AIODefResponse : AIOResponse
    {
        public abstract byte Cmd { get; }

        public uint ErrCode { get; set; }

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
            byte[] pck = BitConverter.GetBytes(ErrCode);

            pck = pck.Concat(new byte[] { Cmd, 0, 0, 0 }).ToArray();

            pck = pck.Concat(BitConverter.GetBytes(DataLength)).ToArray();

            if (DataLength != 0)
            {
                pck = pck.Concat(PayloadDatas).ToArray();
            }

            return pck;
        }

        public override void SetPacket(byte[] p)
        {
            if (p.Length < 12)
            {
                throw new Exception(this.PacketName + string.Format(AIOStringInfo.ApplicationLayerLengthLow, p.Count().ToString(), "12"));
            }

            // The length sits after the error code and the command word, so a 12-byte frame with
            // length 0 passes and a 15-byte frame needs length 3.
            uint length = BitConverter.ToUInt32(p, 8);

            if (p.Length != 12 + length)
            {
                throw new Exception(this.PacketName + string.Format(AIOStringInfo.ApplicationLayerLengthInconsistent, p.Count().ToString(), length.ToString()));
            }

            ErrCode = BitConverter.ToUInt32(p, 0);

            // A nonzero code is reported before the command is checked, so a device error wins
            // over a command mismatch.
            if (ErrCode != 0)
            {
                string typeStr = "0x" + ErrCode.ToString("X8");
                throw new Exception(this.PacketName + AIOStringInfo.ApplicationLayerErrorCode + PubFile._iSo15745Profile.GetErrorTextByErrorTypeUInt(ErrCode, typeStr));
            }

            if (!ValidCommand(p[4]))
            {
                throw new Exception(this.PacketName + string.Format(AIOStringInfo.ApplicationLayerCMDInconsistent, p[4].ToString("X2"), Cmd.ToString("X2")));
            }

            // A zero length leaves PayloadDatas unchanged.
            if (length > 0)
            {
                PayloadDatas = p.Skip(12).Take((int)length).ToArray();
            }
        }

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
