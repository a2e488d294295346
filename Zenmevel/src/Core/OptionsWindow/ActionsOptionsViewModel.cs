using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>The "Actions" section (<see cref="ActionRegistry"/>): commands run on a chosen result.</summary>
    public class ActionsOptionsViewModel : CommandItemsOptionsPageViewModel
    {
        internal ActionsOptionsViewModel(ActionRegistry actions, CommandCatalog catalog)
            : base(Loc.Get(LocKey.CommonActions), new PackIcon(PackIconKind.RunCommand), actions.Actions, catalog)
        {
        }
    }
}
