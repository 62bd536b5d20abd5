/*
 * Carries two text lines as length-prefixed strings, first Line1 then Line2.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class ScreenPacket : BasePacket
    {
        public string Line1 { get; set; }

        public string Line2 { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            // A null line is sent as an empty string, so it comes back as "".
            writer.Write(Line1 ?? "");
            writer.Write(Line2 ?? "");
        }

        protected override void ReadFields(BinaryReader reader)
        {
            Line1 = reader.ReadString();
            Line2 = reader.ReadString();
        }
    }
}
