/*
 * Simulated camera that keeps the last CameraPacket from the hardware for display. While
 * simulating it produces no images but sends a stream of log packets to the IA client.
 */
using System;
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;


namespace OzHardwareSimulator.device
{
    public class CameraDevice : SimulatedDevice
    {

        public CameraPacket LastHardwarePacket { get; set; }
        

        public CameraDevice()
        {       
            SimulatedDeviceEnum = SimulatedDeviceEnum.CAMERA_DEVICE;
        }

        protected override void IAPacketReceived(BasePacket packet)
        {
           
        }

        /// <summary>
        /// Unlike the other devices it checks the type instead of casting, so non-camera packets
        /// are ignored, and it passes nothing on itself.
        /// </summary>
        protected override void HardwarePacketReceived(BasePacket packet)
        {
            if (packet is CameraPacket)
            {
                LastHardwarePacket = (CameraPacket)packet;
            }
        }


        /// <summary>
        /// LastHardwarePacket stays null until the first camera packet and is handed to the panel
        /// as is.
        /// </summary>
        public override void RefreshPanel()
        {
            ((CameraDevicePanel)BasePanel).DisplayImage(LastHardwarePacket);
        }



        protected override void SimulationThreadRun()
        {

            

            // Each pass stamps one LogPacket with the current time and sends that same object 18
            // times (5 + 5 + 5 + 3), then sleeps 1 ms. SendIAMessage does not filter LogPacket,
            // unlike the relaying in the base handlers, and drops everything while no IA client is
            // connected.
            while (!SimulationAskedStop)
            {
                LogPacket logPacket = new LogPacket();
                logPacket.Message = "MerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerdeMerde";
                logPacket.Time = DateTime.UtcNow;

                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);


                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);



                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);


                SendIAMessage(logPacket);
                SendIAMessage(logPacket);
                SendIAMessage(logPacket);



                Thread.Sleep(1);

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
