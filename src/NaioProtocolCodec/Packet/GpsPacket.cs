/*
 * Carries a GPS fix: the millisecond time, latitude, longitude, altitude and ground speed as
 * doubles, then quality and satellite count as single bytes.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class GpsPacket : BasePacket
    {
        // Milliseconds; the base Time is kept and travels too.
        public new double Time { get; set; }

        public double Lat { get; set; }

        public double Lon { get; set; }

        public double Alt { get; set; }

        public double GroundSpeed { get; set; }

        public byte Quality { get; set; }

        public byte NumberOfSat { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            // Within this class, Time means the double. BasePacket.Encode has already written its
            // own DateTime Time, so the payload holds both: 8 + 5 × 8 + 2 = 50 bytes.
            writer.Write(Time);
            writer.Write(Lat);
            writer.Write(Lon);
            writer.Write(Alt);
            writer.Write(GroundSpeed);
            writer.Write(Quality);
            writer.Write(NumberOfSat);
        }

        protected override void ReadFields(BinaryReader reader)
        {
            Time = reader.ReadDouble();
            Lat = reader.ReadDouble();
            Lon = reader.ReadDouble();
            Alt = reader.ReadDouble();
            GroundSpeed = reader.ReadDouble();
            Quality = reader.ReadByte();
            NumberOfSat = reader.ReadByte();
        }
    }
}
