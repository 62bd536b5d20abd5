/*
 * Turns a packet into a framed byte array and fills a packet back from its payload. Encode writes
 * the 8-byte timestamp and then lets the subclass append its fields through WriteFields. Decode
 * reads the timestamp and then calls ReadFields, so each subclass must read exactly what it
 * writes, in the same order. The array helpers put an int length before each array, and -1 there
 * marks null.
 */
using System;
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public abstract class BasePacket
    {
        public DateTime Time { get; set; }

        public byte[] Encode()
        {
            MemoryStream payload = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(payload);
            writer.Write(Time.ToBinary());
            WriteFields(writer);

            // The frame is the marker, then one byte holding the type's position in PacketTypes,
            // then a 4-byte payload length in the machine's byte order, then the payload; a packet
            // with only a timestamp gets a length of 8.
            MemoryStream frame = new MemoryStream();
            frame.Write(NaioProtocolCodec.Marker, 0, NaioProtocolCodec.Marker.Length);
            frame.WriteByte((byte)Array.IndexOf(NaioProtocolCodec.PacketTypes, GetType()));
            frame.Write(BitConverter.GetBytes((int)payload.Length), 0, 4);
            payload.WriteTo(frame);
            return frame.ToArray();
        }

        /// <summary>
        /// Takes the payload alone, so the caller must already have removed the marker, the type
        /// byte and the length.
        /// </summary>
        internal void Decode(byte[] payload)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(payload));
            Time = DateTime.FromBinary(reader.ReadInt64());
            ReadFields(reader);
        }

        protected virtual void WriteFields(BinaryWriter writer)
        {
        }

        protected virtual void ReadFields(BinaryReader reader)
        {
        }

        #region Arrays

        protected static void WriteArray(BinaryWriter writer, byte[] values)
        {
            // Writing -1 keeps null apart from an empty array, which writes 0 and reads back as an
            // empty array, not null.
            writer.Write(values == null ? -1 : values.Length);
            if (values != null)
            {
                writer.Write(values);
            }
        }

        protected static byte[] ReadByteArray(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            return length < 0 ? null : reader.ReadBytes(length);
        }

        /// <summary>
        /// Writes the int length and then 8 bytes per value, so {1.5, 2.0} takes 4 + 2 × 8 = 20
        /// bytes.
        /// </summary>
        protected static void WriteArray(BinaryWriter writer, double[] values)
        {
            writer.Write(values == null ? -1 : values.Length);
            if (values != null)
            {
                foreach (double value in values)
                {
                    writer.Write(value);
                }
            }
        }

        protected static double[] ReadDoubleArray(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            if (length < 0)
            {
                return null;
            }
            double[] values = new double[length];
            for (int i = 0; i < length; i++)
            {
                values[i] = reader.ReadDouble();
            }
            return values;
        }

        #endregion
    }
}
