/*
 * Carries two signed bytes, LCM then RCM, each limited to -128..127.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class MotorsCommandPacket : BasePacket
    {
        public sbyte LCM { get; set; }

        public sbyte RCM { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(LCM);
            writer.Write(RCM);
        }

        /// <summary>
        /// Reads in the same order as WriteFields.
        /// </summary>
        protected override void ReadFields(BinaryReader reader)
        {
            LCM = reader.ReadSByte();
            RCM = reader.ReadSByte();
        }
    }
}
