using System.Collections.Generic;
using Zenmevel.Core.History;
using Zenmevel.Core.Recommendations;
using Zenmevel.FileAppPlugin;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>A recommended file: a path row that names where the recommendation came from and can hide it inline.</summary>
    internal class RecommendationItemViewModel : PathSearchItemViewModel
    {
        private readonly RecommendationItem item;
        private readonly IReadOnlyList<ISearchItemInlineAction> inlineActions;

        public RecommendationItemViewModel(RecommendationItem item, IOpenFolder openFolder, IOpenFile openFile,
            IDeadPathReporter deadPathReporter) : base(item, openFolder, openFile, deadPathReporter)
        {
            this.item = item;
            inlineActions = item.IsActionable
                ? new ISearchItemInlineAction[] { new RemoveRecommendationAction(item) }
                : EmptyInlineActions;
        }

        public override string Subtitle => string.IsNullOrEmpty(item.SourceLabel) ? base.Subtitle : item.SourceLabel;

        public override IReadOnlyList<ISearchItemInlineAction> InlineActions => inlineActions;
    }
}
