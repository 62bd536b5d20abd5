/*
 * Simulated speaker that beeps on the panel for each IA speaker packet; hardware packets are
 * ignored and the simulation loop only waits.
 */
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class SpeakerDevice : SimulatedDevice
    {
        public SpeakerPacket LastSpeakerPacket { get; set; }

       

        public SpeakerDevice()
        {       
            SimulatedDeviceEnum = SimulatedDeviceEnum.SPEAKER_DEVICE;
        }


        /// <summary>
        /// Acts at once rather than on RefreshPanel: the panel's DoBeep runs inside the IA receive
        /// handler itself. Both casts throw on a wrong packet or panel type.
        /// </summary>
        protected override void IAPacketReceived(BasePacket packet)
        {
            LastSpeakerPacket = (SpeakerPacket)packet;
            ((SpeakerDevicePanel)BasePanel).DoBeep(LastSpeakerPacket);
        }

        protected override void HardwarePacketReceived(BasePacket packet)
        {
           
        }


        public override void RefreshPanel()
        {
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
