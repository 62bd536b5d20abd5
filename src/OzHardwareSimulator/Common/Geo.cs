/*
 * Converts between a local pixel grid and latitude/longitude on a spherical earth, and supplies
 * bearing arithmetic and 2D line and segment geometry for the simulator. The pixel conversions
 * read the static grid context set by InitializeContext, so that call must come first. They build
 * on GetPointFromPointBearingAndDistance and getDistance2D_KM, which take degrees and work in
 * kilometres. Pixel y grows downward from the grid's top edge, and the origin latitude/longitude
 * sits at the bottom-left corner (x = 0, y = GRID_Y_PIXEL_SIZE). The nested XYPosition and
 * LatLonPosition types carry points between these methods, and LineEquation and LineIntersection
 * solve crossings in planar coordinates.
 */
using log4net;
using System;
using System.Linq;

namespace OzHardwareSimulator.Common
{
    public class Geo
    {
        #region SIMULATION

        /// <summary>
        /// Multiplier that turns degrees into radians, used by getDistance2D_KM.
        /// </summary>
        static double d2r = Math.PI / 180.0;
        /// <summary>
        /// Grid size in pixels; 600 until InitializeContext replaces it.
        /// </summary>
        public static double GRID_X_PIXEL_SIZE = 600;
        public static double GRID_Y_PIXEL_SIZE = 600;
        /// <summary>
        /// Physical extent of the grid in centimetres; with the pixel sizes these give the
        /// pixel-per-cm ratio (600 px over 1200 cm is 0.5 px/cm). Left at 0, they make that ratio
        /// infinite.
        /// </summary>
        public static double MaxXInCm { get; set; }
        public static double MaxYInCm { get; set; }
        /// <summary>
        /// Latitude/longitude of the grid point at x = 0, y = GRID_Y_PIXEL_SIZE.
        /// </summary>
        public static double OriginLat { get; set; }
        public static double OriginLon { get; set; }
        public static double PrecisionGridInCm { get; set; }

        /// <summary>
        /// Adds an angle to a bearing and wraps once into [0, 360): 350 + 20 gives 10, and 10 - 90
        /// gives 280. Only one wrap is done, so the sum must lie in [-360, 720) for the result to
        /// land in range.
        /// </summary>
        public static double AddDegreeOnBearing(double startBearing, double Degree)
        {
            double bearing = startBearing + Degree;

            if (bearing >= 360)
            {
                bearing -= 360;
            }

            if(bearing < 0)
            {
                bearing += 360;
            }

            return bearing;
        }

        /// <summary>
        /// Stores the grid context read by the pixel conversions; it must run before
        /// GetLatLonFromPixel or GetPixelFromLatLon.
        /// </summary>
        public static void InitializeContext(double gridXPixelSize, double gridYPixelSize, double maxXInCm,
            double maxYInCm, double originLat, double originLon, double precisionGridInCm)
        {
            GRID_X_PIXEL_SIZE = gridXPixelSize;
            GRID_Y_PIXEL_SIZE = gridYPixelSize;
            MaxXInCm = maxXInCm;
            MaxYInCm = maxYInCm;
            OriginLat = originLat;
            OriginLon = originLon;
            PrecisionGridInCm = precisionGridInCm;
        }

        /// <summary>
        /// Tells whether a bearing lies strictly between two others, going clockwise from fromNb to
        /// toNb; the bounds themselves count as outside.
        /// </summary>
        public static bool NorthBearingBetween(double northBearing, double fromNb, double toNb)
        {
            bool isBetween = false;

            // A range that crosses north wraps: from 350 to 10 accepts 355 and 5 but rejects 180.
            if (fromNb>toNb)
            {
                if (northBearing>fromNb)
                {
                    isBetween = true;
                }
                else if(northBearing<toNb)
                {
                    isBetween = true;
                }
            }
            else
            {
                if (northBearing > fromNb
                    && northBearing < toNb)
                {
                    isBetween = true;
                }
            }

            return isBetween;
        }

        #endregion


        #region GEO

        #region Natural transformations

