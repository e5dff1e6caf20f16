using System.Windows;

namespace RealtimeConnectDemoApp
{
    public partial class App : Application
    {
    }
}
