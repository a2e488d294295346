/*
 * Registers the built-in command handlers with Autofac as an Autofac module. Each of the nineteen
 * handler types is exposed only as IBuiltinCommandHandler. Because of this, a component that asks
 * for IEnumerable<IBuiltinCommandHandler> gets one instance of each. CommandViewModelFactory takes
 * such a collection and keys it by each handler's Type.
 */
using Autofac;
using Zenmevel.Core.Commands.Implementations;

namespace Zenmevel.Core.Commands
{
    internal class CommandModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Each handler must report its own Type. CommandViewModelFactory builds a dictionary
            // from these handlers with ToDictionary, which throws ArgumentException on a duplicate
            // key, so a handler added here needs a Type that no other registered handler uses.
            builder.RegisterType<CreateFolderCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<CreateFileCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<UpOneLevelCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<CopyFolderPathCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<OpenPowerShellCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<OpenPowerShellAsAdminCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<OpenCommandPromptCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<OpenCommandPromptAsAdminCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<ToggleFileExtensionCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<QuickSwitchCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<ConfigureAppCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<OptionsCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<RebuildIndexCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<OpenContainingFolderCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<CopyPathCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<CopyFileNameCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<CopyActionCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<CutActionCommand>().As<IBuiltinCommandHandler>();
            builder.RegisterType<DeleteActionCommand>().As<IBuiltinCommandHandler>();
        }
    }
}
