/*
 * Keypad device panel that turns mouse presses on six on-screen buttons into KeypadPacket messages
 * sent through SimulatedDevice.SendIAMessage. A left-button press sends a packet with only that
 * button set to true. The matching release sends a packet with every button false. Each packet is
 * stamped with the current UTC time. The constructor sets the title, and OnApplyTemplate sets the
 * port after the base template work.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Runtime.InteropServices;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// KeyPadDevicePanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class KeypadDevicePanel : BaseDevicePanel
    {
        /// <summary>
        /// Binds to the kernel32 Beep function, which takes a frequency and a duration.
        /// </summary>
        [DllImport("kernel32.dll",
         EntryPoint = "Beep",
         SetLastError = true)] 
        
        internal static extern bool Beep(int frequency, int duration);

        public KeypadDevicePanel()
        {
            InitializeComponent();

            this.TitleText = "Keypad";
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Mirrored into IAPortTextBox so the number and the shown text match.
            this.IAPortText = 3342;
            this.IAPortTextBox.Text = "3342";
        }

        /// <summary>
        /// Builds a fresh packet each time, with the six flags given in the order cancel, validate,
        /// minus, plus, left, right, and Time taken from DateTime.UtcNow at the moment of the
        /// click.
        /// </summary>
        private NaioProtocolCodec.Packet.KeypadPacket CreateKeypadPacket(Boolean cancel, Boolean validate, Boolean minus, Boolean plus, Boolean left, Boolean right)
        {
            NaioProtocolCodec.Packet.KeypadPacket packet = new NaioProtocolCodec.Packet.KeypadPacket();
            packet.Time = DateTime.UtcNow;

            packet.CancelButton = cancel;
            packet.ValidateButton = validate;
            packet.MinusButton = minus;
            packet.PlusButton = plus;
            packet.LeftButton = left;
            packet.RightButton = right;

            return packet;
        }

        /// <summary>
        /// Each press handler sets exactly one flag; for example, a Cancel press sends cancel=true
        /// and the other five false, so two buttons are never reported down together.
        /// </summary>
        private void CancelBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(true, false, false, false, false, false));
        }

        private void ValidateBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, true, false, false, false, false));
        }

        private void MinusBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, true, false, false, false));
        }

        private void PlusBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, false, true, false, false));
        }

        private void LeftBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, false, false, true, false));
        }

        private void RightBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, false, false, false, true));
        }

        /// <summary>
        /// Each release handler sends the all-false packet whichever button was released; the
        /// receiver sees it as every button up, and that is correct only because a press always
        /// sets a single flag.
        /// </summary>
        private void CancelBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, false, false, false, false));
        }

        private void ValidateBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, false, false, false, false));
        }

        private void MinusBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, false, false, false, false));
        }

        private void PlusBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, false, false, false, false));
        }

        private void LeftBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, false, false, false, false));
        }

        private void RightBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SimulatedDevice.SendIAMessage(CreateKeypadPacket(false, false, false, false, false, false));
        }
    }
}
