/*
 * Base for application-layer requests, each of which produces and parses its own byte frame.
 */
namespace BoxPconn
{
    public abstract class AIORequest : IPacketable
    {
        public abstract byte[] GetPacket();
        public abstract void SetPacket(byte[] p);
        public string PacketName { get; set; }

    }
}
