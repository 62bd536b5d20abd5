/*
 * Simulated keypad that passes hardware key packets to the IA client in Stop and, while
 * simulating, repeats the last one every 100 ms.
 */
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class KeypadDevice : SimulatedDevice
    {
        public KeypadPacket LastKeypadPacket { get; set; }

       

        public KeypadDevice()
        {       
            SimulatedDeviceEnum = SimulatedDeviceEnum.KEYPAD_DEVICE;
        }


        protected override void IAPacketReceived(BasePacket packet)
        {
        }
        
        /// <summary>
        /// The cast throws for a packet of any type other than KeypadPacket.
        /// </summary>
        protected override void HardwarePacketReceived(BasePacket packet)
        {
            LastKeypadPacket = (KeypadPacket)packet;

            if (SimulationStatus == SimulationStatusEnum.Stop)
            {
                SendIAMessage(LastKeypadPacket);
            }
            
        }


        public override void RefreshPanel()
        {
        }


        /// <summary>
        /// LastKeypadPacket is null until a hardware packet arrives; SendIAMessage skips null, so
        /// the loop sends nothing until then.
        /// </summary>
        protected override void SimulationThreadRun()
        {
            while (!SimulationAskedStop)
            {
                SendIAMessage(LastKeypadPacket);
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
