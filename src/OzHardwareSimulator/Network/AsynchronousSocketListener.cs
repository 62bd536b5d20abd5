/*
 * Runs a TCP server that exchanges NaioProtocolCodec BasePacket objects with the most recently
 * accepted client. Start launches a listening thread and two polling worker threads. The send
 * worker drains SendQueue and writes each packet to LastClientHandler. The receive worker drains
 * ReceiveQueue, which the async read callbacks fill after decoding incoming bytes, and raises
 * MessageReceivedEvent for each packet. Status changes are raised as events and also stored in
 * public properties, and the catch blocks read those stored values to decide whether an exception
 * is still worth reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using NaioProtocolCodec;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;

namespace OzHardwareSimulator.Network
{
    public class AsynchronousSocketListener
    {
        /// <summary>
        /// Held by Start and Stop while they create threads, so one call's thread setup and queue
        /// clearing is not interleaved with another's.
        /// </summary>
        private object SocketActionThreadLocker = new object();
        /// <summary>
        /// Guards SendQueue, because Queue&lt;T&gt; is not thread-safe and callers, the send worker
        /// and socket callbacks all touch it.
        /// </summary>
        private object SendThreadLocker = new object();
        /// <summary>
        /// Guards ReceiveQueue, which the read callback fills and the receive worker drains.
        /// </summary>
        private object ReceiveThreadLocker = new object();

        #region event handlers

        // Server event
        public delegate void ServerConnectionEventHandler(object sender, ServerConnectionEventHandlerArgs e);
        public event ServerConnectionEventHandler ServerConnectionEvent;

        public class ServerConnectionEventHandlerArgs : EventArgs
        {
            public ConnectionStatusEnum ConnectionStatus { get; set; }
            public string Message { get; set; }

            public ServerConnectionEventHandlerArgs(ConnectionStatusEnum connectionStatus, string message)
            {
                ConnectionStatus = connectionStatus;
                Message = message;
            }
        }

        /// <summary>
        /// The status is stored before handlers run, so a handler reading ServerConnectionStatus
        /// sees the new value. The catch blocks below also compare against this stored value.
        /// </summary>
        protected void OnServerConnectionEvent(ServerConnectionEventHandlerArgs e)
        {
            // keep server status
            ServerConnectionStatus = e.ConnectionStatus;

            if (ServerConnectionEvent != null)
            {
                ServerConnectionEvent(this, e);
            }
        }

        // Client Event
        public delegate void ClientConnectionEventHandler(object sender, ClientConnectionEventHandlerArgs e);
        public event ClientConnectionEventHandler ClientConnectionEvent;

        public class ClientConnectionEventHandlerArgs : EventArgs
        {
            public string Ip { get; set; }
            public ConnectionStatusEnum ConnectionStatus { get; set; }
            public string Message { get; set; }

            public ClientConnectionEventHandlerArgs(ConnectionStatusEnum connectionStatus, string ip, string message)
            {
                ConnectionStatus = connectionStatus;
                Ip = ip;
                Message = message;
            }
        }

        /// <summary>
        /// Stores the status before notifying, in the same way as the server event. The client
        /// status is stored but is not consulted by the error checks, which read only
        /// ServerConnectionStatus.
        /// </summary>
        protected void OnClientConnectionEvent(ClientConnectionEventHandlerArgs e)
        {
            //keep client status
            ClientConnectionStatus = e.ConnectionStatus;

            if (ClientConnectionEvent != null)
            {
                ClientConnectionEvent(this, e);
            }
        }

        // Message event
        public delegate void MessageReceivedEventHandler(object sender, MessageReceivedEventHandlerArgs e);
        public event MessageReceivedEventHandler MessageReceivedEvent;

        public class MessageReceivedEventHandlerArgs : EventArgs
        {
            public BasePacket Packet { get; set; }

            public MessageReceivedEventHandlerArgs(BasePacket packet)
            {
                Packet = packet;
            }
        }

        protected void OnMessageReceivedEvent(MessageReceivedEventHandlerArgs e)
        {
            if (MessageReceivedEvent != null)
            {
                MessageReceivedEvent(this, e);
            }
        }

        #endregion

        #region accesors

        /// <summary>
        /// Packets waiting to go out: SendMessage adds them and SendThreadRun removes them.
        /// </summary>
        private Queue<BasePacket> SendQueue { get; set; }
 
        /// <summary>
        /// Decoded packets waiting for delivery: ReadCallback adds them and ReceiveThreadRun
        /// removes them.
        /// </summary>
        private Queue<BasePacket> ReceiveQueue { get; set; }

        public ConnectionStatusEnum ServerConnectionStatus { get; set; }

        public ConnectionStatusEnum ClientConnectionStatus { get; set; }

        private Socket Listener { get; set; }
        private Thread SocketActionThread { get; set; }

        /// <summary>
        /// Every outgoing packet goes to this socket. A new accept replaces it, and a disconnect
        /// sets it to null.
        /// </summary>
        private Socket LastClientHandler { get; set; }

        private Thread SendThread { get; set; }
        private Thread ReceiveThread { get; set; }

        /// <summary>
        /// One codec instance serves every read, so its CurrentBasePacketList is shared across
        /// reads and connections.
        /// </summary>
        private NaioProtocolCodec.NaioProtocolCodec Codec { get; set; } 
 

        #endregion

        public AsynchronousSocketListener()
        {
            // MAX_QUEUE_CAPACITY is only the initial capacity, and Queue<T> grows past it as
            // needed.
            SendQueue = new Queue<BasePacket>(Common.Common.MAX_QUEUE_CAPACITY);
            ReceiveQueue = new Queue<BasePacket>(Common.Common.MAX_QUEUE_CAPACITY);
            ServerConnectionStatus = ConnectionStatusEnum.Disconnected;
            Codec = new NaioProtocolCodec.NaioProtocolCodec();
        }

        /// <summary>
        /// Only queues the packet. The send worker writes it later to whichever client is current
        /// at that moment.
        /// </summary>
        public void SendMessage(BasePacket packet)
        {
            lock (SendThreadLocker)
            {
                SendQueue.Enqueue(packet);
            }
        }

        /// <summary>
        /// Runs until Stop aborts it. MessageReceivedEvent is raised on this worker thread, so
        /// handlers that touch UI objects must marshal to the UI thread. Exceptions from handlers
        /// are swallowed so that the loop keeps running.
        /// </summary>
        private void ReceiveThreadRun()
        {
            while (true)
            {
                while (ReceiveQueue.Count > 0)
                {
                    try
                    {
                        BasePacket packet;
                        lock (ReceiveThreadLocker)
                        {
                            packet = ReceiveQueue.Dequeue();
                        }
                        OnMessageReceivedEvent(new MessageReceivedEventHandlerArgs(packet));
                    }
                    catch (Exception){}
                    // Pauses briefly between packets, and the outer sleep stops the idle loop from
                    // spinning at full speed.
                    Thread.Sleep(1);
                }

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Polling loop that runs until Stop aborts it. Send failures inside the loop are
        /// swallowed, and asynchronous failures surface in SendCallback instead.
        /// </summary>
        private void SendThreadRun()
        {
            while (true)
            {
                while (SendQueue.Count > 0)
                {

                    try
                    {
                        BasePacket packet;
                        lock (SendThreadLocker)
                        {
                            packet = SendQueue.Dequeue();
                        }
                        // When no client is connected, LastClientHandler is null and Send does
                        // nothing, so the dequeued packet is discarded.
                        Send(LastClientHandler, packet);
                    }
                    catch (Exception){}
                    Thread.Sleep(1);
                }

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Closes the sockets on a new thread and aborts both workers from the caller's thread. It
        /// then empties both queues, so packets still waiting are dropped.
        /// </summary>
        public void Stop(int port)
        {
            lock (SocketActionThreadLocker)
            {
                SocketActionThread = new Thread(() => StopListening());
                SocketActionThread.Start();
                SendThread.Abort();
                ReceiveThread.Abort();
                lock (SendThreadLocker)
                {
                    SendQueue.Clear();
                }
                lock (ReceiveThreadLocker)
                {
                    ReceiveQueue.Clear();
                }
            }
        }

        /// <summary>
        /// Reports Disconnecting and then Disconnected for both server and client. Closing the
        /// listener also ends the pending accept, and the catch blocks in AcceptCallback and
        /// StartListening check the stored status before reporting that failure.
        /// </summary>
        private void StopListening()
        {
            try
            {
                OnServerConnectionEvent(
                new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnecting, null));

                OnClientConnectionEvent(
                    new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnecting, null, ""));


                Listener.Close();
                if (LastClientHandler != null)
                {
                    LastClientHandler.Close();
                }

                OnServerConnectionEvent(
          new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null));

                OnClientConnectionEvent(
                    new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null, ""));
            }
            catch (Exception ex)
            {
                // Any failure while closing is reported as a server Error carrying the exception
                // message.
                OnServerConnectionEvent(new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Error, ex.Message));
            }
        }

        /// <summary>
        /// Port must be set before StartListening reads it on the new thread. Clearing both queues
        /// keeps packets from an earlier session from being sent or delivered.
        /// </summary>
        public void Start(int port)
        {
            Port = port;

            lock (SocketActionThreadLocker)
            {
                lock (SendThreadLocker)
                {
                    SendQueue.Clear();
                }
                lock (ReceiveThreadLocker)
                {
                    ReceiveQueue.Clear();
                }
                SocketActionThread = new Thread(() => StartListening());
                SocketActionThread.Start();

                // Start thread for receiving and sending packets
                SendThread = new Thread(SendThreadRun);
                SendThread.Start();

                ReceiveThread = new Thread(ReceiveThreadRun);
                ReceiveThread.Start();
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance of this class. It is reset before each
        /// BeginAccept and set by AcceptCallback, so the listening thread keeps only one accept
        /// pending at a time.
        /// </summary>
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        private int Port { get; set; }
        /// <summary>
        /// Runs on SocketActionThread. It reports Connecting, binds and listens, reports Connected,
        /// then loops on accepts until an exception ends the loop.
        /// </summary>
        private void StartListening()
        {
             OnServerConnectionEvent(
                    new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Connecting, null));

           

            // Establish the local endpoint for the socket.
            // Dns.GetHostName returns the name of the 
            // host running the application.
            IPHostEntry ipHostInfo = Dns.Resolve(Dns.GetHostName());
            // The server binds only to the first address the host name resolves to, not to every
            // interface.
            IPAddress ipAddress = ipHostInfo.AddressList[0];
            IPEndPoint localEndPoint = new IPEndPoint(ipAddress, Port);

            // Create a TCP/IP socket.
            Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Bind the socket to the local endpoint and 
            // listen for incoming connections.
            try
            {
                Listener.Bind(localEndPoint);
                // Allows up to 1000 connections to wait in the backlog before being accepted.
                Listener.Listen(1000);

                OnServerConnectionEvent(
                    new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Connected, null));

                // The loop has no exit condition. It ends when an accept call throws, for example
                // after Stop closes the listener.
                while (true)
                {
                    // Set the event to nonsignaled state.
                    allDone.Reset();

                    // Start an asynchronous socket to listen for connections.
                    Console.WriteLine("Waiting for a connection on : " + Port.ToString());
                    Listener.BeginAccept(
                        new AsyncCallback(AcceptCallback),
                        Listener);

                    // Wait until a connection is made before continuing.
                    allDone.WaitOne();
                }

            }
            catch (Exception ex)
            {
                // An error is reported only if the server is not already Disconnected or in Error,
                // so a failure that follows a completed stop or an earlier error raises no second
                // event.
                if (ServerConnectionStatus != ConnectionStatusEnum.Disconnected && ServerConnectionStatus != ConnectionStatusEnum.Error)
                {
                    OnServerConnectionEvent(
                            new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Error, ex.Message));

                    lock (SendThreadLocker)
                    {
                        SendQueue.Clear();
                    }
                    lock (ReceiveThreadLocker)
                    {
                        ReceiveQueue.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Signals allDone first, so the listening thread posts the next accept even if completing
        /// this one throws.
        /// </summary>
        private void AcceptCallback(IAsyncResult ar)
        {
            // Signal the main thread to continue.
            allDone.Set();

            try
            {
                // Get the socket that handles the client request.
                Socket listener = (Socket)ar.AsyncState;
                Socket handler = listener.EndAccept(ar);

                lock (SendThreadLocker)
                {
                    SendQueue.Clear();
                }
                lock (ReceiveThreadLocker)
                {
                    ReceiveQueue.Clear();
                }

                OnClientConnectionEvent(
                    new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Connected, handler.RemoteEndPoint.ToString(), null));

                // Replaces any earlier client as the send target, while the earlier socket keeps
                // its own read loop running.
                LastClientHandler = handler;

                // Create the state object.
				StateObject state = new StateObject();
                state.workSocket = handler;
                // Starts this connection's read loop with its own StateObject, so each client has
                // a separate buffer.
                handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
            }
            catch (Exception ex)
            {
                if (ServerConnectionStatus != ConnectionStatusEnum.Error && ServerConnectionStatus != ConnectionStatusEnum.Disconnected)
                {
                    OnClientConnectionEvent(
                            new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Error, null, null));
                    lock (SendThreadLocker)
                    {
                        SendQueue.Clear();
                    }
                    lock (ReceiveThreadLocker)
                    {
                        ReceiveQueue.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Completes one read, passes the bytes to the codec and queues any finished packets, then
        /// issues the next read on the same state object.
        /// </summary>
        private void ReadCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the state object and the handler socket
                // from the asynchronous state object.
                StateObject state = (StateObject)ar.AsyncState;
                Socket handler = state.workSocket;

				if (handler != null)
				{
					if (handler.Connected)
					{
					    int bytesRead = handler.EndReceive(ar);

					    // A zero-byte read means the remote side closed the connection in an
					    // orderly way.
					    if (bytesRead > 0)
					    {
					        // We can get multiple packets in one read so decode it another way
					        var isPacketCompleted = Codec.Decode(state.buffer, bytesRead);

					        // Full packet have arrived
					        if (isPacketCompleted)
					        {
					            // Every packet the codec has collected is enqueued in order under
					            // the receive lock.
					            lock (ReceiveThreadLocker)
					            {
					                foreach (var packet in Codec.CurrentBasePacketList)
					                {
					                    ReceiveQueue.Enqueue(packet);
					                }
					            }

					            // Emptying the codec's list keeps the same packets from being
					            // queued again after the next read.
					            Codec.CurrentBasePacketList.Clear();
					        }

					        // The next read reuses the same buffer and fills it from index 0.
					        handler.BeginReceive(
					            state.buffer, 0, StateObject.BufferSize, 0,
					            new AsyncCallback(ReadCallback), state);


					    }
					    else
					    {
					        // On a peer close, both queues are emptied, the socket is closed, the
					        // client is reported Disconnected and the send target is cleared.
					        lock (SendThreadLocker)
					        {
					            SendQueue.Clear();
					        }
					        lock (ReceiveThreadLocker)
					        {
					            ReceiveQueue.Clear();
					        }
					        handler.Close();

					        OnClientConnectionEvent(
					            new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null, null));
					        LastClientHandler = null;
                        }
					}
					else
					{
					    // A handler that is no longer connected is closed and reported as
					    // Disconnected, and both branches of the following check behave
					    // identically.
					    handler.Close();
					    if (handler.Connected)
					    {
                            OnClientConnectionEvent(
                                new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null,
                                    null));
                            LastClientHandler = null;
						}
						else
						{
                            OnClientConnectionEvent(
                                new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null,
                                    null));
                            LastClientHandler = null;
                        }
					}
				}
				
            }
            catch (Exception ex)
            {
                // The connection is lost, for example reset by the client
                if (ServerConnectionStatus != ConnectionStatusEnum.Disconnected && ServerConnectionStatus != ConnectionStatusEnum.Error)
                    OnClientConnectionEvent(
                            new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Error, null, ex.Message));
            }
        }

        /// <summary>
        /// Encodes the packet and starts an asynchronous write, which finishes in SendCallback. A
        /// null handler means the packet is silently dropped.
        /// </summary>
        private void Send(Socket handler, BasePacket packet)
        {
            if (handler != null)
            {
                // Encode the packet.
                byte[] buffer = packet.Encode();

                // Begin sending the data to the remote device.
                handler.BeginSend(buffer, 0, buffer.Length, 0,
                    new AsyncCallback(SendCallback), handler);
            }
        }

        /// <summary>
        /// Completes the write. A failure is reported as a client Error, carrying the remote
        /// endpoint when the socket is known, unless the server is already Disconnected or in
        /// Error.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            Socket handler = null;
            try
            {
                // Retrieve the socket from the state object.
                handler = (Socket) ar.AsyncState;

                // Complete sending the data to the remote device.
                handler.EndSend(ar);

            }
            catch (Exception ex)
            {
                if(ServerConnectionStatus != ConnectionStatusEnum.Disconnected && ServerConnectionStatus != ConnectionStatusEnum.Error)
                      OnClientConnectionEvent(
                            new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Error, handler == null ? null : handler.RemoteEndPoint.ToString(), null));

            }
        }
    }
}
