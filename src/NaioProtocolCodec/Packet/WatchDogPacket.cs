/*
 * Carries a status report: a clock in DateTime binary form, a CPU usage byte, and free disk and
 * free memory as longs, for a 33-byte payload.
 */
using System;
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class WatchDogPacket : BasePacket
    {
        public DateTime Clock { get; set; }

        public byte CpuUsage { get; set; }

        public long FreeHd { get; set; }

        public long FreeMemory { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            // ToBinary keeps the DateTime kind, so FromBinary in ReadFields restores both the
            // value and whether it was UTC or local.
            writer.Write(Clock.ToBinary());
            writer.Write(CpuUsage);
            writer.Write(FreeHd);
            writer.Write(FreeMemory);
        }

        protected override void ReadFields(BinaryReader reader)
        {
            Clock = DateTime.FromBinary(reader.ReadInt64());
            CpuUsage = reader.ReadByte();
            FreeHd = reader.ReadInt64();
            FreeMemory = reader.ReadInt64();
        }
    }
}
