/*
 * Screen device panel that holds two text lines in string dependency properties for the XAML view
 * to display. DisplayScreen replaces both lines at once. The constructor sets the title, and
 * OnApplyTemplate sets the port after the base template work.
 */
using System;
using System.Windows;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// ScreenDevicePanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ScreenDevicePanel : BaseDevicePanel
    {
        /// <summary>
        /// Both lines default to null until DisplayScreen is first called.
        /// </summary>
        public static readonly DependencyProperty Line1Property =
            DependencyProperty.Register("Line1", typeof(String), typeof(BaseDevicePanel), new PropertyMetadata(null));

        public static readonly DependencyProperty Line2Property =
            DependencyProperty.Register("Line2", typeof(String), typeof(BaseDevicePanel), new PropertyMetadata(null));

        public string Line1 
        { 
            get 
            {
                return (String)GetValue(Line1Property);
            }
            set 
            {
                SetValue(Line1Property, value);
            } 
        }

        public string Line2
        {
            get 
            {
                return (String)GetValue(Line2Property);
            }
            set
            {
                SetValue(Line2Property, value);
            }
        }

        public ScreenDevicePanel()
        {
            InitializeComponent();

            this.TitleText = "Screen";
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Mirrored into IAPortTextBox so the number and the shown text match.
            this.IAPortText = 3343;
            this.IAPortTextBox.Text = "3343";
        }

        /// <summary>
        /// Both lines are always overwritten, so passing null for one clears it rather than keeping
        /// the old text; Line1 is set before Line2.
        /// </summary>
        public void DisplayScreen(String line1, String line2)
        {
            this.Line1 = line1;
            this.Line2 = line2;
        }
    }
}
