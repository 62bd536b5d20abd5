/*
 * Holds shared settings for the simulator: capacity limits for queues and list boxes, periods for
 * the simulation loops, a geographic origin, motor model factors, and the status types and named
 * device instances used across the program. Every setting is a public static field rather than a
 * const, so its value is read at run time and any code may assign it.
 */
using System.Collections.Concurrent;
using System.Windows.Controls;

namespace OzHardwareSimulator.Common
{
    public class Common
    {
        #region Const

        public static int MAX_QUEUE_CAPACITY = 2048;
        public static int MAX_LISTBOX_VISIBLE_LINES = 512;
        /// <summary>
        /// All four periods are in milliseconds. A 20 ms heartbeat gives 50 beats per second, and
        /// the 1000 ms odometry period spans 50 such beats.
        /// </summary>
        public static long SIMULATION_HEARTBEAT_DURATION_MS = 20;
        public static long SIMULATION_ODO_RESOLVING_DURATION_MS = 1000;
        public static long SIMULATION_COMPUTE_LIDAR_RESOLVING_DURATION_MS = 50;
        public static long SIMULATION_COMPUTE_POSITION_DURATION_MS = 15;

        //Average Latitude and Longitude of sector where the robot should be
        public static double LAT_ORIGIN = 43.563246; // nord
        public static double LON_ORIGIN = 1.491751;

        public static double TIME_TO_TICK_12_AT_MAX_SPEED_IN_MS = 1817;

        public static double MOTORS_MODEL_DISTANCE_FACTOR = 2.95110294117647;

        public static double MOTORS_MODEL_DEGREE_FACTOR = 1.61953727506427;

        //DO NOT MODIFY
        public static double LENGTH_RUN_BY_WHEEL_IN_ONE_ODO_TICK_IN_CM = 6.465;
        #endregion
    }

    /// <summary>
    /// Disconnected is the zero value, so a field of this type that is never assigned reads
    /// Disconnected.
    /// </summary>
    public enum ConnectionStatusEnum
    {
        Disconnected,
        Disconnecting,
        Connecting,
        Connected,
        Error
    }

    /// <summary>
    /// Start is the zero value, so a field of this type that is never assigned reads Start, not
    /// Stop.
    /// </summary>
    public enum SimulationStatusEnum
    {
        Start,
        Starting,
        Stop,
        Stopping
    }

    /// <summary>
    /// A class with static instances is used in place of an enum so that each device carries a
    /// display name. Equals is not overridden, so two instances compare equal only when they are
    /// the same object, and a new instance built with an existing name does not equal the static
    /// one.
    /// </summary>
    public class SimulatedDeviceEnum
    {
        /// <summary>
        /// Name has a public setter, so renaming one of the shared static instances changes it for
        /// every holder of that reference.
        /// </summary>
        public string Name { get; set; }

        public SimulatedDeviceEnum(string name)
        {
            Name = name;
        }

        #region FOO

        public static SimulatedDeviceEnum FOO_DEVICE = new SimulatedDeviceEnum("Foo");

        #endregion

        #region DaughterBoard 

        public static SimulatedDeviceEnum GPS_DEVICE = new SimulatedDeviceEnum("GPS");

        public static SimulatedDeviceEnum BEARING_DEVICE = new SimulatedDeviceEnum("Bearing");

        public static SimulatedDeviceEnum CAMERA_DEVICE = new SimulatedDeviceEnum("Camera");

        public static SimulatedDeviceEnum REMOTE_CONTROL_DEVICE = new SimulatedDeviceEnum("Remote Control");

        public static SimulatedDeviceEnum GSM_DEVICE = new SimulatedDeviceEnum("GSM");

        public static SimulatedDeviceEnum ODOMETRICS_DEVICE = new SimulatedDeviceEnum("Odometrics");

        public static SimulatedDeviceEnum MOTORS_DEVICE = new SimulatedDeviceEnum("Motors");

        public static SimulatedDeviceEnum LIDAR_DEVICE = new SimulatedDeviceEnum("Lidar");

        public static SimulatedDeviceEnum CAPTURE_DEVICE = new SimulatedDeviceEnum("Capture");

        public static SimulatedDeviceEnum REAR_DEVICE = new SimulatedDeviceEnum("Rear Device");

        #endregion

        #region MotherBoard

        public static SimulatedDeviceEnum ACCELEROMETER_DEVICE = new SimulatedDeviceEnum("Accelerometer");

        public static SimulatedDeviceEnum GYROSCOPE_DEVICE = new SimulatedDeviceEnum("Gyroscope");

        public static SimulatedDeviceEnum BATTERY_DEVICE = new SimulatedDeviceEnum("Battery");

        public static SimulatedDeviceEnum WATCHDOG_DEVICE = new SimulatedDeviceEnum("WatchDog");

        public static SimulatedDeviceEnum LOGS_DEVICE = new SimulatedDeviceEnum("Logs");

        public static SimulatedDeviceEnum ACTUATOR_DEVICE = new SimulatedDeviceEnum("Actuator");

        public static SimulatedDeviceEnum POSITION_ESTIMATION_DEVICE = new SimulatedDeviceEnum("Position Estimation");

        #endregion

        #region Globals

        public static SimulatedDeviceEnum KEYPAD_DEVICE = new SimulatedDeviceEnum("Keypad");

        public static SimulatedDeviceEnum LED_DEVICE = new SimulatedDeviceEnum("Led");

        public static SimulatedDeviceEnum SCREEN_DEVICE = new SimulatedDeviceEnum("Screen");

        public static SimulatedDeviceEnum SPEAKER_DEVICE = new SimulatedDeviceEnum("Speaker");

        #endregion

    }
}
