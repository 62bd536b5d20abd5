/*
 * Runs the simulator's world model beside the WPF window. The constructor joins each device it
 * creates to its panel, places the robot and starts two loops. A background thread moves the robot
 * from the motors device's latest command and feeds odometry, bearing, GPS and lidar from it. A
 * 100 ms dispatcher timer redraws the panels from that state on the thread that built Core. The
 * obstacle list is shared by the thread, AddObstacle and ResetObstacle, which all lock it; log
 * text from other threads reaches the log panel through its dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;
using OzHardwareSimulator.device;

namespace OzHardwareSimulator
{
    /// <summary>
    /// Joins each device to its panel, logs, and runs the simulated robot that the IA's motor commands drive.
    /// </summary>
    public class Core
    {
        public enum MessageLevel
        {
            Normal,
            Error
        }

        private List<SimulatedDevice> Devices { get; set; }
        private Robot Robot { get; set; }
        private LogDevicePanel LogPanel { get; set; }
        private GpsDevicePanel GpsPanel { get; set; }
        /// <summary>
        /// The devices kept in fields are the ones the simulation loop or the timer reads; the rest
        /// live only in Devices.
        /// </summary>
        private BearingDevice BearingDevice { get; set; }
        private GpsDevice GpsDevice { get; set; }
        private LidarDevice LidarDevice { get; set; }
        private LogDevice LogDevice { get; set; }
        private MotorsDevice MotorsDevice { get; set; }
        private OdoDevice OdoDevice { get; set; }
        private Thread SimulationThread { get; set; }
        private DispatcherTimer RefreshTimer { get; set; }

        public Core(MainWindow window)
        {
            LogPanel = window.LogPanel;
            GpsPanel = window.GpsPanel;
            BearingDevice = new BearingDevice();
            GpsDevice = new GpsDevice();
            LidarDevice = new LidarDevice();
            LogDevice = new LogDevice();
            MotorsDevice = new MotorsDevice();
            OdoDevice = new OdoDevice();

            // Join must run after the device fields are set, since those same instances are handed
            // to their panels.
            Devices = new List<SimulatedDevice>();
            Join(new AcceleroDevice(), window.AcceleroPanel);
            Join(new ActuatorDevice(), window.ActuatorPanel);
            Join(BearingDevice, window.BearingPanel);
            Join(new CameraDevice(), window.CameraPanel);
            Join(new FooDevice(), window.FooPanel);
            Join(GpsDevice, window.GpsPanel);
            Join(new GyroDevice(), window.GyroPanel);
            Join(new KeypadDevice(), window.KeypadPanel);
            Join(new LedDevice(), window.LedPanel);
            Join(LidarDevice, window.LidarPanel);
            Join(LogDevice, window.LogPanel);
            Join(MotorsDevice, window.MotorsPanel);
            Join(OdoDevice, window.OdoPanel);
            Join(new PositionEstimationDevice(), window.PositionEstimationPanel);
            Join(new RemoteDevice(), window.RemotePanel);
            Join(new ScreenDevice(), window.ScreenPanel);
            Join(new SpeakerDevice(), window.SpeakerPanel);
            Join(new WatchDogDevice(), window.WatchDogPanel);

            // A field of 6 m x 6 m on 600 x 600 pixels, a grid line every metre
            GpsPanel.setGridOrigin(600, 600, 600, 600, Common.Common.LAT_ORIGIN, Common.Common.LON_ORIGIN, 100);

            // The robot starts in the middle of the field, facing north
            Geo.LatLonPosition north = Geo.GetPointFromPointBearingAndDistance(Common.Common.LAT_ORIGIN, Common.Common.LON_ORIGIN, 0, 0.003);
            // 3 m north and then 3 m east of the grid origin (0.003 km each); SimulationTests
            // shows the origin is the field's south-west corner.
            Geo.LatLonPosition middle = Geo.GetPointFromPointBearingAndDistance(north.Lat, north.Lon, 90, 0.003);
            // 40 by 60: SimulationTests finds the wheels 20 cm aside and 30 cm ahead of or behind
            // the centre.
            Robot = new Robot(40, 60);
            Robot.SetRobotPosition(middle.Lat, middle.Lon, 0, DateTime.UtcNow);

            // Started only after Robot exists, because the loop reads it at once; as a background
            // thread it does not keep the process alive.
            SimulationThread = new Thread(SimulationThreadRun);
            SimulationThread.IsBackground = true;
            SimulationThread.Start();

            // A DispatcherTimer ticks on the dispatcher of the thread that builds Core, so the
            // panels are touched from their own thread.
            RefreshTimer = new DispatcherTimer();
            RefreshTimer.Interval = TimeSpan.FromMilliseconds(100);
            RefreshTimer.Tick += RefreshTimer_Tick;
            RefreshTimer.Start();
        }

        private void Join(SimulatedDevice device, BaseDevicePanel panel)
        {
            device.Initialize(this, panel);
            Devices.Add(device);
        }

        #region Log

        /// <summary>
        /// Callable from any thread: the panel update is queued on the log panel's dispatcher and
        /// runs later.
        /// </summary>
        public void LogMessage(MessageLevel level, string message)
        {
            LogPanel.Dispatcher.BeginInvoke(new ThreadStart(delegate
            {
                LogPanel.AddLogElement(DateTime.Now, message, level == MessageLevel.Error ? Colors.Red : Colors.Black);
            }));
        }

        #endregion

        #region Obstacles

        public void AddObstacle(string name, List<Geo.LatLonPosition> points)
        {
            LidarDevice.Obstacle obstacle = new LidarDevice.Obstacle();
            obstacle.Name = name;
            obstacle.Points = points;
            obstacle.ComputeCenter();
            // Locked because the simulation loop casts lidar rays over this list.
            lock (LidarDevice.Obstacles)
            {
                LidarDevice.Obstacles.Add(obstacle);
            }
            GpsPanel.DrawObstacles(LidarDevice.Obstacles);
        }

        public void ResetObstacle()
        {
            lock (LidarDevice.Obstacles)
            {
                LidarDevice.Obstacles.Clear();
            }
        }

        #endregion

        #region Simulation

        private void SimulationThreadRun()
        {
            // Elapsed time comes from the real clock rather than the nominal heartbeat, so a late
            // wake-up moves the robot further.
            DateTime lastStep = DateTime.UtcNow;
            // MinValue makes the first pass compute a lidar packet at once.
            DateTime lastLidar = DateTime.MinValue;

            while (true)
            {
                Thread.Sleep((int)Common.Common.SIMULATION_HEARTBEAT_DURATION_MS);
                DateTime now = DateTime.UtcNow;

                MotorsCommandPacket command = MotorsDevice.CurrentPacket;
                if (command != null)
                {
                    Robot.Move(command.LCM, command.RCM, (now - lastStep).TotalMilliseconds);
                }
                // Updated even without a command, so the first command moves the robot only for
                // the last heartbeat, not for all the idle time before it.
                lastStep = now;

                OdoDevice.ManageMovement(Robot);
                BearingDevice.Bearing = Robot.Bearing;
                BearingDevice.BearingTime = now;

                // The GPS position follows the robot only while the GPS device's simulation is
                // started.
                if (GpsDevice.SimulationStatus == SimulationStatusEnum.Start)
                {
                    GpsDevice.LastHardwarePacket.Lat = Robot.RobotCenterPosition.Lat;
                    GpsDevice.LastHardwarePacket.Lon = Robot.RobotCenterPosition.Lon;
                }

                lock (LidarDevice.Obstacles)
                {
                    // Lidar scans run at their own period, and inside the lock so the obstacles
                    // cannot change during ray casting.
                    if (LidarDevice.SimulationStatus == SimulationStatusEnum.Start
                        && (now - lastLidar).TotalMilliseconds >= Common.Common.SIMULATION_COMPUTE_LIDAR_RESOLVING_DURATION_MS)
                    {
                        LidarDevice.LastPacketDevice = LidarDevice.GetLidarPacketFrom(Robot.LidarPosition.Lat, Robot.LidarPosition.Lon, Robot.Bearing);
                        lastLidar = now;
                    }

                    // When ManageDestroy returns true the obstacles are redrawn; the redraw is
                    // queued to the GPS panel's dispatcher because this loop runs off the UI
                    // thread.
                    if (LidarDevice.ManageDestroy(Robot))
                    {
                        GpsPanel.Dispatcher.BeginInvoke(new ThreadStart(delegate
                        {
                            GpsPanel.DrawObstacles(LidarDevice.Obstacles);
                        }));
                    }
                }
            }
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            foreach (SimulatedDevice device in Devices)
            {
                device.RefreshPanel();
            }

            GpsPanel.SetRobotPosition(Robot);
            LidarPacket lidarPacket = LidarDevice.LastPacketDevice;
            if (lidarPacket != null)
            {
                GpsPanel.DrawLidarRays(Robot, lidarPacket);
            }
            MotorsCommandPacket command = MotorsDevice.CurrentPacket;
            // The flag is false only while the summed wheel commands are negative; for example,
            // LCM -20 and RCM 10 give -10.
            GpsPanel.TracePath(GpsDevice.LastHardwarePacket, command == null || command.LCM + command.RCM >= 0);

            // Listing and clearing under one lock means a log packet added by another thread
            // between the two steps is not lost.
            lock (LogDevice.ListLocker)
            {
                foreach (LogPacket packet in LogDevice.LogPacketList)
                {
                    LogPanel.AddLogElement(packet.Time, packet.Message, Colors.Black);
                }
                LogDevice.LogPacketList.Clear();
            }
        }

        #endregion
    }
}
