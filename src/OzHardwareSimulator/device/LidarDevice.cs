/*
 * Simulates a lidar against polygon obstacles held in Obstacles. GetLidarPacketFrom builds a
 * 271-beam scan, one beam per degree around a heading. For each beam, GetMinObstacleDistanceInCm
 * narrows the obstacles to a bounding box and a 10-degree cone, then intersects the beam with
 * their edges, capping every reading at 400 cm. ManageDestroy marks obstacles whose centre comes
 * within 22 cm of a robot. Received hardware lidar packets are stored and resent to the IA side
 * every 10 ms by the simulation thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using LatLonPosition = OzHardwareSimulator.Common.Geo.LatLonPosition;
using XYPosition = OzHardwareSimulator.Common.Geo.XYPosition;

namespace OzHardwareSimulator.device
{
    public class LidarDevice : SimulatedDevice
    {
        /// <summary>
        /// A polygon given as lat/lon vertices. Center and SizeKm are only set once ComputeCenter
        /// runs, and both the range search and ManageDestroy read Center, so it has to run after
        /// Points is filled.
        /// </summary>
        public class Obstacle
        {
            public String Name { get; set; }
            public Boolean Destroyed { get; set; }
            public List<LatLonPosition> Points { get; set; }
            public LatLonPosition Center { get; set; }
            public Double SizeKm { get; set; }
            
            public Obstacle()
            {
                Points = new List<LatLonPosition>();
                Destroyed = false;
            }

            public void ComputeCenter()
            {
                var sumLat = 0.0d;
                var sumLon = 0.0d;
                // a closed polygon repeats its first point last: count it once
                var count = Points.Count;
                if (count > 1 && Points[count - 1].Lat == Points[0].Lat && Points[count - 1].Lon == Points[0].Lon)
                {
                    count--;
                }
                for (var i = 0; i < count; i++)
                {
                    sumLat += Points[i].Lat;
                    sumLon += Points[i].Lon;
                }
                // Needs at least two points, otherwise the Points[1] lookup throws. For the square
                // (0,0),(0,1),(1,1),(1,0),(0,0), the centre averages four corners to (0.5, 0.5),
                // and SizeKm is the length of the first edge.
                Center = new LatLonPosition(sumLat/count,sumLon/count);
                SizeKm = Geo.getDistance2D_KM(Points[0].Lat, Points[0].Lon, Points[1].Lat, Points[1].Lon);

            }

            public Boolean IsInPolygon(LatLonPosition point)
            {
                return false;
            }
           
            public Double GetDistanceInCmFromPointAndAngle(LatLonPosition point, Double bearing)
            {
                // Casts a 0.004 km (400 cm) ray from point along bearing and tests it against each
                // edge between consecutive points, using lon as X and lat as Y. The nearest hit is
                // returned, or 400 when no edge is crossed. The closing edge is tested only if the
                // last point repeats the first.
                double minDistanceInCm = 400;
                LatLonPosition end = Geo.GetPointFromPointBearingAndDistance(point.Lat, point.Lon, bearing, 0.004);

                for (var i = 0; i < Points.Count-1; i++)
                {
                    var q1 = new XYPosition(Points[i].Lon, Points[i].Lat);
                    var q2 = new XYPosition(Points[i+1].Lon, Points[i+1].Lat);
                    XYPosition intersect = Geo.LineIntersection(q1,q2,new XYPosition(point.Lon,point.Lat),new XYPosition(end.Lon,end.Lat));
                    if (intersect!=null)
                    {

                        var dist = Geo.getDistance2D_KM(point.Lat,point.Lon,intersect.Y,intersect.X)*1000*100;
                        if (dist<minDistanceInCm)
                        {
                            minDistanceInCm = dist;
                        }
                    }
                }
                return minDistanceInCm;

            }
        }
        public List<Obstacle> Obstacles { get; set; }

        public LidarPacket LastPacketDevice { get; set; }//le dernier paquet envoyé horizontalement

        private double precision = 10;
        public LidarDevice() : base()
        {
            SimulatedDeviceEnum = SimulatedDeviceEnum.LIDAR_DEVICE;
            Obstacles = new List<Obstacle>();
        }

        private int getYCase(double nLat, double sLat, double lat)
        {
            // Returns -1 for a latitude outside the band from sLat to nLat; getXCase does the same
            // for longitudes outside wLon to eLon.
            if (lat > nLat || lat<sLat)
            {
                return -1;
            }
            var pas = (nLat - sLat)/precision;
            var indice = lat-sLat;
            var times = indice/pas;
            var casey = (int)(times/pas);
            return casey;
        }
        private int getXCase(double wLon, double eLon, double lon)
        {
            if (lon > eLon || lon <wLon)
            {
                return -1;
            }
            var pas = (eLon- wLon)/precision;
            var indice = lon-wLon;
            var times = indice/pas;
            var casex = (int)(times/pas);
            return casex;
        }
        public void prepareSquareOptimisation(LatLonPosition origin, double maxXInCm,double maxYInCm)
        {
            //nord du point de départ :
            var p1 = Geo.GetPointFromPointBearingAndDistance(origin.Lat, origin.Lon, 0, maxYInCm/100000);
            // Distances in cm are divided by 100000 to give km, e.g. 400 cm becomes 0.004 km. p1
            // lies north of origin, p2 east of p1, and p3 east of origin.
            var p2 = Geo.GetPointFromPointBearingAndDistance(p1.Lat, p1.Lon, 90, maxXInCm/100000);
            var p3 = Geo.GetPointFromPointBearingAndDistance(origin.Lat, origin.Lon, 90, maxXInCm/100000);

        }

        public Boolean ManageDestroy(Robot robot)
        {
            var atleastOneDestroyed = false;
            // Runs the obstacles in parallel, and each iteration only ever sets the shared flag to
            // true. The result is true if any obstacle was newly destroyed; obstacles already
            // destroyed are skipped and never counted again.
            Parallel.For(0, Obstacles.Count,
                i =>
                {
                    if (!Obstacles[i].Destroyed)
                    {
                        var distance = Geo.getDistance2D_KM(Obstacles[i].Center.Lat, Obstacles[i].Center.Lon,
                            robot.RobotCenterPosition.Lat, robot.RobotCenterPosition.Lon);

                        // Converts km to cm, e.g. a centre 0.0002 km away is 20 cm and falls
                        // inside the 22 cm radius.
                        distance = distance*1000*100;
                        if (distance <= 22)//22 cm autour du robot
                        {
                            Obstacles[i].Destroyed = true;
                            atleastOneDestroyed = true;
                        }
                    }
                });
            return atleastOneDestroyed;
        }
        private double GetMinObstacleDistanceInCm(double lat, double lon, double bearing)
        {
            long minDistanceInCm = 400;//distance en cm
            // The range is capped at 400 cm. end is the tip of the straight beam, and fromNb and
            // toNb bound a cone 5 degrees either side of it.
            LatLonPosition end = Geo.GetPointFromPointBearingAndDistance(lat, lon, bearing, 0.004);
            var fromNb = Geo.AddDegreeOnBearing(bearing,-5);
            var toNb = Geo.AddDegreeOnBearing(bearing,5);
            // the box holds the whole cone that the bearing check below lets through, not the ray alone
            LatLonPosition fromEnd = Geo.GetPointFromPointBearingAndDistance(lat, lon, fromNb, 0.004);
            LatLonPosition toEnd = Geo.GetPointFromPointBearingAndDistance(lat, lon, toNb, 0.004);

            // Sentinels lie beyond any real latitude or longitude, so the first point always
            // replaces them. The box then spans the origin and the three cone tips.
            double minLat = 1000;
            double maxLat = -1000;
            double minLon = 1000;
            double maxLon = -1000;

            if (lat < minLat) minLat = lat;
            if (lat > maxLat) maxLat = lat;
            if (end.Lat < minLat) minLat = end.Lat;
            if (end.Lat > maxLat) maxLat = end.Lat;
            if (lon < minLon) minLon = lon;
            if (lon > maxLon) maxLon = lon;
            if (end.Lon < minLon) minLon = end.Lon;
            if (end.Lon > maxLon) maxLon = end.Lon;
            if (fromEnd.Lat < minLat) minLat = fromEnd.Lat;
            if (fromEnd.Lat > maxLat) maxLat = fromEnd.Lat;
            if (fromEnd.Lon < minLon) minLon = fromEnd.Lon;
            if (fromEnd.Lon > maxLon) maxLon = fromEnd.Lon;
            if (toEnd.Lat < minLat) minLat = toEnd.Lat;
            if (toEnd.Lat > maxLat) maxLat = toEnd.Lat;
            if (toEnd.Lon < minLon) minLon = toEnd.Lon;
            if (toEnd.Lon > maxLon) maxLon = toEnd.Lon;

            Parallel.For(0, Obstacles.Count,
                i =>
                    {
                        // A cheap filter on the centre only: destroyed obstacles and those outside
                        // the box are skipped before the bearing test and the edge intersection.
                        if (!Obstacles[i].Destroyed && Obstacles[i].Center.Lat >= minLat && Obstacles[i].Center.Lat <= maxLat
                        && Obstacles[i].Center.Lon >= minLon && Obstacles[i].Center.Lon <= maxLon)
                        {
                            var northBearing = Geo.GetBearingToNorth(lat,lon,Obstacles[i].Center.Lat,Obstacles[i].Center.Lon);
                            Boolean bearingOk = Geo.NorthBearingBetween(northBearing, fromNb, toNb);
                            if (bearingOk)
                            {
                                // Edge distances are truncated to whole centimetres, because the
                                // shared minimum is a long updated through Interlocked.
                                long distanceInCm = (long)Obstacles[i].GetDistanceInCmFromPointAndAngle(new LatLonPosition(lat, lon), bearing);

                                long current;
                                // A lock-free minimum: read the current value and try to swap in a
                                // smaller one. If another thread changed it first, the loop reads
                                // and compares again, stopping once the stored value is no larger.
                                while (distanceInCm < (current = Interlocked.Read(ref minDistanceInCm)))
                                {
                                    if (Interlocked.CompareExchange(ref minDistanceInCm, distanceInCm, current) == current)
                                    {
                                        break;
                                    }
                                }
                            }
                           
                           
                        }
                    });
            return minDistanceInCm;
        }
        private double GetMinObstacleDistanceInCm2(double lat, double lon, double bearing)
        {
            // A sequential variant with a wider cone. An obstacle is considered when the beam
            // bearing lies within 10 degrees of the bearing to its centre. Its edges are only
            // intersected when the centre distance plus its SizeKm is under 400 cm.
            double minDistanceInCm = 400;//distance en cm
            for (var i = 0; i < Obstacles.Count;i++)
            {
                var northBearing = Geo.GetBearingToNorth(lat, lon, Obstacles[i].Center.Lat, Obstacles[i].Center.Lon);
                var fromNb = Geo.AddDegreeOnBearing(northBearing,-10);
                var toNb = Geo.AddDegreeOnBearing(northBearing, 10);

                var bearingOk = Geo.NorthBearingBetween(bearing,fromNb,toNb);
                if (bearingOk)
                {
                    var distance = Geo.getDistance2D_KM(lat, lon,Obstacles[i].Center.Lat,Obstacles[i].Center.Lon)*1000*100;
                    distance += Obstacles[i].SizeKm*1000*100;
                    if (distance < 400)
                    {
                        double realDistance = Obstacles[i].GetDistanceInCmFromPointAndAngle(new LatLonPosition(lat,lon),bearing);
                        if (realDistance<minDistanceInCm)
                        {
                            minDistanceInCm = realDistance;
                        }
                    }
              
                }

               
            }
            return minDistanceInCm;
        }
        public LidarPacket GetLidarPacketFrom(double lat, double lon, double bearing)
        {
            var lidarPacket = new LidarPacket();//on regarde 135° à gauche et à droite pour le lidar
            lidarPacket.Albedo = new byte[271];
            lidarPacket.Distance = new double[271];

            // The bearing is truncated to whole degrees, and the first beam starts 135 degrees to
            // the left, e.g. bearing 10 gives -125, wrapped to 235. Each step adds one degree and
            // rewraps into 0..359.
            long lBearing = (long)bearing - 135;
            for (var i = 0; i < 271; i++)
            {
                if (lBearing < 0)
                {
                    lBearing = lBearing + 360;
                }
                if (lBearing >= 360)
                {
                    lBearing = lBearing - 360;
                }

			    // Only beams 46 to 225, from 89 degrees left to 90 degrees right of the heading,
			    // are ranged. The remaining 91 beams report distance 0, and every beam gets albedo
			    // 100.
			    if ((i > 45) && (i < 226))
			    {
	                lidarPacket.Albedo[i] = 100;
	                lidarPacket.Distance[i] = GetMinObstacleDistanceInCm(lat, lon, lBearing);
			    }
			    else
			    { 
	                lidarPacket.Albedo[i] = 100;
	                lidarPacket.Distance[i] = 0;
			    }
                lBearing++;
            }

            return lidarPacket;
        }
        protected override void IAPacketReceived(BasePacket packet)
        {
            //IA can't modify us !
        }
        protected override void HardwarePacketReceived(BasePacket packet)
        {
            // A direct cast, so any packet type other than LidarPacket throws here.
            LastPacketDevice = (LidarPacket)packet;
        }
        public override void RefreshPanel()
        {
            //no panel
        }
        protected override void SimulationThreadRun()
        {
            // Resends whatever LastPacketDevice holds every 10 ms, about 100 times per second. It
            // stays null until a hardware packet arrives or a caller sets it.
            while (!SimulationAskedStop)
            {
                SendIAMessage(LastPacketDevice);//on renvoi le paquet horizontal
                Thread.Sleep(10);
            }
        }
        protected override void SimulationStarted()
        {
            
        }
        protected override void SimulationStopped()
        {
           
        }       
    }
}
