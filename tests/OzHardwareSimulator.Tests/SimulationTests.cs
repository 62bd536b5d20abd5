/*
 * Checks the robot model and the Geo helpers with no window or thread involved. The tests cover
 * moves and turns from wheel commands over a given time, wheel and lidar placement around the
 * centre, and speeds derived from two timed positions. They also cover the mapping between
 * positions and field pixels, segment intersection, and how far a lidar ray travels to an
 * obstacle. Distances are compared in centimetres, converted from Geo's kilometres.
 */
using System;
using System.Collections.Generic;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.device;
using Xunit;
using LatLonPosition = OzHardwareSimulator.Common.Geo.LatLonPosition;
using XYPosition = OzHardwareSimulator.Common.Geo.XYPosition;

namespace OzHardwareSimulator.Tests
{
    public class SimulationTests
    {
        private static readonly double Lat = Common.Common.LAT_ORIGIN;
        private static readonly double Lon = Common.Common.LON_ORIGIN;
        private static readonly DateTime Start = new DateTime(2026, 12, 10, 8, 0, 0, DateTimeKind.Utc);

        private static Robot RobotAt(double lat, double lon, double bearing)
        {
            // 40 by 60: the wheel positions checked below stand 20 cm aside and 30 cm ahead of or
            // behind the centre.
            Robot robot = new Robot(40, 60);
            robot.SetRobotPosition(lat, lon, bearing, Start);
            return robot;
        }

        private static double DistanceInCm(LatLonPosition from, LatLonPosition to)
        {
            // Kilometres to centimetres: 1 km is 100000 cm.
            return Geo.getDistance2D_KM(from.Lat, from.Lon, to.Lat, to.Lon) * 100000;
        }

        /// <summary>
        /// Checks the bearing to one decimal place and the distance to within 0.1 cm.
        /// </summary>
        private static void AssertPlace(LatLonPosition from, LatLonPosition point, double bearing, double distanceInCm)
        {
            Assert.Equal(bearing, Geo.GetBearingToNorth(from.Lat, from.Lon, point.Lat, point.Lon), 1);
            Assert.Equal(distanceInCm, DistanceInCm(from, point), 0.1);
        }

        [Fact]
        public void AForwardCommandMovesTheRobotNorthByTheModelsDistance()
        {
            Robot robot = RobotAt(Lat, Lon, 0);

            robot.Move(50, 50, 1000);

            // One second at command 50 on both wheels should cover 50 times the model's distance
            // factor, within 0.5%.
            double expected = 50 * Common.Common.MOTORS_MODEL_DISTANCE_FACTOR;
            Assert.InRange(DistanceInCm(new LatLonPosition(Lat, Lon), robot.RobotCenterPosition), expected * 0.995, expected * 1.005);
            Assert.True(robot.RobotCenterPosition.Lat > Lat);
            Assert.Equal(Lon, robot.RobotCenterPosition.Lon, 9);
            Assert.Equal(0, robot.Bearing);
            // Move advances the robot's timestamp by the milliseconds it is given.
            Assert.Equal(Start.AddSeconds(1), robot.Ts);
        }

