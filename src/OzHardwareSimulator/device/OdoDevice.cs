/*
 * Simulated wheel odometry for four wheels. ManageMovement is fed successive robot poses and adds
 * each wheel's travelled distance in centimetres to a per-wheel total under Locker.
 * SimulationThreadRun drains those totals every 10 ms: a total holding at least one odometry tick
 * length loses one tick length and flips that wheel's 0/1 level, and a packet with all four levels
 * goes to the IA client whenever a level flipped. Outside simulation the last hardware OdoPacket
 * is only stored for display.
 */
using System;
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;
using static OzHardwareSimulator.Common.Geo;



namespace OzHardwareSimulator.device
{
    public class OdoDevice: SimulatedDevice
    {
        /// <summary>
        /// Wheel positions from the previous ManageMovement call; null until the first call, which
        /// only records them.
        /// </summary>
        private LatLonPosition LastFrontRightWheelPosition;
        private LatLonPosition LastRearRightWheelPosition;
        private LatLonPosition LastRearLeftWheelPosition;
        private LatLonPosition LastFrontLeftWheelPosition;

        /// <summary>
        /// Guards the four distance totals, which ManageMovement adds to and the simulation thread
        /// reads and decrements.
        /// </summary>
        private System.Object Locker;
        /// <summary>
        /// Factor applied to the front wheel distances only; ManageMovement sets it back to 1
        /// whenever it exceeds 1.15.
        /// </summary>
        Double FakeRandomizer = 1;


        public OdoDevice()
        {
            SimulatedDeviceEnum = SimulatedDeviceEnum.ODOMETRICS_DEVICE;

            Locker = new object();
            FRTotDistanceInCm = 0;
            RRTotDistanceInCm = 0;
            RLTotDistanceInCm = 0;
            FLTotDistanceInCm = 0;
        }

        public OdoPacket LastHardwarePacket { get; set; }
       
        

        #region sockets



        protected override void IAPacketReceived(BasePacket packet)
        {
           
        }

        /// <summary>
        /// The cast throws for a packet of any type other than OdoPacket; nothing is passed on to
        /// the IA client here.
        /// </summary>
        protected override void HardwarePacketReceived(BasePacket packet)
        {
           
            LastHardwarePacket = (OdoPacket)packet;
        }


        /// <summary>
        /// LastHardwarePacket is also replaced by the simulation thread, so while simulating the
        /// panel shows the simulated levels.
        /// </summary>
        public override void RefreshPanel()
        {
            ((OdoDevicePanel)BasePanel).DisplayOdo(LastHardwarePacket);
        }

        #endregion


		  /// <summary>
		  /// Adds the distance each wheel moved since the previous call. Only the front right
		  /// position is tested for null, because all four are set together below. The × 1000 × 100
		  /// turns the kilometre result into centimetres: 0.00005 km becomes 5 cm. Abs means the
		  /// totals only grow.
		  /// </summary>
		  public void ManageMovement(Robot robot)
        {
            lock (this.Locker)
            {
                if (LastFrontRightWheelPosition != null)
                {
                    // fr wheel
                    double FRDistance = Geo.getDistance2D_KM(LastFrontRightWheelPosition.Lat, LastFrontRightWheelPosition.Lon, robot.FrontRightWheelPosition.Lat, robot.FrontRightWheelPosition.Lon) * 1000.0 * 100.0;
                    FRTotDistanceInCm += Math.Abs(FRDistance * FakeRandomizer);

                    //rr wheel
                    double RRDistance = Geo.getDistance2D_KM(LastRearRightWheelPosition.Lat, LastRearRightWheelPosition.Lon, robot.RearRightWheelPosition.Lat, robot.RearRightWheelPosition.Lon) * 1000.0 * 100.0;
                    RRTotDistanceInCm += Math.Abs(RRDistance);

                    //rl wheel
                    double RLDistance = Geo.getDistance2D_KM(LastRearLeftWheelPosition.Lat, LastRearLeftWheelPosition.Lon, robot.RearLeftWheelPosition.Lat, robot.RearLeftWheelPosition.Lon) * 1000.0 * 100.0;
                    RLTotDistanceInCm += Math.Abs(RLDistance);

                    //fl wheel
                    double FLDistance = Geo.getDistance2D_KM(LastFrontLeftWheelPosition.Lat, LastFrontLeftWheelPosition.Lon, robot.FrontLeftWheelPosition.Lat, robot.FrontLeftWheelPosition.Lon) * 1000.0 * 100.0;
                    FLTotDistanceInCm += Math.Abs(FLDistance * FakeRandomizer);
                }


                // Stores new objects rather than references to the robot's position objects, so
                // the next call measures from these coordinates.
                LastFrontRightWheelPosition = new LatLonPosition(robot.FrontRightWheelPosition.Lat, robot.FrontRightWheelPosition.Lon);
                LastRearRightWheelPosition = new LatLonPosition(robot.RearRightWheelPosition.Lat, robot.RearRightWheelPosition.Lon);
                LastRearLeftWheelPosition = new LatLonPosition(robot.RearLeftWheelPosition.Lat, robot.RearLeftWheelPosition.Lon);
                LastFrontLeftWheelPosition = new LatLonPosition(robot.FrontLeftWheelPosition.Lat, robot.FrontLeftWheelPosition.Lon);
            }

            // Puts the factor back to 1 once it passes 1.15.
            if (FakeRandomizer > 1.15)
            {
                FakeRandomizer = 1;
            }
            
        }


        /// <summary>
        /// Distance per wheel not yet turned into odometry ticks, in cm; set to 0 by the
        /// constructor and at each simulation start, so movement before a start is discarded.
        /// </summary>
        public double FRTotDistanceInCm { get; set; }
        public double RRTotDistanceInCm { get; set; }
        public double RLTotDistanceInCm { get; set; }
        public double FLTotDistanceInCm { get; set; }



