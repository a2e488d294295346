using System.Threading.Tasks;
using Zenmevel.Core.Commands;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>A command row (built-in or custom command found by keyword): runs the command's view model.</summary>
    internal class CommandSearchItemViewModel : DynamicIconSizeSearchItemViewModelBase
    {
        private readonly CommandSearchItem item;

        public CommandSearchItemViewModel(CommandSearchItem item) : base(item)
        {
            this.item = item;
        }

        public override string Title => item.ViewModel.Title;

        public override string PrimaryVerb => ResolvePrimaryVerb(LocKey.SearchItemVerbRun);

        public override bool CanExecute() => item.ViewModel.CanExecute();

        public override Task Execute() => item.ViewModel.Execute();

        protected override Task<IIcon> LoadIcon() => item.ViewModel.LoadIcon(IconSize);
    }
}
