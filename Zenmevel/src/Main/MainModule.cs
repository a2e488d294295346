/*
 * Registers the Main/ implementers of the window, menu, dialog and options factories that the
 * Core services ask for.
 */
using Autofac;
using Zenmevel.Core.Commands;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.Interfaces;
using Zenmevel.Core.OptionsWindow;
using Zenmevel.Main.Options;

namespace Zenmevel.Main
{
    internal class MainModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<TrayNotification>().As<IShowNotification>().SingleInstance();
            // Made by lambdas so that registering does not load the window types (a test builds this module without WPF).
            builder.Register<IFileSearchWindowFactory>(c => new Zenmevel.Main.FileSearchWindow.FileSearchWindowFactory(
                c.Resolve<System.Func<FileSearchWindowVM>>(), c.Resolve<FileSearchWindowSettings>(), c.Resolve<Zenmevel.Core.Analytics.ITrackingEventHub>())).SingleInstance();
            builder.Register<Zenmevel.Core.ViewModels.IDialogSearchWindowFactory>(c => new Zenmevel.Main.Views.DialogSearchWindowFactory()).SingleInstance();
            // The file-manager bar shows the same search bar window as the dialog bar.
            builder.Register<Zenmevel.Core.ViewModels.IFileManagerSearchWindowFactory>(c => new Zenmevel.Main.Views.DialogSearchWindowFactory()).SingleInstance();
            builder.Register<Zenmevel.Core.Launcher.ILauncherSearchWindowFactory>(c => new Zenmevel.Main.Views.LauncherSearchWindowFactory()).SingleInstance();
            builder.Register<Zenmevel.Core.Menus.ViewModels.IAddFavoriteDialogFactory>(c => new Zenmevel.Main.Views.AddFavoriteDialogFactory()).SingleInstance();
            builder.Register<Zenmevel.Core.Menus.IPopupMenuPresenter>(c => new PopupMenuPresenter()).SingleInstance();
            builder.RegisterType<ShutdownApplication>().As<IShutdownApplication>().SingleInstance();
            builder.RegisterType<OptionsWindowViewFactory>().As<IOptionsWindowViewFactory>().SingleInstance();
        }
    }
}
