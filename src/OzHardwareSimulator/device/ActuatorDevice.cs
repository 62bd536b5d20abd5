/*
 * Simulated actuator that records the last actuator packet from either side and, in Stop, passes
 * hardware packets on to the IA client; its simulation loop only waits.
 */
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class ActuatorDevice : SimulatedDevice
    {
        public ActuatorPacket LastActuatorPacket { get; set; }

        public ActuatorDevice()
        {       
            SimulatedDeviceEnum = SimulatedDeviceEnum.ACTUATOR_DEVICE;
        }

        /// <summary>
        /// The cast throws for a packet of any type other than ActuatorPacket.
        /// </summary>
        protected override void IAPacketReceived(BasePacket packet)
        {
            LastActuatorPacket = (ActuatorPacket)packet;
        }
        
        /// <summary>
        /// Both directions write the same property, so it holds whichever side sent last.
        /// </summary>
        protected override void HardwarePacketReceived(BasePacket packet)
        {
            LastActuatorPacket = (ActuatorPacket)packet;

             if (SimulationStatus == SimulationStatusEnum.Stop)
            {
                SendIAMessage(LastActuatorPacket);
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
