/*
 * LED device panel that shows four LED rectangles from an LedPacket. Each LED has an on/off status
 * and a colour flag, which the private overload maps to a fill: gray when off, green when on with
 * the colour flag false, red when on with it true. The constructor sets the title, and
 * OnApplyTemplate sets the port after the base template work.
 */
using System;
using System.Windows;
using System.Windows.Media;

using NaioProtocolCodec.Packet;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// LedDevicePanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LedDevicePanel : BaseDevicePanel
    {
        public LedDevicePanel()
        {
            InitializeComponent();

            this.TitleText = "Led";
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Mirrored into IAPortTextBox so the number and the shown text match.
            this.IAPortText = 3346;
            this.IAPortTextBox.Text = "3346";
        }

        /// <summary>
        /// The status flag wins over the colour flag: status=false gives gray even when color=true.
        /// A new brush is allocated on every call.
        /// </summary>
        private void SetLedStatusAndColor(System.Windows.Shapes.Rectangle led, Boolean status, Boolean color)
        {
            if (!status)
            {
                led.Fill = new SolidColorBrush(Colors.Gray);
            }
            else if (!color)
            {
                led.Fill = new SolidColorBrush(Colors.Green);
            }
            else
            {
                led.Fill = new SolidColorBrush(Colors.Red);
            }
        }

        /// <summary>
        /// Applies the packet's status and colour pairs to Led1 through Led4 in order; a null
        /// packet would throw on the first field access.
        /// </summary>
        public void SetLedStatusAndColor(LedPacket ledpacket)
        {
            SetLedStatusAndColor(this.Led1, ledpacket.Led1Status, ledpacket.Led1Color);
            SetLedStatusAndColor(this.Led2, ledpacket.Led2Status, ledpacket.Led2Color);
            SetLedStatusAndColor(this.Led3, ledpacket.Led3Status, ledpacket.Led3Color);
            SetLedStatusAndColor(this.Led4, ledpacket.Led4Status, ledpacket.Led4Color);
        }
    }
}
