/*
 * Keeps a newest-first, capped log of timestamped, colored messages for a list box. The
 * constructor binds the list box to LogElementList, so each insert or removal that AddLogElement
 * makes shows up without further calls.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using OzHardwareSimulator.Common;

#endregion

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// Interaction logic for LogDevicePanel.xaml
    /// </summary>
    public partial class LogDevicePanel
    {
        #region Log Element

        public class LogElement
        {
            public LogElement(string ts, string trace, SolidColorBrush color)
            {
                this.Ts = ts;
                this.Trace = trace;
                this.Color = color;
            }

            public string Ts { get; set; }

            public string Trace { get; set; }

            public SolidColorBrush Color { get; set; }
        }
        #endregion

        #region Data Members
        public static Object LogLocker = new Object();
        public ObservableCollection<LogElement> LogElementList = new ObservableCollection<LogElement>();
        #endregion

        #region Constructor
        public LogDevicePanel()
        {
            InitializeComponent();
            TitleText = "Log";
            LogDeviceLB.ItemsSource = LogElementList;
        }
        #endregion

        #region Public Functions
        public void AddLogElement(DateTime time, string message, Color color)
        {
             // Formats the time as yyyy/MM/dd HH:mm:ss; the quoted slashes stay literal whatever
             // the culture's date separator is.
             var ts = string.Format("{0:yyyy'/'MM'/'dd}", time) + " " + string.Format("{0:HH:mm:ss}", time);

            // Inserting at index 0 puts the newest message first, so the oldest one is always at
            // the end.
            LogElementList.Insert(0, new LogElement(ts, message, new SolidColorBrush(color)));

            // Each call adds exactly one entry, so removing a single item from the end brings the
            // count back down to the limit.
            if (LogElementList.Count > Common.Common.MAX_LISTBOX_VISIBLE_LINES)
            {
                LogElementList.RemoveAt(LogElementList.Count - 1);
            }

            // Selecting index 0 highlights the entry that was just added.
            LogDeviceLB.SelectedIndex = 0;
        }
        #endregion
    }
}
