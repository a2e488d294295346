/*
 * Opens the parent directory of the current folder. It applies only when the context supplies both
 * the current path and a folder opener, and no extra arguments were given.
 */
using System.IO;
using System.Threading.Tasks;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations;

internal class UpOneLevelCommand : ClipboardCommandBase
{
    public UpOneLevelCommand() : base(
        BuiltinCommandType.UpOneLevel, Loc.Get(LocKey.FirstLevelCommand_BuiltinCommand_UplineldCommand),
        PackIconKind.Upload)
    {
    }

    protected override bool CanHandle(CommandContext context, string? extraArgs)
    {
        return context.Environment != null && context.OpenFolder != null &&
               extraArgs == null;
    }

    protected override async Task ExecuteAsync(CommandContext context, string? extraArgs)
    {
        // The null-forgiving operators rely on CanHandle having confirmed that both members are
        // set.
        var openedFolderPath = await context.Environment!();
        if (!string.IsNullOrEmpty(openedFolderPath))
        {
            // "C:\Users\Docs" gives "C:\Users"; a root such as "C:\" gives null, so nothing is
            // opened.
            var parentPath = Path.GetDirectoryName(openedFolderPath);
            if (!string.IsNullOrEmpty(parentPath))
            {
                await context.OpenFolder!.OpenFolder(parentPath);
            }
        }
    }
}
