using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;
using OzHardwareSimulator.device;

namespace OzHardwareSimulator
{
    /// <summary>
    /// Joins each device to its panel, logs, and keeps the field's obstacles.
    /// </summary>
    public class Core
    {
        public enum MessageLevel
        {
            Normal,
            Error
        }

        private LogDevicePanel LogPanel { get; set; }
        private GpsDevicePanel GpsPanel { get; set; }
        private LidarDevice LidarDevice { get; set; }

        public Core(MainWindow window)
        {
            LogPanel = window.LogPanel;
            GpsPanel = window.GpsPanel;
            LidarDevice = new LidarDevice();

            new AcceleroDevice().Initialize(this, window.AcceleroPanel);
            new ActuatorDevice().Initialize(this, window.ActuatorPanel);
            new BearingDevice().Initialize(this, window.BearingPanel);
            new CameraDevice().Initialize(this, window.CameraPanel);
            new FooDevice().Initialize(this, window.FooPanel);
            new GpsDevice().Initialize(this, window.GpsPanel);
            new GyroDevice().Initialize(this, window.GyroPanel);
            new KeypadDevice().Initialize(this, window.KeypadPanel);
            new LedDevice().Initialize(this, window.LedPanel);
            LidarDevice.Initialize(this, window.LidarPanel);
            new LogDevice().Initialize(this, window.LogPanel);
            new MotorsDevice().Initialize(this, window.MotorsPanel);
            new OdoDevice().Initialize(this, window.OdoPanel);
            new PositionEstimationDevice().Initialize(this, window.PositionEstimationPanel);
            new RemoteDevice().Initialize(this, window.RemotePanel);
            new ScreenDevice().Initialize(this, window.ScreenPanel);
            new SpeakerDevice().Initialize(this, window.SpeakerPanel);
            new WatchDogDevice().Initialize(this, window.WatchDogPanel);

            // A field of 6 m x 6 m on 600 x 600 pixels, a grid line every metre
            GpsPanel.setGridOrigin(600, 600, 600, 600, Common.Common.LAT_ORIGIN, Common.Common.LON_ORIGIN, 100);
        }

        public void LogMessage(MessageLevel level, string message)
        {
            LogPanel.Dispatcher.BeginInvoke(new ThreadStart(delegate
            {
                LogPanel.AddLogElement(DateTime.Now, message, level == MessageLevel.Error ? Colors.Red : Colors.Black);
            }));
        }

        public void AddObsctacle(string name, List<Geo.LatLonPosition> points)
        {
            LidarDevice.Obstacle obstacle = new LidarDevice.Obstacle();
            obstacle.Name = name;
            obstacle.Points = points;
            obstacle.ComputeCenter();
            lock (LidarDevice.Obstacles)
            {
                LidarDevice.Obstacles.Add(obstacle);
            }
            GpsPanel.DrawObstacles(LidarDevice.Obstacles);
        }

        public void ResetObsctacle()
        {
            lock (LidarDevice.Obstacles)
            {
                LidarDevice.Obstacles.Clear();
            }
        }
    }
}
