/*
 * Carries the state of six keypad buttons as booleans, one byte each, giving a 14-byte payload
 * with the timestamp.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class KeypadPacket : BasePacket
    {
        public bool CancelButton { get; set; }

        public bool ValidateButton { get; set; }

        public bool MinusButton { get; set; }

        public bool PlusButton { get; set; }

        public bool LeftButton { get; set; }

        public bool RightButton { get; set; }

        /// <summary>
        /// ReadFields reads the fields back by position alone, so reordering them here without
        /// doing the same there would swap buttons.
        /// </summary>
        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(CancelButton);
            writer.Write(ValidateButton);
            writer.Write(MinusButton);
            writer.Write(PlusButton);
            writer.Write(LeftButton);
            writer.Write(RightButton);
        }

        protected override void ReadFields(BinaryReader reader)
        {
            CancelButton = reader.ReadBoolean();
            ValidateButton = reader.ReadBoolean();
            MinusButton = reader.ReadBoolean();
            PlusButton = reader.ReadBoolean();
            LeftButton = reader.ReadBoolean();
            RightButton = reader.ReadBoolean();
        }
    }
}
