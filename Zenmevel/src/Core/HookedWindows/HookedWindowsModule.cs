/*
 * Registers the hooked-window implementations with Autofac as IHookedWindowInfo, so resolving
 * IEnumerable<IHookedWindowInfo>, as the HookedWindowManager constructor does, yields an instance
 * of each registered type.
 */
using Autofac;
using Zenmevel.Core.HookedWindows.Implementations;

namespace Zenmevel.Core.HookedWindows;

internal class HookedWindowsModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<ExplorerHookProvider>().As<IHookedWindowInfo>();
        builder.RegisterType<CommonDialogProvider>().As<IHookedWindowInfo>();
        builder.RegisterType<FolderDialogProvider>().As<IHookedWindowInfo>();
        builder.RegisterType<DesktopHookFactory>().As<IHookedWindowInfo>();
        builder.RegisterType<SaveDialogProvider>().As<IHookedWindowInfo>();
        builder.RegisterType<SearchBoxHookFactory>().As<IHookedWindowInfo>();
        builder.RegisterType<TempFolderProvider>().As<IHookedWindowInfo>();
        builder.RegisterType<MessageHookProvider>().As<IHookedWindowInfo>();
        builder.RegisterType<AddressBarProvider>().As<IHookedWindowInfo>();
        builder.RegisterType<SaveDialogHookFactory>().As<IHookedWindowInfo>();
        builder.RegisterType<ExplorerHookFactory>().As<IHookedWindowInfo>();
        // Registered under its own type only, so it is not among the IHookedWindowInfo instances.
        builder.RegisterType<TotalCommanderBridge>();
    }
}
