// Stand-in for GMap.NET.WindowsPresentation, a map renderer that no registry here serves.
// It keeps what the GPS panel gives it (provider, position, zoom, markers) and draws no map.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace GMap.NET
{
    public enum AccessMode
    {
        /// <summary>
        /// Only ServerOnly exists here; GMap.NET's AccessMode also has ServerAndCache and
        /// CacheOnly.
        /// </summary>
        ServerOnly
    }

    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }
    }

    public class MapManager
    {
        public AccessMode Mode { get; set; }
    }
}

namespace GMap.NET.MapProviders
{
    public abstract class GMapProvider
    {
        public abstract string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class OpenStreetMapProvider : GMapProvider
    {
        public static readonly OpenStreetMapProvider Instance = new OpenStreetMapProvider();

        public override string Name
        {
            get { return "OpenStreetMap"; }
        }
    }

    public static class GMapProviders
    {
        public static readonly OpenStreetMapProvider OpenStreetMap = OpenStreetMapProvider.Instance;

        /// <summary>
        /// Holds only OpenStreetMap here, while GMap.NET's list has many providers.
        /// </summary>
        public static readonly List<GMapProvider> List = new List<GMapProvider> { OpenStreetMap };
    }
}

namespace GMap.NET.WindowsPresentation
{
    using GMap.NET.MapProviders;

    public class GMapControl : Control
    {
        public GMapControl()
        {
            Manager = new MapManager();
            Markers = new ObservableCollection<GMapMarker>();
        }

        public MapManager Manager { get; private set; }

        public GMapProvider MapProvider { get; set; }

        /// <summary>
        /// Only stores the value here; in GMap.NET, setting Position moves the map's centre.
        /// </summary>
        public PointLatLng Position { get; set; }

        public double Zoom { get; set; }

        public int MinZoom { get; set; }

        public int MaxZoom { get; set; }

        public bool ShowCenter { get; set; }

        public ObservableCollection<GMapMarker> Markers { get; private set; }
    }

    public class GMapMarker
    {
        public GMapMarker(PointLatLng position)
        {
            Position = position;
            Polygon = new List<PointLatLng>();
        }

        public PointLatLng Position { get; set; }

        public UIElement Shape { get; set; }

        public Point Offset { get; set; }

        public List<PointLatLng> Polygon { get; set; }

        // A renderer would build the marker's shape from Polygon on the map; this stand-in draws nothing.
        public void RegeneratePolygonShape(GMapControl map)
        {
        }
    }
}
