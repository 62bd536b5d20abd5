/*
 * Carries a position as three floats and a 3×3 matrix as nine doubles. The payload is 8 + 3 × 4 +
 * 9 × 8 = 92 bytes.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class PositionEstimationPacket : BasePacket
    {
        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }

        public double Matrix00 { get; set; }

        public double Matrix01 { get; set; }

        public double Matrix02 { get; set; }

        public double Matrix10 { get; set; }

        public double Matrix11 { get; set; }

        public double Matrix12 { get; set; }

        public double Matrix20 { get; set; }

        public double Matrix21 { get; set; }

        public double Matrix22 { get; set; }

        /// <summary>
        /// The matrix goes row by row: Matrix00, 01, 02, then row 1, then row 2.
        /// </summary>
        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(X);
            writer.Write(Y);
            writer.Write(Z);
            writer.Write(Matrix00);
            writer.Write(Matrix01);
            writer.Write(Matrix02);
            writer.Write(Matrix10);
            writer.Write(Matrix11);
            writer.Write(Matrix12);
            writer.Write(Matrix20);
            writer.Write(Matrix21);
            writer.Write(Matrix22);
        }

        /// <summary>
        /// X, Y and Z are 4-byte floats read with ReadSingle. Changing one of them to double on
        /// only one side would shift every matrix value that follows.
        /// </summary>
        protected override void ReadFields(BinaryReader reader)
        {
            X = reader.ReadSingle();
            Y = reader.ReadSingle();
            Z = reader.ReadSingle();
            Matrix00 = reader.ReadDouble();
            Matrix01 = reader.ReadDouble();
            Matrix02 = reader.ReadDouble();
            Matrix10 = reader.ReadDouble();
            Matrix11 = reader.ReadDouble();
            Matrix12 = reader.ReadDouble();
            Matrix20 = reader.ReadDouble();
            Matrix21 = reader.ReadDouble();
            Matrix22 = reader.ReadDouble();
        }
    }
}
