/*
 * Carries two int values, Frequency then Duration, giving 8 bytes after the timestamp.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class SpeakerPacket : BasePacket
    {
        public int Frequency { get; set; }

        public int Duration { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(Frequency);
            writer.Write(Duration);
        }

        /// <summary>
        /// Reads them in the same order as WriteFields.
        /// </summary>
        protected override void ReadFields(BinaryReader reader)
        {
            Frequency = reader.ReadInt32();
            Duration = reader.ReadInt32();
        }
    }
}
