/*
 * Sends an image as its width and height, each an int, followed by the raw bytes with a length in
 * front. A null image decodes back as null, and an empty one decodes as empty.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class CameraPacket : BasePacket
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public byte[] RawImage { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(Width);
            writer.Write(Height);
            WriteArray(writer, RawImage);
        }

        protected override void ReadFields(BinaryReader reader)
        {
            Width = reader.ReadInt32();
            Height = reader.ReadInt32();
            RawImage = ReadByteArray(reader);
        }
    }
}
