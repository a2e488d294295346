/*
 * Ends the running WPF application through the current Application instance.
 */
using System.Windows;
using Zenmevel.Core.Interfaces;

namespace Zenmevel.Main;

public class ShutdownApplication : IShutdownApplication
{
    public void Shutdown()
    {
        Application.Current.Shutdown();
    }
}
