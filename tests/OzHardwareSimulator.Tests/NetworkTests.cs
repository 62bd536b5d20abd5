/*
 * Exercises the three socket endpoints over loopback TCP against plain TcpClient and TcpListener
 * peers: the synchronous IA server, the asynchronous IA server and the asynchronous hardware
 * client. Each test subscribes to the endpoint's events before starting it. The events, raised on
 * the endpoint's threads, become ManualResetEventSlim signals or BlockingCollection items, which
 * the test waits on with a 5 s timeout instead of sleeping. Frames the test receives are decoded
 * by ReadPacket's own codec, and servers and listeners are stopped in finally blocks so a failed
 * assertion does not leave a port listening.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.Network;
using Xunit;

namespace OzHardwareSimulator.Tests
{
    public class NetworkTests
    {
        private const int Timeout = 5000;

        /// <summary>
        /// Port 0 lets the OS pick a free port; the probe is stopped so the server under test can
        /// bind that port right after.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Reads 1024-byte chunks into a fresh codec until one Decode call yields a packet, then
        /// returns the first one; the read timeout makes a silent peer fail the test instead of
        /// hanging it.
        /// </summary>
        private static BasePacket ReadPacket(NetworkStream stream)
        {
            stream.ReadTimeout = Timeout;
            NaioProtocolCodec.NaioProtocolCodec codec = new NaioProtocolCodec.NaioProtocolCodec();
            byte[] buffer = new byte[1024];
            int length;
            do
            {
                length = stream.Read(buffer, 0, buffer.Length);
                // Read returns 0 only when the peer has closed its side.
                Assert.True(length > 0, "the peer closed the connection");
            }
            while (!codec.Decode(buffer, length));
            return codec.CurrentBasePacketList[0];
        }

        [Fact]
        public void TheIAServerHandsOnTheIAPacketsAndSendsItsOwn()
        {
            int port = FreePort();
            SynchronousSocketListener server = new SynchronousSocketListener();
            server.DeviceName = "Motors";
            ManualResetEventSlim listening = new ManualResetEventSlim();
            ManualResetEventSlim iaConnected = new ManualResetEventSlim();
            BlockingCollection<BasePacket> received = new BlockingCollection<BasePacket>();
            server.ServerConnectionEvent += (sender, e) => { if (e.ConnectionStatus == ConnectionStatusEnum.Connected) listening.Set(); };
            server.ClientConnectionEvent += (sender, e) => { if (e.ConnectionStatus == ConnectionStatusEnum.Connected) iaConnected.Set(); };
            // Packets arrive on the server's own thread; the blocking collection hands them to the
            // test thread.
            server.MessageReceivedEvent += (sender, e) => received.Add(e.Packet);

            server.Start(port);
            try
            {
                // The client connects only after the server reports it is listening, so it cannot
                // race the listener's start.
                Assert.True(listening.Wait(Timeout));
                using (TcpClient ia = new TcpClient())
                {
                    ia.Connect(IPAddress.Loopback, port);
                    Assert.True(iaConnected.Wait(Timeout));

                    // Opposite wheel commands check that the sign survives the round trip.
                    byte[] frame = new MotorsCommandPacket { LCM = 40, RCM = -40 }.Encode();
                    ia.GetStream().Write(frame, 0, frame.Length);
                    BasePacket packet;
                    Assert.True(received.TryTake(out packet, Timeout));
                    MotorsCommandPacket motors = Assert.IsType<MotorsCommandPacket>(packet);
                    Assert.Equal(40, motors.LCM);
                    Assert.Equal(-40, motors.RCM);

                    // The server sends to the IA connected above, which reads it back as a framed
                    // packet.
                    server.SendMessage(new GpsPacket { Lat = 43.5, Lon = 1.5 });
                    GpsPacket gps = Assert.IsType<GpsPacket>(ReadPacket(ia.GetStream()));
                    Assert.Equal(43.5, gps.Lat);
                    Assert.Equal(1.5, gps.Lon);
                }
            }
            finally
            {
                server.Stop(port);
            }
        }

        /// <summary>
        /// Returns the byte count of one read, which is 0 once the other end has closed. A
        /// connection reset, which surfaces as an IOException wrapping a SocketException, also
        /// counts as 0; any other failure fails the test.
        /// </summary>
        private static int ReadEnd(TcpClient peer)
        {
            peer.GetStream().ReadTimeout = Timeout;
            try
            {
                return peer.GetStream().Read(new byte[1024], 0, 1024);
            }
            catch (IOException e)
            {
                // a reset also ends the connection
                Assert.Equal(SocketError.ConnectionReset, Assert.IsType<SocketException>(e.InnerException).SocketErrorCode);
                return 0;
            }
        }

        [Fact]
        public void TheIAServerClosesTheIAConnectionWhenTheIALeavesOrTheServerStops()
        {
            int port = FreePort();
            SynchronousSocketListener server = new SynchronousSocketListener();
            server.DeviceName = "Motors";
            ManualResetEventSlim listening = new ManualResetEventSlim();
            ManualResetEventSlim iaConnected = new ManualResetEventSlim();
            server.ServerConnectionEvent += (sender, e) => { if (e.ConnectionStatus == ConnectionStatusEnum.Connected) listening.Set(); };
            server.ClientConnectionEvent += (sender, e) => { if (e.ConnectionStatus == ConnectionStatusEnum.Connected) iaConnected.Set(); };

            server.Start(port);
            bool stopped = false;
            try
            {
                Assert.True(listening.Wait(Timeout));
                using (TcpClient ia = new TcpClient())
                {
                    ia.Connect(IPAddress.Loopback, port);
                    Assert.True(iaConnected.Wait(Timeout));

                    // The IA leaves by half-closing its send side; the server must answer by
                    // closing its end, so the read returns 0.
                    ia.Client.Shutdown(SocketShutdown.Send);
                    Assert.Equal(0, ReadEnd(ia));
                }

                // A second IA must be accepted after the first one left; the event is reset so the
                // wait sees the new connection.
                iaConnected.Reset();
                using (TcpClient ia = new TcpClient())
                {
                    ia.Connect(IPAddress.Loopback, port);
                    Assert.True(iaConnected.Wait(Timeout));

                    server.Stop(port);
                    // Set right after Stop so the finally block does not stop the server twice.
                    stopped = true;
                    Assert.Equal(0, ReadEnd(ia));
                }
            }
            finally
            {
                if (!stopped)
                {
                    server.Stop(port);
                }
            }
        }

        [Fact]
        public void TheSecondIAServerReceivesAFrameLongerThanOneRead()
        {
            int port = FreePort();
            AsynchronousSocketListener server = new AsynchronousSocketListener();
            ManualResetEventSlim listening = new ManualResetEventSlim();
            BlockingCollection<BasePacket> received = new BlockingCollection<BasePacket>();
            server.ServerConnectionEvent += (sender, e) => { if (e.ConnectionStatus == ConnectionStatusEnum.Connected) listening.Set(); };
            server.MessageReceivedEvent += (sender, e) => received.Add(e.Packet);

            server.Start(port);
            try
            {
                Assert.True(listening.Wait(Timeout));
                // the server listens on this host's own address
                using (TcpClient ia = new TcpClient(Dns.GetHostName(), port))
                {
                    // 20000 doubles take 160000 bytes, far more than one socket read, so the
                    // server must join several reads into one frame.
                    byte[] frame = new LidarPacket { Distance = Enumerable.Repeat(1.5, 20000).ToArray() }.Encode();
                    ia.GetStream().Write(frame, 0, frame.Length);

                    BasePacket packet;
                    Assert.True(received.TryTake(out packet, Timeout));
                    Assert.Equal(20000, Assert.IsType<LidarPacket>(packet).Distance.Length);
                }
            }
            finally
            {
                server.Stop(port);
            }
        }

        [Fact]
        public void TheHardwareClientConnectsAndPassesPacketsBothWays()
        {
            // The test plays the hardware: a listener on a free loopback port that the client
            // connects to.
            TcpListener hardware = new TcpListener(IPAddress.Loopback, 0);
            hardware.Start();
            AsynchronousClient client = new AsynchronousClient();
            ManualResetEventSlim connected = new ManualResetEventSlim();
            BlockingCollection<BasePacket> received = new BlockingCollection<BasePacket>();
            client.ClientConnectionEvent += (sender, e) => { if (e.ConnectionStatus == ConnectionStatusEnum.Connected) connected.Set(); };
            client.MessageReceivedEvent += (sender, e) => received.Add(e.Packet);

            client.Start("127.0.0.1", ((IPEndPoint)hardware.LocalEndpoint).Port);
            try
            {
                // Blocks until the client started above connects, then waits for the client's own
                // Connected event.
                using (TcpClient device = hardware.AcceptTcpClient())
                {
                    Assert.True(connected.Wait(Timeout));

                    byte[] frame = new OdoPacket { FrontLeft = 1, RearRight = 1 }.Encode();
                    device.GetStream().Write(frame, 0, frame.Length);
                    BasePacket packet;
                    Assert.True(received.TryTake(out packet, Timeout));
                    OdoPacket odo = Assert.IsType<OdoPacket>(packet);
                    Assert.Equal(1, odo.FrontLeft);
                    Assert.Equal(1, odo.RearRight);

                    // Sent back over the same connection and decoded by ReadPacket on the hardware
                    // side.
                    client.SendMessage(new LogPacket { Message = "to the hardware" });
                    Assert.Equal("to the hardware", Assert.IsType<LogPacket>(ReadPacket(device.GetStream())).Message);
                }
            }
            finally
            {
                client.Stop();
                hardware.Stop();
            }
        }

        [Fact]
        public void TheHardwareClientEndsDisconnectedWhenStoppedOrWhenTheHardwareLeaves()
        {
            TcpListener hardware = new TcpListener(IPAddress.Loopback, 0);
            hardware.Start();
            AsynchronousClient client = new AsynchronousClient();
            ManualResetEventSlim connected = new ManualResetEventSlim();
            ManualResetEventSlim disconnected = new ManualResetEventSlim();
            // Collects every status raised across both rounds, so the final check also covers the
            // first round's events.
            ConcurrentQueue<ConnectionStatusEnum> statuses = new ConcurrentQueue<ConnectionStatusEnum>();
            client.ClientConnectionEvent += (sender, e) =>
            {
                statuses.Enqueue(e.ConnectionStatus);
                if (e.ConnectionStatus == ConnectionStatusEnum.Connected) connected.Set();
                if (e.ConnectionStatus == ConnectionStatusEnum.Disconnected) disconnected.Set();
            };
            try
            {
                // Round 0 ends the connection from the client with Stop; round 1 ends it from the
                // hardware by closing its socket, with the same client started again.
                for (int hardwareLeaves = 0; hardwareLeaves < 2; hardwareLeaves++)
                {
                    // Reset so that each round waits for its own events.
                    connected.Reset();
                    disconnected.Reset();
                    client.Start("127.0.0.1", ((IPEndPoint)hardware.LocalEndpoint).Port);
                    using (TcpClient device = hardware.AcceptTcpClient())
                    {
                        Assert.True(connected.Wait(Timeout));
                        if (hardwareLeaves == 1)
                        {
                            device.Close();
                        }
                        else
                        {
                            client.Stop();
                        }
                        Assert.True(disconnected.Wait(Timeout));
                        // Leaves time for any late status event before the final state is checked.
                        Thread.Sleep(300);
                    }

                    Assert.Equal(ConnectionStatusEnum.Disconnected, client.ClientConnectionStatus);
                    // Neither way of ending the connection may raise Error.
                    Assert.DoesNotContain(ConnectionStatusEnum.Error, statuses);
                }
            }
            finally
            {
                hardware.Stop();
            }
        }
    }
}
