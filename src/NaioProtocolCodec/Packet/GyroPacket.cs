/*
 * Declares a packet type that adds no members to BasePacket.
 */
namespace NaioProtocolCodec.Packet
{
    public class GyroPacket : BasePacket
    {
    }
}
