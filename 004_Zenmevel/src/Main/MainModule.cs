/*
 * Registers the Main/ implementers of the window, menu, dialog and options factories that the
 * Core services ask for.
 */
using Autofac;
using Zenmevel.Core.Interfaces;

namespace Zenmevel.Main
{
    internal class MainModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ShutdownApplication>().As<IShutdownApplication>().SingleInstance();
        }
    }
}
