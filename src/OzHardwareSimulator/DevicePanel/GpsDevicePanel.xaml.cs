/*
 * Drives a WPF panel that shows a simulated GPS device on two GMap.NET maps and on a pixel canvas.
 * setGridOrigin must run first: it sets up the Geo grid context, draws the grid and adds the zone
 * markers, and the canvas drawing methods then use Geo to turn lat/lon into canvas pixels.
 * Incoming GPS packets update the bound dependency properties and, in trace mode, the robot
 * markers. SetRobotPosition stores the latest robot, and TracePath reads that stored robot to
 * leave dots behind it. Lidar rays, obstacles and trace dots each keep their shapes in a list, so
 * each set can be removed from the canvas apart from the grid.
 */
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.device;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// Logique d'interaction pour GpsDevicePanel.xaml
    /// </summary>
    public partial class GpsDevicePanel : BaseDevicePanel
    {
        /// <summary>
        /// Holds one map provider for binding and raises PropertyChanged only when a different
        /// provider instance is assigned, so setting the same provider again does not refresh bound
        /// targets.
        /// </summary>
        public sealed class MapProvidersHelper : INotifyPropertyChanged
        {
            private GMapProvider _provider;
            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged(string info)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }


            public GMapProvider MapProvider
            {
                get
                {
                    return _provider;
                }
                set
                {
                    // A reference check, not Equals, so only a new provider object counts as a
                    // change.
                    if (object.ReferenceEquals(value, _provider))
                    {
                        return;
                    }
                    _provider = value;
                    this.NotifyPropertyChanged("MapProvider");
                }
            }
        }

        /// <summary>
        /// Starts on the OpenStreetMap provider, so bindings to MyMapProvidersHelper.MapProvider
        /// have a value before any choice is made.
        /// </summary>
        private MapProvidersHelper _mapProvidersHelper = new MapProvidersHelper() { MapProvider = OpenStreetMapProvider.Instance };

        // Dependency properties
        public static readonly DependencyProperty GpsTimeProperty =
            DependencyProperty.Register("GpsTime", typeof(DateTime), typeof(GpsDevicePanel), new PropertyMetadata(DateTime.MinValue));

        /// <summary>
        /// Each registration gives a neutral default (0.0, a zero fix byte, null), so bindings show
        /// these values until the first packet arrives. GpsTime starts at DateTime.MinValue.
        /// </summary>
        public static readonly DependencyProperty GpsLatProperty =
                DependencyProperty.Register("GpsLat", typeof(double), typeof(GpsDevicePanel), new PropertyMetadata(0.0));

        public static readonly DependencyProperty GpsLonProperty =
                DependencyProperty.Register("GpsLon", typeof(double), typeof(GpsDevicePanel), new PropertyMetadata(0.0));

        public static readonly DependencyProperty GpsAltProperty =
                DependencyProperty.Register("GpsAlt", typeof(double), typeof(GpsDevicePanel), new PropertyMetadata(0.0));

        public static readonly DependencyProperty GpsFixProperty =
                DependencyProperty.Register("GpsFix", typeof(byte), typeof(GpsDevicePanel), new PropertyMetadata((byte)0));

        public static readonly DependencyProperty GMapProviderProperty =
                DependencyProperty.Register("GMapProvider", typeof(GMapProvider), typeof(GpsDevicePanel), new PropertyMetadata(null));

        public static readonly DependencyProperty ToogleTraceButtonTextProperty =
                DependencyProperty.Register("ToogleTraceButtonText", typeof(string), typeof(GpsDevicePanel), new PropertyMetadata(null));


        /// <summary>
        /// Wrappers over the dependency properties, so XAML bindings see each change that
        /// RefreshGps or RefreshGpsPosition makes.
        /// </summary>
        public DateTime GpsTime { get { return (DateTime)GetValue(GpsTimeProperty); } set { SetValue(GpsTimeProperty, value); } }
        public double GpsLat { get { return (double)GetValue(GpsLatProperty); } set { SetValue(GpsLatProperty, value); } }
        public double GpsLon { get { return (double)GetValue(GpsLonProperty); } set { SetValue(GpsLonProperty, value); } }
        public double GpsAlt { get { return (double)GetValue(GpsAltProperty); } set { SetValue(GpsAltProperty, value); } }
        public byte GpsFix { get { return (byte)GetValue(GpsFixProperty); } set { SetValue(GpsFixProperty, value); } }
        public GMapProvider GMapProvider { get { return (GMapProvider)GetValue(GMapProviderProperty); } set { SetValue(GMapProviderProperty, value); } }

        public string ToogleTraceButtonText { get { return (string)GetValue(ToogleTraceButtonTextProperty); } set { SetValue(ToogleTraceButtonTextProperty, value); } }

        //PropertyChanged Event
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only by the MyMapProvidersHelper setter. Changes to the dependency properties are
        /// reported by WPF's own property system instead.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public MapProvidersHelper MyMapProvidersHelper
        {
            get
            {
                return _mapProvidersHelper;
            }
            set
            {
                // Same reference rule as the nested helper: assigning the current instance again
                // sends no notification.
                if (object.ReferenceEquals(value, _mapProvidersHelper))
                {
                    return;
                }
                _mapProvidersHelper = value;
                this.NotifyPropertyChanged("MyMapProvidersHelper");
            }
        }

        /// <summary>
        /// Gates both the dot drawing in TracePath and the marker moves in RefreshGps. The trace
        /// button toggles it.
        /// </summary>
        public bool TraceModeEnabled { get; set; }
        public GMapMarker RobotMarkerMain { get; set; }
        public GMapMarker RobotMarkerLocal { get; set; }
        public GMapMarker ZoneMarkerMain { get; set; }
        public GMapMarker ZoneMarkerLocal { get; set; }
        public Polygon RobotPolygon { get; set; }
        /// <summary>
        /// Trace dots added to MainCanvas, kept here so ClearTraceButton_Click can remove exactly
        /// these shapes and leave the grid and the robot in place.
        /// </summary>
        public List<Ellipse> pathList { get; set; }
        public List<Polygon> ObstacleLineList { get; set; }
        public List<Line> GridLineList { get; set; }
        public List<Line> LidarLineList { get; set; }
        public double RobotPixelX { get; set; }
        public double RobotPixelY { get; set; }
        public double RobotBearing { get; set; }
        public Image OzSmall { get; set; }
        /// <summary>
        /// Set by SetRobotPosition and read by TracePath, so the trace always uses the most
        /// recently drawn robot rather than the packet passed in.
        /// </summary>
        public Robot LastRobot { get; set; }
        /// <summary>
        /// Diameter in pixels of the wheel dots. Positions subtract DOT_SIZE / 2.0, so each dot is
        /// centred on its wheel.
        /// </summary>
        private static int DOT_SIZE = 3;
        private static int CENTER_DOT_SIZE = 4;

        /// <summary>
        /// Public lock object guarding LidarLineList and the ray shapes on the canvas while
        /// DrawLidarRays rebuilds them.
        /// </summary>
        public object LidarRayLocker = new object();

        public GpsDevicePanel()
        {
            InitializeComponent();
            TitleText = "GPS";
            ObstacleLineList = new List<Polygon>();
            GridLineList = new List<Line>();
            LidarLineList = new List<Line>();
            pathList = new List<Ellipse>();
            OzSmall = new Image();
            // Relative pack URI, so the image is loaded from the OzHardwareSimulator assembly's
            // resources.
            OzSmall.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/OzHardwareSimulator;component/Image/OzSmall.png", UriKind.Relative));
            // Set maps
            MainMap.Manager.Mode = GMap.NET.AccessMode.ServerOnly;
            // Both maps use ServerOnly access, so tiles come from the provider's server each time
            // and no local tile cache is read.
            MainMap.MapProvider = GMapProviders.OpenStreetMap; // choose your provider here
            MainMap.Zoom = 17;
            MainMap.MaxZoom = 18;
            MainMap.MinZoom = 1;
            MainMap.ShowCenter = false;

            LocalMap.Manager.Mode = GMap.NET.AccessMode.ServerOnly;
            LocalMap.MapProvider = GMapProviders.OpenStreetMap; // choose your provider here
            LocalMap.Zoom = 17;
            LocalMap.MaxZoom = 18;
            LocalMap.MinZoom = 1;
            LocalMap.ShowCenter = false;

            MapProviderCB.ItemsSource = GMapProviders.List;
            // Selects the second entry of GMapProviders.List in the combo box. The provider on
            // both maps follows the combo box only through MapProviderCB_SelectionChanged.
            MapProviderCB.SelectedIndex = 1;

            // Both maps start centred on the shared origin constants in Common.Common.
            MainMap.Position = new GMap.NET.PointLatLng(Common.Common.LAT_ORIGIN, Common.Common.LON_ORIGIN);
            LocalMap.Position = new GMap.NET.PointLatLng(Common.Common.LAT_ORIGIN, Common.Common.LON_ORIGIN);

            ToogleTraceButtonText = "Start Trace";
            TraceModeEnabled = false;

            // GpsLat and GpsLon still hold their 0.0 defaults here, so the marker starts at 0,0
            // until RefreshGps moves it in trace mode.
            RobotMarkerMain = new GMapMarker(new GMap.NET.PointLatLng(GpsLat, GpsLon));
            Ellipse markerMain1 = new Ellipse();
            markerMain1.Height = 8;
            markerMain1.Width = 8;
            markerMain1.Fill = Brushes.Red;
            RobotMarkerMain.Shape = markerMain1;
            // An offset of minus half the 8-pixel size centres the dot on the position. The local
            // marker below uses -1 for its 2-pixel dot in the same way.
            RobotMarkerMain.Offset = new Point(-4, -4);
            MainMap.Markers.Add(RobotMarkerMain);

            RobotMarkerLocal = new GMapMarker(new GMap.NET.PointLatLng(GpsLat, GpsLon));
            Ellipse markerLocal1 = new Ellipse();
            markerLocal1.Height = 2;
            markerLocal1.Width = 2;
            markerLocal1.Fill = Brushes.Red;
            RobotMarkerLocal.Shape = markerLocal1;
            RobotMarkerLocal.Offset = new Point(-1, -1);
            LocalMap.Markers.Add(RobotMarkerLocal);

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Sets the port value and the text box to the same number, so the two agree once the
            // template has been applied.
            IAPortText = 3334;
            IAPortTextBox.Text = "3334";
        }

        /// <summary>
        /// Only recentres LocalMap on the packet position. MainMap and the markers are left
        /// unchanged.
        /// </summary>
        public void RefreshMap(GpsPacket packet)
        {
            LocalMap.Position = new GMap.NET.PointLatLng(packet.Lat, packet.Lon);
        }

        /// <summary>
        /// Draws only when trace mode is on and a robot has already been stored by
        /// SetRobotPosition. The packet argument is not read: all positions come from LastRobot.
        /// Each call adds five shapes: a blue 4-pixel centre dot and one dot per wheel, brown when
        /// forward is true and black when reversing.
        /// </summary>
        public void TracePath(GpsPacket packet, bool forward)
        {
            if (TraceModeEnabled == true)
            {
                if (LastRobot != null)
                {
                    Geo.XYPosition pixel = Geo.GetPixelFromLatLon(LastRobot.RobotCenterPosition.Lat, LastRobot.RobotCenterPosition.Lon);
                    Ellipse el = new Ellipse();
                    el.Height = CENTER_DOT_SIZE;
                    el.Width = CENTER_DOT_SIZE;
                    el.Fill = Brushes.Blue;
                    MainCanvas.Children.Add(el);
                    // With CENTER_DOT_SIZE = 4 the integer division gives 2, so a centre at pixel
                    // (100, 50) places the dot's top-left corner at (98, 48).
                    Canvas.SetLeft(el, pixel.X - (CENTER_DOT_SIZE / 2));
                    Canvas.SetTop(el, pixel.Y - (CENTER_DOT_SIZE / 2));
                    // Each dot is added to pathList as well as the canvas, so Clear Trace can find
                    // and remove it.
                    pathList.Add(el);


                    Geo.XYPosition pixelFrontLeft = Geo.GetPixelFromLatLon(LastRobot.FrontLeftWheelPosition.Lat, LastRobot.FrontLeftWheelPosition.Lon);
                    Geo.XYPosition pixelFrontRight = Geo.GetPixelFromLatLon(LastRobot.FrontRightWheelPosition.Lat, LastRobot.FrontRightWheelPosition.Lon);
                    Geo.XYPosition pixelRearLeft = Geo.GetPixelFromLatLon(LastRobot.RearLeftWheelPosition.Lat, LastRobot.RearLeftWheelPosition.Lon);
                    Geo.XYPosition pixelRearRight = Geo.GetPixelFromLatLon(LastRobot.RearRightWheelPosition.Lat, LastRobot.RearRightWheelPosition.Lon);

                    Brush brush = Brushes.Brown;
                    if (forward == false)
                    {
                        brush = Brushes.Black;
                    }


                    Ellipse ellipseFL = new Ellipse();
                    ellipseFL.Height = DOT_SIZE;
                    ellipseFL.Width = DOT_SIZE;
                    ellipseFL.Fill = brush;
                    MainCanvas.Children.Add(ellipseFL);
                    Canvas.SetLeft(ellipseFL, pixelFrontLeft.X - (DOT_SIZE / 2.0));
                    Canvas.SetTop(ellipseFL, pixelFrontLeft.Y - (DOT_SIZE / 2.0));
                    pathList.Add(ellipseFL);

                    Ellipse ellipseFR = new Ellipse();
                    ellipseFR.Height = DOT_SIZE;
                    ellipseFR.Width = DOT_SIZE;
                    ellipseFR.Fill = brush;
                    MainCanvas.Children.Add(ellipseFR);
                    Canvas.SetLeft(ellipseFR, pixelFrontRight.X - (DOT_SIZE / 2.0));
                    Canvas.SetTop(ellipseFR, pixelFrontRight.Y - (DOT_SIZE / 2.0));
                    pathList.Add(ellipseFR);

                    Ellipse ellipseRL = new Ellipse();
                    ellipseRL.Height = DOT_SIZE;
                    ellipseRL.Width = DOT_SIZE;
                    ellipseRL.Fill = brush;
                    MainCanvas.Children.Add(ellipseRL);
                    Canvas.SetLeft(ellipseRL, pixelRearLeft.X - (DOT_SIZE / 2.0));
                    Canvas.SetTop(ellipseRL, pixelRearLeft.Y - (DOT_SIZE / 2.0));
                    pathList.Add(ellipseRL);

                    Ellipse ellipseRR = new Ellipse();
                    ellipseRR.Height = DOT_SIZE;
                    ellipseRR.Width = DOT_SIZE;
                    ellipseRR.Fill = brush;
                    MainCanvas.Children.Add(ellipseRR);
                    Canvas.SetLeft(ellipseRR, pixelRearRight.X - (DOT_SIZE / 2.0));
                    Canvas.SetTop(ellipseRR, pixelRearRight.Y - (DOT_SIZE / 2.0));
                    pathList.Add(ellipseRR);
                }
            }

        }

        /// <summary>
        /// Updates only the bound display values, stamping GpsTime with the local UTC clock at
        /// receipt rather than a time from the packet. Unlike RefreshGps, it never moves the map
        /// markers.
        /// </summary>
        public void RefreshGpsPosition(GpsPacket packet)
        {
            GpsTime = DateTime.UtcNow;
            GpsLat = packet.Lat;
            GpsLon = packet.Lon;
            GpsAlt = packet.Alt;
            GpsFix = packet.Quality;
        }
        public void RefreshGps(GpsPacket packet)
        {
            GpsTime = DateTime.UtcNow;
            GpsLat = packet.Lat;
            GpsLon = packet.Lon;
            GpsAlt = packet.Alt;
            GpsFix = packet.Quality;

            // Markers follow the GPS position only while tracing. Outside trace mode the displayed
            // numbers change but the markers stay where they were.
            if (TraceModeEnabled == true)
            {
                RobotMarkerMain.Position = new GMap.NET.PointLatLng(GpsLat, GpsLon);
                RobotMarkerLocal.Position = new GMap.NET.PointLatLng(GpsLat, GpsLon);
            }
        }

        private void MapProviderCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems can be empty, for example when the selection is cleared, so the cast is
            // guarded and both maps keep their current provider.
            if (e.AddedItems.Count > 0)
            {
                MainMap.MapProvider = (GMapProvider)e.AddedItems[0];
                LocalMap.MapProvider = (GMapProvider)e.AddedItems[0];
            }
        }

        /// <summary>
        /// Flips trace mode and relabels the button to the action the next click will perform.
        /// </summary>
        private void ToogleTraceButton_Click(object sender, RoutedEventArgs e)
        {
            if (TraceModeEnabled == true)
            {
                ToogleTraceButtonText = "Start Trace";
                TraceModeEnabled = false;
            }
            else
            {
                ToogleTraceButtonText = "Stop Trace";
                TraceModeEnabled = true;
            }
        }

        /// <summary>
        /// Resets obstacles in the simulated device first, then removes only the obstacle polygons
        /// from the canvas. The cast throws InvalidCastException if SimulatedDevice is not a
        /// GpsDevice.
        /// </summary>
        private void ClearObstacleButton_Click(object sender, RoutedEventArgs e)
        {
            ((GpsDevice)this.SimulatedDevice).ResetObstacle();
            foreach (Polygon line in ObstacleLineList)
            {
                MainCanvas.Children.Remove(line);
            }
            ObstacleLineList.Clear();
        }

        private void ClearTraceButton_Click(object sender, RoutedEventArgs e)
        {
            // Markers.Clear removes every marker, so the robot and zone markers are added back
            // straight after. The zone markers exist only after setGridOrigin has created them.
            MainMap.Markers.Clear();
            LocalMap.Markers.Clear();
            // the robot and the zone stay on the maps
            MainMap.Markers.Add(RobotMarkerMain);
            MainMap.Markers.Add(ZoneMarkerMain);
            LocalMap.Markers.Add(RobotMarkerLocal);
            LocalMap.Markers.Add(ZoneMarkerLocal);
            foreach (Ellipse el in pathList)
            {
                MainCanvas.Children.Remove(el);
            }
            pathList.Clear();

        }

        /// <summary>
        /// Must be called before any canvas drawing: DrawGrid and every pixel conversion read their
        /// sizes from the Geo context set here. Clearing MainCanvas removes all its shapes,
        /// including the robot, obstacles, rays and trace dots, although their lists keep their
        /// entries.
        /// </summary>
        public void setGridOrigin(double gridXPixelSize, double gridYPixelSize, double maxXInCm, double maxYInCm, double originLat, double originLon, double precisionGridInCm)
        {
            Geo.InitializeContext(gridXPixelSize, gridYPixelSize, maxXInCm, maxYInCm, originLat, originLon, precisionGridInCm);
            //Draw grid
            MainCanvas.Children.Clear();
            GridLineList.Clear();
            DrawGrid();

            //Draw zone
            Geo.LatLonPosition posTopLeft = Geo.GetPointFromPointBearingAndDistance(originLat, originLon, 0, maxYInCm / 100000.0);
            Geo.LatLonPosition posBottomRight = Geo.GetPointFromPointBearingAndDistance(posTopLeft.Lat, posTopLeft.Lon, 90, maxXInCm / 100000.0);
            Geo.LatLonPosition posTopRight = Geo.GetPointFromPointBearingAndDistance(originLat, originLon, 90, maxXInCm / 100000.0);

            // One marker per map, because RegeneratePolygonShape builds the shape against a
            // specific map control. The polygon visits origin, north corner, north-east corner,
            // east corner.
            ZoneMarkerMain = new GMapMarker(new GMap.NET.PointLatLng(originLat, originLon));
            ZoneMarkerMain.Polygon.Add(new GMap.NET.PointLatLng(originLat, originLon));
            ZoneMarkerMain.Polygon.Add(new GMap.NET.PointLatLng(posTopLeft.Lat, posTopLeft.Lon));
            ZoneMarkerMain.Polygon.Add(new GMap.NET.PointLatLng(posBottomRight.Lat, posBottomRight.Lon));
            ZoneMarkerMain.Polygon.Add(new GMap.NET.PointLatLng(posTopRight.Lat, posTopRight.Lon));
            ZoneMarkerMain.RegeneratePolygonShape(MainMap);
            MainMap.Markers.Add(ZoneMarkerMain);

            ZoneMarkerLocal = new GMapMarker(new GMap.NET.PointLatLng(originLat, originLon));
            ZoneMarkerLocal.Polygon.Add(new GMap.NET.PointLatLng(originLat, originLon));
            ZoneMarkerLocal.Polygon.Add(new GMap.NET.PointLatLng(posTopLeft.Lat, posTopLeft.Lon));
            ZoneMarkerLocal.Polygon.Add(new GMap.NET.PointLatLng(posBottomRight.Lat, posBottomRight.Lon));
            ZoneMarkerLocal.Polygon.Add(new GMap.NET.PointLatLng(posTopRight.Lat, posTopRight.Lon));
            ZoneMarkerLocal.RegeneratePolygonShape(LocalMap);
            LocalMap.Markers.Add(ZoneMarkerLocal);
        }

        /// <summary>
        /// LastRobot is stored before the null check, so TracePath sees this robot even when it has
        /// no centre position yet. The polygon is created and added to the canvas once, and each
        /// later call only replaces its point collection.
        /// </summary>
        public void SetRobotPosition(Robot robot)
        {
            try
            {
                LastRobot = robot;
                if (robot.RobotCenterPosition == null)
                {
                    return;
                }

                Geo.XYPosition pixel = Geo.GetPixelFromLatLon(robot.RobotCenterPosition.Lat, robot.RobotCenterPosition.Lon);
                Geo.XYPosition pixelFrontLeft = Geo.GetPixelFromLatLon(robot.FrontLeftWheelPosition.Lat, robot.FrontLeftWheelPosition.Lon);
                Geo.XYPosition pixelFrontRight = Geo.GetPixelFromLatLon(robot.FrontRightWheelPosition.Lat, robot.FrontRightWheelPosition.Lon);
                Geo.XYPosition pixelRearLeft = Geo.GetPixelFromLatLon(robot.RearLeftWheelPosition.Lat, robot.RearLeftWheelPosition.Lon);
                Geo.XYPosition pixelRearRight = Geo.GetPixelFromLatLon(robot.RearRightWheelPosition.Lat, robot.RearRightWheelPosition.Lon);


                if (RobotPolygon == null)
                {
                    RobotPolygon = new Polygon();
                    MainCanvas.Children.Add(RobotPolygon);
                    RobotPolygon.Stroke = new SolidColorBrush(Colors.Black);
                    RobotPolygon.Fill = new SolidColorBrush(Colors.LightGray);
                    RobotPolygon.StrokeThickness = 1;
                }
                // Points follow the order FL, FR, RR, RL so the outline goes around the body
                // without crossing itself. Front-left is repeated at the end to close the shape.
                RobotPolygon.Points = new PointCollection();
                RobotPolygon.Points.Add(new Point(pixelFrontLeft.X, pixelFrontLeft.Y));
                RobotPolygon.Points.Add(new Point(pixelFrontRight.X, pixelFrontRight.Y));
                RobotPolygon.Points.Add(new Point(pixelRearRight.X, pixelRearRight.Y));
                RobotPolygon.Points.Add(new Point(pixelRearLeft.X, pixelRearLeft.Y));
                RobotPolygon.Points.Add(new Point(pixelFrontLeft.X, pixelFrontLeft.Y));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The rays form a fan starting 135° left of the robot bearing and advancing 1° per
        /// distance sample, so 271 samples would span from -135° to +135°. Each ray runs from the
        /// lidar position to the point at the sampled distance, which uses the same 100000 divisor
        /// as the zone sizes. Rays shorter than 400 are drawn red and the others light grey.
        /// </summary>
        public void DrawLidarRays(Robot robot, LidarPacket lidarPacket)
        {
            double bearing = Geo.AddDegreeOnBearing(robot.Bearing, -(270.0 / 2.0));
            // The whole remove, rebuild and add sequence runs under the lock, so two calls cannot
            // interleave their changes to LidarLineList or the canvas.
            lock (LidarRayLocker)
            {
                foreach (Line line in LidarLineList)
                {
                    MainCanvas.Children.Remove(line);
                }
                LidarLineList.Clear();


                for (int i = 0; i < lidarPacket.Distance.Length; i++)
                {
                    Geo.LatLonPosition posLidarRay = Geo.GetPointFromPointBearingAndDistance(robot.LidarPosition.Lat, robot.LidarPosition.Lon, bearing, (lidarPacket.Distance[i] / 100000.0));


                    // The start pixel does not change inside the loop, so every ray begins at the
                    // same canvas point.
                    Geo.XYPosition pixelFrom = Geo.GetPixelFromLatLon(robot.LidarPosition.Lat, robot.LidarPosition.Lon);
                    Geo.XYPosition pixelTo = Geo.GetPixelFromLatLon(posLidarRay.Lat, posLidarRay.Lon);

                    Line myLine = new Line();
                    if (lidarPacket.Distance[i] < 400)
                    {
                        myLine.Stroke = Brushes.Red;
                    }
                    else
                    {
                        myLine.Stroke = Brushes.LightGray;
                    }
                    myLine.X1 = pixelFrom.X;
                    myLine.Y1 = pixelFrom.Y;
                    myLine.X2 = pixelTo.X;
                    myLine.Y2 = pixelTo.Y;
                    myLine.SnapsToDevicePixels = true;
                    myLine.StrokeThickness = 0.2;
                    LidarLineList.Add(myLine);
                    bearing = Geo.AddDegreeOnBearing(bearing, 1);
                }

                // New rays reach the canvas only after all of them are built, all in one pass.
                foreach (Line line in LidarLineList)
                {
                    MainCanvas.Children.Add(line);
                }
            }
        }

        /// <summary>
        /// Rebuilds every obstacle polygon on each call instead of updating existing ones. A
        /// destroyed obstacle gets a salmon fill with a grey stroke, and any other obstacle gets a
        /// light green fill with a black stroke. Corners are joined in the order they appear in
        /// obstacle.Points.
        /// </summary>
        public void DrawObstacles(List<LidarDevice.Obstacle> obstacles)
        {
            foreach (Polygon line in ObstacleLineList)
            {
                MainCanvas.Children.Remove(line);
            }
            ObstacleLineList.Clear();
            foreach (LidarDevice.Obstacle obstacle in obstacles)
            {
                Polygon line = new Polygon();
                line.Stroke = new SolidColorBrush(Colors.Black);
                line.Fill = new SolidColorBrush(Colors.LightGreen);
                line.StrokeThickness = 1;
                if (obstacle.Destroyed == true)
                {
                    line.Fill = new SolidColorBrush(Colors.LightSalmon);
                    line.Stroke = new SolidColorBrush(Colors.LightGray);
                }

                PointCollection myPointCollection = new PointCollection();

                foreach (Geo.LatLonPosition latlonPointCorner in obstacle.Points)
                {
                    Geo.XYPosition p = Geo.GetPixelFromLatLon(latlonPointCorner.Lat, latlonPointCorner.Lon);
                    myPointCollection.Add(new Point(p.X, p.Y));
                }
                line.Points = myPointCollection;
                MainCanvas.Children.Add(line);
                ObstacleLineList.Add(line);
            }

        }

        /// <summary>
        /// The pixel step is the canvas size divided by the area size and multiplied by the grid
        /// precision. For an 800-pixel width, MaxXInCm 4000 and a precision of 100 cm, the step is
        /// 800 / 4000 * 100 = 20, giving vertical lines at 0, 20, …, 800: 41 lines, with the far
        /// edge included by &lt;=. The precision must be positive, since a zero step would never
        /// advance the loop.
        /// </summary>
        private void DrawGrid()
        {
            double xGridStep = Geo.GRID_X_PIXEL_SIZE / Geo.MaxXInCm * Geo.PrecisionGridInCm;
            double yGridStep = Geo.GRID_Y_PIXEL_SIZE / Geo.MaxYInCm * Geo.PrecisionGridInCm;
            double xPos = 0;
            while (xPos <= Geo.GRID_X_PIXEL_SIZE)
            {
                Line grid = new Line();
                grid.Stroke = Brushes.LightGray;
                grid.X1 = xPos;
                grid.X2 = xPos;
                grid.Y1 = 0;
                grid.Y2 = Geo.GRID_Y_PIXEL_SIZE;
                grid.SnapsToDevicePixels = true;
                grid.StrokeThickness = 1;
                GridLineList.Add(grid);
                MainCanvas.Children.Add(grid);
                xPos += xGridStep;
            }
            // Horizontal lines repeat the same stepping along Y with yGridStep, each spanning the
            // full grid width.
            double yPos = 0;
            while (yPos <= Geo.GRID_Y_PIXEL_SIZE)
            {
                Line grid = new Line();
                grid.Stroke = Brushes.LightGray;
                grid.X1 = 0;
                grid.X2 = Geo.GRID_X_PIXEL_SIZE;
                grid.Y1 = yPos;
                grid.Y2 = yPos;
                grid.SnapsToDevicePixels = true;
                grid.StrokeThickness = 1;
                GridLineList.Add(grid);
                MainCanvas.Children.Add(grid);
                yPos += yGridStep;
            }

        }

        /// <summary>
        /// A right click adds herbs at the clicked spot. The click pixel is turned into lat/lon,
        /// and the size is read from the text of the selected combo box item and divided by
        /// 10,000,000, so a size of 50 is passed as 0.000005.
        /// </summary>
        private void MainCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                Point myPoint = e.GetPosition((UIElement)sender);
                Geo.LatLonPosition latlon = Geo.GetLatLonFromPixel(myPoint.X, myPoint.Y);
                double userSize = Convert.ToDouble(HerbSizeCB.SelectionBoxItem.ToString());
                ((GpsDevice)this.SimulatedDevice).AddHerbs(latlon.Lat, latlon.Lon, userSize / 10000000.0);
            }

        }

        private void MainCanvas_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }


    }
}
