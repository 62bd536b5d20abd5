/*
 * Tracks motor command packets arriving from either the IA or the hardware side. Each new command
 * becomes CurrentPacket, stamped with its receive time, and the previous current command moves to
 * LastPacket. Together the two properties hold the two most recent commands. No simulation loop or
 * panel runs here, and MotorsModelResultsQueue is only created empty.
 */
using OzHardwareSimulator.Common;
using NaioProtocolCodec.Packet;
using System;
using System.Collections.Generic;

namespace OzHardwareSimulator.device
{
    public class MotorsDevice : SimulatedDevice
    {
        public const String LCM_TOKEN = "LCM";
        public const String ACM_TOKEN = "ACM";

        int packetReceived = 0;
        /// <summary>
        /// Pairs a command with a duration in ms, a distance in cm and an angle in degrees.
        /// </summary>
        public class MotorsModelResults
        {
            public MotorsCommandPacket Packet { get; set; }
            public double DurationInMs { get; set; }
            public double DistanceInCm { get; set; }
            public double Degree { get; set; }
        }
        public MotorsCommandPacket LastPacket { get; set; }
        public MotorsCommandPacket CurrentPacket { get; set; }
        public Queue<MotorsModelResults> MotorsModelResultsQueue { get; set; }
        public double LastCommandDurationInMs { get; set;}

        public MotorsDevice()
            : base()
        {
            SimulatedDeviceEnum = SimulatedDeviceEnum.MOTORS_DEVICE;
            LastPacket = new MotorsCommandPacket();
            LastPacket.LCM = 0;
            LastPacket.RCM = 0;
            MotorsModelResultsQueue = new Queue<MotorsModelResults>();
        }
                       
        protected override void IAPacketReceived(BasePacket packet)
        {
            PacketReceived(packet);
        }

        protected override void HardwarePacketReceived(BasePacket packet)
        {
            PacketReceived(packet);
        }

        public void PacketReceived(BasePacket packet)
        {
            if (packet is MotorsCommandPacket)
            {
                // Prints once on the first command and then on every 100th, e.g. after 100, 200
                // and 300 packets.
                if (packetReceived == 0)
                {
                    Console.WriteLine("FIRST MOTOR PACKET RECEIVED !");
                }
                packetReceived++;
                if (packetReceived % 100 == 0)
                {
                    Console.WriteLine("packetReceived : " + packetReceived.ToString());
                }
                LastPacket = CurrentPacket;

                CurrentPacket = (MotorsCommandPacket)packet;
                // The receive time overwrites whatever Time the packet carried, so the stored
                // times reflect when this device saw the command.
                CurrentPacket.Time = DateTime.UtcNow;

            }
        }

        public override void RefreshPanel()
        {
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
