/*
 * Runs a TCP client that exchanges BasePacket messages with a server through a NaioProtocolCodec.
 * Start clears both queues and launches three threads: one to connect and keep the connection
 * open, one to drain the send queue, and one to drain the receive queue. SendMessage only queues a
 * packet; the send thread encodes it and writes it with BeginSend. ReceiveCallback decodes
 * incoming bytes into packets for the receive thread, which raises MessageReceivedEvent for each
 * one. Every connection state change passes through OnClientConnectionEvent, and Stop must follow
 * a Start because it uses the threads and socket that Start creates.
 */
using NaioProtocolCodec.Packet;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using OzHardwareSimulator.Common;
using NaioProtocolCodec;

namespace OzHardwareSimulator.Network
{
    public class AsynchronousClient
    {
        /// <summary>
        /// Created fresh for each connect attempt and set by ConnectCallback on success and on
        /// failure, so StartClient never waits forever on it.
        /// </summary>
        private ManualResetEvent connectDone;
        private static ManualResetEvent sendDone = new ManualResetEvent(false);
        /// <summary>
        /// StartClient blocks on this for the life of the connection, and StopClient sets it to let
        /// that thread return.
        /// </summary>
        private ManualResetEvent receiveDone;
        private static String response = String.Empty;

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

        public delegate void ClientConnectionEventHandler(object sender, ClientConnectionEventHandlerArgs e);
        public event ClientConnectionEventHandler ClientConnectionEvent;

        /// <summary>
        /// The status is stored before handlers run, so ClientConnectionStatus already shows the
        /// new state inside a handler and when the catch in ReceiveCallback checks it.
        /// </summary>
        protected void OnClientConnectionEvent(ClientConnectionEventHandlerArgs e)
        {
            ClientConnectionStatus = e.ConnectionStatus;
            if (ClientConnectionEvent != null)
                ClientConnectionEvent(this, e);
        }

        public class MessageReceivedEventHandlerArgs : EventArgs
        {
            public BasePacket Packet { get; set; }

            public MessageReceivedEventHandlerArgs(BasePacket packet)
            {
                Packet = packet;
            }
        }

        public delegate void MessageReceivedEventHandler(object sender, MessageReceivedEventHandlerArgs e);
        public event MessageReceivedEventHandler MessageReceivedEvent;
        protected void OnMessageReceivedEvent(MessageReceivedEventHandlerArgs e)
        {
            if (MessageReceivedEvent != null)
                MessageReceivedEvent(this, e);
        }

        /// <summary>
        /// Holds the thread of the latest Start or Stop action and is replaced on every call.
        /// </summary>
        private Thread SocketActionThread { get; set; }
        /// <summary>
        /// Created by StartClient on the connection thread, then used by the send thread and by
        /// StopClient.
        /// </summary>
        private Socket ClientHandler { get; set; }
        public ConnectionStatusEnum ClientConnectionStatus { get; set; }

        private Queue<BasePacket> SendQueue { get; set; }
        private Queue<BasePacket> ReceiveQueue { get; set; }

        private Thread SendThread { get; set; }
        private Thread ReceiveThread { get; set; }

        private NaioProtocolCodec.NaioProtocolCodec Codec { get; set; }

        /// <summary>
        /// SocketActionThreadLocker keeps Start and Stop from overlapping, and the other two guard
        /// SendQueue and ReceiveQueue.
        /// </summary>
        private object SocketActionThreadLocker = new object();
        private object SendThreadLocker = new object();
        private object ReceiveThreadLocker = new object();

        public AsynchronousClient()
        {
            // The capacity only sizes the queues at first, because a Queue grows past its initial
            // capacity when more items are added.
            SendQueue = new Queue<BasePacket>(Common.Common.MAX_QUEUE_CAPACITY);
            ReceiveQueue = new Queue<BasePacket>(Common.Common.MAX_QUEUE_CAPACITY);
            ClientConnectionStatus = ConnectionStatusEnum.Disconnected;
            Codec = new NaioProtocolCodec.NaioProtocolCodec();
        }

        /// <summary>
        /// Start clears this queue, so packets queued before Start are discarded and never sent.
        /// </summary>
        public void SendMessage(BasePacket packet)
        {
            lock (SendThreadLocker)
            {
                SendQueue.Enqueue(packet);
            }
        }

