/*
 * Base for one simulated device that sits between a hardware link and an IA link: it connects out
 * to the hardware through an AsynchronousClient and listens for the IA side through a
 * SynchronousSocketListener. While no simulation runs, non-log packets are relayed both ways when
 * the listener and the hardware client are both connected. Every received packet is also handed to
 * the subclass hooks. Starting a simulation runs the subclass's SimulationThreadRun on its own
 * thread, which ends on the SimulationAskedStop flag. Initialize must be called after construction
 * and before traffic arrives, because the event handlers log through Core and update BasePanel.
 */
using System;
using System.Threading;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;
using OzHardwareSimulator.DevicePanel;
using OzHardwareSimulator.Network;


namespace OzHardwareSimulator
{
    public abstract class SimulatedDevice
    {
        /// <summary>
        /// Identity of the concrete device, set by each subclass constructor; its Name prefixes
        /// every log line written here.
        /// </summary>
        public SimulatedDeviceEnum SimulatedDeviceEnum{get;set;}
        public BaseDevicePanel BasePanel { get; set; } 
        /// <summary>
        /// Set only by Initialize; until then the handlers below that log through it would throw
        /// NullReferenceException.
        /// </summary>
        protected Core Core { get; set; }
        
        /// <summary>
        /// Moves Stop → Starting → Start and Start → Stopping → Stop; relaying between the two
        /// links happens in every state except Start.
        /// </summary>
        public SimulationStatusEnum SimulationStatus { get; set; } 
        /// <summary>
        /// Listens for the IA client; ServerConnectionStatus tracks the listener itself and
        /// ClientConnectionStatus the accepted client.
        /// </summary>
        private SynchronousSocketListener IAServer { get; set; } 
        private AsynchronousClient HardwareClient { get; set; }
        /// <summary>
        /// Thread running SimulationThreadRun; a new one is created on each start.
        /// </summary>
        private Thread SimulationThread { get; set; }
        /// <summary>
        /// Polled by subclass simulation loops; StartSimulation clears it before the thread starts
        /// and StopSimulation sets it.
        /// </summary>
        protected bool SimulationAskedStop { get; set; }

        // constructor
        public SimulatedDevice()
        {
            // A new device starts idle, so packets are relayed rather than simulated.
            SimulationStatus = SimulationStatusEnum.Stop;
            
            // Handlers are wired once here, so the two link objects live as long as the device and
            // are only started and stopped afterwards.
            this.HardwareClient = new AsynchronousClient();
            this.HardwareClient.ClientConnectionEvent += new AsynchronousClient.ClientConnectionEventHandler(this.HardwareClient_ClientConnectionEvent);            
            this.HardwareClient.MessageReceivedEvent += new AsynchronousClient.MessageReceivedEventHandler(this.HardwareClient_MessageReceivedEvent);            
          
            this.IAServer = new SynchronousSocketListener();
            this.IAServer.ClientConnectionEvent += new SynchronousSocketListener.ClientConnectionEventHandler(IAServer_ClientConnectionEvent);            
            this.IAServer.ServerConnectionEvent += new SynchronousSocketListener.ServerConnectionEventHandler(IAServer_ServerConnectionEvent);            
            this.IAServer.MessageReceivedEvent += new SynchronousSocketListener.MessageReceivedEventHandler(this.IAServer_MessageReceivedEvent);

            
        }


        /// <summary>
        /// Binds the device to its core logger and its panel, and links the panel back to this
        /// device; the panel title becomes the listener's device name.
        /// </summary>
        public void Initialize(Core core,BaseDevicePanel basePanel)
        {
            Core = core;
            BasePanel = basePanel;
            BasePanel.SimulatedDevice = this;
            
            
            this.IAServer.DeviceName = basePanel.TitleText;
            
        }


        /// <summary>
        /// True only when an IA client is Connected on the listener, not merely when the listener
        /// is up.
        /// </summary>
        public Boolean IsIaClientConnected()
        {
            Boolean result = false;
            
            if (IAServer.ClientConnectionStatus == ConnectionStatusEnum.Connected)
            {
                result = true;
            }

            return result;
        }
        
        #region Hardware

