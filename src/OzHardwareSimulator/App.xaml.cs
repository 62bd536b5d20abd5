using System.Windows;

namespace OzHardwareSimulator
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
