/*
 * Odometry device panel that keeps the four wheel readings and their timestamp in byte and
 * DateTime dependency properties for the XAML view to bind to. DisplayOdo copies the front-left,
 * front-right, rear-left and rear-right values and the time from an OdoPacket, and skips a null
 * packet. The constructor resets every value before InitializeComponent builds the visuals.
 * OnApplyTemplate sets the port after the base template work.
 */
using System;
using System.Windows;

using NaioProtocolCodec.Packet;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// OdoDevicePanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OdoDevicePanel : BaseDevicePanel
    {
        /// <summary>
        /// Each wheel value is a Byte with a default of 0, so it holds 0 to 255 as received from
        /// the packet with no conversion.
        /// </summary>
        public static readonly DependencyProperty HardwareFRProperty =
            DependencyProperty.Register("HardwareFR", typeof(Byte), typeof(BaseDevicePanel), new PropertyMetadata((byte)0));

        public static readonly DependencyProperty HardwareFLProperty =
            DependencyProperty.Register("HardwareFL", typeof(Byte), typeof(BaseDevicePanel), new PropertyMetadata((byte)0));

        public static readonly DependencyProperty HardwareRLProperty =
            DependencyProperty.Register("HardwareRL", typeof(Byte), typeof(BaseDevicePanel), new PropertyMetadata((byte)0));

        public static readonly DependencyProperty HardwareRRProperty =
            DependencyProperty.Register("HardwareRR", typeof(Byte), typeof(BaseDevicePanel), new PropertyMetadata((byte)0));

        /// <summary>
        /// DateTime.MinValue means no odometry packet has been shown yet.
        /// </summary>
        public static readonly DependencyProperty HardwareTimeProperty =
            DependencyProperty.Register("HardwareTime", typeof(DateTime), typeof(BaseDevicePanel), new PropertyMetadata(DateTime.MinValue));

        public Byte HardwareFR
        {
            get
            {
                return (Byte)GetValue(HardwareFRProperty);
            }
            set
            {
                SetValue(HardwareFRProperty, value);
            }
        }

        public Byte HardwareFL
        {
            get
            {
                return (Byte)GetValue(HardwareFLProperty);
            }
            set
            {
                SetValue(HardwareFLProperty, value);
            }
        }

        public Byte HardwareRL
        {
            get
            {
                return (Byte)GetValue(HardwareRLProperty);
            }
            set
            {
                SetValue(HardwareRLProperty, value);
            }
        }

        public Byte HardwareRR
        {
            get
            {
                return (Byte)GetValue(HardwareRRProperty);
            }
            set
            {
                SetValue(HardwareRRProperty, value);
            }
        }

        public DateTime HardwareTime
        {
            get
            {
                return (DateTime)GetValue(HardwareTimeProperty);
            }
            set
            {
                SetValue(HardwareTimeProperty, value);
            }
        }

        public OdoDevicePanel()
        {
            // These assignments store local values equal to the registered defaults, and they are
            // in place before InitializeComponent creates the elements that display them.
            this.HardwareFL = 0;
            this.HardwareFR = 0;
            this.HardwareRR = 0;
            this.HardwareRL = 0;
            this.HardwareTime = DateTime.MinValue;

            InitializeComponent();

            this.TitleText = "Odometrics";
        }

        public void DisplayOdo(OdoPacket packet)
        {
            // A null packet leaves all five values as they were; otherwise the time is written
            // first, then the four wheels.
            if (packet != null)
            {
                this.HardwareTime = packet.Time;
                this.HardwareFL = packet.FrontLeft;
                this.HardwareFR = packet.FrontRight;
                this.HardwareRL = packet.RearLeft;
                this.HardwareRR = packet.RearRight;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Mirrored into IAPortTextBox so the number and the shown text match.
            this.IAPortText = 3335;
            this.IAPortTextBox.Text = "3335";
        }
    }
}
