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
                    if ((joystick != null) && (joystick.State != null))
                    {
                        var Buttons = joystick.State.GetButtons();
                        var POVs = joystick.State.GetPointOfViewControllers();


                        int RZ = joystick.State.RotationX;
                        int SL = joystick.State.RotationY;
                        double LS = joystick.State.X;
                        double LT = joystick.State.Y;
                        if (Math.Abs(LS) < 10) LS = 0;
                        if (Math.Abs(LT) < 10) LT = 0;

                        bool PY = Buttons[10];
                        double SY = joystick.State.Z;
                        double SX = joystick.State.RotationZ;
                        if (Math.Abs(SY) < 10) SY = 0;
                        if (Math.Abs(SX) < 10) SX = 0;
                        bool PX = Buttons[11];
                        bool LB = Buttons[4];
                        bool RB = Buttons[5];
                        bool B1 = Buttons[0];
                        bool B2 = Buttons[1];
                        bool B3 = Buttons[2];
                        bool B4 = Buttons[3];
                        bool LEFT = false, DOWN = false, RIGHT = false, UP = false;
                        if (POVs[0] == 0) UP = true;
                        if (POVs[0] == 18000) DOWN = true;
                        if (POVs[0] == 27000) LEFT = true;
                        if (POVs[0] == 9000) RIGHT = true;
                        var rp = new RemotePacket();
                        rp.LeftAnalogY = (byte)(LT * 1.27 + 127);
                        rp.LeftAnalogX = (byte)(LS * 1.27 + 127);
                        rp.RightAnalogY = (byte)(SX * 1.27 + 127);
                        rp.RightAnalogX = (byte)(SY * 1.27 + 127);

                        rp.LeftPadRight = RIGHT;
                        rp.LeftPadDown = DOWN;
                        rp.LeftPadLeft = LEFT;
                        rp.LeftPadUp = UP;
                        rp.Square = B1;
                        rp.Cross = B2;
                        rp.Circle = B3;
                        rp.Triangle = B4;
                        rp.L2 = (byte)(RZ * 1.27 + 127);
                        rp.R2 = (byte)(SL * 1.27 + 127);
                        rp.L1 = LB;
                        rp.L3 = PY;
                        rp.R1 = RB;
                        rp.R3 = PX;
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