        [Fact]
        public void OppositeCommandsTurnTheRobotInPlaceByTheModelsAngle()
        {
            Robot robot = RobotAt(Lat, Lon, 0);

            robot.Move(50, -50, 1000);

            // Equal and opposite commands turn the robot by 50 times the degree factor without
            // moving its centre.
            double expected = 50 * Common.Common.MOTORS_MODEL_DEGREE_FACTOR;
            Assert.Equal(expected, robot.Bearing, 6);
            Assert.Equal(Lat, robot.RobotCenterPosition.Lat, 9);
            Assert.Equal(Lon, robot.RobotCenterPosition.Lon, 9);
            // A robot placed fresh at the new bearing gives the wheel positions that a pure turn
            // in place must reach.
            Robot placed = RobotAt(Lat, Lon, expected);
            Assert.Equal(placed.FrontLeftWheelPosition.Lat, robot.FrontLeftWheelPosition.Lat, 9);
            Assert.Equal(placed.FrontLeftWheelPosition.Lon, robot.FrontLeftWheelPosition.Lon, 9);
            Assert.Equal(placed.RearRightWheelPosition.Lat, robot.RearRightWheelPosition.Lat, 9);
            Assert.Equal(placed.RearRightWheelPosition.Lon, robot.RearRightWheelPosition.Lon, 9);
            // The centre stays put while each wheel travels along its circle, so the centre's
            // speed is 0 while a wheel's is above 40 cm/s.
            Assert.Equal(0, robot.RobotCenterSpeedCmS, 1);
            Assert.True(robot.FrontLeftWheelSpeedCmS > 40);
        }

        [Fact]
        public void TheWheelsStandAtTheRobotsCornersAndTheirSpeedsFollowItsMoves()
        {
            LatLonPosition center = new LatLonPosition(Lat, Lon);
            Robot robot = RobotAt(Lat, Lon, 90);

            // Facing east: the front wheels are 30 cm east, the left ones 20 cm north
            double diagonal = Math.Sqrt(30 * 30 + 20 * 20);
            // Worked example: the diagonal is √1300 ≈ 36.1 cm and the front-left wheel lies at
            // about 56.3°, so front-right is at 123.7°, rear-left at 303.7° and rear-right at
            // 236.3°.
            double angle = Math.Atan2(30, 20) * 180 / Math.PI;
            AssertPlace(center, robot.FrontLeftWheelPosition, angle, diagonal);
            AssertPlace(center, robot.FrontRightWheelPosition, 180 - angle, diagonal);
            AssertPlace(center, robot.RearLeftWheelPosition, 360 - angle, diagonal);
            AssertPlace(center, robot.RearRightWheelPosition, 180 + angle, diagonal);
            // The lidar sits at the front centre, 30 cm ahead.
            AssertPlace(center, robot.LidarPosition, 90, 30);

            LatLonPosition east = Geo.GetPointFromPointBearingAndDistance(Lat, Lon, 90, 0.001);
            // 100 cm east in 2 s with no change of bearing gives 50 cm/s for the centre and for
            // each wheel.
            robot.SetRobotPosition(east.Lat, east.Lon, 90, Start.AddSeconds(2));

            Assert.Equal(50, robot.RobotCenterSpeedCmS, 0.1);
            Assert.Equal(50, robot.FrontLeftWheelSpeedCmS, 0.1);
            Assert.Equal(50, robot.FrontRightWheelSpeedCmS, 0.1);
            Assert.Equal(50, robot.RearLeftWheelSpeedCmS, 0.1);
            Assert.Equal(50, robot.RearRightWheelSpeedCmS, 0.1);
        }

