/*
 * Carries no fields of its own; only the base timestamp travels.
 */
namespace NaioProtocolCodec.Packet
{
    public class AcceleroPacket : BasePacket
    {
    }
}
