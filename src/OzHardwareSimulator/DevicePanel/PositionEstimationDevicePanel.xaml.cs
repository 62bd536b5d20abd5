/*
 * Specializes the device panel with the Position Estimation title and, after the base template
 * setup, an IA port of 8888 written to both the property and the port text box.
 */
using System.Windows;
using System.Windows.Controls;
using OzHardwareSimulator.Common;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// Interaction logic for PositionEstimationDevicePanel.xaml
    /// </summary>
    public partial class PositionEstimationDevicePanel : BaseDevicePanel
    {
        public PositionEstimationDevicePanel()
        {
            InitializeComponent();
            this.TitleText = "Position Estimation";
        }

        public override void OnApplyTemplate()
        {
			base.OnApplyTemplate();
            this.IAPortText = 8888;
            this.IAPortTextBox.Text = "8888";
        }
    }
}
