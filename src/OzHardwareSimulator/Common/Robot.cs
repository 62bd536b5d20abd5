/*
 * Models the robot as a rectangle on the map: a pose (centre latitude/longitude, bearing,
 * timestamp) from which the lidar and four wheel positions are derived, plus per-point speeds and
 * four odometer counters. SetRobotPosition is the only place the pose changes. Move turns motor
 * commands into a new pose and passes it there, so SetRobotPosition must be called once before
 * Move to set RobotCenterPosition and Ts. The odometer counters are independent of the pose:
 * UpdateRobotOdo accumulates them, and SetRobotOdo or ResetOdo overwrite them.
 */
using OzHardwareSimulator.Common;
using System;
using System.Windows.Threading;

namespace OzHardwareSimulator.Common
{
    public class Robot
    {
        /// <summary>
        /// Dimensions in cm; they set the wheel and lidar offsets from the centre.
        /// </summary>
        public double WidthCm { get; private set; }

        public double LengthCm { get; private set; }

        public DateTime Ts { get; private set; }

        public double Bearing { get; private set; }

        public Geo.LatLonPosition RobotCenterPosition { get; private set; }

        public Geo.LatLonPosition LidarPosition { get; private set; }

        public Geo.LatLonPosition FrontLeftWheelPosition { get; private set; }

        public Geo.LatLonPosition FrontRightWheelPosition { get; private set; }

        public Geo.LatLonPosition RearLeftWheelPosition { get; private set; }

        public Geo.LatLonPosition RearRightWheelPosition { get; private set; }


        public double RobotCenterSpeedCmS { get; private set; }

        public double FrontLeftWheelSpeedCmS { get; private set; }

        public double FrontRightWheelSpeedCmS { get; private set; }

        public double RearLeftWheelSpeedCmS { get; private set; }

        public double RearRightWheelSpeedCmS { get; private set; }

        public double FrontLeft { get; private set; }

        public double FrontRight { get; private set; }

        public double RearLeft { get; private set; }

        public double RearRight { get; private set; }

        public DateTime OdoTs { get; private set; }

        /// <summary>
        /// Speeds start at 0; positions stay null until SetRobotPosition runs.
        /// </summary>
        public Robot(double widthCm, double lengthCm)
        {
            WidthCm = widthCm;
            LengthCm = lengthCm;
            RobotCenterSpeedCmS = 0;
            FrontLeftWheelSpeedCmS = 0;
            FrontRightWheelSpeedCmS = 0;
            RearLeftWheelSpeedCmS = 0;
            RearRightWheelSpeedCmS = 0;
        }
        /// <summary>
        /// Zeroes all four counters and stamps OdoTs with the current UTC time.
        /// </summary>
        public void ResetOdo()
        {
            SetRobotOdo(0, 0, 0, 0, DateTime.UtcNow);
        }

        /// <summary>
        /// Adds magnitudes, so reversing still increases the counters; OdoTs is left unchanged.
        /// </summary>
        public void UpdateRobotOdo(double frontLeft, double frontRight, double rearLeft, double rearRight)
        {
            FrontLeft += Math.Abs(frontLeft);
            FrontRight += Math.Abs(frontRight);
            RearLeft += Math.Abs(rearLeft);
            RearRight += Math.Abs(rearRight);
        }

        public void SetRobotOdo(double frontLeft, double frontRight, double rearLeft, double rearRight, DateTime ts)
        {
            FrontLeft = frontLeft;
            FrontRight = frontRight;
            RearLeft = rearLeft;
            RearRight = rearRight;
            OdoTs = ts;
        }

        // Moves the robot by the motors' commands for that duration: forward by their mean,
        // turning clockwise by half of their difference, as the motors' model says.
        public void Move(double leftCommand, double rightCommand, double durationInMs)
        {
            // Example: commands 10 and 6 for 500 ms give a forward distance of 8 ×
            // MOTORS_MODEL_DISTANCE_FACTOR × 0.5 cm and a turn of 2 × MOTORS_MODEL_DEGREE_FACTOR ×
            // 0.5 degrees.
            double seconds = durationInMs / 1000.0;
            double distanceInCm = (leftCommand + rightCommand) / 2 * Common.MOTORS_MODEL_DISTANCE_FACTOR * seconds;
            double degree = (leftCommand - rightCommand) / 2 * Common.MOTORS_MODEL_DEGREE_FACTOR * seconds;

            // The distance is converted from cm to km for the geo call. The new timestamp is Ts
            // plus the duration, so the next speed calculation divides by exactly this duration.
            Geo.LatLonPosition center = Geo.GetPointFromPointBearingAndDistance(RobotCenterPosition.Lat,
                RobotCenterPosition.Lon, Bearing, distanceInCm / 100000.0);
            SetRobotPosition(center.Lat, center.Lon, Geo.AddDegreeOnBearing(Bearing, degree), Ts.AddMilliseconds(durationInMs));
        }

