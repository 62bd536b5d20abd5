/*
 * Checks the codec against frames built by each packet's own Encode. The tests cover a round trip
 * of each packet type with all its public properties set, a frame split over reads, two frames
 * plus an unknown id in one read, corrupt lengths and an empty read. Each test uses a fresh codec,
 * because a codec keeps pending bytes and decoded packets between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NaioProtocolCodec.Packet;
using Xunit;
using Codec = NaioProtocolCodec.NaioProtocolCodec;

namespace OzHardwareSimulator.Tests
{
    public class CodecTests
    {
        /// <summary>
        /// Walks from the type up to object one level at a time with DeclaredOnly, so inherited
        /// properties, BasePacket's included, are listed too.
        /// </summary>
        private static IEnumerable<PropertyInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(object); t = t.BaseType)
            {
                foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    yield return property;
                }
            }
        }

        // A distinct value for each field, so that two fields swapped on the wire are seen.
        private static object ValueFor(Type type, int k)
        {
            // k becomes the seconds, so this works only while a packet has fewer than 60
            // properties.
            if (type == typeof(DateTime)) return new DateTime(2026, 12, 10, 8, 30, k, DateTimeKind.Utc);
            if (type == typeof(bool)) return k % 2 == 0;
            // The non-ASCII character checks that text survives the string encoding.
            if (type == typeof(string)) return "line é " + k;
            if (type == typeof(byte[])) return new byte[] { 1, (byte)k, 255 };
            if (type == typeof(double[])) return Enumerable.Range(0, 271).Select(i => i + k / 10.0).ToArray();
            // Negative, so a signed byte read back as unsigned would fail the comparison.
            if (type == typeof(sbyte)) return (sbyte)(-k);
            // Any other property type gets k + 1 converted to it; a type ChangeType cannot convert
            // makes it throw.
            return Convert.ChangeType(k + 1, type);
        }

        private static LidarPacket Lidar(double distance)
        {
            return new LidarPacket { Distance = Enumerable.Repeat(distance, 271).ToArray(), Albedo = new byte[271] };
        }

        [Fact]
        public void EveryPacketComesBackWithEveryField()
        {
            Type[] packetTypes = typeof(BasePacket).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(BasePacket))).ToArray();
            // Must match the length of the codec's PacketTypes table; a new packet subclass fails
            // here until this count and the table are both updated.
            Assert.Equal(17, packetTypes.Length);

            foreach (Type type in packetTypes)
            {
                BasePacket packet = (BasePacket)Activator.CreateInstance(type);
                int k = 1;
                foreach (PropertyInfo field in Fields(type))
                {
                    field.SetValue(packet, ValueFor(field.PropertyType, k++));
                }

                Codec codec = new Codec();
                byte[] frame = packet.Encode();
                // Encode yields a complete frame, so a single Decode call must return true.
                Assert.True(codec.Decode(frame, frame.Length), type.Name);

                BasePacket decoded = Assert.Single(codec.CurrentBasePacketList);
                Assert.IsType(type, decoded);
                foreach (PropertyInfo field in Fields(type))
                {
                    object expected = field.GetValue(packet);
                    object actual = field.GetValue(decoded);
                    // Arrays and strings are compared item by item.
                    if (expected is IEnumerable)
                    {
                        Assert.Equal(((IEnumerable)expected).Cast<object>(), ((IEnumerable)actual).Cast<object>());
                    }
                    else
                    {
                        Assert.Equal(expected, actual);
                    }
                }
            }
        }

        [Fact]
        public void AFrameCutOverSeveralReadsIsKeptUntilComplete()
        {
            // The two stray bytes before the marker must be skipped. The 271 distances alone take
            // 2168 bytes, so the frame spans several 1024-byte reads.
            byte[] frame = new byte[] { 7, 7 }.Concat(Lidar(123).Encode()).ToArray();
            Codec codec = new Codec();

            for (int offset = 0; offset < frame.Length; offset += 1024)
            {
                byte[] read = frame.Skip(offset).Take(1024).ToArray();
                bool last = offset + 1024 >= frame.Length;
                // Every read but the last leaves the frame incomplete and must return false.
                Assert.Equal(last, codec.Decode(read, read.Length));
            }

            LidarPacket lidar = Assert.IsType<LidarPacket>(Assert.Single(codec.CurrentBasePacketList));
            Assert.All(lidar.Distance, d => Assert.Equal(123, d));
        }

        [Fact]
        public void TwoFramesInOneReadAreBothDecodedAndAnUnknownIdIsDropped()
        {
            byte[] unknown = new LogPacket { Message = "unknown" }.Encode();
            // Byte 4 is the id, right after the 4-byte marker; 200 is far beyond the 17 known ids.
            unknown[4] = 200;
            byte[] buffer = new MotorsCommandPacket { LCM = 10, RCM = -10 }.Encode()
                .Concat(unknown)
                .Concat(new LogPacket { Message = "hello" }.Encode())
                .Concat(new byte[100]).ToArray();
            Codec codec = new Codec();

            // Passing 100 less than the buffer's size checks that only length bytes are read; the
            // trailing zeros never reach the codec.
            Assert.True(codec.Decode(buffer, buffer.Length - 100));

            // The unknown frame is dropped whole, leaving the two known packets in their order.
            Assert.Equal(2, codec.CurrentBasePacketList.Count);
            Assert.Equal(-10, Assert.IsType<MotorsCommandPacket>(codec.CurrentBasePacketList[0]).RCM);
            Assert.Equal("hello", Assert.IsType<LogPacket>(codec.CurrentBasePacketList[1]).Message);
        }

        [Fact]
        public void AHeaderWithANegativeOrHugeLengthIsSkipped()
        {
            foreach (int length in new[] { -5, int.MaxValue })
            {
                // The header carries id 8 and a length of -5 or int.MaxValue. The codec must drop
                // this header and find the next marker rather than wait for the claimed payload.
                byte[] corrupted = new byte[] { 0x4E, 0x41, 0x49, 0x4F, 8 }.Concat(BitConverter.GetBytes(length)).ToArray();
                byte[] buffer = corrupted.Concat(new LogPacket { Message = "after" }.Encode()).ToArray();
                Codec codec = new Codec();

                Assert.True(codec.Decode(buffer, buffer.Length));

                Assert.Equal("after", Assert.IsType<LogPacket>(Assert.Single(codec.CurrentBasePacketList)).Message);
            }
        }

        [Fact]
        public void AReadOfNoBytesDecodesNothing()
        {
            Codec codec = new Codec();
            byte[] frame = new LogPacket().Encode();

            // A read of zero bytes leaves nothing pending, so the frame in the buffer is ignored.
            Assert.False(codec.Decode(frame, 0));
            Assert.Empty(codec.CurrentBasePacketList);
        }
    }
}
