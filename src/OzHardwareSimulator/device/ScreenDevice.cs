/*
 * Simulated screen that shows the two text lines of the last IA screen packet; hardware packets
 * are ignored and the simulation loop only waits.
 */
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class ScreenDevice : SimulatedDevice
    {
        public ScreenPacket LastScreenPacket { get; set; }

       

        public ScreenDevice()
        {       
            SimulatedDeviceEnum = SimulatedDeviceEnum.SCREEN_DEVICE;
        }


        /// <summary>
        /// The cast throws for a packet of any type other than ScreenPacket; the text appears on
        /// the next RefreshPanel.
        /// </summary>
        protected override void IAPacketReceived(BasePacket packet)
        {
            LastScreenPacket = (ScreenPacket)packet;
        }

        protected override void HardwarePacketReceived(BasePacket packet)
        {
           
        }


        /// <summary>
        /// Nothing is shown before the first IA packet arrives.
        /// </summary>
        public override void RefreshPanel()
        {
            if (LastScreenPacket != null)
            {
                ((ScreenDevicePanel)BasePanel).DisplayScreen(LastScreenPacket.Line1, LastScreenPacket.Line2);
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