        /// <summary>
        /// Runs for each packet from the hardware. Outside the Start state the packet is passed on
        /// to the IA side when both the listener and the hardware client are connected, except a
        /// LogPacket. In every state it then goes to HardwarePacketReceived, so subclasses see
        /// relayed packets too.
        /// </summary>
        void HardwareClient_MessageReceivedEvent(object sender, AsynchronousClient.MessageReceivedEventHandlerArgs e)
        {

            Core.LogMessage(Core.MessageLevel.Normal, SimulatedDeviceEnum.Name + " Received Hardware message : " +e.Packet);

            // Any status but Start counts here, so Starting and Stopping still relay.
            if ( SimulationStatus != SimulationStatusEnum.Start )
            {
                if ((IAServer.ServerConnectionStatus == ConnectionStatusEnum.Connected) && (HardwareClient.ClientConnectionStatus == ConnectionStatusEnum.Connected))
                {
                    if (!(e.Packet is LogPacket))
                    {
                        // Forward to the client
                        IAServer.SendMessage(e.Packet);
                    }
                }
            }


            HardwarePacketReceived(e.Packet);


        }

        /// <summary>
        /// Logs the error text when one is given, then lets the panel reflect the new status before
        /// logging it.
        /// </summary>
        void HardwareClient_ClientConnectionEvent(object sender, AsynchronousClient.ClientConnectionEventHandlerArgs e)
        {
            if (e.Message != null)
            {
                Core.LogMessage(Core.MessageLevel.Error, SimulatedDeviceEnum.Name + " HardwareClient : "+ e.Message);
            }

            BasePanel.ManageHardwareConnection(e.ConnectionStatus);
            
            Core.LogMessage(Core.MessageLevel.Normal, SimulatedDeviceEnum.Name + " HardwareClient : " + e.ConnectionStatus.ToString());
            
        }

        /// <summary>
        /// Toggle for the hardware link: it starts a connection from Disconnected or Error and
        /// stops the client in any other state, including a connection still in progress.
        /// </summary>
        public void HardwareSocketAction( String host, int port )
        {
            if ( (HardwareClient.ClientConnectionStatus == ConnectionStatusEnum.Disconnected) || (HardwareClient.ClientConnectionStatus == ConnectionStatusEnum.Error) ) 
            {
                HardwareClient.Start(host, port);
            }
            else
            {
                HardwareClient.Stop();
            }

        }


        /// <summary>
        /// Drops the packet silently unless the hardware client is Connected.
        /// </summary>
        public void SendHardwareMessage(BasePacket packet)
        {
            if (HardwareClient.ClientConnectionStatus == ConnectionStatusEnum.Connected)
            {
                HardwareClient.SendMessage(packet);
            }
        }


        /// <summary>
        /// Subclass hook for every hardware packet, called after any relaying.
        /// </summary>
        protected abstract void HardwarePacketReceived(BasePacket packet);




        #endregion

        #region IA

        /// <summary>
        /// Reports the listener's own state changes; an error text, if any, is logged before the
        /// panel is updated.
        /// </summary>
        void IAServer_ServerConnectionEvent(object sender, SynchronousSocketListener.ServerConnectionEventHandlerArgs e)
        {
            if (e.Message != null)
            {
                Core.LogMessage(Core.MessageLevel.Error, SimulatedDeviceEnum.Name + " IA Server : " + e.Message);
            }

            BasePanel.ManageIAServerConnection(e.ConnectionStatus);

            Core.LogMessage(Core.MessageLevel.Normal, SimulatedDeviceEnum.Name + " IA Server : " + e.ConnectionStatus.ToString());


        }

        /// <summary>
        /// Reports IA client connects and disconnects, passing the client's address to the panel.
        /// </summary>
        void IAServer_ClientConnectionEvent(object sender, SynchronousSocketListener.ClientConnectionEventHandlerArgs e)
        {
            if (e.Message != null)
            {
                Core.LogMessage(Core.MessageLevel.Error, SimulatedDeviceEnum.Name + " IA Client : " + e.Message);
            }

            BasePanel.ManageIAClientConnection(e.ConnectionStatus,e.Ip);

            Core.LogMessage(Core.MessageLevel.Normal, SimulatedDeviceEnum.Name + " IA Client " + e.ConnectionStatus.ToString());


        }

