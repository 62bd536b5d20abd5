namespace OzHardwareSimulator.Network
{
    using NaioProtocolCodec;
    using NaioProtocolCodec.Packet;

    using Common;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    // Les namespaces pour la gestion des sockets et des threads
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// Listener de socket synchrone
    /// </summary>
    public class SynchronousSocketListener
    {
        /// <summary>
        /// The all done.
        /// </summary>
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        /// <summary>
        /// Gets or sets the listener.
        /// </summary>
        /// <value>
        /// The listener.
        /// </value>
        private Socket Listener
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the socket action thread.
        /// </summary>
        /// <value>
        /// The socket action thread.
        /// </value>
        private Thread SocketActionThread
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last client handler.
        /// </summary>
        /// <value>
        /// The last client handler.
        /// </value>
        private Socket LastClientHandler
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last TCP client.
        /// </summary>
        /// <value>
        /// The last TCP client.
        /// </value>
        private TcpClient LastTcpClient
        {
            // The most recently accepted client, also replaced by whichever client last sent data.
            // Send writes only to this client, so with several connections outgoing packets go to
            // one of them.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last TCP clients.
        /// </summary>
        /// <value>
        /// The last TCP clients.
        /// </value>
        private List<TcpClient> LastTcpClients
        {
            // Every accepted client is added here. Entries are removed only by StopListening,
            // which closes them all.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last network stream.
        /// </summary>
        /// <value>
        /// The last network stream.
        /// </value>
        private NetworkStream LastNetworkStream
        {
            // Set by the latest client handler to start. Send checks it for null but writes
            // through LastTcpClient.GetStream().
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the TCP listener.
        /// </summary>
        /// <value>
        /// The TCP listener.
        /// </value>
        private TcpListener TcpListener
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last client thread.
        /// </summary>
        /// <value>
        /// The last client thread.
        /// </value>
        private Thread LastClientThread
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the send queue.
        /// </summary>
        /// <value>
        /// The send queue.
        /// </value>
        private Queue<BasePacket> SendQueue
        {
            // Guarded by SendThreadLocker. SendMessage caps its length at MAX_QUEUE_CAPACITY.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the receive queue.
        /// </summary>
        /// <value>
        /// The receive queue.
        /// </value>
        private Queue<BasePacket> ReceiveQueue
        {
            // Guarded by ReceiveThreadLocker. Client handlers enqueue into it with no length cap.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the send thread.
        /// </summary>
        /// <value>
        /// The send thread.
        /// </value>
        private Thread SendThread
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the receive thread.
        /// </summary>
        /// <value>
        /// The receive thread.
        /// </value>
        private Thread ReceiveThread
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the server connection status.
        /// </summary>
        /// <value>
        /// The server connection status.
        /// </value>
        public ConnectionStatusEnum ServerConnectionStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the client connection status.
        /// </summary>
        /// <value>
        /// The client connection status.
        /// </value>
        public ConnectionStatusEnum ClientConnectionStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the clients.
        /// </summary>
        /// <value>
        /// The clients.
        /// </value>
        private int Clients
        {
            // Incremented once per client handler and never decremented.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the codec.
        /// </summary>
        /// <value>
        /// The codec.
        /// </value>
        private NaioProtocolCodec Codec
        {
            get;
            set;
        }

        #region Events
        /// <summary>
        /// Server connection event handler args
        /// </summary>
        public class ServerConnectionEventHandlerArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the type of the connection.
            /// </summary>
            /// <value>
            /// The type of the connection.
            /// </value>
            public ConnectionStatusEnum ConnectionStatus
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the message.
            /// </summary>
            /// <value>
            /// The message.
            /// </value>
            public string Message
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ServerConnectionEventHandlerArgs" /> class.
            /// </summary>
            /// <param name="connectionStatus">The connection status.</param>
            /// <param name="message">The message.</param>
            public ServerConnectionEventHandlerArgs(ConnectionStatusEnum connectionStatus, String message)
            {
                this.ConnectionStatus = connectionStatus;
                this.Message = message;
            }
        }

        /// <summary>
        /// Client connection event handler args
        /// </summary>
        public class ClientConnectionEventHandlerArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the ip.
            /// </summary>
            /// <value>
            /// The ip.
            /// </value>
            public string Ip
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the connection status.
            /// </summary>
            /// <value>
            /// The connection status.
            /// </value>
            public ConnectionStatusEnum ConnectionStatus
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the message.
            /// </summary>
            /// <value>
            /// The message.
            /// </value>
            public string Message
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ClientConnectionEventHandlerArgs" /> class.
            /// </summary>
            /// <param name="connectionStatus">The connection status.</param>
            /// <param name="ip">The ip.</param>
            /// <param name="message">The message.</param>
            public ClientConnectionEventHandlerArgs(ConnectionStatusEnum connectionStatus, string ip, String message)
            {
                this.ConnectionStatus = connectionStatus;
                this.Ip = ip;
                this.Message = message;
            }
        }

        /// <summary>
        /// Message received event handler args
        /// </summary>
        public class MessageReceivedEventHandlerArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the packet.
            /// </summary>
            /// <value>
            /// The packet.
            /// </value>
            public BasePacket Packet
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MessageReceivedEventHandlerArgs" /> class.
            /// </summary>
            /// <param name="packet">The packet.</param>
            public MessageReceivedEventHandlerArgs(BasePacket packet)
            {
                this.Packet = packet;
            }
        }

        public delegate void ServerConnectionEventHandler(object sender, ServerConnectionEventHandlerArgs e);

        public event ServerConnectionEventHandler ServerConnectionEvent;

        /// <summary>
        /// The status is updated before handlers run, so a handler reading ServerConnectionStatus
        /// sees the new value. Handlers run on the worker thread that raised the event, not the UI
        /// thread.
        /// </summary>
        protected void OnServerConnectionEvent(ServerConnectionEventHandlerArgs e)
        {
            ServerConnectionStatus = e.ConnectionStatus;
            if (ServerConnectionEvent != null)
            {
                ServerConnectionEvent(this, e);
            }
        }

        public delegate void ClientConnectionEventHandler(object sender, ClientConnectionEventHandlerArgs e);

        public event ClientConnectionEventHandler ClientConnectionEvent;

        /// <summary>
        /// The status is updated before handlers run. Like the other events, this fires on a worker
        /// thread.
        /// </summary>
        protected void OnClientConnectionEvent(ClientConnectionEventHandlerArgs e)
        {
            ClientConnectionStatus = e.ConnectionStatus;
            if (ClientConnectionEvent != null)
            {
                ClientConnectionEvent(this, e);
            }
        }

        public delegate void MessageReceivedEventHandler(object sender, MessageReceivedEventHandlerArgs e);

        public event MessageReceivedEventHandler MessageReceivedEvent;

        /// <summary>
        /// Raised on the receive thread, one packet per call.
        /// </summary>
        protected void OnMessageReceivedEvent(MessageReceivedEventHandlerArgs e)
        {
            if (MessageReceivedEvent != null)
            {
                MessageReceivedEvent(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Serializes Start and Stop. SendThreadLocker guards SendQueue and ReceiveThreadLocker
        /// guards ReceiveQueue.
        /// </summary>
        private object SocketActionThreadLocker = new object();

        private object SendThreadLocker = new object();

        private object ReceiveThreadLocker = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronousSocketListener" /> class.
        /// </summary>
        public SynchronousSocketListener()
        {
            // Both queues are created with MAX_QUEUE_CAPACITY as their initial capacity. Only the
            // send queue is held to it.
            this.SendQueue = new Queue<BasePacket>(OzHardwareSimulator.Common.Common.MAX_QUEUE_CAPACITY);
            this.ReceiveQueue = new Queue<BasePacket>(OzHardwareSimulator.Common.Common.MAX_QUEUE_CAPACITY);
            this.ServerConnectionStatus = ConnectionStatusEnum.Disconnected;
            this.LastTcpClients = new List<TcpClient>();
            this.Codec = new NaioProtocolCodec();
            this.TimeoutPacket = 0;
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="packet">The packet.</param>
        public void SendMessage(BasePacket packet)
        {
            // With no connected client the packet is dropped without notice. The time is restamped
            // here, so Send's 500 ms age limit counts from enqueueing.
            if (this.ClientConnectionStatus == ConnectionStatusEnum.Connected)
            {
                packet.Time = DateTime.UtcNow;

                lock (this.SendThreadLocker)
                {
                    if (this.SendQueue.Count < OzHardwareSimulator.Common.Common.MAX_QUEUE_CAPACITY)
                    {
                        this.SendQueue.Enqueue(packet);
                    }
                    else
                    {
                        Console.WriteLine("Send queue max capacity reached, reject packet.");
                    }
                }
            }
        }

        /// <summary>
        /// Receives the thread run.
        /// </summary>
        private void ReceiveThreadRun()
        {
            // Polls every 1 ms and dequeues at most one packet per pass. The event is raised
            // outside the lock so slow handlers don't block client threads that are enqueueing.
            // Handler exceptions are logged and the loop goes on until Stop aborts the thread.
            while (true)
            {
                if (this.ReceiveQueue.Count > 0)
                {
                    try
                    {
                        BasePacket packet;
                        lock (this.ReceiveThreadLocker)
                        {
                            packet = this.ReceiveQueue.Dequeue();
                        }
                        OnMessageReceivedEvent(new MessageReceivedEventHandlerArgs(packet));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("ReceiveThreadRun : " + e.Message);
                    }
                    Thread.Sleep(1);
                }

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Sends the thread run.
        /// </summary>
        private void SendThreadRun()
        {
            // Dequeues at most one packet per pass, then sleeps 1 ms. Send errors are logged and
            // the loop goes on until Stop aborts the thread.
            while (true)
            {
                if (this.SendQueue.Count > 0)
                {
                    try
                    {
                        BasePacket packet;
                        lock (this.SendThreadLocker)
                        {
                            packet = this.SendQueue.Dequeue();
                        }

                        Send(this.LastClientHandler, packet);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("SendThreadRun : " + e.Message);
                    }
                }

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Stops the specified port.
        /// </summary>
        /// <param name="port">The port.</param>
        public void Stop(int port)
        {
            // Start must have run first, because it creates SendThread and ReceiveThread.
            // StopListening runs on its own thread and is not waited for, while the queues are
            // cleared right away.
            lock (this.SocketActionThreadLocker)
            {
                this.SocketActionThread = new Thread(() => this.StopListening());
                this.SocketActionThread.Start();
                this.SendThread.Abort();
                this.ReceiveThread.Abort();

                lock (this.SendThreadLocker)
                {
                    this.SendQueue.Clear();
                }
                lock (this.ReceiveThreadLocker)
                {
                    this.ReceiveQueue.Clear();
                }
            }
        }

        /// <summary>
        /// Stops the listening.
        /// </summary>
        private void StopListening()
        {
            try
            {
                // Disconnecting is reported before the listener stops. Stopping it makes
                // AcceptTcpClient throw in StartListening, and that catch reports Error only when
                // the status is not already Disconnecting or Disconnected.
                OnServerConnectionEvent(new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnecting, null));
                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnecting, null, ""));

                if (this.Listener != null)
                {
                    this.Listener.Close();
                }

                if (this.TcpListener != null)
                {
                    this.TcpListener.Stop();
                }

                // Closing each client makes its blocking Read in HandleClientComm throw, which
                // ends that client's thread.
                foreach (TcpClient client in this.LastTcpClients)
                {
                    client.Close();
                }
                this.LastTcpClients.Clear();

                OnServerConnectionEvent(new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null));
                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null, ""));
            }
            catch (Exception e)
            {
                // On failure only a server Error is raised, and the client status is left as it
                // was.
                OnServerConnectionEvent(new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Error, e.Message));
            }
        }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        private int Port
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        public string DeviceName
        {
            get;
            set;
        }

        /// <summary>
        /// Starts the specified port.
        /// </summary>
        /// <param name="port">The port.</param>
        public void Start(int port)
        {
            // Stored before the listener thread starts, since StartListening reads it.
            this.Port = port;

            lock (this.SocketActionThreadLocker)
            {
                // Leftover packets from an earlier session are cleared before the new threads
                // start.
                lock (this.SendThreadLocker)
                {
                    this.SendQueue.Clear();
                }

                lock (this.ReceiveThreadLocker)
                {
                    this.ReceiveQueue.Clear();
                }

                this.SocketActionThread = new Thread(() => this.StartListening());
                this.SocketActionThread.Start();

                this.SendThread = new Thread(() => SendThreadRun());
                this.SendThread.Start();

                this.ReceiveThread = new Thread(() => ReceiveThreadRun());
                this.ReceiveThread.Start();
            }
        }

        /// <summary>
        /// Starts the listening.
        /// </summary>
        private void StartListening()
        {
            // Connected here means listening: it is raised once the port is bound, before any
            // client arrives.
            OnServerConnectionEvent(new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Connecting, null));

            try
            {
                ////
                //// Par TCPListener
                this.TcpListener = new TcpListener(IPAddress.Any, this.Port);
                this.TcpListener.Start();
                OnServerConnectionEvent(new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Connected, null));

                while (true)
                {

                    // DeviceName must be set before Start. It is dereferenced here and again in
                    // the catch and finally blocks.
                    if (this.DeviceName.Equals("GPS"))
                    {
                        Console.WriteLine("GPS");
                    }



                    Console.WriteLine("Waiting for a connection on : " + this.Port.ToString());

                    // Blocks until a client connects. When the listener is stopped it throws
                    // instead, which ends this loop through the catch.
                    TcpClient client = this.TcpListener.AcceptTcpClient();
                    // The newest client becomes the send target.
                    this.LastTcpClient = client;
                    this.LastTcpClients.Add(client);

                    Console.WriteLine("StartListening : ");


                    Console.WriteLine(" this.LastTcpClient.Available : " + this.LastTcpClient.Available);
                    Console.WriteLine(" this.LastTcpClient.Connected : " + this.LastTcpClient.Connected);

                    Console.WriteLine(" this.LastTcpClient.ToString() : " + this.LastTcpClient.ToString());
                    Console.WriteLine("this.LastTcpClient.GetStream() is null ? : " + (this.LastTcpClient.GetStream() == null));

                    if (this.DeviceName.Equals("GPS"))
                    {
                        Console.WriteLine("GPS");
                    }


                    // One thread per client. The client is passed as the thread's start parameter.
                    this.LastClientThread = new Thread(HandleClientComm);
                    this.LastClientThread.Start(client);

                    // HandleClientComm raises the same Connected event, so subscribers get it
                    // twice per connection.
                    OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Connected, ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString(),null));


                    if (this.DeviceName.Equals("GPS"))
                    {
                        Console.WriteLine("GPS");
                    }

                }
            }
            catch (Exception e)
            {
                Console.WriteLine("StartListening : " + e.Message);

                if (this.DeviceName.Equals("GPS"))
                {
                    Console.WriteLine("GPS");
                }

                if (this.Listener != null)
                {
                    this.Listener.Close();
                }

                if (this.TcpListener != null)
                {
                    this.TcpListener.Stop();
                }

                // Error is suppressed when the exception comes from a requested stop.
                if (this.ServerConnectionStatus != ConnectionStatusEnum.Disconnected
                    && this.ServerConnectionStatus != ConnectionStatusEnum.Disconnecting)
                {
                    OnServerConnectionEvent(new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Error, e.Message));
                }

                // Each cleanup step has its own try, so one failing call does not skip the rest.
                if (this.LastClientHandler != null)
                {
                    try
                    {
                        this.LastClientHandler.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception) { }

                    try
                    {
                        this.LastClientHandler.Close();
                    }
                    catch (Exception) { }

                    try
                    {
                        if (this.Listener != null)
                        {
                            this.Listener.Shutdown(SocketShutdown.Both);
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if (this.Listener != null)
                        {
                            this.Listener.Close();
                        }
                    }
                    catch (Exception) { }
                }

                // Always ends with Disconnected, so after a failure subscribers see Error followed
                // by Disconnected.
                OnServerConnectionEvent(new ServerConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, ""));
            }
            finally
            {
                if (this.DeviceName.Equals("GPS"))
                {
                    Console.WriteLine("GPS");
                }
            }
        }


        /// <summary>
        /// The client.
        /// </summary>
        /// <value>
        /// The client.
        /// </value>
        /// <param name="client">The client.</param>
        private void HandleClientComm(object client)
        {
            // Takes object because it is started as a parameterized thread.
            TcpClient tcpClient = (TcpClient)client;

            try
            {
                byte[] buffer = new byte[1024];
                // Each connection gets its own codec, kept across reads, so bytes from different
                // clients never reach the same instance.
                NaioProtocolCodec codec = new NaioProtocolCodec();
                this.Clients++;

                NetworkStream netStream = tcpClient.GetStream();

                this.LastNetworkStream = netStream;

                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(
                                                ConnectionStatusEnum.Connected,
                                                ((IPEndPoint)tcpClient.Client.RemoteEndPoint).Address.ToString(),
                                                null));

                while (true)
                {
                    // Checked only between reads, so a client blocked in Read sees it only after
                    // data arrives. The first handler to see it resets it, so it stops a single
                    // client.
                    if (AskClientStop)
                    {
                        AskClientStop = false;
                        try
                        {
                            tcpClient.Close();

                        }
                        catch (Exception e)
                        {
                        }
                        return;
                    }

                    // Blocks until data arrives. A return of 0 means the peer closed the
                    // connection.
                    int length = netStream.Read(buffer, 0, buffer.Length);
                    if (length > 0)
                    {
                        // The client that last sent data becomes the send target.
                        this.LastTcpClient = tcpClient;

                        bool decodedFlag = codec.Decode(buffer, length);

                        if (decodedFlag)
                        {
                            lock (this.ReceiveThreadLocker)
                            {
                                foreach (var item in codec.CurrentBasePacketList)
                                {
                                    ReceiveQueue.Enqueue(item);
                                }
                            }

                            // Cleared after enqueueing so the same packets are not queued again
                            // after the next Decode. The list belongs to this thread's codec, so
                            // clearing it needs no lock.
                            codec.CurrentBasePacketList.Clear();
                        }
                    }
                    else
                    {
                        // the client has closed the connection
                        tcpClient.Close();
                        return;
                    }

                    Thread.Sleep(1);
                }
            }
            catch (Exception e)
            {
                // Any I/O error ends this client's thread. No client Disconnected event is raised
                // on this path.
                Console.WriteLine("HandleClientComm : Client disconnected : " + e.Message);
                // close the connection
                tcpClient.Close();
            }
        }

        private bool AskClientStop
        {
            get;
            set;
        }

        /// <summary>
        /// Counts consecutive packets dropped as stale, and is reset by the next fresh one.
        /// </summary>
        private int TimeoutPacket
        {
            get;
            set;
        }

        /// <summary>
        /// Sends the specified handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="packet">The packet.</param>
        private void Send(Socket handler, BasePacket packet)
        {
            // A packet older than 500 ms is dropped. Example: the first stale packet raises the
            // counter from 0 to 1 and is only dropped. The second raises it to 2, which is over 1,
            // so the client is closed. The counter is reset only by a fresh packet.
            byte[] byteData;
            NetworkStream ns;
            try
            {
                // Date must be max 500 ms olden 
                if (((DateTime.UtcNow - packet.Time).TotalMilliseconds > 500))
                {
                    Console.WriteLine("Old packet not send, timeout. TimeoutPacket : " + TimeoutPacket);
                    TimeoutPacket++;
                    if (TimeoutPacket > 1)
                    {
                        this.LastTcpClient.Close();
                        this.LastNetworkStream.Close();

                        OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null, ""));
                    }
                    return;
                }
                else
                {
                    TimeoutPacket = 0;
                }



                // All three must be non-null or nothing is written. The bytes go through
                // LastTcpClient.GetStream(), not LastNetworkStream.
                if (LastTcpClient != null && LastNetworkStream != null && packet != null)
                {
                    byteData = packet.Encode();

                    if (this.LastTcpClient != null)
                    {
                        ns = this.LastTcpClient.GetStream();

                        ns.Write(byteData, 0, byteData.Length);
                    }
                }



            }
            catch (Exception e)
            {

                // These diagnostics have their own try because the properties throw on a closed
                // client.
                Console.WriteLine("Send : " + e.Message);

                // a closed client throws on these
                try
                {
                    Console.WriteLine("this.LastTcpClient.Available : " + this.LastTcpClient.Available);
                    Console.WriteLine("this.LastTcpClient.Connected : " + this.LastTcpClient.Connected);

                    Console.WriteLine("this.LastTcpClient.ToString() : " + this.LastTcpClient.ToString());

                    if (this.LastTcpClient.GetStream() == null)
                    {
                        Console.WriteLine("this.LastTcpClient.GetStream() is null");
                    }
                    else
                    {
                        Console.WriteLine("this.LastTcpClient.GetStream() is not null");
                    }
                }
                catch (Exception)
                {
                }

                // One retry with a fresh stream, which also replaces LastNetworkStream. If the
                // retry fails too, the client is reported Disconnected.
                try
                {


                    ns = this.LastTcpClient.GetStream();
                    this.LastNetworkStream = ns;
                    byteData = packet.Encode();
                    ns.Write(byteData, 0, byteData.Length);

                }
                catch (Exception e2)
                {
                    Console.WriteLine("Send 2 : " + e2.Message);

                    try
                    {
                        Console.WriteLine("this.LastTcpClient.Available : " + this.LastTcpClient.Available);
                        Console.WriteLine("this.LastTcpClient.Connected : " + this.LastTcpClient.Connected);

                        Console.WriteLine("this.LastTcpClient.ToString() : " + this.LastTcpClient.ToString());

                        if (this.LastTcpClient.GetStream() == null)
                        {
                            Console.WriteLine("this.LastTcpClient.GetStream() is null");
                        }
                        else
                        {
                            Console.WriteLine("this.LastTcpClient.GetStream() is not null");
                        }
                    }
                    catch (Exception)
                    {
                    }

                    OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null, ""));
                }
            }
        }
    }
}