        /// <summary>
        /// Maps a pixel to lat/lon by measuring how many degrees one pixel spans east and north of
        /// the origin, then scaling linearly, so the result is a flat approximation around the
        /// origin.
        /// </summary>
        public static LatLonPosition GetLatLonFromPixel(double x, double y)
        {
            double pixelByCmForX = GRID_X_PIXEL_SIZE / MaxXInCm;
            double pixelByCmForY = GRID_Y_PIXEL_SIZE / MaxYInCm;

            // 0.00001 km is 1 cm, so dividing by pixels per cm gives one pixel's length in km: at
            // 0.5 px/cm that is 0.00002 km, or 2 cm.
            LatLonPosition onePixelEast = GetPointFromPointBearingAndDistance(OriginLat, OriginLon, 90, (0.00001 / pixelByCmForX));
            LatLonPosition onePixelNorth = GetPointFromPointBearingAndDistance(OriginLat, OriginLon, 0, (0.00001 / pixelByCmForY));

            double lonDegreesPerPixel = onePixelEast.Lon - OriginLon;
            double latDegreesPerPixel = onePixelNorth.Lat - OriginLat;

            // y counts down from the top, so GRID_Y_PIXEL_SIZE - y is the number of pixels north
            // of the origin row.
            return new LatLonPosition(OriginLat + ((GRID_Y_PIXEL_SIZE - y) * latDegreesPerPixel),
                OriginLon + (x * lonDegreesPerPixel));
        }

        /// <summary>
        /// Inverse of GetLatLonFromPixel: measures the north-south distance along the origin
        /// meridian and the east-west distance along the origin parallel, turns each into pixels,
        /// and signs each by which side of the origin the point lies on.
        /// </summary>
        public static XYPosition GetPixelFromLatLon(double lat, double lon)
        {
            // Both X and Y set here are overwritten below.
            XYPosition pos = new XYPosition(lat, lon);

            double pixelByCmForX = GRID_X_PIXEL_SIZE / MaxXInCm;
            double pixelByCmForY = GRID_Y_PIXEL_SIZE / MaxYInCm;

            // Distances come back unsigned in km; multiplying by 100000 gives cm.
            double latDistanceInCm = getDistance2D_KM(OriginLat, OriginLon, lat, (OriginLon)) * 100000;
            double lonDistanceInCm = getDistance2D_KM(OriginLat, OriginLon, OriginLat, (lon)) * 100000;

            if (lon < OriginLon)
            {
                pos.X = lonDistanceInCm * pixelByCmForX * -1;
            }
            else
            {
                pos.X = lonDistanceInCm * pixelByCmForX;
            }

            // Points south of the origin fall below the bottom edge (y beyond GRID_Y_PIXEL_SIZE);
            // points to the north move up toward 0.
            if (lat < OriginLat)
            {
                pos.Y = (GRID_Y_PIXEL_SIZE) + (latDistanceInCm * pixelByCmForY);
            }
            else
            {
                pos.Y = (GRID_Y_PIXEL_SIZE) - (latDistanceInCm * pixelByCmForY);
            }

            return pos;
        }
        #endregion

        #region Geo Methods

        /// <summary>
        /// Destination point on a sphere of radius 6371 km, reached from a start point, a bearing
        /// in degrees clockwise from north and a distance in km, using the spherical direct
        /// formula; returns degrees.
        /// </summary>
        public static LatLonPosition GetPointFromPointBearingAndDistance(double startLat, double startLon,
            double bearingNorth, double distanceInKm)
        {
            // Angular distance in radians: 1 km gives about 0.000157.
            double angDiameterRadian = distanceInKm / 6371;
            double bearingRadian = DegreeToRadian(bearingNorth);
            double startLatRadian = DegreeToRadian(startLat);
            double startLonRadian = DegreeToRadian(startLon);

            double newLatRadian = Math.Asin(
                Math.Sin(startLatRadian) * Math.Cos(angDiameterRadian) +
                Math.Cos(startLatRadian) * Math.Sin(angDiameterRadian) * Math.Cos(bearingRadian));
            double newLonRadian = startLonRadian + Math.Atan2(Math.Sin(bearingRadian) * Math.Sin(angDiameterRadian) *
                Math.Cos(startLatRadian), Math.Cos(angDiameterRadian) -
                Math.Sin(startLatRadian) * Math.Sin(newLatRadian));

            // Brings longitude into [-π, π), so crossing the antimeridian wraps to the other sign.
            newLonRadian = (newLonRadian + 3 * Math.PI) % (2 * Math.PI) - Math.PI;

            return new LatLonPosition(RadianToDegree(newLatRadian), RadianToDegree(newLonRadian));
        }