        /// <summary>
        /// Derives all body points from the centre and bearing, updates speeds from the
        /// displacement since the previous call, then stores the new pose.
        /// </summary>
        public void SetRobotPosition(double latRobotCenterPosition, double lonRobotCenterPosition,
            double forwardBearing, DateTime ts)
        {
            // frontBearing points opposite forwardBearing; left and right are a quarter turn each
            // way.
            double frontBearing = Geo.AddDegreeOnBearing(forwardBearing, 180);
            double leftBearing = Geo.AddDegreeOnBearing(forwardBearing, -90);
            double rightBearing = Geo.AddDegreeOnBearing(forwardBearing, 90);

            double lengthHalfRobot = LengthCm / 2;
            double widthHalfRobot = WidthCm / 2;

            // Half the length in cm, divided by 100 and then 1000, gives km. This point lies half
            // a length ahead of the centre along forwardBearing, the same point LidarPosition gets
            // below, and the front wheels are placed from it.
            Geo.LatLonPosition robotCenterPosition = Geo.GetPointFromPointBearingAndDistance(latRobotCenterPosition,
               lonRobotCenterPosition, forwardBearing, ((lengthHalfRobot / 100) / 1000));

            // Half a length along frontBearing, that is, behind the centre; the rear wheels are
            // placed from it.
            Geo.LatLonPosition robotLengthCenterReversePosition
                = Geo.GetPointFromPointBearingAndDistance(latRobotCenterPosition,
                lonRobotCenterPosition, frontBearing, ((lengthHalfRobot / 100) / 1000));

            // Each wheel sits half the width to the left or right of its axle point.
            Geo.LatLonPosition frontLeftWheelPosition = Geo.GetPointFromPointBearingAndDistance(robotCenterPosition.Lat,
                robotCenterPosition.Lon, leftBearing, ((widthHalfRobot / 100) / 1000));

            Geo.LatLonPosition frontRightWheelPosition = Geo.GetPointFromPointBearingAndDistance(robotCenterPosition.Lat,
                robotCenterPosition.Lon, rightBearing, ((widthHalfRobot / 100) / 1000));

            Geo.LatLonPosition rearLeftWheelPosition = Geo.GetPointFromPointBearingAndDistance(
                robotLengthCenterReversePosition.Lat, robotLengthCenterReversePosition.Lon,
                leftBearing, ((widthHalfRobot / 100) / 1000));

            Geo.LatLonPosition rearRightWheelPosition = Geo.GetPointFromPointBearingAndDistance(
                robotLengthCenterReversePosition.Lat, robotLengthCenterReversePosition.Lon,
                rightBearing, ((widthHalfRobot / 100) / 1000));

            // no time elapsed: the speeds stay as they were
            if (RobotCenterPosition != null && ts != Ts)
            {
                // Ticks are 100 ns, so dividing by 10000 gives ms and then by 1000 gives seconds:
                // 500 ms elapsed gives 0.5.
                double currentTs = ((ts.Ticks - Ts.Ticks) / 10000.0) / 1000;  //milliseconds /1000

                //Speed CM_S
                //Robot Center
                double dist = Geo.getDistance2D_KM(RobotCenterPosition.Lat, RobotCenterPosition.Lon,
                    latRobotCenterPosition, lonRobotCenterPosition) * 100000;

                // The centre speed compares the old stored centre with the new argument: 10 cm
                // moved in 0.5 s gives 20 cm/s. On the first call RobotCenterPosition is null, and
                // all speeds stay 0.
                RobotCenterSpeedCmS = dist/currentTs;

                //Wheels
                double distFrontLeft = Geo.getDistance2D_KM(FrontLeftWheelPosition.Lat, FrontLeftWheelPosition.Lon, 
                    frontLeftWheelPosition.Lat, frontLeftWheelPosition.Lon) * 100000;
                // Each wheel's stored position is compared with its new one, so a turn on the spot
                // gives wheel speeds while the centre speed is 0.
                FrontLeftWheelSpeedCmS = distFrontLeft / currentTs;

                double distFrontRight = Geo.getDistance2D_KM(FrontRightWheelPosition.Lat, FrontRightWheelPosition.Lon,
                    frontRightWheelPosition.Lat, frontRightWheelPosition.Lon) * 100000;
                FrontRightWheelSpeedCmS = distFrontRight / currentTs;

                double distRearLeft = Geo.getDistance2D_KM(RearLeftWheelPosition.Lat, RearLeftWheelPosition.Lon,
                    rearLeftWheelPosition.Lat, rearLeftWheelPosition.Lon) * 100000;
                RearLeftWheelSpeedCmS = distRearLeft / currentTs;

                double distRearRight = Geo.getDistance2D_KM(RearRightWheelPosition.Lat, RearRightWheelPosition.Lon,
                    rearRightWheelPosition.Lat, rearRightWheelPosition.Lon) * 100000;
                RearRightWheelSpeedCmS = distRearRight / currentTs;

            }

            // The pose is stored only after the speeds, because they read the previous positions.
            Ts = ts;
            Bearing = forwardBearing;
            RobotCenterPosition = new Geo.LatLonPosition(latRobotCenterPosition, lonRobotCenterPosition);
            // The lidar sits half the length ahead of the centre along the bearing.
            LidarPosition = Geo.GetPointFromPointBearingAndDistance(latRobotCenterPosition,
               lonRobotCenterPosition, forwardBearing, ((LengthCm / 2) / 100) / 1000);
            FrontLeftWheelPosition = frontLeftWheelPosition;
            FrontRightWheelPosition = frontRightWheelPosition;
            RearLeftWheelPosition = rearLeftWheelPosition;
            RearRightWheelPosition = rearRightWheelPosition;
        }
    }
}
