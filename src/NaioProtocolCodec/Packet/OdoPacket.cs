/*
 * Carries one unsigned byte per wheel in the order front-left, front-right, rear-left, rear-right,
 * each in the range 0..255.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class OdoPacket : BasePacket
    {
        public byte FrontLeft { get; set; }

        public byte FrontRight { get; set; }

        public byte RearLeft { get; set; }

        public byte RearRight { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(FrontLeft);
            writer.Write(FrontRight);
            writer.Write(RearLeft);
            writer.Write(RearRight);
        }

        /// <summary>
        /// Reads by position only, so this order must match WriteFields exactly or the wheels would
        /// be swapped.
        /// </summary>
        protected override void ReadFields(BinaryReader reader)
        {
            FrontLeft = reader.ReadByte();
            FrontRight = reader.ReadByte();
            RearLeft = reader.ReadByte();
            RearRight = reader.ReadByte();
        }
    }
}