        /// <summary>
        /// Haversine great-circle distance in km on a sphere of radius 6367 km; takes degrees, and
        /// the result is never negative.
        /// </summary>
        public static double getDistance2D_KM(double lat1, double long1, double lat2, double long2)
        {
            double dLong = (long2 - long1) * d2r;
            double dLat = (lat2 - lat1) * d2r;
            double a = Math.Pow(Math.Sin(dLat / 2.0), 2.0) + Math.Cos((lat1) * d2r) * Math.Cos((lat2) * d2r)
                * Math.Pow(Math.Sin(dLong / 2.0), 2.0);
            // c is the central angle in radians between the two points.
            double c = 2.0 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1.0 - a));
            return 6367 * c;
        }

        //Calc side of triangle from an angle and another side
        //Direction depends of angle direction so if you want trust opposite
        // enter different sign instead of triangle position.
        public static double getOppositeFromAngle(double angle, double lat1, double long1, double lat2, double long2)
        {
            // Treats the great-circle distance as the adjacent side and angle (in radians, as
            // Math.Tan takes) as the angle beside it. The result is the opposite side in metres
            // and keeps tan's sign, so a negative angle gives a negative length.
            double distanceInKm = getDistance2D_KM(lat1, long1, lat2, long2);
            double oppositDistanceInMeter = Math.Tan(angle) * (distanceInKm * 1000.0);
            return oppositDistanceInMeter;
        }

        /// <summary>
        /// Spherical law of cosines, taking radians and returning the unit of radius. It is an
        /// instance method, so it needs a Geo object. Math.Min caps the cosine at 1, so rounding
        /// just above 1 for identical points does not make Acos return NaN.
        /// </summary>
        public double calculateGreatCircleDistance(double lat1, double long1, double lat2, double long2, double radius)
        {
            // radius -> in km => 6371.0
            // radius -> in miles => 3958.76 
            // lat1 -> readian
            // lat2 -> readian
            // long1 -> readian
            // long2 -> readian
            // result -> the same unit passed in through radius
            return radius * (Math.Acos(Math.Min(1.0, Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) *
            Math.Cos(lat2) * Math.Cos(long2 - long1))));
        }

        //Each time 2 points are registered compute speed 
        public static double getSpeedKMH(DateTime lastTime, double lastLat, double lastLon, DateTime actualTime, double actualLat, double actualLon)
        {
            // Returns 0 when the points coincide, before the time is read.
            double km = getDistance2D_KM(lastLat, lastLon, actualLat, actualLon);


            if (km == 0)
            {
                return 0;
            }

            TimeSpan span = actualTime.Subtract(lastTime);

            double t = span.TotalHours;

            //Do not divise by 0
            if (t == 0)
            {
                return 0;
            }

            // Kilometres per hour: 0.5 km over 0.1 h gives 5 km/h.
            return (1 / t) * km;
        }

        /// <summary>
        /// Initial great-circle bearing from the last point to the current one, in degrees
        /// clockwise from north (0 is north, 90 is east).
        /// </summary>
        public static double GetBearingToNorth(double lastLat, double lastLon, double currentLat, double currentLon)
        {
            double dLon = DegreeToRadian(currentLon - lastLon);
            double lat1 = DegreeToRadian(lastLat);
            double lat2 = DegreeToRadian(currentLat);

            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);

            double brng = RadianToDegree(Math.Atan2(y, x));
            // Atan2 gives degrees from -180 to 180; adding 360 to negatives puts the result in [0,
            // 360), so -90 becomes 270.
            if (brng < 0)
            {
                brng = 360 + brng;
            }

            return brng;
        }

        private static double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        private static double RadianToDegree(double angle)
        {
            //180/PI == 57.29577951308232
            return angle * (180.00 / Math.PI);
        }

        #endregion

        #region 2DLine Intersections/calculations 

        /// <summary>
        /// Plain mutable 2D point used by the pixel conversions and line geometry.
        /// </summary>
        public class XYPosition
        {
            public double X { get; set; }
            public double Y { get; set; }

            public XYPosition(double x, double y)
            {
                X = x;
                Y = y;
            }
        }
        /// <summary>
        /// Plain mutable pair of latitude and longitude in degrees.
        /// </summary>
        public class LatLonPosition
        {
            public double Lat { get; set; }
            public double Lon { get; set; }

            public LatLonPosition(double lat, double lon)
            {
                Lat = lat;
                Lon = lon;
            }
        }

        /// <summary>
        /// Infinite line through two points, stored as -M·x + 1·y = C, with a flag for
        /// near-vertical lines whose slope is unusable.
        /// </summary>
        public class LineEquation
        {
            public bool IsVertical { get; private set; }
            public double M { get; private set; }
            public XYPosition Start { get; private set; }
            public XYPosition End { get; private set; }

            // ax ​+ by = c
            public double A { get; private set; }
            public double B { get; private set; }
            public double C { get; private set; }

            public LineEquation(XYPosition start, XYPosition end)
            {
                Start = start;
                End = end;
                // Points closer than 0.00001 in x count as vertical; for them M and C are huge or
                // infinite, and the intersection code routes around them.
                IsVertical = Math.Abs(End.X - start.X) < 0.00001f;
                M = (End.Y - Start.Y) / (End.X - Start.X);

                A = -1 * M;
                B = 1;
                C = Start.Y - M * Start.X;
            }

            /// <summary>
            /// Crosses this line with another as infinite lines, not segments. intersectionPoint
            /// stays (0,0) whenever false is returned, and two vertical lines never intersect here,
            /// even when they coincide.
            /// </summary>
            public bool IntersectsWithLine(LineEquation otherLine, out XYPosition intersectionPoint)
            {
                intersectionPoint = new XYPosition(0, 0);
                if (IsVertical && otherLine.IsVertical)
                    return false;

                // With exactly one vertical line, a crossing is always reported, found by
                // evaluating the other line at the vertical one's x.
                if (IsVertical || otherLine.IsVertical)
                {
                    intersectionPoint = GetIntersectionPointIfOneIsVertical(otherLine, this);
                    return true;
                }

                // With B = 1 on both lines this equals M2 - M1; near zero means parallel slopes,
                // so no point is returned.
                double denominator = (A * otherLine.B) - (otherLine.A * B);
                bool hasIntersectionPoint = Math.Abs(denominator - 0) > 0.0001f;

                if (hasIntersectionPoint)
                {
                    //  a​2​​ ⋅c​1​​−a​1​​ ⋅c​2​​ = c​1​​⋅b​2 ​- c​2​​ ⋅b​1
                    //  a1​​ ⋅b​2 ​- a​2​​ ⋅b​1
                    double x = (otherLine.B * C - B * otherLine.C) / denominator;
                    // Cramer's rule on A·x + B·y = C for both lines. Example: y = x (A = -1, C =
                    // 0) and y = -x + 2 (A = 1, C = 2) give denominator -2, then x = 1 and y = 1.
                    double y = (A * otherLine.C - otherLine.A * C) / denominator;
                    intersectionPoint = new XYPosition(x, y);
                }

                return hasIntersectionPoint;
            }

            /// <summary>
            /// Evaluates the non-vertical line at the vertical line's x using its two end points
            /// rather than M, so the result does not depend on the stored slope.
            /// </summary>
            private static XYPosition GetIntersectionPointIfOneIsVertical(LineEquation line1, LineEquation line2)
            {
                LineEquation verticalLine = line2.IsVertical ? line2 : line1;
                LineEquation nonVerticalLine = line2.IsVertical ? line1 : line2;

                // f(x0, y0) = M * ( xo - x_1) + y_1
                double y = (verticalLine.Start.X - nonVerticalLine.Start.X) *
                            (nonVerticalLine.End.Y - nonVerticalLine.Start.Y) /
                            (nonVerticalLine.End.X - nonVerticalLine.Start.X) +
                            nonVerticalLine.Start.Y;

                double x = line1.IsVertical ? line1.Start.X : line2.Start.X;
                return new XYPosition(x, y);
            }

            public override string ToString()
            {
                return $"[{Start}], [{End}]";
            }
        }

        /// <summary>
        /// Intersects segment v1-v2 with segment v3-v4 using 2x2 determinants. Returns null when
        /// the lines are parallel, or when the crossing falls outside either segment's bounding box
        /// by more than a tolerance.
        /// </summary>
        public static XYPosition LineIntersection(XYPosition v1, XYPosition v2,
            XYPosition v3, XYPosition v4)
        {
            double precision = 0.00000001;

            double delH1 = Det2(v1.X - v2.X, v1.Y - v2.Y, v3.X - v4.X, v3.Y - v4.Y);
            // float.Epsilon is the smallest positive float, so only a determinant that is
            // practically exactly zero counts as parallel.
            if (Math.Abs(delH1) < float.Epsilon)
            {
                return null; //lines are parralels
            }

            double detSegFirtst = Det2(v1.X, v1.Y, v2.X, v2.Y);
            double detSecTerm = Det2(v3.X, v3.Y, v4.X, v4.Y);

            // Determinant form of the line-line intersection; detSegFirtst and detSecTerm are each
            // segment's cross product of its end points.
            double x = Det2(detSegFirtst, v1.X - v2.X, detSecTerm, v3.X - v4.X) / delH1;
            double y = Det2(detSegFirtst, v1.Y - v2.Y, detSecTerm, v3.Y - v4.Y) / delH1;

            //we tried to calculate a multiplier of precision to handle very small segments
            //tested on segment from top to bottom so it is alright let it go
            double xDiff = v3.X - x;
            double yDiff = v3.Y - y;
            double hypoPointDiff = Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
            // The tolerance grows with the distance from v3 to the hit point. At 0.0001 the
            // multiplier is 1000 / 35 ≈ 28.6, so precision becomes about 2.86e-7; below 3.5e-6 it
            // stays 1e-8.
            double hypoMultiplierPrecision = (hypoPointDiff *(10000000)) / 35;
            if (hypoMultiplierPrecision>1)
            {
                precision = precision * hypoMultiplierPrecision;
            }

            //make sure the hit point is within the line segment bounds
            if (x<Math.Min(v1.X, v2.X) - precision || x > Math.Max(v1.X, v2.X) + precision)
            {
                return null;
            }
            if (y < Math.Min(v1.Y, v2.Y) - precision || y > Math.Max(v1.Y, v2.Y) + precision)
            {
                return null;
            }
            if (x < Math.Min(v3.X, v4.X) - precision || x > Math.Max(v3.X, v4.X) + precision)
            {
                return null;
            }
            if (y < Math.Min(v3.Y, v4.Y) - precision || y > Math.Max(v3.Y, v4.Y) + precision)
            {
                return null;
            }

            return new XYPosition(x, y);
        }

        /// <summary>
        /// Projects the point onto the segment's line and clamps the projection to the end points.
        /// Example: for segment (0,0)-(10,0), point (5,3) gives t = 0.5 and (5,0), and point (-2,1)
        /// gives t = -0.2 and (0,0).
        /// </summary>
        public static XYPosition NearestPointBetweenPointAndSegment(XYPosition point, XYPosition segPoint1,
            XYPosition segPoint2)
        {
            //Return the point of segment vw nearest to point p

            var l2 = (segPoint2.X - segPoint1.X) * (segPoint2.X - segPoint1.X) + (segPoint2.Y - segPoint1.Y) *
                (segPoint2.Y - segPoint1.Y); 

            // t is the projection's position as a fraction of the segment: 0 at segPoint1 and 1 at
            // segPoint2.
            var t = ((point.X - segPoint1.X) * (segPoint2.X - segPoint1.X) +
                (point.Y - segPoint1.Y) * (segPoint2.Y - segPoint1.Y)) / l2;

            double x;
            double y;

            // A zero-length segment makes l2 zero and t NaN or infinite, so the equality check
            // returns segPoint1 for it.
            if (t < 0.0 || (segPoint1.X == segPoint2.X && segPoint1.Y == segPoint2.Y))
            {
                x = segPoint1.X;
                y = segPoint1.Y;
            }
            else if (t > 1.0)
            {
                x = segPoint2.X;
                y = segPoint2.Y;
            }
            else
            {
                x = segPoint1.X + t * (segPoint2.X - segPoint1.X);
                y = segPoint1.Y + t * (segPoint2.Y - segPoint1.Y);
            }

            return new XYPosition(x, y);
        }

        /// <summary>
        /// Determinant of the 2x2 matrix with rows (x1, x2) and (y1, y2).
        /// </summary>
        public static double Det2(double x1, double x2, double y1, double y2)
        {
            return (x1 * y2) - (y1 * x2);
        }
        #endregion GEOMETRY
        #endregion
    }
}
