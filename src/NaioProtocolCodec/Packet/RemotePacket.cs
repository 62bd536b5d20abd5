/*
 * Carries a game-pad style remote's state: thirteen unsigned byte values for the sticks, triggers,
 * motion axes and battery, then sixteen button booleans. Both methods walk the fields in the same
 * fixed order, which is all that tells the fields apart on the wire. With the timestamp the
 * payload is 8 + 13 + 16 = 37 bytes.
 */
using System.IO;

namespace NaioProtocolCodec.Packet
{
    public class RemotePacket : BasePacket
    {
        /// <summary>
        /// The stick, trigger, accelerometer, gyro and battery values are plain bytes in the range
        /// 0..255, with no sign.
        /// </summary>
        public byte LeftAnalogX { get; set; }

        public byte LeftAnalogY { get; set; }

        public byte RightAnalogX { get; set; }

        public byte RightAnalogY { get; set; }

        public byte L2 { get; set; }

        public byte R2 { get; set; }

        public byte AccelX { get; set; }

        public byte AccelY { get; set; }

        public byte AccelZ { get; set; }

        public byte GyroX { get; set; }

        public byte GyroY { get; set; }

        public byte GyroZ { get; set; }

        public byte Battery { get; set; }

        /// <summary>
        /// Each boolean takes one byte. The four pad directions come first, then the four face
        /// buttons, then the shoulder and stick buttons, then the rest.
        /// </summary>
        public bool LeftPadUp { get; set; }

        public bool LeftPadDown { get; set; }

        public bool LeftPadLeft { get; set; }

        public bool LeftPadRight { get; set; }

        public bool Square { get; set; }

        public bool Cross { get; set; }

        public bool Circle { get; set; }

        public bool Triangle { get; set; }

        public bool L1 { get; set; }

        public bool L3 { get; set; }

        public bool R1 { get; set; }

        public bool R3 { get; set; }

        public bool Share { get; set; }

        public bool Option { get; set; }

        public bool Ps { get; set; }

        public bool Usb { get; set; }

        /// <summary>
        /// The thirteen bytes are written first and then the sixteen booleans; adding a field
        /// anywhere but the end changes the offset of everything after it.
        /// </summary>
        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(LeftAnalogX);
            writer.Write(LeftAnalogY);
            writer.Write(RightAnalogX);
            writer.Write(RightAnalogY);
            writer.Write(L2);
            writer.Write(R2);
            writer.Write(AccelX);
            writer.Write(AccelY);
            writer.Write(AccelZ);
            writer.Write(GyroX);
            writer.Write(GyroY);
            writer.Write(GyroZ);
            writer.Write(Battery);
            writer.Write(LeftPadUp);
            writer.Write(LeftPadDown);
            writer.Write(LeftPadLeft);
            writer.Write(LeftPadRight);
            writer.Write(Square);
            writer.Write(Cross);
            writer.Write(Circle);
            writer.Write(Triangle);
            // The order here is L1, L3, R1, R3, not L1, R1; ReadFields follows the same order.
            writer.Write(L1);
            writer.Write(L3);
            writer.Write(R1);
            writer.Write(R3);
            writer.Write(Share);
            writer.Write(Option);
            writer.Write(Ps);
            writer.Write(Usb);
        }

        /// <summary>
        /// Must mirror WriteFields field for field, or values land in the wrong properties with no
        /// error.
        /// </summary>
        protected override void ReadFields(BinaryReader reader)
        {
            LeftAnalogX = reader.ReadByte();
            LeftAnalogY = reader.ReadByte();
            RightAnalogX = reader.ReadByte();
            RightAnalogY = reader.ReadByte();
            L2 = reader.ReadByte();
            R2 = reader.ReadByte();
            AccelX = reader.ReadByte();
            AccelY = reader.ReadByte();
            AccelZ = reader.ReadByte();
            GyroX = reader.ReadByte();
            GyroY = reader.ReadByte();
            GyroZ = reader.ReadByte();
            Battery = reader.ReadByte();
            LeftPadUp = reader.ReadBoolean();
            LeftPadDown = reader.ReadBoolean();
            LeftPadLeft = reader.ReadBoolean();
            LeftPadRight = reader.ReadBoolean();
            Square = reader.ReadBoolean();
            Cross = reader.ReadBoolean();
            Circle = reader.ReadBoolean();
            Triangle = reader.ReadBoolean();
            L1 = reader.ReadBoolean();
            L3 = reader.ReadBoolean();
            R1 = reader.ReadBoolean();
            R3 = reader.ReadBoolean();
            Share = reader.ReadBoolean();
            Option = reader.ReadBoolean();
            Ps = reader.ReadBoolean();
            Usb = reader.ReadBoolean();
        }
    }
}
