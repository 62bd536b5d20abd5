/*
 * A simulated device that only registers itself under the FOO_DEVICE type. Packets from either
 * side are ignored and it has no panel. Its simulation thread body and its start and stop hooks do
 * nothing, so running it produces no traffic.
 */
using OzHardwareSimulator.Common;
using NaioProtocolCodec.Packet;

namespace OzHardwareSimulator.device
{
    public class FooDevice : SimulatedDevice
    {

        public FooDevice()
            : base()
        {
            SimulatedDeviceEnum = SimulatedDeviceEnum.FOO_DEVICE;
        }

        protected override void IAPacketReceived(BasePacket packet)
        {
        }

        protected override void HardwarePacketReceived(BasePacket packet)
        {
        }

        public override void RefreshPanel()
        {
            //no panel
        }

        protected override void SimulationThreadRun()
        {
           
        }

        protected override void SimulationStarted()
        {
           
        }

        protected override void SimulationStopped()
        {
           
        }
    }
}
