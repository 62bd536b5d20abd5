/*
 * Keeps the last watchdog packet seen from each side and fakes the hardware one. Every 490 ms, the
 * simulation thread replaces LastHardwarePacket with a fresh packet carrying the current UTC clock
 * and random load figures, and sends it to the IA side. Until then, both stored packets hold a
 * zero clock and zero figures.
 */
using OzHardwareSimulator.Common;
using NaioProtocolCodec.Packet;
using System;

namespace OzHardwareSimulator.device
{
    public class WatchDogDevice : SimulatedDevice
    {
        public WatchDogPacket LastHardwarePacket { get; set; }
        public WatchDogPacket LastIAPacket { get; set; }

        public WatchDogDevice()
            : base()
        {
            SimulatedDeviceEnum = SimulatedDeviceEnum.WATCHDOG_DEVICE;
            LastHardwarePacket = new WatchDogPacket();
            LastHardwarePacket.Clock = new DateTime(0L, DateTimeKind.Utc);
            LastHardwarePacket.CpuUsage = 0;
            LastHardwarePacket.FreeHd = 0;
            LastHardwarePacket.FreeMemory = 0;
            LastIAPacket = new WatchDogPacket();
            LastIAPacket.Clock = new DateTime(0L, DateTimeKind.Utc);
            LastIAPacket.CpuUsage = 0;
            LastIAPacket.FreeHd = 0;
            LastIAPacket.FreeMemory = 0;
        }

        protected override void IAPacketReceived(BasePacket packet)
        {
            if (packet is WatchDogPacket)
            {
                LastIAPacket = (WatchDogPacket)packet;
            }
          
        }

        protected override void HardwarePacketReceived(BasePacket packet)
        {
            // Non-watchdog packets are ignored. A hardware packet stored here is overwritten by
            // the next simulated tick.
            if (packet is WatchDogPacket)
            {
                LastHardwarePacket = (WatchDogPacket)packet;
            }
        }

        public override void RefreshPanel()
        {
            //no panel
        }

        protected override void SimulationStarted()
        {

        }

        protected override void SimulationStopped()
        {
        }

        protected override void SimulationThreadRun()
        {
            Random r = new Random();
            while (!SimulationAskedStop)
            {
                LastHardwarePacket = new WatchDogPacket();
                LastHardwarePacket.Clock = DateTime.UtcNow;
                // Random.Next excludes its upper bound, so CPU usage falls in 1..49 and free disk
                // in 5000001..5009999. Free memory gets the same 1..9999 spread above its base.
                LastHardwarePacket.CpuUsage = (byte)r.Next(1, 50);
                LastHardwarePacket.FreeHd = 5000000 + r.Next(1, 10000);
                LastHardwarePacket.FreeMemory = 50000000 + r.Next(1, 10000);
                SendIAMessage(LastHardwarePacket);

                System.Threading.Thread.Sleep(490);
            }
        }
    }
}
