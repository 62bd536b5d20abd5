/*
 * Carries three signed 16-bit readings, X, Y and Z, giving 6 bytes after the timestamp.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class MagnetoPacket : BasePacket
    {
        public short X { get; set; }

        public short Y { get; set; }

        public short Z { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(X);
            writer.Write(Y);
            writer.Write(Z);
        }

        /// <summary>
        /// Must read in the same order and width as WriteFields.
        /// </summary>
        protected override void ReadFields(BinaryReader reader)
        {
            X = reader.ReadInt16();
            Y = reader.ReadInt16();
            Z = reader.ReadInt16();
        }
    }
}
