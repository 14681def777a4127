/*
 * Runs one request-reply exchange with the device over an IAIOStream. It sends the framed request,
 * reads the fixed 8-byte reply header, and then reads exactly as many more bytes as that header
 * announces and hands them to the response packet for its CRC check. A private lock makes
 * concurrent calls on the same connection take turns, so the bytes of two exchanges never
 * interleave on the stream.
 */
using System;
using LanguageSetting;
using GSDPro;

namespace BoxPconn
{
    public class AIOConnection : DeviceConnection
    {
        private readonly object objLock = new object();

        public override AIODefaultResponsePacket DoExecuteRequest(IAIOStream stream, AIODefaultRequestPacket reqPacket)
        {
            AIODefaultResponsePacket resPacket = new AIODefaultResponsePacket
            {
                PacketName = reqPacket.PacketName
            };
            lock (objLock)
            {
                try
                {
                    // Stale bytes left from an earlier, aborted exchange would otherwise be read
                    // as this reply's header.
                    stream.DiscardInBuffer();

                    stream.SendSync(reqPacket.GetPacket());

                    byte[] headerBuff = stream.ReadSync(resPacket.HeaderLength);

                    resPacket.InitHeader(headerBuff);

                    byte[] data = stream.ReadSync((int)resPacket.DataLength);

                    resPacket.InitBody(data);

                }
                catch (Exception exx)
                {
                    // After a transport or framing failure the stream is disposed, so it has to be
                    // opened again before the next request; a read timeout keeps the link.
                    if (!(exx is PconnIoException timeout && timeout.ExceptionCode == PconnIoCode.ReadTimeout))
                    {
                        stream.Dispose();
                    }

                    throw exx;
                }
            }


            if (resPacket.ErrCode > 0)
            {
                throw new Exception();
            }


            return resPacket;

        }
    }
}