        /// <summary>
        /// Polls until the first packet arrives, then drains the queue forever until Stop aborts
        /// the thread. Only the dequeue runs under the lock. Handlers run outside it, so a slow
        /// subscriber does not hold up ReceiveCallback when it enqueues.
        /// </summary>
        private void ReceiveThreadRun()
        {
            while (ReceiveQueue.Count == 0)
                Thread.Sleep(1);

            for (; ; )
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
                        // An exception thrown by a handler is swallowed, so one failing subscriber
                        // does not end the thread.
                        OnMessageReceivedEvent(new MessageReceivedEventHandlerArgs(packet));
                    }
                    catch (Exception)
                    {
                    }
                    Thread.Sleep(1);
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Works like ReceiveThreadRun. If Send throws, for example because ClientHandler has not
        /// been created yet, the exception is swallowed and that packet is not retried.
        /// </summary>
        private void SendThreadRun()
        {
            while (SendQueue.Count == 0)
                Thread.Sleep(1);

            for (; ; )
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
                        Send(ClientHandler, packet);
                    }
                    catch (Exception)
                    {
                    }
                    Thread.Sleep(1);
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// StopClient runs on its own thread, so the caller does not wait on the socket shutdown.
        /// The workers are aborted before the queues are cleared so they cannot dequeue during the
        /// clear. ReceiveCallback also calls this when the peer closes the connection.
        /// </summary>
        public void Stop()
        {
            lock (SocketActionThreadLocker)
            {
                SocketActionThread = new Thread(new ThreadStart(() => { StopClient(); }));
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
        /// Reports Disconnecting, shuts down and closes the socket, then sets receiveDone so the
        /// thread parked in StartClient returns, and finally reports Disconnected. Any failure
        /// along the way is reported as Error instead.
        /// </summary>
        private void StopClient()
        {
            try
            {
                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnecting, null, ""));

                ClientHandler.Shutdown(SocketShutdown.Both);
                ClientHandler.Close();
                receiveDone.Set();

                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnected, null, ""));
            }
            catch (Exception e)
            {
                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Error, null, e.Message));
            }
        }

        /// <summary>
        /// The queues are cleared before the threads start, so packets left from an earlier session
        /// are never sent or raised.
        /// </summary>
        public void Start(string host, int port)
        {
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

                SocketActionThread = new Thread(new ThreadStart(() => { StartClient(host, port); }));
                SocketActionThread.Start();

                SendThread = new Thread(new ThreadStart(SendThreadRun));
                SendThread.Start();

                ReceiveThread = new Thread(new ThreadStart(ReceiveThreadRun));
                ReceiveThread.Start();
            }
        }

        private void StartClient(string host, int port)
        {
            try
            {
                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Connecting, host + ":" + port, ""));

                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(host), port);

                // Create a TCP/IP socket.
                ClientHandler = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);
                ClientHandler.Blocking = false;

                // New events for each attempt mean a state signalled in an earlier session cannot
                // release these waits at once.
                connectDone = new ManualResetEvent(false);
                receiveDone = new ManualResetEvent(false);
                ClientHandler.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), ClientHandler);
                connectDone.WaitOne();
                // ConnectCallback sets connectDone on failure as well, so Connected tells the two
                // cases apart; after a failure the thread just ends.
                if (!ClientHandler.Connected)
                {
                    return;
                }

                Receive(ClientHandler);
                // Parks this thread until StopClient sets receiveDone. Meanwhile receiving
                // continues through the callback chain.
                receiveDone.WaitOne();
            }
            catch (Exception e)
            {
                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Error, null, e.Message));
            }
        }

        /// <summary>
        /// connectDone is set before the Connected event is raised, so StartClient can go on even
        /// while handlers are running.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;
                client.EndConnect(ar);
                connectDone.Set();

                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Connected, null, null));
            }
            catch (Exception e)
            {
                ((Socket)ar.AsyncState).Close();
                connectDone.Set();
                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Error, null, e.Message));
            }
        }

        /// <summary>
        /// Starts the first asynchronous read with a new StateObject. Every later read reuses this
        /// state and its buffer from ReceiveCallback.
        /// </summary>
        private void Receive(Socket client)
        {
            try
            {
                StateObject state = new StateObject();
                state.workSocket = client;

                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception e)
            {
                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Error, null, e.Message));
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                // A zero return means the peer closed its side of the TCP connection, which
                // selects the else branch.
                int bytesRead = client.EndReceive(ar);

                if (bytesRead > 0)
                {
                    // Decode returning true means CurrentBasePacketList holds finished packets.
                    // They are queued under the lock and the list is cleared, so no packet is
                    // queued twice.
                    var isDecoded = Codec.Decode(state.buffer, bytesRead);
                    if (isDecoded)
                    {
                        lock (ReceiveThreadLocker)
                        {
                            foreach (var packet in Codec.CurrentBasePacketList)
                            {
                                ReceiveQueue.Enqueue(packet);
                            }
                        }
                        Codec.CurrentBasePacketList.Clear();
                    }

                    // The next read is armed only after Decode has consumed the buffer, because
                    // the next read overwrites the same buffer.
                    client.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None,
                     new AsyncCallback(ReceiveCallback), state);

                    state.usedBytes += bytesRead;
                }
                else
                {
                    // Any packets the codec still holds are flushed before shutdown, then
                    // Disconnecting is reported and Stop tears down the session.
                    var isDecoded = Codec.Decode(state.buffer, bytesRead);
                    if (isDecoded)
                    {
                        lock (ReceiveThreadLocker)
                        {
                            foreach (var packet in Codec.CurrentBasePacketList)
                            {
                                ReceiveQueue.Enqueue(packet);
                            }
                        }
                        Codec.CurrentBasePacketList.Clear();
                    }
                    state.usedBytes = 0;

                    OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Disconnecting, null, null));
                    Stop();
                }
            }
            catch (Exception e)
            {
                // Stop closing the socket ends the pending receive
                if (ClientConnectionStatus != ConnectionStatusEnum.Disconnecting && ClientConnectionStatus != ConnectionStatusEnum.Disconnected)
                    OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Error, null, e.Message));
            }
        }

        /// <summary>
        /// Encodes the whole packet and starts an asynchronous send that completes in SendCallback.
        /// An exception from BeginSend reaches SendThreadRun.
        /// </summary>
        private void Send(Socket client, BasePacket packet)
        {
            byte[] byteData = packet.Encode();
            client.BeginSend(byteData, 0, byteData.Length, SocketFlags.None,
                new AsyncCallback(SendCallback), client);
        }

        /// <summary>
        /// Completes the send started in Send and reports any socket failure as an Error status.
        /// sendDone is static, so it is shared by all instances.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;

                client.EndSend(ar);
                sendDone.Set();
            }
            catch (Exception e)
            {
                OnClientConnectionEvent(new ClientConnectionEventHandlerArgs(ConnectionStatusEnum.Error, null, e.Message));
            }
        }
    }
}
