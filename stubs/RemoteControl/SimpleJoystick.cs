// Stand-in for the joystick (a device) that RemoteDevice reads: a joystick at rest,
// no button down, the hat centred, every axis at 0.
namespace RemoteControl
{
    public class SimpleJoystick
    {
        public SimpleJoystick()
        {
            State = new JoystickState();
        }

        public JoystickState State { get; private set; }
    }

    public class JoystickState
    {
        private readonly bool[] buttons = new bool[128];

        private readonly int[] pointOfViewControllers = { -1, -1, -1, -1 };

        public int X { get; private set; }

        public int Y { get; private set; }

        public int Z { get; private set; }

        public int RotationX { get; private set; }

        public int RotationY { get; private set; }

        public int RotationZ { get; private set; }

        public bool[] GetButtons()
        {
            return buttons;
        }

        public int[] GetPointOfViewControllers()
        {
            return pointOfViewControllers;
        }
    }
}
