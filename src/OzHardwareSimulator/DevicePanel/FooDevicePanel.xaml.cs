/*
 * Builds the panel from its markup and then sets its title text to Foo.
 */
namespace OzHardwareSimulator.DevicePanel
{
    public partial class FooDevicePanel
    {
        public FooDevicePanel()
        {
            InitializeComponent();
            TitleText = "Foo";
        }
    }
}
