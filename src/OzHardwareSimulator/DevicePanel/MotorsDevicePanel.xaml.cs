/*
 * Sets up a motors panel that exposes two integer values, each paired with a timestamp, as WPF
 * dependency properties that bindings can read and update. The constructor sets the title. Once
 * the template is applied, the port defaults to 3331 and the simulate button starts disabled.
 */
using System;
using System.Windows;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace OzHardwareSimulator.DevicePanel
{
    public partial class MotorsDevicePanel
    {
        #region Data members

        /// <summary>
        /// The registered name IALCM matches the wrapper property, and the default is 0 until a
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty IALCMProperty =
            DependencyProperty.Register("IALCM", typeof (int), typeof (MotorsDevicePanel), new PropertyMetadata(0));

        public int IALCM
        {
            get { return (int) GetValue(IALCMProperty); }
            set { SetValue(IALCMProperty, value); }
        }

        /// <summary>
        /// The default of DateTime.MinValue marks a time that has not been set yet.
        /// </summary>
        public static readonly DependencyProperty IALCMTimeProperty =
            DependencyProperty.Register("IALCMTime", typeof (DateTime), typeof (MotorsDevicePanel),
                                        new PropertyMetadata(DateTime.MinValue));

        public DateTime IALCMTime
        {
            get { return (DateTime) GetValue(IALCMTimeProperty); }
            set { SetValue(IALCMTimeProperty, value); }
        }

        public static readonly DependencyProperty IARCMProperty =
            DependencyProperty.Register("IARCM", typeof (int), typeof (MotorsDevicePanel), new PropertyMetadata(0));

        public int IARCM
        {
            get { return (int) GetValue(IARCMProperty); }
            set { SetValue(IARCMProperty, value); }
        }

        public static readonly DependencyProperty IARCMTimeProperty =
            DependencyProperty.Register("IARCMTime", typeof (DateTime), typeof (MotorsDevicePanel),
                                        new PropertyMetadata(DateTime.MinValue));

        public DateTime IARCMTime
        {
            get { return (DateTime) GetValue(IARCMTimeProperty); }
            set { SetValue(IARCMTimeProperty, value); }
        }


        #endregion

        public MotorsDevicePanel()
        {
            this.InitializeComponent();
            TitleText = "Motors";
        }

        /// <summary>
        /// Runs after the template is built, so the named text box and button already exist. The
        /// port value and its text box are set together so that the stored and displayed values
        /// agree.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            IAPortText = 3331;
            IAPortTextBox.Text = "3331";
            SimulateButton.IsEnabled = false;
        }
    }
}
