using System;
using System.Windows;

namespace OzHardwareSimulator
{
    /// <summary>
    /// MainWindow: one panel per device
    /// </summary>
    public partial class MainWindow : Window
    {
        public Core Core { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            Core = new Core(this);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The sockets' threads are foreground threads: end them with the window.
            Environment.Exit(0);
        }
    }
}
