/*
 * Provides a templated WPF control that serves as the shared panel for simulated devices, exposing
 * connection, message and simulation state as dependency properties that a control template can
 * bind to. When the template is applied, OnApplyTemplate finds the named parts, wires the button
 * clicks and resets the state properties to idle values. Clicks forward host, port and message
 * text to the attached SimulatedDevice, which must be assigned before any wired button is used.
 * Status changes come back through the Manage methods, which queue their property updates onto the
 * UI thread through the Dispatcher, so worker threads may call them.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using NaioProtocolCodec.Packet;
using OzHardwareSimulator.Common;

namespace OzHardwareSimulator.DevicePanel
{
    /// <summary>
    /// Declares the named elements the control expects in its template. OnApplyTemplate looks parts
    /// up by these names, and a template that lacks one leaves the matching field null rather than
    /// failing.
    /// </summary>
    [TemplatePart (Name = "PART_HardwarePortTextBox", Type = typeof (System.Windows.Controls.TextBox))]
    [TemplatePart (Name = "PART_IAPortTextBox", Type = typeof (System.Windows.Controls.TextBox))]
    [TemplatePart (Name = "PART_IASocketButton", Type = typeof (System.Windows.Controls.Button))]
    [TemplatePart (Name = "PART_IAIpTextBox", Type = typeof (System.Windows.Controls.TextBox))]
    [TemplatePart (Name = "PART_IASocketImage", Type = typeof (System.Windows.Controls.Image))]
    [TemplatePart (Name = "PART_IAMessageButton", Type = typeof (System.Windows.Controls.Button))]
    [TemplatePart (Name = "PART_MainBorder", Type = typeof (System.Windows.Controls.Border))]
	[TemplatePart(Name = "PART_HardwareHostTextBox", Type = typeof(TextBox))]
	[TemplatePart(Name = "PART_HardwareSocketButton", Type = typeof(Button))]
	[TemplatePart(Name = "PART_HardwareSocketImage", Type = typeof(Image))]
	[ContentProperty("Content")]
	[TemplatePart(Name = "PART_InformationTextBox", Type = typeof(TextBox))] 
	[TemplatePart(Name = "PART_SimulateButton", Type = typeof(Button))]
	[TemplatePart(Name = "PART_SimulationImage", Type = typeof(Image))]
	[TemplatePart(Name = "PART_HardwareMessageTextBox", Type = typeof(System.Windows.Controls.TextBox))]
	[TemplatePart(Name = "PART_HardwareMessageButton", Type = typeof(System.Windows.Controls.Button))]
	[TemplatePart(Name = "PART_IAMessageTextBox", Type = typeof(System.Windows.Controls.TextBox))]

	public class BaseDevicePanel : ContentControl
    {
        /// <summary>
        /// These fields are filled in by OnApplyTemplate. Each is null until the template is
        /// applied, and stays null if the template lacks that part, so code using one must check it
        /// or run after template application.
        /// </summary>
        protected Border MainBorder;
		protected TextBox HardwareHostTextBox;
		protected TextBox HardwarePortTextBox;
		protected Button HardwareSocketButton;
		protected Image HardwareSocketImage;
		protected TextBox IAIpTextBox;
		protected TextBox IAPortTextBox;
		public Button IASocketButton;
		protected Image IASocketImage;
		protected TextBox InformationTextBox;
		protected Button SimulateButton;
		protected Image SimulationImage;
		protected Button HardwareMessageButton;
		protected Button IAMessageButton;


		/// <summary>
		/// Registering these values as dependency properties lets template bindings follow their
		/// changes. String image sources hold pack URIs into this assembly's Image folder.
		/// </summary>
		public static readonly DependencyProperty TitleTextProperty =
			DependencyProperty.Register("TitleText", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));


		public static readonly DependencyProperty HardwareHostTextProperty =
			DependencyProperty.Register("HardwareHostText", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		/// <summary>
		/// The value is an int with a default of 0, and HardwareSocketButton_Click passes it
		/// directly to the device as the port.
		/// </summary>
		public static readonly DependencyProperty HardwarePortTextProperty =
			DependencyProperty.Register("HardwarePortText", typeof(int),
			typeof(BaseDevicePanel), new PropertyMetadata(0));

		public static readonly DependencyProperty HardwareSocketButtonTextProperty =
			DependencyProperty.Register("HardwareSocketButtonText", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		public static readonly DependencyProperty HardwareSocketImageSourceProperty =
			DependencyProperty.Register("HardwareSocketImageSource", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		public static readonly DependencyProperty IAIpTextProperty =
			DependencyProperty.Register("IAIpText", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		/// <summary>
		/// This int port is used by both IA socket paths, the button click and the parameterless
		/// StartIASocket. PositionEstimationDevicePanel sets it to 8888 after the template is
		/// applied.
		/// </summary>
		public static readonly DependencyProperty IAPortTextProperty =
			DependencyProperty.Register("IAPortText", typeof(int),
			typeof(BaseDevicePanel), new PropertyMetadata(0));

		public static readonly DependencyProperty IASocketButtonTextProperty =
			DependencyProperty.Register("IASocketButtonText", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		public static readonly DependencyProperty IASocketImageSourceProperty =
			DependencyProperty.Register("IASocketImageSource", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		public static readonly DependencyProperty InformationTextProperty =
			DependencyProperty.Register("InformationText", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		public static readonly DependencyProperty SimulateButtonTextProperty =
			DependencyProperty.Register("SimulateButtonText", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		public static readonly DependencyProperty SimulationImageSourceProperty =
			DependencyProperty.Register("SimulationImageSource", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		/// <summary>
		/// The enablement flags all default to false, so nothing counts as enabled until
		/// OnApplyTemplate turns on the connect, listen and simulate controls.
		/// </summary>
		public static readonly DependencyProperty HardwareHostEnabledProperty =
			DependencyProperty.Register("HardwareHostEnabled", typeof(bool),
			typeof(BaseDevicePanel), new PropertyMetadata(false));

		public static readonly DependencyProperty HardwareSocketButtonEnabledProperty =
			DependencyProperty.Register("HardwareSocketButtonEnabled", typeof(bool),
			typeof(BaseDevicePanel), new PropertyMetadata(false));

		public static readonly DependencyProperty IAPortEnabledProperty =
			DependencyProperty.Register("IAPortEnabled", typeof(bool),
			typeof(BaseDevicePanel), new PropertyMetadata(false));

		public static readonly DependencyProperty IASocketButtonEnabledProperty =
			DependencyProperty.Register("IASocketButtonEnabled", typeof(bool),
			typeof(BaseDevicePanel), new PropertyMetadata(false));

		/// <summary>
		/// This source is kept apart from IASocketImageSource: it reflects the IA client and is
		/// updated only by ManageIAClientConnection. OnApplyTemplate gives it no initial value, so
		/// it stays null until the first client status arrives.
		/// </summary>
		public static readonly DependencyProperty IASocketClientImageSourceProperty =
			DependencyProperty.Register("IASocketClientImageSource", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		public static readonly DependencyProperty SimulationButtonEnabledProperty =
			DependencyProperty.Register("SimulationButtonEnabled", typeof(bool),
			typeof(BaseDevicePanel), new PropertyMetadata(false));

		public static readonly DependencyProperty HardwareMessageTextProperty =
			DependencyProperty.Register("HardwareMessageText", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		public static readonly DependencyProperty IAMessageTextProperty =
			DependencyProperty.Register("IAMessageText", typeof(string),
			typeof(BaseDevicePanel), new PropertyMetadata(null));

		public static readonly DependencyProperty HardwareMessageEnabledProperty =
			DependencyProperty.Register("HardwareMessageEnabled", typeof(bool),
			typeof(BaseDevicePanel), new PropertyMetadata(false));

		public static readonly DependencyProperty IAMessageEnabledProperty =
			DependencyProperty.Register("IAMessageEnabled", typeof(bool),
			typeof(BaseDevicePanel), new PropertyMetadata(false));


		/// <summary>
		/// Every button handler and both StartIASocket overloads forward to this device without a
		/// null check, so it has to be assigned before the user can click any wired button.
		/// </summary>
		public SimulatedDevice SimulatedDevice { get; set; }

		public string TitleText
		{
			get { return (string) GetValue(TitleTextProperty); }
			set { SetValue(TitleTextProperty, value); }
		}
		public string HardwareHostText
		{
			get { return (string) GetValue(HardwareHostTextProperty); }
			set { SetValue(HardwareHostTextProperty, value); }
		}
		public int HardwarePortText
		{
			get { return (int) GetValue(HardwarePortTextProperty); }
			set { SetValue(HardwarePortTextProperty, value); }
		}
		public string HardwareSocketButtonText
		{
			get { return (string) GetValue(HardwareSocketButtonTextProperty); }
			set { SetValue(HardwareSocketButtonTextProperty, value); }
		}
		public string HardwareSocketImageSource
		{
			get { return (string) GetValue(HardwareSocketImageSourceProperty); }
			set { SetValue(HardwareSocketImageSourceProperty, value); }
		}
		public string IAIpText
		{
			get { return (string) GetValue(IAIpTextProperty); }
			set { SetValue(IAIpTextProperty, value); }
		}
		public int IAPortText
		{
			get { return (int) GetValue(IAPortTextProperty); }
			set { SetValue(IAPortTextProperty, value); }
		}
		public string IASocketButtonText
		{
			get { return (string) GetValue(IASocketButtonTextProperty); }
			set { SetValue(IASocketButtonTextProperty, value); }
		}
		public string IASocketImageSource
		{
			get { return (string) GetValue(IASocketImageSourceProperty); }
			set { SetValue(IASocketImageSourceProperty, value); }
		}
		public string InformationText
		{
			get { return (string) GetValue(InformationTextProperty); }
			set { SetValue(InformationTextProperty, value); }
		}
		public string SimulateButtonText
		{
			get { return (string) GetValue(SimulateButtonTextProperty); }
			set { SetValue(SimulateButtonTextProperty, value); }
		}
		public string SimulationImageSource
		{
			get { return (string) GetValue(SimulationImageSourceProperty); }
			set { SetValue(SimulationImageSourceProperty, value); }
		}
		public bool HardwareHostEnabled
		{
			get { return (bool) GetValue(HardwareHostEnabledProperty); }
			set { SetValue(HardwareHostEnabledProperty, value); }
		}
		public bool HardwareSocketButtonEnabled
		{
			get { return (bool) GetValue(HardwareSocketButtonEnabledProperty); }
			set { SetValue(HardwareSocketButtonEnabledProperty, value); }
		}
		public bool IAPortEnabled
		{
			get { return (bool) GetValue(IAPortEnabledProperty); }
			set { SetValue(IAPortEnabledProperty, value); }
		}
		public bool IASocketButtonEnabled
		{
			get { return (bool) GetValue(IASocketButtonEnabledProperty); }
			set { SetValue(IASocketButtonEnabledProperty, value); }
		}
		public string IASocketClientImageSource
		{
			get { return (string) GetValue(IASocketClientImageSourceProperty); }
			set { SetValue(IASocketClientImageSourceProperty, value); }
		}
		public bool SimulationButtonEnabled
		{
			get { return (bool) GetValue(SimulationButtonEnabledProperty); }
			set { SetValue(SimulationButtonEnabledProperty, value); }
		}
		public string HardwareMessageText
		{
			get { return (string) GetValue(HardwareMessageTextProperty); }
			set { SetValue(HardwareMessageTextProperty, value); }
		}
		public string IAMessageText
		{
			get { return (string) GetValue(IAMessageTextProperty); }
			set { SetValue(IAMessageTextProperty, value); }
		}
		public bool HardwareMessageEnabled
		{
			get { return (bool) GetValue(HardwareMessageEnabledProperty); }
			set { SetValue(HardwareMessageEnabledProperty, value); }
		}
		public bool IAMessageEnabled
		{
			get { return (bool) GetValue(IAMessageEnabledProperty); }
			set { SetValue(IAMessageEnabledProperty, value); }
		}
		/// <summary>
		/// This is a plain CLR property, not a dependency property, so setting it raises no change
		/// notification. This class only ever sets it to false.
		/// </summary>
		public bool SimulationOn { get; set; }

		/// <summary>
		/// Overrides the default style key metadata so WPF looks up the theme's default style keyed
		/// to BaseDevicePanel.
		/// </summary>
		static BaseDevicePanel()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof (BaseDevicePanel),
				new FrameworkPropertyMetadata(typeof (BaseDevicePanel)));
		}
		public BaseDevicePanel()
		{
			// Setting the key on each instance to BaseDevicePanel means derived panels such as
			// PositionEstimationDevicePanel also pick up the base panel's default style, instead
			// of one keyed to their own type.
			DefaultStyleKey = typeof(BaseDevicePanel);
		}
		/// <summary>
		/// Runs each time the template is applied: it looks up parts, wires clicks, then sets idle
		/// defaults. The defaults overwrite any of these properties set before the template was
		/// applied, which is why a derived panel calls base first and applies its own values
		/// afterwards. TitleText is not touched here, so a value set in a constructor survives.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The as casts yield null for a missing or differently typed part instead of throwing.
			MainBorder = GetTemplateChild("PART_MainBorder") as Border;
			HardwareHostTextBox = GetTemplateChild("PART_HardwareHostTextBox") as TextBox;
			HardwarePortTextBox = GetTemplateChild("PART_HardwarePortTextBox") as TextBox;
			HardwareSocketButton = GetTemplateChild("PART_HardwareSocketButton") as Button;
			HardwareSocketImage = GetTemplateChild("PART_HardwareSocketImage") as Image;
			IAIpTextBox = GetTemplateChild("PART_IAIpTextBox") as TextBox;
			IAPortTextBox = GetTemplateChild("PART_IAPortTextBox") as TextBox;
			IASocketButton = GetTemplateChild("PART_IASocketButton") as Button;
			IASocketImage = GetTemplateChild("PART_IASocketImage") as Image;
			InformationTextBox = GetTemplateChild("PART_InformationTextBox") as TextBox;
			SimulateButton = GetTemplateChild("PART_SimulateButton") as Button;
			SimulationImage = GetTemplateChild("PART_SimulationImage") as Image;
			HardwareMessageButton = GetTemplateChild("PART_HardwareMessageButton") as Button;
			IAMessageButton = GetTemplateChild("PART_IAMessageButton") as Button;

			#region Define Events
			// Wiring runs after all the lookups because DefineButtonsEvents only attaches to
			// buttons that were found.
			DefineButtonsEvents();
			#endregion
			
			// In the idle state, hardware connect and IA listen are available and simulation is
			// off. Both message flags stay false until the matching connection reports Connected.
			HardwareSocketButtonEnabled = true;
			HardwareHostEnabled = true;
			HardwareHostText = "192.168.1.73";
			HardwarePortText = 3330;
			HardwareSocketButtonText = "Connect";
			HardwareSocketImageSource = "/OzHardwareSimulator;component/Image/socket_disconnected.png";
			IASocketButtonEnabled = true;
			IAPortEnabled = true;
			IASocketButtonText = "Listen";
			IASocketImageSource = "/OzHardwareSimulator;component/Image/socket_disconnected.png";
			InformationText = "GPS Simulator";
			SimulateButtonText = "Start Simulation";
			SimulationImageSource = "/OzHardwareSimulator;component/Image/simulation_off.png";
			SimulationButtonEnabled = true;
			SimulationOn = false;
			HardwareMessageText = "";
			IAMessageText = "";
			HardwareMessageEnabled = false;
			IAMessageEnabled = false;
		}
		/// <summary>
		/// Issues the same IASocketAction call as the IA button, using the fixed loopback host and
		/// the current IAPortText.
		/// </summary>
		public void StartIASocket()
		{
			SimulatedDevice.IASocketAction("127.0.0.1", IAPortText);
		}
		/// <summary>
		/// This overload lets the caller choose both host and port, and does not read IAPortText.
		/// </summary>
		public void StartIASocket(string host, int port)
		{
			SimulatedDevice.IASocketAction(host, port);
		}
		/// <summary>
		/// Host and port are read at click time, so edits made while the host box is enabled take
		/// effect on the next click. What the action does with an existing connection is decided by
		/// SimulatedDevice.
		/// </summary>
		protected void HardwareSocketButton_Click(object sender, RoutedEventArgs e)
		{
			SimulatedDevice.HardwareSocketAction(HardwareHostText, HardwarePortText);
		}
		/// <summary>
		/// Always uses the loopback host. Only the port comes from the panel, which matches the
		/// parameterless StartIASocket.
		/// </summary>
		protected void IASocketButton_Click(object sender, RoutedEventArgs e)
		{
			SimulatedDevice.IASocketAction("127.0.0.1", IAPortText);
		}
		/// <summary>
		/// Delegates entirely to the device. The panel changes its simulation button only when
		/// ManageSimulationStatus is called back.
		/// </summary>
		protected void SimulateButton_Click(object sender, RoutedEventArgs e)
		{
            SimulatedDevice.SimulationAction();
		}

		/// <summary>
		/// Wraps the current HardwareMessageText in a LogPacket stamped with the UTC time of the
		/// click. ManageHardwareConnection sets HardwareMessageEnabled to true only for Connected.
		/// </summary>
		private void HardwareMessageButton_Click(object sender, RoutedEventArgs e)
		{
			SimulatedDevice.SendHardwareMessage(new LogPacket { Time = DateTime.UtcNow, Message = HardwareMessageText });
		}

		/// <summary>
		/// Mirrors the hardware path but sends IAMessageText through SendIAMessage.
		/// IAMessageEnabled becomes true only when ManageIAClientConnection reports a Connected
		/// client.
		/// </summary>
		private void IAMessageButton_Click(object sender, RoutedEventArgs e)
		{
			SimulatedDevice.SendIAMessage(new LogPacket { Time = DateTime.UtcNow, Message = IAMessageText });
		}

        /// <summary>
        /// Each subscription is guarded because a template may omit a button. In that case the
        /// action has no click handler and nothing throws.
        /// </summary>
        private void DefineButtonsEvents()
        {
            if (HardwareSocketButton != null)
                HardwareSocketButton.Click += this.HardwareSocketButton_Click;

            if (IASocketButton != null)
                IASocketButton.Click += this.IASocketButton_Click;

            if (SimulateButton != null)
                SimulateButton.Click += this.SimulateButton_Click;

            if (HardwareMessageButton != null)
                HardwareMessageButton.Click += this.HardwareMessageButton_Click;

            if (IAMessageButton != null)
                IAMessageButton.Click += this.IAMessageButton_Click;
        }

		#region Events

        /// <summary>
        /// May be called from a non-UI thread. BeginInvoke queues the update and returns without
        /// waiting, so the properties have not changed yet when this method returns.
        /// </summary>
        public void ManageSimulationStatus(SimulationStatusEnum status)
        {
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate
            {
                // The transitional states Starting and Stopping disable the button, so no further
                // simulation action can be clicked mid-transition. For example, Starting shows the
                // on image with a disabled button, and a later Start re-enables it with the text
                // Stop Simulation. Any other value changes nothing.
                switch (status)
                {
                    case SimulationStatusEnum.Start:
                        this.SimulateButtonText = "Stop Simulation";
                        this.SimulationImageSource = "/OzHardwareSimulator;component/Image/simulation_on.png";
                        this.SimulationButtonEnabled = true;
                        break;
                    case SimulationStatusEnum.Starting:
                        this.SimulateButtonText = "Start Simulation";
                        this.SimulationImageSource = "/OzHardwareSimulator;component/Image/simulation_on.png";
                        this.SimulationButtonEnabled = false;
                        break;
                    case SimulationStatusEnum.Stop:
                        this.SimulateButtonText = "Start Simulation";
                        this.SimulationImageSource = "/OzHardwareSimulator;component/Image/simulation_off.png";
                        this.SimulationButtonEnabled = true;
                        break;
                    case SimulationStatusEnum.Stopping:
                        this.SimulateButtonText = "Start Simulation";
                        this.SimulationImageSource = "/OzHardwareSimulator;component/Image/simulation_off.png";
                        this.SimulationButtonEnabled = false;
                        break;
                    default:

                        break;
                }
            }));
        }

        /// <summary>
        /// Maps a hardware connection status onto the hardware controls and is marshalled to the UI
        /// thread in the same way as ManageSimulationStatus.
        /// </summary>
        public void ManageHardwareConnection(ConnectionStatusEnum status)
        {
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate
            {
                // The host is editable only in Disconnected and Error, and the button is disabled
                // only during Connecting and Disconnecting. Messaging is allowed only when
                // Connected, where the button text becomes Disconnect. Unknown values leave the UI
                // unchanged.
                switch (status)
                {
                    case ConnectionStatusEnum.Disconnected:
                        this.HardwareSocketButtonText = "Connect";
                        this.HardwareSocketImageSource = "/OzHardwareSimulator;component/Image/socket_disconnected.png"; 
                        this.HardwareHostEnabled = true;
                        this.HardwareSocketButtonEnabled = true;
                        this.HardwareMessageEnabled = false;
                        break;
                    case ConnectionStatusEnum.Disconnecting:
                        this.HardwareSocketButtonText = "Connect";
                        this.HardwareSocketImageSource = "/OzHardwareSimulator;component/Image/socket_disconnecting.png";
                        this.HardwareHostEnabled = false; 
                        this.HardwareSocketButtonEnabled = false;
                        this.HardwareMessageEnabled = false;
                        break;
                    case ConnectionStatusEnum.Connecting:
                        this.HardwareSocketButtonText = "Connect";
                        this.HardwareSocketImageSource = "/OzHardwareSimulator;component/Image/socket_connecting.png";
                        this.HardwareHostEnabled = false;
                        this.HardwareSocketButtonEnabled = false;
                        this.HardwareMessageEnabled = false;
                        break;
                    case ConnectionStatusEnum.Connected:
                        this.HardwareSocketButtonText = "Disconnect";
                        this.HardwareSocketImageSource = "/OzHardwareSimulator;component/Image/socket_connected.png";
                        this.HardwareHostEnabled = false;
                        this.HardwareSocketButtonEnabled = true;
                        this.HardwareMessageEnabled = true;
                        break;
                    case ConnectionStatusEnum.Error:
                        this.HardwareSocketButtonText = "Connect";
                        this.HardwareSocketImageSource = "/OzHardwareSimulator;component/Image/socket_error.png";
                        this.HardwareHostEnabled = true;
                        this.HardwareSocketButtonEnabled = true;
                        this.HardwareMessageEnabled = false;
                        break;
                    default:

                        break;
                }
            }));
        }

        /// <summary>
        /// Follows the same pattern for the IA listening side. The port is editable only in
        /// Disconnected and Error, the button is disabled while Connecting or Disconnecting, and
        /// Disconnect shows only once Connected. It leaves IAMessageEnabled alone, because that
        /// flag follows the client status.
        /// </summary>
        public void ManageIAServerConnection(ConnectionStatusEnum serverStatus)
        {
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate
            {
                switch (serverStatus)
                {
                    case ConnectionStatusEnum.Disconnected:
                        this.IASocketButtonText = "Listen";
                        this.IASocketImageSource = "/OzHardwareSimulator;component/Image/socket_disconnected.png";
                        this.IAPortEnabled = true;
                        this.IASocketButtonEnabled = true;
                        break;
                    case ConnectionStatusEnum.Disconnecting:
                        this.IASocketButtonText = "Listen";
                        this.IASocketImageSource = "/OzHardwareSimulator;component/Image/socket_disconnecting.png";
                        this.IAPortEnabled = false;
                        this.IASocketButtonEnabled = false; //all disconnecting actions should me locked
                        break;
                    case ConnectionStatusEnum.Connecting:
                        this.IASocketButtonText = "Listen";
                        this.IASocketImageSource = "/OzHardwareSimulator;component/Image/socket_connecting.png";
                        this.IAPortEnabled = false;
                        this.IASocketButtonEnabled = false;
                        break;
                    case ConnectionStatusEnum.Connected:
                        this.IASocketButtonText = "Disconnect";
                        this.IASocketImageSource = "/OzHardwareSimulator;component/Image/socket_connected.png";
                        this.IAPortEnabled = false;
                        this.IASocketButtonEnabled = true;
                        break;
                    case ConnectionStatusEnum.Error:
                        this.IASocketButtonText = "Listen";
                        this.IASocketImageSource = "/OzHardwareSimulator;component/Image/socket_error.png";
                        this.IAPortEnabled = true;
                        this.IASocketButtonEnabled = true;
                        break;
                    default:

                        break;
                }
            }));
        }

        /// <summary>
        /// Tracks the IA client separately from the server. Each known status writes the given ip
        /// into IAIpText and picks a client image, and only Connected enables IA messaging. The
        /// queued delegate captures ip, so the value passed at call time is the one shown.
        /// </summary>
        public void ManageIAClientConnection(ConnectionStatusEnum clientStatus, string ip)
        {
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate
            {
                switch (clientStatus)
                {
                    case ConnectionStatusEnum.Disconnected:
                        this.IASocketClientImageSource = "/OzHardwareSimulator;component/Image/socket_disconnected.png";
                        this.IAIpText = ip;
                        this.IAMessageEnabled = false;
                        break;
                    case ConnectionStatusEnum.Disconnecting:
                        this.IASocketClientImageSource = "/OzHardwareSimulator;component/Image/socket_disconnecting.png";
                        this.IAIpText = ip;
                        this.IAMessageEnabled = false;
                        break;
                    case ConnectionStatusEnum.Connecting:
                        this.IASocketClientImageSource = "/OzHardwareSimulator;component/Image/socket_connecting.png";
                        this.IAIpText = ip;
                        this.IAMessageEnabled = false;
                        break;
                    case ConnectionStatusEnum.Connected:
                        this.IASocketClientImageSource = "/OzHardwareSimulator;component/Image/socket_connected.png";
                        this.IAIpText = ip;
                        this.IAMessageEnabled = true;
                        break;
                    case ConnectionStatusEnum.Error:
                        this.IASocketClientImageSource = "/OzHardwareSimulator;component/Image/socket_error.png";
                        this.IAIpText = ip;
                        this.IAMessageEnabled = false;
                        break;
                    default:

                        break;
                }
            }));
        }

        /// <summary>
        /// Clears every action flag and SimulationOn in one step. Unlike the Manage methods it sets
        /// the properties directly rather than through the Dispatcher, so it must run on the UI
        /// thread, because WPF dependency properties can only be set from their owning thread.
        /// </summary>
        public void DesactivateAllActions()
        {
            this.HardwareSocketButtonEnabled = false;
            this.HardwareHostEnabled = false;
            this.IASocketButtonEnabled = false; //all disconnecting actions should me locked
            this.IAPortEnabled = false;
            this.SimulationButtonEnabled = false;
            this.SimulationOn = false;
            this.HardwareMessageEnabled = false;
            this.IAMessageEnabled = false;
        }

        #endregion

    }
}
