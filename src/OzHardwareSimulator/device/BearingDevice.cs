/*
 * Simulated compass. Outside simulation it records magnetometer packets from the hardware and, in
 * Stop, passes them on. While simulating it builds a magnetometer packet from the Bearing property
 * about every 49 ms and sends it to the IA client.
 */
using System;
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class BearingDevice : SimulatedDevice
    {
        /// <summary>
        /// Heading in degrees read by the simulation loop on each pass, so a change shows up in the
        /// next packet.
        /// </summary>
        public double Bearing { get; set; }
        public DateTime BearingTime { get; set; }


        public MagnetoPacket LastMagnetoPacket { get; set; }

       

        public BearingDevice()
        {

            Bearing = 0;
            BearingTime = DateTime.UtcNow;
            SimulatedDeviceEnum = SimulatedDeviceEnum.BEARING_DEVICE;
        }


 


        protected override void IAPacketReceived(BasePacket packet)
        {

        }
        
        protected override void HardwarePacketReceived(BasePacket packet)
        {
            LastMagnetoPacket = (MagnetoPacket)packet;

            if (SimulationStatus == SimulationStatusEnum.Stop)
            {
                SendIAMessage(LastMagnetoPacket);
            }
            
        }


        /// <summary>
        /// Shows Bearing and BearingTime; BasePanel must be a BearingDevicePanel or the cast
        /// throws.
        /// </summary>
        public override void RefreshPanel()
        {
            ((BearingDevicePanel)BasePanel).RefreshBearing(BearingTime, Bearing);
        }


        protected override void SimulationThreadRun()
        {
            while (!SimulationAskedStop)
            {
                LastMagnetoPacket = new MagnetoPacket();

                LastMagnetoPacket.Time = DateTime.UtcNow;
                // Degrees to radians, then a vector of length 100 in the X/Y plane: Bearing 90
                // gives x ≈ 0 and y = 100, Bearing 45 gives 70.71 for each, truncated to 70 by the
                // short cast.
                double bearingAngleRad = Math.PI * Bearing / 180.0;
                double x = Math.Cos(bearingAngleRad) * 100.0;
                double y = Math.Sin(bearingAngleRad) * 100.0;
                double z = -23;
                LastMagnetoPacket.X = (short)x;
                LastMagnetoPacket.Y = (short)y;
                LastMagnetoPacket.Z = (short)z;

                SendIAMessage(LastMagnetoPacket);

                Thread.Sleep(49);

            }
        }

        protected override void SimulationStarted()
        {
            
        }

        protected override void SimulationStopped()
        {
           
        }
    }
}
