/*
 * Accelero device panel: the constructor sets its title, and the port is set once the control
 * template has been applied.
 */
using System.Windows;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// AcceleroDevicePanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AcceleroDevicePanel : BaseDevicePanel
    {
        public AcceleroDevicePanel()
        {
            InitializeComponent();

            this.TitleText = "Accelero";
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Runs after base.OnApplyTemplate; the port is set as a number and mirrored into
            // IAPortTextBox so the stored value and the shown text match.
            this.IAPortText = 3339;
            this.IAPortTextBox.Text = "3339";
        }
    }
}
