/*
 * Simulated gyroscope that keeps the last hardware GyroPacket and passes it to the IA client in
 * Stop; its simulation loop produces no data.
 */
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class GyroDevice : SimulatedDevice
    {
        public GyroPacket LastGyroPacket { get; set; }

       

        public GyroDevice()
        {       
            SimulatedDeviceEnum = SimulatedDeviceEnum.GYROSCOPE_DEVICE;
        }


        protected override void IAPacketReceived(BasePacket packet)
        {
        }
        
        /// <summary>
        /// The cast throws for a packet of any type other than GyroPacket.
        /// </summary>
        protected override void HardwarePacketReceived(BasePacket packet)
        {
            LastGyroPacket = (GyroPacket)packet;

            if (SimulationStatus == SimulationStatusEnum.Stop)
            {
                SendIAMessage(LastGyroPacket);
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