        /// <summary>
        /// Loops every 1 ms but acts only once the next 10 ms deadline has passed.
        /// </summary>
        protected override void SimulationThreadRun()
        {
            DateTime dateTime = DateTime.UtcNow;
            long currentTick = dateTime.Ticks;
            // DateTime ticks are 100 ns, so 100000 ticks is 10 ms.
            long timeToSend = currentTick + 100000;  // every 10ms

            Boolean FRChanged = false;
            Boolean RRChanged = false;
            Boolean RLChanged = false;
            Boolean FLChanged = false;

            Boolean isSomethingChanged = false;

            this.FRTotDistanceInCm = 0;
            this.RRTotDistanceInCm = 0;
            this.RLTotDistanceInCm = 0;
            this.FLTotDistanceInCm = 0;

            // All four levels start at 0; each later packet copies them and flips only the wheels
            // that advanced.
            LastHardwarePacket = new OdoPacket();
            LastHardwarePacket.FrontLeft = 0;
            LastHardwarePacket.FrontRight = 0;
            LastHardwarePacket.RearLeft = 0;
            LastHardwarePacket.RearRight = 0;

            while (!SimulationAskedStop)
            {
                FRChanged = false;
                RRChanged = false;
                RLChanged = false;
                FLChanged = false;

                isSomethingChanged = false;


                currentTick = DateTime.UtcNow.Ticks;
                // The next deadline is set from the current time, not from the previous deadline,
                // so a late pass pushes later passes back instead of catching up.
                if ( currentTick > timeToSend  )
                {
                    timeToSend = currentTick + 100000;  // every 10ms

                    
                    // At most one tick length is taken from each wheel per 10 ms window, so a
                    // larger backlog comes out over several windows: with a tick length L, a total
                    // of 2.5 L flips the level in two successive windows and leaves 0.5 L.
                    lock (this.Locker)
                    {
                        if (this.FRTotDistanceInCm >= Common.Common.LENGTH_RUN_BY_WHEEL_IN_ONE_ODO_TICK_IN_CM)
                        {
                            this.FRTotDistanceInCm = this.FRTotDistanceInCm - Common.Common.LENGTH_RUN_BY_WHEEL_IN_ONE_ODO_TICK_IN_CM;
                            FRChanged = true;
                            isSomethingChanged = true;
                        }

                        if (this.RRTotDistanceInCm >= Common.Common.LENGTH_RUN_BY_WHEEL_IN_ONE_ODO_TICK_IN_CM)
                        {
                            this.RRTotDistanceInCm = this.RRTotDistanceInCm - Common.Common.LENGTH_RUN_BY_WHEEL_IN_ONE_ODO_TICK_IN_CM;
                            RRChanged = true;
                            isSomethingChanged = true;
                        }

                        if (this.RLTotDistanceInCm >= Common.Common.LENGTH_RUN_BY_WHEEL_IN_ONE_ODO_TICK_IN_CM)
                        {
                            this.RLTotDistanceInCm = this.RLTotDistanceInCm - Common.Common.LENGTH_RUN_BY_WHEEL_IN_ONE_ODO_TICK_IN_CM;
                            RLChanged = true;
                            isSomethingChanged = true;
                        }

                        if (this.FLTotDistanceInCm >= Common.Common.LENGTH_RUN_BY_WHEEL_IN_ONE_ODO_TICK_IN_CM)
                        {
                            this.FLTotDistanceInCm = this.FLTotDistanceInCm - Common.Common.LENGTH_RUN_BY_WHEEL_IN_ONE_ODO_TICK_IN_CM;
                            FLChanged = true;
                            isSomethingChanged = true;
                        }

                    }
                    





                    // No packet is sent when no wheel reached a tick length. The new packet starts
                    // from the previous levels so unchanged wheels keep theirs.
                    if ( isSomethingChanged == true )
                    {
                        OdoPacket packet = new OdoPacket();
                        packet.FrontRight = LastHardwarePacket.FrontRight;
                        packet.RearRight = LastHardwarePacket.RearRight;
                        packet.RearLeft = LastHardwarePacket.RearLeft;
                        packet.FrontLeft = LastHardwarePacket.FrontLeft;


                        // Each changed wheel toggles between 0 and 1, giving one edge per tick
                        // length travelled.
                        if (FLChanged == true)
                        {
                            if (LastHardwarePacket.FrontLeft == 1)
                            {
                                packet.FrontLeft = 0;
                            }
                            else
                            {
                                packet.FrontLeft = 1;
                            }
                        }

                        if (FRChanged == true)
                        {
                            if (LastHardwarePacket.FrontRight == 1)
                            {
                                packet.FrontRight = 0;
                            }
                            else
                            {
                                packet.FrontRight = 1;
                            }
                        }

                        if (RLChanged == true)
                        {
                            if (LastHardwarePacket.RearLeft == 1)
                            {
                                packet.RearLeft = 0;
                            }
                            else
                            {
                                packet.RearLeft = 1;
                            }
                        }

                        if (RRChanged == true)
                        {
                            if (LastHardwarePacket.RearRight == 1)
                            {
                                packet.RearRight = 0;
                            }
                            else
                            {
                                packet.RearRight = 1;
                            }
                        }
                        
                        // Becomes the base for the next comparison and what RefreshPanel shows.
                        LastHardwarePacket = packet;
                        SendIAMessage(LastHardwarePacket);
                    }
                }

                
                


                // The 1 ms sleep keeps the loop from spinning between deadlines.
                Thread.Sleep(1);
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
