/*
 * Sets up a watchdog panel that exposes four hardware readings as dependency properties for
 * binding: a clock time, two long counts and a byte-sized CPU usage. Each reading keeps a typed
 * default until a value is set. The constructor only loads the markup and sets the title.
 */
using System.Windows;

namespace OzHardwareSimulator.DevicePanel
{
    public partial class WatchDogDevicePanel
    {
        #region Data members & Properties

        /// <summary>
        /// The default of DateTime.MinValue stands until a clock value arrives.
        /// </summary>
        public static readonly DependencyProperty HardwareClockProperty =
           DependencyProperty.Register("HardwareClock", typeof(System.DateTime), typeof(WatchDogDevicePanel), new PropertyMetadata(System.DateTime.MinValue));

        public System.DateTime HardwareClock
        {
            get
            {
                return (System.DateTime)GetValue(HardwareClockProperty);
            }

            set
            {
                SetValue(HardwareClockProperty, value);
            }
        }

        /// <summary>
        /// The default is written as 0L so that its type matches the registered long type. WPF
        /// rejects a default value whose type differs from the property type, so a plain int 0
        /// would fail registration.
        /// </summary>
        public static readonly DependencyProperty HardwareFreeMemoryProperty =
            DependencyProperty.Register("HardwareFreeMemory", typeof(long), typeof(WatchDogDevicePanel), new PropertyMetadata(0L));

        public long HardwareFreeMemory
        {
            get
            {
                return (long)GetValue(HardwareFreeMemoryProperty);
            }

            set
            {
                SetValue(HardwareFreeMemoryProperty, value);
            }
        }

        /// <summary>
        /// Registered under the name HardwareFreeHd, matching the wrapper property rather than the
        /// field's HD casing.
        /// </summary>
        public static readonly DependencyProperty HardwareFreeHDProperty =
            DependencyProperty.Register("HardwareFreeHd", typeof(long), typeof(WatchDogDevicePanel), new PropertyMetadata(0L));

        public long HardwareFreeHd
        {
            get
            {
                return (long)GetValue(HardwareFreeHDProperty);
            }

            set
            {
                SetValue(HardwareFreeHDProperty, value);
            }
        }

        /// <summary>
        /// The default is cast to byte for the same type-matching reason. The byte type also limits
        /// usage values to the range 0–255.
        /// </summary>
        public static readonly DependencyProperty HardwareCpuUsageProperty =
           DependencyProperty.Register("HardwareCpuUsage", typeof(byte), typeof(WatchDogDevicePanel), new PropertyMetadata((byte)0));

        public byte HardwareCpuUsage
        {
            get
            {
                return (byte) GetValue(HardwareCpuUsageProperty);
            }

            set
            {
                SetValue(HardwareCpuUsageProperty, value);
            }
        }
        #endregion

        public WatchDogDevicePanel()
        {
            InitializeComponent();
            TitleText = "WatchDog";
        }
    }
}
