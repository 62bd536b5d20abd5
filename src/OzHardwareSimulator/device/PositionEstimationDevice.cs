/*
 * Simulated position estimator holding the last position packet from the hardware and, separately,
 * the last one from the IA side. In Stop, hardware packets are passed on to the IA client.
 * SetEstimatedPosition and ResetLastPositionEstimationPacket let other code overwrite the
 * hardware-side packet, the latter also recording a new origin; the simulation loop itself only
 * waits.
 */
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class PositionEstimationDevice : SimulatedDevice
    {
        public PositionEstimationPacket LastPositionEstimationPacket { get; set; }
        public PositionEstimationPacket LastIAPositionEstimationPacket { get; set; }

        /// <summary>
        /// Origin and heading given to the last reset; the constructor starts them at the common
        /// origin and 0.
        /// </summary>
        public double OrigNorthBearingDegree { get; set; }
        public double OrigLat { get; set; }
        public double OrigLon { get; set; }
    
        /// <summary>
        /// Start with the same values as the origin; nothing in this class changes them afterwards.
        /// </summary>
        public double LastNorthBearingDegree { get; set; }
        public double LastLat { get; set; }
        public double LastLon { get; set; }



        public PositionEstimationDevice()
        {       
            SimulatedDeviceEnum = SimulatedDeviceEnum.POSITION_ESTIMATION_DEVICE;

            OrigLat = Common.Common.LAT_ORIGIN;
            OrigLon = Common.Common.LON_ORIGIN;
            OrigNorthBearingDegree = 0;

            LastLat = Common.Common.LAT_ORIGIN;
            LastLon = Common.Common.LON_ORIGIN;
            LastNorthBearingDegree = 0;
        }


        /// <summary>
        /// The cast throws for a packet of any type other than PositionEstimationPacket; this
        /// packet is kept apart from the hardware one.
        /// </summary>
        protected override void IAPacketReceived(BasePacket packet)
        {
            LastIAPositionEstimationPacket = (PositionEstimationPacket)packet;
        }

        /// <summary>
        /// The cast throws for a packet of any type other than PositionEstimationPacket.
        /// </summary>
        protected override void HardwarePacketReceived(BasePacket packet)
        {
            LastPositionEstimationPacket = (PositionEstimationPacket)packet;

            if (SimulationStatus == SimulationStatusEnum.Stop)
            {
                SendIAMessage(LastPositionEstimationPacket);
            }
        }

        /// <summary>
        /// Replaces the packet with a new one holding only X, Y and Z; every other field keeps its
        /// default, so earlier matrix values are lost.
        /// </summary>
        public void SetEstimatedPosition(float x,float y,float z)
        {
            PositionEstimationPacket packet = new PositionEstimationPacket();
            packet.X = x;
            packet.Y = y;
            packet.Z = z;
            LastPositionEstimationPacket = packet;
        }

        /// <summary>
        /// Reuses the existing packet when there is one and zeroes its 3×3 matrix and position in
        /// place; the Last* values are left as they were.
        /// </summary>
        public void ResetLastPositionEstimationPacket(double lat, double lon, double northBearingDegree)
        {
            if (LastPositionEstimationPacket == null)
            {
                LastPositionEstimationPacket = new PositionEstimationPacket();
            }

            LastPositionEstimationPacket.Matrix00 = 0;
            LastPositionEstimationPacket.Matrix01 = 0;
            LastPositionEstimationPacket.Matrix02 = 0;

            LastPositionEstimationPacket.Matrix10 = 0;
            LastPositionEstimationPacket.Matrix11 = 0;
            LastPositionEstimationPacket.Matrix12 = 0;

            LastPositionEstimationPacket.Matrix20 = 0;
            LastPositionEstimationPacket.Matrix21 = 0;
            LastPositionEstimationPacket.Matrix22 = 0;

            LastPositionEstimationPacket.X = 0;
            LastPositionEstimationPacket.Y = 0;
            LastPositionEstimationPacket.Z = 0;

            OrigNorthBearingDegree = northBearingDegree;
            OrigLat = lat;
            OrigLon = lon;
        }


        public override void RefreshPanel()
        {
          

          
        }



        /// <summary>
        /// Idle loop that checks the stop flag every 100 ms.
        /// </summary>
        protected override void SimulationThreadRun()
        {
            while (!SimulationAskedStop)
            {
                Thread.Sleep(100);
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
