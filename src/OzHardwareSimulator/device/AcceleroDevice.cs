/*
 * Simulated accelerometer that keeps the last hardware reading and adds no simulated data: its
 * simulation loop only waits for the stop flag.
 */
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class AcceleroDevice : SimulatedDevice
    {
        public AcceleroPacket LastAcceleroPacket { get; set; }

       

        public AcceleroDevice()
        {       
            SimulatedDeviceEnum = SimulatedDeviceEnum.ACCELEROMETER_DEVICE;
        }


        protected override void IAPacketReceived(BasePacket packet)
        {
        }
        
        /// <summary>
        /// The cast throws for a packet of any other type. The reading goes to the IA client only
        /// in Stop, not in Starting, Start or Stopping.
        /// </summary>
        protected override void HardwarePacketReceived(BasePacket packet)
        {
            LastAcceleroPacket = (AcceleroPacket)packet;

            if (SimulationStatus == SimulationStatusEnum.Stop)
            {
                SendIAMessage(LastAcceleroPacket);
            }
            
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
