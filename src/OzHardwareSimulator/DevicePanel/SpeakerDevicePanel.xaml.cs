/*
 * Plays a speaker packet as a visual beep: the panel's border turns red for the packet's duration,
 * then white. Each beep runs off the UI thread and stops early once a newer beep starts.
 */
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
        /// <summary>
        /// Sequence number of the latest beep; each running beep compares its own number against it
        /// to learn whether it has been superseded.
        /// </summary>
        int lastBeep = 0;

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
            // Interlocked gives concurrent packets distinct numbers, so a second packet taking 2
            // ends the first beep's loop.
            int beep = Interlocked.Increment(ref lastBeep);
            Action asyncPlayBeep = () => playBeep(speakerPacket.Frequency, speakerPacket.Duration, beep);

            asyncPlayBeep.BeginInvoke(null, null);
        }

        private void playBeep(int frequency, int duration, int beep)
        {
            long ticks = DateTime.UtcNow.Ticks;
            // Converts milliseconds to DateTime ticks (10,000 per millisecond): 500 ms gives
            // 5,000,000 ticks.
            long fixedDuration = duration * 10000;
            long diffTicks = DateTime.UtcNow.Ticks;
            while (diffTicks - ticks < fixedDuration)
            {
                // a newer beep takes the panel over
                if (beep != lastBeep)
                {
                    // Leaves the border red; the newer beep's own run sets it back to white.
                    return;
                }
                // The loop runs off the UI thread, so brush changes go through the border's
                // Dispatcher.
                this.SpeakerBorder.Dispatcher.BeginInvoke(
                    new ThreadStart(() =>
                    {
                        this.SpeakerBorder.Background = new SolidColorBrush(Colors.Red);
                    })
                    );
                
                // Elapsed time is checked only every 100 ms, so a beep can run up to one interval
                // past its duration.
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
