using System.Threading.Tasks;
using Zenmevel.Core.Extension;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>A row an extension supplies with its own title, icon and action.</summary>
    internal class ExtensionDelegateSearchItemViewModel : SearchItemViewModelBase
    {
        private readonly ActionSearchItem item;

        public ExtensionDelegateSearchItemViewModel(ActionSearchItem item) : base(item, false)
        {
            this.item = item;
        }

        public override string Title => item.Title;

        public override string Subtitle => item.Subtitle;

        public override string PrimaryVerb => item.PrimaryVerb;

        public override Task Execute() => item.Action?.Invoke() ?? Task.CompletedTask;

        protected override Task<IIcon> LoadIcon() => Task.FromResult(item.Icon);
    }
}