        /// <summary>
        /// Mirror of the hardware handler: outside Start, non-log IA packets go to the hardware
        /// when both links are up, then IAPacketReceived always runs.
        /// </summary>
        void IAServer_MessageReceivedEvent(object sender, SynchronousSocketListener.MessageReceivedEventHandlerArgs e)
        {

            if (SimulationStatus != SimulationStatusEnum.Start)
            {
                if ((IAServer.ServerConnectionStatus == ConnectionStatusEnum.Connected) && (HardwareClient.ClientConnectionStatus == ConnectionStatusEnum.Connected))
                {
                    if (!(e.Packet is LogPacket))
                    {
                        // Forward to the client
                        HardwareClient.SendMessage(e.Packet);
                    }
                }   
            }

                     

            IAPacketReceived(e.Packet);

        }



        /// <summary>
        /// Toggle for the listener: it starts on port from Disconnected or Error and is stopped in
        /// any other state.
        /// </summary>
        public void IASocketAction(String host, int port)
        {
            if ((IAServer.ServerConnectionStatus == ConnectionStatusEnum.Disconnected) || (IAServer.ServerConnectionStatus == ConnectionStatusEnum.Error))
            {
                IAServer.Start(port);
            }
            else
            {
                IAServer.Stop(port);
            }


        }


        /// <summary>
        /// Drops null packets and any packet sent while no IA client is connected, so simulation
        /// loops can call this before a client arrives.
        /// </summary>
        public void SendIAMessage(BasePacket packet)
        {
            if ((IAServer.ClientConnectionStatus == ConnectionStatusEnum.Connected) && (packet != null))
            {
                IAServer.SendMessage(packet);
            }
        }




        /// <summary>
        /// Subclass hook for every IA packet, called after any relaying.
        /// </summary>
        protected abstract void IAPacketReceived(BasePacket packet);
        

        #endregion ia

        #region simulation


        /// <summary>
        /// Toggle used by the panel; it does nothing while Starting or Stopping, so a second
        /// request mid-transition is ignored.
        /// </summary>
        public void SimulationAction()
        {
            if ( SimulationStatus == SimulationStatusEnum.Stop)
            {
                StartSimulation();
            }
            else if (SimulationStatus == SimulationStatusEnum.Start)
            {
                StopSimulation();
            }

        }

        /// <summary>
        /// Each step is reported to the panel. The stop flag is cleared before the new thread
        /// starts so its loop does not exit at once; SimulationStarted runs while the thread is
        /// already running, and Start is set last, which ends relaying.
        /// </summary>
        public void StartSimulation()
        {
            SimulationStatus = SimulationStatusEnum.Starting;
            BasePanel.ManageSimulationStatus(SimulationStatus);

            SimulationAskedStop = false;
            SimulationThread = new Thread(SimulationThreadRun);
            SimulationThread.Start();

            SimulationStarted();


            SimulationStatus = SimulationStatusEnum.Start;
            BasePanel.ManageSimulationStatus(SimulationStatus);
        }

        /// <summary>
        /// The flag is set and SimulationStopped runs first, then a 50 ms pause gives the loop a
        /// chance to see the flag; a thread still alive after that is aborted. Only then does the
        /// status return to Stop and relaying resume.
        /// </summary>
        public void StopSimulation()
        {
            SimulationStatus = SimulationStatusEnum.Stopping;
            BasePanel.ManageSimulationStatus(SimulationStatus);

            SimulationAskedStop = true;

            SimulationStopped();

            Thread.Sleep(50);
            if (SimulationThread != null)
            {
                if (SimulationThread.IsAlive)
                {
                    SimulationThread.Abort();
                } 	
            }

            SimulationStatus = SimulationStatusEnum.Stop;
            BasePanel.ManageSimulationStatus(SimulationStatus);
         
        }

        /// <summary>
        /// Repaints the panel from the device's last packet; each subclass decides what to show.
        /// </summary>
        public abstract void RefreshPanel();

        protected abstract void SimulationStarted();

        protected abstract void SimulationStopped();

        /// <summary>
        /// Runs on SimulationThread and must return once SimulationAskedStop is true.
        /// </summary>
        protected abstract void SimulationThreadRun();

        #endregion simulation



    }
}
