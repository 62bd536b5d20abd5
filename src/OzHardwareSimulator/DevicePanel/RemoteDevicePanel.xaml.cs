/*
 * Remote device panel: the constructor sets its title, and the port is set once the control
 * template has been applied.
 */
using System.Windows;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// RemoteDevicePanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class RemoteDevicePanel : BaseDevicePanel
    {
        public RemoteDevicePanel()
        {
            InitializeComponent();

            this.TitleText = "Remote";
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Runs after base.OnApplyTemplate; the port is set as a number and mirrored into
            // IAPortTextBox so the number and the shown text match.
            this.IAPortText = 3338;
            this.IAPortTextBox.Text = "3338";
        }
    }
}
