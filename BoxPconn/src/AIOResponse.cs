/*
 * Base for application-layer replies; DeviceConnection hands each one the reply payload through
 * SetPacket.
 */
using LanguageSetting;

namespace BoxPconn
{
    public abstract class AIOResponse : IPacketable
    {
        public abstract byte[] GetPacket();
        public abstract void SetPacket(byte[] p);
        public string PacketName { get; set; }
    }

}
