/*
 * View model for a launcher search result. Its title is the launcher item's name, and its primary
 * verb is resolved from the localized Run key. Executing launches the item asynchronously. The
 * icon is loaded from the item's ID list as an executable image at the base class's current
 * IconSize.
 */
using System;
using System.Threading.Tasks;
using Zenmevel.Core.Search;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;
using NLog;

namespace Zenmevel.Core.ViewModels;

internal class SearchItemViewModel : DynamicIconSizeSearchItemViewModelBase
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private readonly LauncherSearchItem _item;

    public SearchItemViewModel(LauncherSearchItem item) : base(item)
    {
        _item = item;
    }

    public override string Title => _item.LauncherItem.Name;
    public override string PrimaryVerb => ResolvePrimaryVerb(LocKey.SearchItemVerbRun);

    public override async Task Execute()
    {
        try
        {
            await _item.LauncherItem.LaunchAsync();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to execute");
            // After logging, the exception is rethrown so the caller still sees the launch
            // failure.
            throw;
        }
    }

    protected override async Task<IIcon> LoadIcon()
    {
        var image = await ImageLoader.Default.GetIcon(_item.LauncherItem.IdList, IconSize, IconSize,
            ImageLoader.ImageKind.Executable);
        return new ImageIcon(image);
    }
}