        [Fact]
        public void TheFieldsPixelsAreCentimetresFromItsSouthWestCorner()
        {
            // Sets Geo's shared context, which the pixel conversions that follow use.
            Geo.InitializeContext(600, 600, 600, 600, Lat, Lon, 100);
            LatLonPosition north = Geo.GetPointFromPointBearingAndDistance(Lat, Lon, 0, 0.003);
            LatLonPosition middle = Geo.GetPointFromPointBearingAndDistance(north.Lat, north.Lon, 90, 0.003);
            LatLonPosition south = Geo.GetPointFromPointBearingAndDistance(Lat, Lon, 180, 0.001);
            LatLonPosition southWest = Geo.GetPointFromPointBearingAndDistance(south.Lat, south.Lon, 270, 0.001);

            XYPosition corner = Geo.GetPixelFromLatLon(Lat, Lon);
            // The origin is the bottom-left pixel: x grows eastwards and y southwards, at 1 pixel
            // per centimetre here.
            Assert.Equal(0, corner.X, 0.5);
            Assert.Equal(600, corner.Y, 0.5);
            XYPosition pixel = Geo.GetPixelFromLatLon(middle.Lat, middle.Lon);
            Assert.Equal(300, pixel.X, 0.5);
            Assert.Equal(300, pixel.Y, 0.5);
            XYPosition outside = Geo.GetPixelFromLatLon(southWest.Lat, southWest.Lon);
            // Points outside the field are not clamped: 1 m south-west of the origin lands 100
            // pixels beyond both edges.
            Assert.Equal(-100, outside.X, 0.5);
            Assert.Equal(700, outside.Y, 0.5);

            Assert.InRange(DistanceInCm(middle, Geo.GetLatLonFromPixel(300, 300)), 0, 1);

            // 2 pixels a centimetre across a field wider than high, and back
            Geo.InitializeContext(1200, 600, 600, 600, Lat, Lon, 100);
            pixel = Geo.GetPixelFromLatLon(middle.Lat, middle.Lon);
            // Only x doubles; y stays at 1 pixel per centimetre.
            Assert.Equal(600, pixel.X, 0.5);
            Assert.Equal(300, pixel.Y, 0.5);
            Assert.InRange(DistanceInCm(middle, Geo.GetLatLonFromPixel(pixel.X, pixel.Y)), 0, 1);
        }

        [Fact]
        public void LineIntersectionIsFoundOnlyWithinBothSegments()
        {
            XYPosition crossing = Geo.LineIntersection(new XYPosition(0, 0), new XYPosition(2, 2), new XYPosition(0, 2), new XYPosition(2, 0));
            Assert.Equal(1, crossing.X, 6);
            Assert.Equal(1, crossing.Y, 6);

            // Parallel segments have no intersection.
            Assert.Null(Geo.LineIntersection(new XYPosition(0, 0), new XYPosition(1, 0), new XYPosition(0, 1), new XYPosition(1, 1)));
            // The lines y = x and y = 3 - x meet at (1.5, 1.5), outside both segments, so no
            // intersection is reported.
            Assert.Null(Geo.LineIntersection(new XYPosition(0, 0), new XYPosition(1, 1), new XYPosition(3, 0), new XYPosition(2, 1)));
        }

        [Fact]
        public void TheLidarSeesAHerbItLooksAtAndNothingBehindIt()
        {
            // A herb drawn as GpsDevice.AddHerbs draws it, 1 m north of the lidar
            double size = 0.000002;
            // Shifting west by half the side centres the square on the lidar's meridian, 1 m to
            // its north.
            LatLonPosition corner = Geo.GetPointFromPointBearingAndDistance(Lat, Lon - size / 2, 0, 0.001);
            LidarDevice.Obstacle herb = new LidarDevice.Obstacle();
            herb.Points = new List<LatLonPosition>
            {
                new LatLonPosition(corner.Lat, corner.Lon),
                new LatLonPosition(corner.Lat + size, corner.Lon),
                new LatLonPosition(corner.Lat + size, corner.Lon + size),
                new LatLonPosition(corner.Lat, corner.Lon + size),
                new LatLonPosition(corner.Lat, corner.Lon)
            };

            herb.ComputeCenter();

            Assert.InRange(herb.Center.Lat, corner.Lat, corner.Lat + size);
            Assert.InRange(herb.Center.Lon, corner.Lon, corner.Lon + size);
            Assert.InRange(herb.SizeKm * 100000, 21, 23);
            LatLonPosition lidar = new LatLonPosition(Lat, Lon);
            // Looking north, the ray meets the herb's near side about 1 m away.
            Assert.InRange(herb.GetDistanceInCmFromPointAndAngle(lidar, 0), 99, 101);
            // Looking south, the ray misses, and 400 is what is returned in that case.
            Assert.Equal(400, herb.GetDistanceInCmFromPointAndAngle(lidar, 180));
        }
    }
}
