/*
 * Simulated LED that takes its state from IA packets and shows it on the panel; hardware packets
 * are ignored and the simulation loop only waits.
 */
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class LedDevice : SimulatedDevice
    {
        public LedPacket LastLedPacket { get; set; }

       

        public LedDevice()
        {       
            SimulatedDeviceEnum = SimulatedDeviceEnum.LED_DEVICE;
        }


        /// <summary>
        /// The cast throws for a packet of any type other than LedPacket; the panel picks up the
        /// value on the next RefreshPanel.
        /// </summary>
        protected override void IAPacketReceived(BasePacket packet)
        {
            LastLedPacket = (LedPacket)packet;
        }
        
        protected override void HardwarePacketReceived(BasePacket packet)
        {
            
        }


        /// <summary>
        /// Nothing is drawn before the first IA packet.
        /// </summary>
        public override void RefreshPanel()
        {
            if (LastLedPacket != null)
            {
                ((LedDevicePanel)BasePanel).SetLedStatusAndColor(LastLedPacket);
            }
        }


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
