/*
 * Carries one text message as a length-prefixed BinaryWriter string.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class LogPacket : BasePacket
    {
        public string Message { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            // A null message is sent as an empty string, so it decodes as "", not null.
            writer.Write(Message ?? "");
        }

        protected override void ReadFields(BinaryReader reader)
        {
            Message = reader.ReadString();
        }
    }
}
