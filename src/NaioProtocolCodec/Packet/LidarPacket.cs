/*
 * Carries one scan as a double array of distances followed by a byte array of albedo values. Each
 * array has a length in front and may be null on its own; nothing checks that the two lengths
 * match.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class LidarPacket : BasePacket
    {
        public double[] Distance { get; set; }

        public byte[] Albedo { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            WriteArray(writer, Distance);
            WriteArray(writer, Albedo);
        }

        protected override void ReadFields(BinaryReader reader)
        {
            Distance = ReadDoubleArray(reader);
            Albedo = ReadByteArray(reader);
        }
    }
}
