/*
 * Collects log packets from both the IA and the hardware side into LogPacketList and ignores every
 * other packet type. There is no simulation loop or panel, so the list only matters to code that
 * reads it from the device.
 */
using OzHardwareSimulator.Common;
using NaioProtocolCodec.Packet;
using System.Collections.Generic;

namespace OzHardwareSimulator.device
{
    public class LogDevice : SimulatedDevice
    {
        /// <summary>
        /// Public so that code reading LogPacketList can lock on the same object that guards each
        /// append.
        /// </summary>
        public System.Object ListLocker { get; set; }
        public List<LogPacket> LogPacketList { get; set; }

        public LogDevice()
            : base()
        {
            SimulatedDeviceEnum = SimulatedDeviceEnum.LOGS_DEVICE;
            ListLocker = new System.Object();
            LogPacketList = new List<LogPacket>();
        }

        protected override void IAPacketReceived(BasePacket packet)
        {
            PacketReceived(packet);
        }

        protected override void HardwarePacketReceived(BasePacket packet)
        {
            PacketReceived(packet);
        }
        private void PacketReceived(BasePacket packet)
        {
            // Packets from both directions are appended in arrival order, and nothing here removes
            // entries.
            if (packet is LogPacket)
            { 
                lock(ListLocker)
                {
                    LogPacketList.Add((LogPacket)packet);
                }
            }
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
