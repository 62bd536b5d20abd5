/*
 * Generates noisy GPS fixes for the simulator. The constructor seeds LastHardwarePacket at the
 * common origin. The simulation thread then sends a packet to the IA side about once a second,
 * placed at a random bearing and a short random distance from that stored position, and now and
 * then scaled up to imitate a poor fix. Hardware packets replace the stored packet, which moves
 * the point the noise is drawn around. AddHerbs and ResetObstacle hand obstacle changes to Core.
 */
using OzHardwareSimulator.Common;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.DevicePanel;
using System;
using System.Collections.Generic;
using LatLonPosition = OzHardwareSimulator.Common.Geo.LatLonPosition;

namespace OzHardwareSimulator.device
{
    public class GpsDevice : SimulatedDevice
    {
        /// <summary>
        /// Static, so the "Herbs_" names built from it stay distinct across every GpsDevice
        /// instance.
        /// </summary>
        public static int HerbCount = 0;
        public GpsPacket LastHardwarePacket { get; set; }

        public GpsDevice()
            : base()
        {
            SimulatedDeviceEnum = SimulatedDeviceEnum.GPS_DEVICE;
            LastHardwarePacket = new GpsPacket();
            LastHardwarePacket.Lat = Common.Common.LAT_ORIGIN;
            LastHardwarePacket.Lon = Common.Common.LON_ORIGIN;
            LastHardwarePacket.Alt = 100;
            // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds.
            LastHardwarePacket.Time = DateTime.UtcNow.Ticks/10000;
            LastHardwarePacket.Quality = 6;
            LastHardwarePacket.NumberOfSat = 10;
            LastHardwarePacket.GroundSpeed = 0.0;
        }

        protected override void IAPacketReceived(BasePacket packet)
        {
           // no cde for gps
        }

        protected override void HardwarePacketReceived(BasePacket packet)
        {
            if (packet is GpsPacket)
            {
                LastHardwarePacket = (GpsPacket)packet;
            }
        }

        public override void RefreshPanel()
        {
            ((GpsDevicePanel)BasePanel).RefreshGps(LastHardwarePacket);
            ((GpsDevicePanel)BasePanel).RefreshMap(LastHardwarePacket);
        }

        protected override void SimulationThreadRun()
        {
            Random r = new Random();
            try
            {
                double distance = 1;
                double anglecalc = r.NextDouble()*360;
                double distancecalc = r.NextDouble() * distance;

                // sangle and sdist hold the baseline that each new random draw is pulled towards.
                double sangle = anglecalc;
                double sdist = distancecalc;

                while (!SimulationAskedStop)
                {
                    // This loop never moves the stored position, so every fix scatters around one
                    // point instead of drifting away.
                    LastHardwarePacket.Quality = 3;
                    LastHardwarePacket.NumberOfSat = 10;
                    GpsPacket p = new GpsPacket();
                    bool goFar = false;
                    anglecalc = r.NextDouble() * 360;
                    distancecalc = r.NextDouble() * distance;

                    double angleMaxDispertion = r.NextDouble();
	                // Each draw is averaged 1:3 with the baseline, e.g. a baseline of 100 degrees
	                // and a draw of 200 give 125. Only in about 2.5% of ticks does the averaged
	                // value become the new baseline.
	                if (angleMaxDispertion <0.025)
	                {
                        distancecalc = (distancecalc + sdist+ sdist+ sdist) / 4;
                        anglecalc = (anglecalc + sangle + sangle + sangle) / 4;
                        sdist = distancecalc;
                        sangle = anglecalc;
	                }
	                else 
	                {
                        distancecalc = (distancecalc + sdist + sdist + sdist) / 4;
                        anglecalc = (anglecalc + sangle + sangle + sangle) / 4;
	                }

                    // Under 0.5% of ticks multiply the distance by 100 and flag the fix as far,
                    // the next 2% multiply it by 16, and the next 5% by 4. A 0.8 m draw becomes 80
                    // m, 12.8 m or 3.2 m respectively.
                    double dispertionCalc = r.NextDouble();
	                if (dispertionCalc<0.005)
	                {
		                distancecalc = distancecalc*10*10;
                        goFar = true;
	                }
	                else if (dispertionCalc<0.025)
	                {
		                distancecalc = distancecalc*4*4;
	                }
                    else if (dispertionCalc < 0.075)
                    {
                        distancecalc = distancecalc * 2 * 2;
                    }
                    distancecalc = distancecalc / 1000;//pour convertir en km
                    LatLonPosition loc2 = Geo.GetPointFromPointBearingAndDistance(LastHardwarePacket.Lat, LastHardwarePacket.Lon, anglecalc, distancecalc);


                    p.Lat = loc2.Lat;
                    p.Lon = loc2.Lon;
                    // Altitude jitters by up to 20 m either way around the stored altitude.
                    p.Alt = LastHardwarePacket.Alt + (r.NextDouble() * 40 - 20);
                    // The stored time is not advanced by this loop. Each packet therefore carries
                    // the same time, a fixed offset below it, until a hardware packet replaces it.
                    p.Time = LastHardwarePacket.Time - 62135596800000.0;
                    // Quality truncates to 2..5 and the satellite count to 5..9. A far fix is
                    // pinned to quality 3 and has two fewer satellites.
                    p.Quality = (byte) (r.NextDouble()*4+2);
                    p.NumberOfSat = (byte) (r.NextDouble()*5+5);
                    if (goFar)
                    {
                        p.Quality = 3;
                        p.NumberOfSat -= 2;
                    }
                    p.GroundSpeed = LastHardwarePacket.GroundSpeed;
                    SendIAMessage(p);
                    System.Threading.Thread.Sleep(999);
                }
            }
            catch (Exception e)
            {
                
                // Any exception ends the loop for good: the message is printed and the thread
                // returns after a one-second pause.
                Console.WriteLine(e.Message);
                System.Threading.Thread.Sleep(1000);
            }
        }

        protected override void SimulationStarted()
        {
           
        }

        protected override void SimulationStopped()
        {
           
        }

        public void ResetObstacle()
        {
            Core.ResetObstacle();
     
        }
        public void AddHerbs(double lat, double lon,double size)
        {
            // Builds a square whose side is size in degrees, running north and east from (lat,
            // lon). It is listed around the ring and closed by repeating the first corner.
            LatLonPosition p1 = new LatLonPosition(lat, lon);
            LatLonPosition p2 = new LatLonPosition(lat+size, lon);
            LatLonPosition p3 = new LatLonPosition(lat+size, lon+size);
            LatLonPosition p4 = new LatLonPosition(lat, lon+size);
            LatLonPosition p5 = new LatLonPosition(lat, lon);

            var list = new List<LatLonPosition>();
            list.Add(p1);
            list.Add(p2);
            list.Add(p3);
            list.Add(p4);
            list.Add(p5);
            Core.AddObstacle("Herbs_"+HerbCount++, list);
        }
    }
}
