/*
 * Provides a command that flips Explorer's HideFileExt setting for the current user. The handler
 * creates a view model tied to the foreground window. The view model reads the registry value in
 * the background as soon as it is created and shows a checkbox icon from it. On execute it writes
 * the opposite value and reinitializes the window.
 */
using System.Threading.Tasks;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;
using Microsoft.Win32;

namespace Zenmevel.Core.Commands.Implementations;

internal class ToggleFileExtensionCommand : IBuiltinCommandHandler
{
    public BuiltinCommandType Type => BuiltinCommandType.ToggleShowFileExtension;
    public string DisplayName => Loc.Get(LocKey.ToggleShowFileExtensionCommand_BuiltinCommand);
    public PackIconKind Icon => PackIconKind.Zip;

    public ICommandViewModel CreateViewModel(CommandContext context,
        string? extraArgs) => new ToggleFileExtensionViewModel(context.ForegroundWindow);
}

internal class ToggleFileExtensionViewModel : ICommandViewModel
{
    private const string RegistryPath =
        @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";

    private const string RegistryValueName = "HideFileExt";

    /// <summary>
    /// Starts at construction and is true only when HideFileExt is 0. A missing value defaults to 1
    /// and a missing key yields null, and both give false.
    /// </summary>
    private Task<bool> isHideFileExtTask =
        Task.Run(() => Equals(Registry.GetValue(RegistryPath, RegistryValueName, 1), 0));

    private readonly IAsyncInitializer? parent;

    public ToggleFileExtensionViewModel(IAsyncInitializer? parent)
    {
        this.parent = parent;
    }

    public string Title => Loc.Get(LocKey.ToggleShowFileExtensionCommand_BuiltinCommand);

    public async Task<IIcon> LoadIcon(int defaultIconSize)
    {
        // Checked when the value read was 0.
        return await isHideFileExtTask
            ? new PackIcon(PackIconKind.CheckedCheckbox)
            : new PackIcon(PackIconKind.UncheckedCheckbox);
    }

    public bool CanExecute() => true;

    public async Task Execute()
    {
        var isHideFileExt = await isHideFileExtTask;
        // Writes the opposite of the value read: 0 becomes 1, anything else becomes 0. The cached
        // task is not re-read, so running the same view model twice writes the same value.
        Registry.SetValue(RegistryPath, RegistryValueName, isHideFileExt ? 1 : 0);

        if (parent != null)
        {
            // Reinitializing the parent lets it pick up the changed setting; a null task is
            // skipped.
            var task = parent.InitializeAsync();
            if (task != null)
            {
                await task;
            }
        }
    }
}
