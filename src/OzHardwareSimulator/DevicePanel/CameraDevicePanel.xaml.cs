/*
 * Camera device panel that turns the raw pixel buffer of a CameraPacket into a WPF bitmap and
 * shows it with the packet's timestamp. DisplayImage ignores a null packet and catches any failure
 * while building the bitmap, writing only the exception message to the console.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using NaioProtocolCodec.Packet;
using System;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// CameraDevicePanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CameraDevicePanel : BaseDevicePanel
    {
        public CameraDevicePanel()
        {
            InitializeComponent();

            this.TitleText = "Camera";
        }

        public void DisplayImage(CameraPacket packet)
        {
            try
            {
                if (packet != null)
                {
                    // A new 96 DPI Rgb24 bitmap is built for each packet, so a change in frame
                    // size needs no special handling.
                    WriteableBitmap wb = new WriteableBitmap(packet.Width, packet.Height, 96.0, 96.0, System.Windows.Media.PixelFormats.Rgb24, null);
                    // Rgb24 uses 3 bytes per pixel, so the stride is Width * 3; a 640-pixel row
                    // takes 1920 bytes, and RawImage must hold at least stride * Height bytes or
                    // WritePixels throws.
                    wb.WritePixels(new Int32Rect(0, 0, packet.Width, packet.Height), packet.RawImage, packet.Width * 3, 0);
                    this.CameraImage.Source = wb;
                    // The quoted slashes are literal, so the date always reads year/month/day
                    // whatever the culture's date separator; the time is 24-hour with milliseconds
                    // after a final colon.
                    this.TsTextBox.Text = packet.Time.ToString("yyyy'/'MM'/'dd") + " " + packet.Time.ToString("HH:mm:ss:fff");
                }
            }
            catch (Exception e)
            {
                // On failure the previous image and timestamp stay on screen.
                Console.WriteLine(e.Message);
            }
        }
           
    }
}
