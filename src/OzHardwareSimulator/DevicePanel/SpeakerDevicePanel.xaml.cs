using System;
using NaioProtocolCodec.Packet;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// Interaction logic for SpeakerDevicePanel.xaml
    /// </summary>
    public partial class SpeakerDevicePanel : BaseDevicePanel 
    {
        bool newBeep = false;

        public SpeakerDevicePanel()
        {
            InitializeComponent();
            this.TitleText = "Speaker";
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.IAPortText = 3344;
            this.IAPortTextBox.Text = "3344";
        }

        public void DoBeep(SpeakerPacket speakerPacket)
        {
            newBeep = true;
            Action asyncPlayBeep = () => playBeep(speakerPacket.Frequency, speakerPacket.Duration);

            asyncPlayBeep.BeginInvoke(null, null);
        }

        private void playBeep(int frequency, int duration)
        {
            newBeep = false;
            long ticks = DateTime.UtcNow.Ticks;
            long fixedDuration = duration * 10000;
            long diffTicks = DateTime.UtcNow.Ticks;
            while (diffTicks - ticks < fixedDuration)
            {
                this.SpeakerBorder.Dispatcher.BeginInvoke(
                    new ThreadStart(() =>
                    {
                        this.SpeakerBorder.Background = new SolidColorBrush(Colors.Red);
                    })
                    );
                
                if (newBeep)
                {
                    break;
                }
                Thread.Sleep(100);

                diffTicks = DateTime.UtcNow.Ticks;
            }
            this.SpeakerBorder.Dispatcher.BeginInvoke(
                    new ThreadStart(() =>
                    {
                        this.SpeakerBorder.Background = new SolidColorBrush(Colors.White);
                    })
                    );
        }
    }
}
