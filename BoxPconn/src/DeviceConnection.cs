/*
 * Joins an application-layer request and response to one transport exchange. The request's bytes
 * become the payload of a transport packet, a subclass carries out the exchange on AioStream, and
 * the reply payload is passed to the response to parse.
 */
using System;
using LanguageSetting;

namespace BoxPconn
{
    public abstract class DeviceConnection
    {
        public IAIOStream AioStream { get; set; }

        public abstract AIODefaultResponsePacket DoExecuteRequest(IAIOStream stream, AIODefaultRequestPacket reqPacket);

        public void DoRequest(AIORequest request, AIOResponse response)
        {
            // Fails before any framing when no stream has been assigned.
            if (AioStream == null)
            {
                throw new Exception(request.PacketName + AIOStringInfo.NoCommuStream);
            }

            try
            {
                AIODefaultRequestPacket reqPacket = new AIODefaultRequestPacket
                {
                    PacketName = request.PacketName
                };

                reqPacket.Payload = request.GetPacket();

                AIODefaultResponsePacket resPacket = DoExecuteRequest(AioStream, reqPacket);

                response.SetPacket(resPacket.Payload);
            }
            catch (Exception ex)
            {
                throw ex;

            }


        }

    }
}
