using System.Threading.Tasks;
using Zenmevel.Core.Extension;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>A row a node extension answered; running it hands the item back to the extension host.</summary>
    internal class NodeExtensionSearchItemViewModel : SearchItemViewModelBase
    {
        private readonly ExtensionHost host;
        private readonly NodeExtensionSearchItem item;

        public NodeExtensionSearchItemViewModel(ExtensionHost host, NodeExtensionSearchItem item) : base(item, false)
        {
            this.host = host;
            this.item = item;
        }

        public override string Title => item.Title;

        public override string Subtitle => item.Subtitle;

        public override Task Execute() => host.ExecuteAsync(item);
    }
}
