/*
 * Carries four LED on/off states and four boolean colour flags for a display.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class LedPacket : BasePacket
    {
        public bool Led1Status { get; set; }

        public bool Led2Status { get; set; }

        public bool Led3Status { get; set; }

        public bool Led4Status { get; set; }

        public bool Led1Color { get; set; }

        public bool Led2Color { get; set; }

        public bool Led3Color { get; set; }

        public bool Led4Color { get; set; }

        /// <summary>
        /// All four statuses come first and all four colours after them, not status and colour per
        /// LED. The 8 bytes plus the timestamp give a 16-byte payload.
        /// </summary>
        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(Led1Status);
            writer.Write(Led2Status);
            writer.Write(Led3Status);
            writer.Write(Led4Status);
            writer.Write(Led1Color);
            writer.Write(Led2Color);
            writer.Write(Led3Color);
            writer.Write(Led4Color);
        }

        /// <summary>
        /// Must keep the same order as WriteFields, because nothing on the wire names a field.
        /// </summary>
        protected override void ReadFields(BinaryReader reader)
        {
            Led1Status = reader.ReadBoolean();
            Led2Status = reader.ReadBoolean();
            Led3Status = reader.ReadBoolean();
            Led4Status = reader.ReadBoolean();
            Led1Color = reader.ReadBoolean();
            Led2Color = reader.ReadBoolean();
            Led3Color = reader.ReadBoolean();
            Led4Color = reader.ReadBoolean();
        }
    }
}
