/*
 * Bearing device panel that holds the latest bearing reading and its timestamp in two dependency
 * properties, so the XAML view can show them. The constructor sets the title, OnApplyTemplate sets
 * the port after the base template work, and RefreshBearing is the single entry point that stores
 * a new reading.
 */
using System;
using System.Windows;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// BearingDevicePanel
    /// </summary>
    public partial class BearingDevicePanel : BaseDevicePanel
    {
        /// <summary>
        /// Defaults to 0.0 until the first RefreshBearing call.
        /// </summary>
        public static readonly DependencyProperty HardwareBearingProperty =
            DependencyProperty.Register("HardwareBearing", typeof(Double), typeof(BaseDevicePanel), new PropertyMetadata(0.0));

        /// <summary>
        /// DateTime.MinValue marks that no bearing has been received yet.
        /// </summary>
        public static readonly DependencyProperty HardwareBearingTimeProperty =
            DependencyProperty.Register("HardwareBearingTime", typeof(DateTime), typeof(BaseDevicePanel), new PropertyMetadata(DateTime.MinValue));

        public double HardwareBearing
        { 
            get 
            {
                return (Double)GetValue(HardwareBearingProperty);
            }
            set 
            {
                SetValue(HardwareBearingProperty, value);
            } 
        }

        public DateTime HardwareBearingTime 
        { 
            get 
            {
                return (DateTime)GetValue(HardwareBearingTimeProperty);
            }
            set 
            {
                SetValue(HardwareBearingTimeProperty, value);
            } 
        }


        public BearingDevicePanel()
        {
            //Initialize control graphics
            InitializeComponent();

            this.TitleText = "Bearing";
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.IAPortText = 3341;
            this.IAPortTextBox.Text = "3341";
        }

        /// <summary>
        /// Stores the value before its timestamp, so anything watching HardwareBearingTime sees the
        /// matching bearing already in place; no range or sign check is applied to the bearing.
        /// </summary>
        public void RefreshBearing(DateTime bearingTime, Double bearing)
        {
            this.HardwareBearing = bearing;
            this.HardwareBearingTime = bearingTime;
        }
   
    }
}
