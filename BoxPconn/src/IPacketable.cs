/*
 * Contract for named packets that serialize to and load from byte arrays.
 */
namespace BoxPconn
{
    public interface IPacketable
    {
        string PacketName { get; set; }
        byte[] GetPacket();
        void SetPacket(byte[] p);
    }


    
}
