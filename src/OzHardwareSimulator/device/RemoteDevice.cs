/*
 * Turns a locally attached joystick into remote-control packets. The simulation thread polls the
 * joystick every 50 ms and zeroes small stick readings. It rescales axes to bytes and maps buttons
 * and the hat switch onto named pad buttons. Each packet is sent to both the IA and the hardware
 * side and kept in LastHardwarePacket. Packets from the hardware side are sent straight back to
 * it, and remote packets among them also update LastHardwarePacket.
 */
using RemoteControl;
using OzHardwareSimulator.Common;
using NaioProtocolCodec.Packet;
using System;

namespace OzHardwareSimulator.device
{
    public class RemoteDevice : SimulatedDevice
    {
        public RemotePacket LastHardwarePacket { get; set; }

        public RemoteDevice()
            : base()
        {
            SimulatedDeviceEnum = SimulatedDeviceEnum.REMOTE_CONTROL_DEVICE;
        }

        protected override void IAPacketReceived(BasePacket packet)
        {
        }

        protected override void HardwarePacketReceived(BasePacket packet)
        {
            if (packet is RemotePacket)
            {
                LastHardwarePacket = (RemotePacket)packet;//copied from hardware device to simulated device
            }
            SendHardwareMessage(packet);
        }

        public override void RefreshPanel()
        {
            //no panel
        }


        protected override void SimulationThreadRun()
        {         
            var joystick = new SimpleJoystick();
            try
            {

                while (!SimulationAskedStop)
                {
                    // With no joystick state, the tick is skipped and the loop just sleeps, so no
                    // packet is sent.
                    if ((joystick != null) && (joystick.State != null))
                    {
                        var Buttons = joystick.State.GetButtons();
                        var POVs = joystick.State.GetPointOfViewControllers();


                        int L2 = joystick.State.RotationX;
                        int R2 = joystick.State.RotationY;
                        double LX = joystick.State.X;
                        double LY = joystick.State.Y;
                        // Readings under 10 in magnitude count as centred, so a resting stick
                        // sends exactly 127.
                        if (Math.Abs(LX) < 10) LX = 0;
                        if (Math.Abs(LY) < 10) LY = 0;

                        // Button indices map as 0 Square, 1 Cross, 2 Circle, 3 Triangle, 4 L1, 5
                        // R1, 10 L3 and 11 R3. A button array shorter than 12 throws here and ends
                        // the thread through the catch below.
                        bool L3 = Buttons[10];
                        double RX = joystick.State.Z;
                        double RY = joystick.State.RotationZ;
                        if (Math.Abs(RX) < 10) RX = 0;
                        if (Math.Abs(RY) < 10) RY = 0;
                        bool R3 = Buttons[11];
                        bool LB = Buttons[4];
                        bool RB = Buttons[5];
                        bool B1 = Buttons[0];
                        bool B2 = Buttons[1];
                        bool B3 = Buttons[2];
                        bool B4 = Buttons[3];
                        bool LEFT = false, DOWN = false, RIGHT = false, UP = false;
                        // Only the exact values 0, 9000, 18000 and 27000 set up, right, down or
                        // left. Any other hat value leaves all four false.
                        if (POVs[0] == 0) UP = true;
                        if (POVs[0] == 18000) DOWN = true;
                        if (POVs[0] == 27000) LEFT = true;
                        if (POVs[0] == 9000) RIGHT = true;
                        var rp = new RemotePacket();
                        // Scales v to v*1.27+127 and truncates it to a byte, e.g. 0 gives 127, 100
                        // gives 254 and -100 gives 0. The triggers use the same mapping.
                        rp.LeftAnalogY = (byte)(LY * 1.27 + 127);
                        rp.LeftAnalogX = (byte)(LX * 1.27 + 127);
                        rp.RightAnalogY = (byte)(RY * 1.27 + 127);
                        rp.RightAnalogX = (byte)(RX * 1.27 + 127);

                        rp.LeftPadRight = RIGHT;
                        rp.LeftPadDown = DOWN;
                        rp.LeftPadLeft = LEFT;
                        rp.LeftPadUp = UP;
                        rp.Square = B1;
                        rp.Cross = B2;
                        rp.Circle = B3;
                        rp.Triangle = B4;
                        rp.L2 = (byte)(L2 * 1.27 + 127);
                        rp.R2 = (byte)(R2 * 1.27 + 127);
                        rp.L1 = LB;
                        rp.L3 = L3;
                        rp.R1 = RB;
                        rp.R3 = R3;
                        //Accelerometers
                        rp.AccelX = 0;
                        rp.AccelY = 0;
                        rp.AccelZ = 0;
                        //Gyroscopes
                        rp.GyroX = 0;
                        rp.GyroY = 0;
                        rp.GyroZ = 0;

                        //other
                        rp.Share = false;
                        rp.Option = false;
                        rp.Ps = false;
                        rp.Usb = false;
                        // Motion sensors and the system buttons are fixed at zero or false, and
                        // the battery level is a constant 8.
                        rp.Battery = 8;
                        if (rp.Triangle)
                        {
                            Console.WriteLine("Triangle pressed");
                        }

                        LastHardwarePacket = rp;
                        SendIAMessage(rp);
                        SendHardwareMessage(rp);
                    }

                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (Exception e)
            {
                // Any exception ends polling for good. The dialog offers to shut the whole
                // application down, which happens only on OK.
                var messageBoxResult = System.Windows.MessageBox.Show("Remote not found", e.Message,
                    System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question);
                if (messageBoxResult == System.Windows.MessageBoxResult.OK)
                {
                    System.Windows.Application.Current.Shutdown();
                }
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
