/*
 * Reassembles packets from a byte stream that arrives in chunks of any size. Each Decode call
 * appends the new bytes to a pending buffer. It then repeats a cycle: find the marker, check the
 * header's length, and once a whole frame is buffered, cut it out, build the packet type at the
 * frame's id and let that packet decode its payload. Bytes of an incomplete frame stay pending for
 * the next call, so one codec instance must be fed one stream, in order.
 */
using System;
using System.Collections.Generic;
using NaioProtocolCodec.Packet;

namespace NaioProtocolCodec
{
    /// <summary>
    /// Turns the bytes read from a socket into packets.
    /// A frame is the marker, the packet type's id, the payload's length (4 bytes) and the payload.
    /// </summary>
    public class NaioProtocolCodec
    {
        internal static readonly byte[] Marker = { 0x4E, 0x41, 0x49, 0x4F };

        /// <summary>
        /// 4 marker bytes, 1 id byte and a 4-byte payload length; the payload starts right after
        /// them.
        /// </summary>
        internal const int HeaderLength = 9;

        // Above any packet's payload: a 4096 x 4096 camera image takes 48 MB
        internal const int MaxPayloadLength = 64 * 1024 * 1024;

        // A packet type's id is its index in this list.
        internal static readonly Type[] PacketTypes =
        {
            typeof(AcceleroPacket), typeof(ActuatorPacket), typeof(CameraPacket), typeof(GpsPacket),
            typeof(GyroPacket), typeof(KeypadPacket), typeof(LedPacket), typeof(LidarPacket),
            typeof(LogPacket), typeof(MagnetoPacket), typeof(MotorsCommandPacket), typeof(OdoPacket),
            typeof(PositionEstimationPacket), typeof(RemotePacket), typeof(ScreenPacket), typeof(SpeakerPacket),
            typeof(WatchDogPacket)
        };

        /// <summary>
        /// Bytes received but not yet consumed. After each Decode call it either starts at a marker
        /// or holds at most three bytes, which may be a marker split across reads.
        /// </summary>
        private readonly List<byte> pending = new List<byte>();

        public List<BasePacket> CurrentBasePacketList { get; set; }

        public NaioProtocolCodec()
        {
            CurrentBasePacketList = new List<BasePacket>();
        }

        /// <summary>
        /// Returns true only if this call added at least one packet. length must not exceed
        /// buffer.Length; a length of 0 only retries the pending bytes.
        /// </summary>
        public bool Decode(byte[] buffer, int length)
        {
            for (int i = 0; i < length; i++)
            {
                pending.Add(buffer[i]);
            }

            bool decoded = false;
            while (true)
            {
                int start = IndexOfMarker();
                if (start < 0)
                {
                    // No marker found: keep the last three bytes, which may be the start of a
                    // marker split across reads; for example, 10 pending bytes lose 7.
                    pending.RemoveRange(0, Math.Max(0, pending.Count - (Marker.Length - 1)));
                    break;
                }
                pending.RemoveRange(0, start);

                if (pending.Count < HeaderLength)
                {
                    break;
                }
                // BitConverter reads the 4 length bytes in the platform's byte order.
                int payloadLength = BitConverter.ToInt32(pending.GetRange(Marker.Length + 1, 4).ToArray(), 0);
                if (payloadLength < 0 || payloadLength > MaxPayloadLength)
                {
                    // not a frame's header: look for the next marker
                    pending.RemoveAt(0);
                    continue;
                }
                if (pending.Count < HeaderLength + payloadLength)
                {
                    break;
                }

                byte id = pending[Marker.Length];
                byte[] payload = pending.GetRange(HeaderLength, payloadLength).ToArray();
                // The frame is removed before its payload is decoded, so a payload that throws is
                // not parsed again on the next call.
                pending.RemoveRange(0, HeaderLength + payloadLength);

                // An unknown id drops the whole frame without setting decoded; Decode only ever
                // appends to CurrentBasePacketList and never clears it.
                if (id < PacketTypes.Length)
                {
                    BasePacket packet = (BasePacket)Activator.CreateInstance(PacketTypes[id]);
                    packet.Decode(payload);
                    CurrentBasePacketList.Add(packet);
                    decoded = true;
                }
            }

            return decoded;
        }

        private int IndexOfMarker()
        {
            for (int i = 0; i + Marker.Length <= pending.Count; i++)
            {
                int j = 0;
                while (j < Marker.Length && pending[i + j] == Marker[j])
                {
                    j++;
                }
                if (j == Marker.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
